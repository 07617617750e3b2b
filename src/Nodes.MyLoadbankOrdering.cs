using System;
using System.Collections.Generic;
using System.Linq;

namespace LoadBankUI {
    using NorvoRo.Loadbank.Extracted;
    using static LoadBankUI.Nodes.Groups;  // to directly use GroupObject

    public static partial class Nodes {
        /// <summary>
        /// Since I need to order loadbanks before I just fry and log them, this object has enough
        /// capability to get all of the required bits and then do a loadbank comparison based on
        /// the current configuration of a group.
        /// </summary>
        public class MyLoadbankOrdering : IComparer<aTCPThread> {
            // Just need to know which key to get off of and, in the case of the derating function, which GO object
            // to get the rated voltage and nominal impedance from.
            private LoadSharingAlgorithm sortInstructionLSA = LoadSharingAlgorithm.Balanced;
            /// <summary>
            /// With no group given, derating is skipped, because a NaN voltage passes the raw
            /// capacity through.
            /// </summary>
            private GroupObject theGo = null;

            /// <summary>
            /// The default ordering is Balanced with no group: capacity, then step size, then
            /// serial number.
            /// </summary>
            public MyLoadbankOrdering() {
            }

            /// <summary>
            /// The ordering instructions are going to decide how we order the Procedures
            /// </summary>
            public MyLoadbankOrdering(LoadSharingAlgorithm LSA, GroupObject GO) {
                // Only PriorityNickname changes the comparison here; Balanced and PriorityCapacity
                // both sort by capacity first.
                sortInstructionLSA = LSA;
                theGo = GO;
            }

            #region Getters for comparison

            /// <summary>
            /// An unknown connection type gives "", so it sorts with other units that have no
            /// serial number.
            /// </summary>
            private static string GetSN(aTCPThread con) {
                // Figure out which to call
                string strSN = "";

                NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc = con as NorvoRo.Loadbank.LoadbankTCPThreadConnection;
                if (lttc != null) {
                    // A missing config gives "" so that CompareTo never runs on a null.
                    strSN = lttc.LastConfig?.RxSerialNumber ?? "";
                } else {
                    Velterex.SigmaAPI.SigmaTCPThreadConnection sttc = con as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                    if (sttc != null) {
                        // A null Sigma serial number would make CompareSerialNumber throw, because
                        // it calls CompareTo on the string.
                        strSN = sttc.SerialNumber;
                    }
                }

                return strSN;
            }

            /// <summary>
            /// This is an LTTC or STTC Agnostic way of getting the derated capacity of a loadbank.
            /// </summary>
            /// <param name="con">Abstract TCPThread Connection</param>
            /// <param name="DeratedVoltage">Voltage to derate to.</param>
            /// <returns>Power Triangle</returns>
            private static NorvoRo.Loadbank.PowerTriangle GetDeratedCapacity(aTCPThread con, double DeratedVoltage) {
                // A unit of unknown type, or a Sigma unit without both a payload and a setup,
                // counts as zero capacity and sorts as the smallest.
                NorvoRo.Loadbank.PowerTriangle pt = NorvoRo.Loadbank.PowerTriangle.CreateFromWAndVAR(0, 0, 0, 0);

                // Do this with a local cast of the type.
                NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc = con as NorvoRo.Loadbank.LoadbankTCPThreadConnection;
                if (lttc != null) {
                    NorvoRo.Loadbank.aHardwareConfig ahc = lttc.LastHardwareConfig;
                    bool[] arySwitchEnables = lttc.arySwitchEnables;
                    int iTapPosition = LoadbankDetails.GetCurrentTapPosition(lttc);

                    // Capacity depends on the resolved tap position, so changing the stored tap
                    // can reorder the units.
                    pt = ahc.GetTapPositionCapacity(iTapPosition, arySwitchEnables);
                } else {
                    Velterex.SigmaAPI.SigmaTCPThreadConnection sttc = con as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                    if (sttc != null) {
                        if ((sttc.LastPayload != null) && (sttc.LastSetup != null)) {
                            pt = sttc.ProduceOperatingCapacity();
                        }
                    }
                    // Anything else isn't known.
                }

                // NaN means "do not derate" and the raw capacity is used as it is.
                NorvoRo.Loadbank.PowerTriangle retPT = (Double.IsNaN(DeratedVoltage)) ? pt : pt.DerateValues(DeratedVoltage);
                return retPT;
            } // GroupObject.GetDeratedCapacity()

            /// <summary>
            /// This function is not some unit specific attribute, but it will respond to them if the having
            /// the smallest step in either KW or KVAR is important to a LSA having a removed table of something...
            /// </summary>
            /// <param name="con">The abstracted LoadbaTCPThread</param>
            /// <returns>Step Size</returns>
            private static NorvoRo.Loadbank.PowerTriangle GetSmallestStep(aTCPThread con) {
                // A zero step is the fallback for every case that cannot be read.
                NorvoRo.Loadbank.PowerTriangle pt = NorvoRo.Loadbank.PowerTriangle.CreateFromWAndVAR(0, 0, 0, 0);

                // Do this with a local cast of the type.
                NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc = con as NorvoRo.Loadbank.LoadbankTCPThreadConnection;
                if (lttc != null) {
                    NorvoRo.Loadbank.aHardwareConfig ahc = lttc.LastHardwareConfig;
                    bool[] arySwitchEnables = lttc.arySwitchEnables;
                    int iTapPosition = LoadbankDetails.GetCurrentTapPosition(lttc);

                    // Go get tap position values... just looking for one issue where if there are no switches, the value comes back zero.
                    NorvoRo.Loadbank.PowerTriangle[] aryPP = ahc.GetTapPositionPowerValues(iTapPosition, arySwitchEnables);
                    // An NorvoRo unit with no enabled switches gives an empty array, so its step
                    // stays zero.
                    if (aryPP.Length != 0) {
                        // Element 0 is taken as the smallest step.
                        pt = aryPP[0];
                    }
                } else {
                    Velterex.SigmaAPI.SigmaTCPThreadConnection sttc = con as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                    if (sttc != null) {
                        if ((sttc.LastPayload != null) && (sttc.LastSetup != null)) {
                            pt = NorvoRo.Loadbank.PowerTriangle.CreateFromWAndVAR(sttc.LastSetup.NominalVolts,
                                sttc.LastSetup.NominalFrequency, sttc.LastPayload.MinimumStepWatts,
                                sttc.LastPayload.MinimumStepVAR);
                        }
                    }
                    // Anything else isn't known.
                }
                return pt;
            } // GroupObject.GetSmallestStep()
            #endregion

            #region Natural comparison on one key
            /// <summary>
            /// Load Sharing Algorithm is Priority Nickname, so we want to order the loadbanks by
            /// the nickname assigned to the Loadbank, and only break the decision on a serial number
            /// difference.
            /// </summary>
            /// <param name="x">TCPConnection used for nickname key first</param>
            /// <param name="y">TCPConnection used for 2nd (break tie) key</param>
            private static int CompareNickname(aTCPThread x, aTCPThread y) {
                // Nicknames come from the saved details by MAC, so a unit that is not saved has an
                // empty nickname.
                string strNX = LoadbankDetails.GetObjectFromConnection(x).Nickname;
                string strNY = LoadbankDetails.GetObjectFromConnection(y).Nickname;

                int iComp = 0;
                // is one of them empty?
                if (String.IsNullOrEmpty(strNX) && !String.IsNullOrEmpty(strNY)) {
                    iComp = 1;
                } else if (!String.IsNullOrEmpty(strNX) && String.IsNullOrEmpty(strNY)) {
                    iComp = -1;
                } else {
                    // Two blank nicknames compare as equal, and a null nickname would fall into
                    // this culture-sensitive CompareTo.
                    iComp = strNX.CompareTo(strNY);
                }

                return iComp;
            } // CompareNickname()

            /// <summary>
            /// If different units have the same exact capacity in all applicable data, we still need to pick the
            /// same unit every time, as we can not randomly pick...
            /// </summary>
            /// <param name="x">Left hand connection</param>
            /// <param name="y">Right hand connection</param>
            private static int CompareSerialNumber(aTCPThread x, aTCPThread y) {
                string strSX = GetSN(x);
                string strSY = GetSN(y);

                // Culture-sensitive string comparison; it is used only to make ties between
                // otherwise equal units always come out the same way.
                return strSX.CompareTo(strSY);
            } // CompareSerialNumber()

            /// <summary>
            /// This particulat loadbank ordering comparer will be used in an Input Sort (for
            /// Start) or an Output Sort (for Stop) in order to dynamically order all of the
            /// possible loadbanks according to a small set of priorities.
            /// The KVA part of the DeratedCapacity PowerTriangle is this function's number one priority.
            /// </summary>
            /// <param name="x">TCPConnection Object from which the Datatable makes the two binding entries</param>
            /// <param name="y">TCPConnection Object from which the Datatable makes the two binding entries</param>
            /// <param name="DeratedVoltage">Voltage to derate to.</param>
            /// <returns>Result of subtraction of KVA entries</returns>
            private static int CompareCapacity(aTCPThread x, aTCPThread y, double DeratedVoltage) {
                // Capacity is read again on every comparison, so a sort calls the tap lookup
                // roughly O(n log n) times.
                NorvoRo.Loadbank.PowerTriangle ptX = GetDeratedCapacity(x, DeratedVoltage);
                NorvoRo.Loadbank.PowerTriangle ptY = GetDeratedCapacity(y, DeratedVoltage);
                return ptX.KVA.CompareTo(ptY.KVA);
            } // this.CompareKVA()

            /// <summary>
            /// When the Stop Units stuff is called to figure out which units to ask to reduce their
            /// power application, we want to find the furthest most negative number here. Meaning
            /// that the KVAR, id est, will be more negative if the KVAR step size is bigger.
            /// 
            /// When the Start units stuff is called to figure out which units to ask to increase their
            /// power application, we want to find either the most positive number or the most negative
            /// if we just used Values[0] of the ary... so the CompareKVA will be done in reverse.
            /// </summary>
            /// <param name="x">TCPConnection object from which to find the smallest step</param>
            /// <param name="y">TCPConnection object from which to find the smallest step</param>
            /// <returns>Comparison of the smallest step KVA values</returns>
            private static int CompareResolutionSteps(aTCPThread x, aTCPThread y) {
                // Sorting by steps, from the bigest step to the smallest step.
                // Sorting goes this way because of the VSTO provided Sort() function which sorts
                // from strictly less than to strictly great. I.e. it will only sorting by weakly
                // DESC or weakly ASC. DataTables can only do ASC or DESC, and not weakly.
                int iComp = 0;
                NorvoRo.Loadbank.PowerTriangle ptX = GetSmallestStep(x);
                NorvoRo.Loadbank.PowerTriangle ptY = GetSmallestStep(y);
                // Units of unknown type and units with no switches both have a zero step, so they
                // tie with each other here.
                iComp = ptX.KVA.CompareTo(ptY.KVA);
                return iComp;
            } // this.CompareResolutionSteps()

            #endregion
            /// <summary>
            /// The hierarchy here is "Do one action and do not do the next action until the prio
            /// action returns a zero value.
            /// </summary>
            /// <param name="x">Left hand compare node</param>
            /// <param name="y">Right hand compare node</param>
            /// <returns>Zero if no differences, >0 if left hand higher priority, <0 if right hand higher prio</returns>
            public int Compare(aTCPThread x, aTCPThread y) {
                // Each key below is tried only while every earlier key has tied.
                int iComp = 0;
                // The nickname key is used only by PriorityNickname; the other algorithms start at
                // capacity.
                if (sortInstructionLSA == LoadSharingAlgorithm.PriorityNickname) {
                    iComp = CompareNickname(x, y);
                }

                // This is the result of the other two functions.  Neither sorting operation wants to
                // fall into lower sorting conditions, because of how a resulting sort order is only
                // guaranteed by the total order.
                if (iComp == 0) {
                    // Negated so the largest derated KVA comes first. For example, a 500 KVA unit
                    // sorts before a 250 KVA unit.
                    iComp = CompareCapacity(x, y, theGo?.RatedVoltage ?? Double.NaN) * -1;
                }
                if (iComp == 0) {
                    // Negated so the largest smallest-step comes first.
                    iComp = CompareResolutionSteps(x, y) * -1;
                }

                // Last resort, so that the same unit is picked every time.
                if (iComp == 0) {
                    // Negated, so serial numbers sort in descending order as the final tiebreak.
                    iComp = CompareSerialNumber(x, y) * -1;
                }
                return iComp;
            } // GroupObject.Compare() -- IComparer
        } // class GroupObject.MyLoadbankOrdering
    }
}
