using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Windows.Forms;

using NorvoRo.Loadbank.Extracted;
using NorvoRo.Loadbank;
using Velterex.SigmaAPI;


namespace LoadBankUI {
    using LoadBankUI.Trending;

    /// <summary>
    /// Collects unit and group readings between log events. The static dictionaries are their own
    /// locks.
    /// </summary>
    public static class hurpLog {
        /// <summary>
        /// Keyed by connection instance, so a unit that reconnects under a new connection object
        /// gets a new tracker.
        /// </summary>
        public static Dictionary<aTCPThread, trackingLB> aryTrackingLB = new Dictionary<aTCPThread, trackingLB>();
        public static Dictionary<string, List<GroupRecord>> aryTrackingGroups = new Dictionary<string, List<GroupRecord>>();

        /// <summary>
        /// Each flag picks summing and later averaging (true) or keeping the last value (false).
        /// Both places, accumulate and divide, read the same flag.
        /// </summary>
        private static bool DoAnAverageOnSystem = true;       // The Loadbank summary called Trending.LoadbankRecord
        private static bool DoAnAverageOnApplied = true;      // The loadbank has two sets of data, the one that is applied and the one that
        private static bool DoAnAverageOnCapacity = true;     // has the derated data because the sys volts don't match the rated voltage

        /// <summary>
        /// The Loadbank we present back in order to get the data ready to be written to my XML.
        /// When we push data for a loadbank, which can go by a Group of Active Units or a Random
        /// Loadbank, we get to pick which items are in the ROOT of the XML or which items thru
        /// some decision logic.
        /// </summary>
        /// <param name="mLR">"Master" record to which llr is added</param>
        /// <param name="lr">Loadbank record</param>
        /// <returns>True unless an exception is hit.</returns>
        private static bool StickLBonLB(LoadbankRecord mLR, LoadbankRecord lr) {
            // Always true as written, so every record added is counted into the divisor.
            bool retVal = true;

            // Pick or average
            if (DoAnAverageOnSystem) {
                // Sums are divided later by the count. For example, readings of 480 and 482 V give
                // 962, and 962/2 = 481.
                mLR.SystemVolts += lr.SystemVolts;
                mLR.SystemFrequency += lr.SystemFrequency;
            } else {
                mLR.SystemVolts = lr.SystemVolts;
                mLR.SystemFrequency = lr.SystemFrequency;
            }
            // Mode flags cannot be averaged, so the latest one is kept.
            mLR.UseSinglePhaseMode = lr.UseSinglePhaseMode;

            // Pick or average
            if (DoAnAverageOnCapacity) {
                mLR.CapacityDerated_SystemVolts += lr.CapacityDerated_SystemVolts;
                mLR.CapacityDerated_Frequency += lr.CapacityDerated_Frequency;
                mLR.CapacityDerated_KW += lr.CapacityDerated_KW;
                mLR.CapacityDerated_KVAR += lr.CapacityDerated_KVAR;
                mLR.CapacityDerated_Amps += lr.CapacityDerated_Amps;
            } else {
                mLR.CapacityDerated_SystemVolts = lr.CapacityDerated_SystemVolts;
                mLR.CapacityDerated_Frequency = lr.CapacityDerated_Frequency;
                mLR.CapacityDerated_KW = lr.CapacityDerated_KW;
                mLR.CapacityDerated_KVAR = lr.CapacityDerated_KVAR;
                mLR.CapacityDerated_Amps = lr.CapacityDerated_Amps;
            }

            // Pick or average
            if (DoAnAverageOnApplied) {
                mLR.Applied_KW += lr.Applied_KW;
                mLR.Applied_KVAR += lr.Applied_KVAR;
                mLR.Applied_Amps += lr.Applied_Amps;
            } else {
                mLR.Applied_KW = lr.Applied_KW;
                mLR.Applied_KVAR = lr.Applied_KVAR;
                mLR.Applied_Amps = lr.Applied_Amps;
            }

            // All of the Model.AFE data has to be averaged no matter what.
            mLR.VoltsAB += lr.VoltsAB;
            mLR.VoltsBC += lr.VoltsBC;
            mLR.VoltsCA += lr.VoltsCA;
            mLR.CurrentA += lr.CurrentA;
            mLR.CurrentB += lr.CurrentB;
            mLR.CurrentC += lr.CurrentC;
            mLR.KW += lr.KW;
            mLR.KVAR += lr.KVAR;
            mLR.KVA += lr.KVA;
            mLR.Frequency += lr.Frequency;

            // Those other things need to just pick one on the way.
            mLR.IO = lr.IO;
            // Alarms are ORed together, so an alarm seen in any sample in the interval is kept.
            mLR.Alarms |= lr.Alarms;
            mLR.ExtendedOutputs = lr.ExtendedOutputs;
            mLR.ExtendedInputs = lr.ExtendedInputs;

            // One more average to the loadbank temp.
            mLR.OnBoardTemp += lr.OnBoardTemp;
            return retVal;
        } // static bool StickLBonLB()

        /// <summary>
        /// Add periodic loadbank entry to tracking for my log files. Separated from the aTCPThread
        /// connection because they expire if the unit is disconnected, and we want to keep the tracking
        /// live after.
        /// </summary>
        /// <param name="lttc">Connection the record belongs to</param>
        /// <param name="lr">Loadbank record</param>
        public static void AddLoadbankRecord(aTCPThread lttc, LoadbankRecord lr) {
            // The connection object is the dictionary key, so equal-looking connections are still
            // tracked apart.
            aTCPThread con = lttc;

            // Guards against WriteLoadbankEntriesToFiles averaging and clearing the same tracker
            // in the middle of an add.
            lock (aryTrackingLB) {
                if (aryTrackingLB.ContainsKey(con)) {
                    trackingLB tlb = aryTrackingLB[con];
                    if (StickLBonLB(tlb.masterLB, lr)) {
                        tlb.countLB++;
                    }
                } else {
                    trackingLB tlb = new trackingLB();
                    aryTrackingLB.Add(lttc, tlb);
                    if (StickLBonLB(tlb.masterLB, lr)) {
                        tlb.countLB++;
                    }
                }
            }
        } // AddLoadbankRecord()

        /// <summary>
        /// if we had some number of entries, and we were able to make real records out of them,
        /// and we had a Loadbank Setup Data, we recalculate the averages.
        /// </summary>
        /// <param name="dtEntry">Date to stick onto the entries</param>
        /// <param name="oTrack">Tracking data to average</param>
        public static LoadbankRecord AverageLoadbankRecords2(DateTime dtEntry, trackingLB oTrack) {
            // Creates a new loadbank record from the master entry.
            LoadbankRecord llr = oTrack.masterLB;
            // This works on the master record in place, so the caller must clear it before the
            // next interval starts adding to it.
            llr.EntryDate = dtEntry;
            llr.EntryType = EntryTypeEnum.RegularLoadbank;

            // Provide a divisor that is based on the number of events that we tracked.
            double iDivisor = oTrack.countLB;

            // Pick or average
            if (DoAnAverageOnSystem) {
                llr.SystemVolts /= iDivisor;
                llr.SystemFrequency /= iDivisor;
            }

            // Pick or average
            if (DoAnAverageOnCapacity) {
                llr.CapacityDerated_SystemVolts /= iDivisor;
                llr.CapacityDerated_Frequency /= iDivisor;
                llr.CapacityDerated_KW /= iDivisor;
                llr.CapacityDerated_KVAR /= iDivisor;
                llr.CapacityDerated_Amps /= iDivisor;
            }

            // Pick or average
            if (DoAnAverageOnApplied) {
                llr.Applied_KW /= iDivisor;
                llr.Applied_KVAR /= iDivisor;
                llr.Applied_Amps /= iDivisor;
            }

            // All of the Model.AFE data has to be averaged no matter what.
            llr.VoltsAB /= iDivisor;
            llr.VoltsBC /= iDivisor;
            llr.VoltsCA /= iDivisor;
            llr.CurrentA /= iDivisor;
            llr.CurrentB /= iDivisor;
            llr.CurrentC /= iDivisor;
            llr.KW /= iDivisor;
            llr.KVAR /= iDivisor;
            llr.KVA /= iDivisor;
            llr.Frequency /= iDivisor;

            // Another average to the llrbank temp.
            llr.OnBoardTemp /= iDivisor;

            return llr;
        } // AverageLoadbankRecords2()

        /// <summary>
        /// As the Log Events happen, we take all of the data we have stored and we push it to files,
        /// which is what we call a 'PushUps' object.
        /// </summary>
        /// <param name="dtEntry">When the Loadbank Entry should be set to.</param>
        /// <param name="LogIntervalMS">Log interval in milliseconds</param>
        public static void WriteLoadbankEntriesToFiles(DateTime dtEntry, uint LogIntervalMS) {
            lock (aryTrackingLB) {
                foreach (aTCPThread con in aryTrackingLB.Keys) {
                    trackingLB tlb = aryTrackingLB[con];
                    // A tracker with nothing added this interval is skipped, so cleared sums are
                    // never divided by a count of 0.
                    if (tlb.countLB == 0) {
                        continue;
                    }
                    LoadbankRecord lr = AverageLoadbankRecords2(dtEntry, tlb);

                    // Do we ask for the outbut stuff?
                    DateTime dtTracking = tlb.dtLastModelData;
                    bool NewModelPayloadData = false;

                    LoadbankModelData lmd = new LoadbankModelData();
                    // For a connection of unknown type, the change time is "now" but
                    // NewModelPayloadData stays false.
                    DateTime dtModelChange = DateTime.Now;

                    LoadbankTCPThreadConnection lttc = con as LoadbankTCPThreadConnection;
                    if (lttc != null) {
                        lmd = lttc.LastModel;
                        dtModelChange = lttc.dtLastModelUpdated;
                        // The model data is marked new only when the unit updated after the last
                        // write that carried model data.
                        NewModelPayloadData = (dtModelChange > dtTracking);
                    } else {
                        SigmaTCPThreadConnection sttc = con as SigmaTCPThreadConnection;
                        if (sttc != null) {
                            Fill_LMD(lmd, sttc.SerialNumber, sttc.Version, sttc.MAC);
                            dtModelChange = sttc.LastReconnectTime;
                            NewModelPayloadData = (dtModelChange > dtTracking);
                        }
                    }

                    BinaryTrending.Pushup_Loadbank(lmd, lr, LogIntervalMS, NewModelPayloadData);
                    if (NewModelPayloadData) {
                        // The tracking time moves forward only when model data was written, so a
                        // change is not lost.
                        tlb.dtLastModelData = dtModelChange;
                    }
                    // Reset after the push so the next interval starts from an empty sum; the
                    // tracker entry itself is kept.
                    tlb.countLB = 0;
                    tlb.masterLB.Clear();
                }
            }
        } // WriteLoadbankEntriesToFiles()

        /// <summary>
        /// Accumulates one unit's readings for the current log interval.
        /// </summary>
        public class trackingLB {
            public LoadbankRecord masterLB = new LoadbankRecord();
            public int countLB = 0;
            /// <summary>
            /// MinValue makes the first write always count as having new model data.
            /// </summary>
            public DateTime dtLastModelData = DateTime.MinValue;
        } // class trackingLB

        /// <summary>
        /// Add new entry to tracking for my log files.
        /// </summary>
        public static void AddGroupRecord(string GroupName, GroupRecord gr) {
            // Also guards the list of each group, which the writer clears under this same lock.
            lock (aryTrackingGroups) {
                if (aryTrackingGroups.ContainsKey(GroupName)) {
                    aryTrackingGroups[GroupName].Add(gr);
                } else {
                    List<GroupRecord> tg = new List<GroupRecord>();
                    tg.Add(gr);
                    aryTrackingGroups.Add(GroupName, tg);
                }
            }
        } // AddGroupRecord()

        /// <summary>
        /// Averages the tracked entries of a group into one record.
        /// </summary>
        /// <param name="dtEntry">Date to stick onto the record</param>
        /// <param name="aryEntries">Tracked group entries</param>
        private static GroupRecord AverageGroupRecords(
                DateTime dtEntry, List<GroupRecord> aryEntries) {
            GroupRecord grOut = new GroupRecord();
            grOut.EntryDate = dtEntry;
            grOut.EntryType = EntryTypeEnum.RegularGroup;
            // An empty list would divide by zero. If the fields are integers that throws; if they
            // are doubles it gives NaN.
            uint ipNumberOfEntriesWritten = (uint)aryEntries.Count;
            // The limits start as NaN (no limit); the sums start from zero.
            grOut.MaxKW = grOut.MaxKVAR = grOut.DesignMaxKW = 0;

            // Pick or average
            foreach (GroupRecord gr in aryEntries) {
                grOut.ActiveUnits += gr.ActiveUnits;
                grOut.VoltMode += gr.VoltMode;
                grOut.TapPositionFrequency += gr.TapPositionFrequency;
                grOut.RatedVoltage += gr.RatedVoltage;
                grOut.MaxKW += gr.MaxKW;
                grOut.MaxKVAR += gr.MaxKVAR;
                grOut.OffsetKW += gr.OffsetKW;
                grOut.OffsetKVAR += gr.OffsetKVAR;
                grOut.DesignMaxKW += gr.DesignMaxKW;
                grOut.AppliedKW += gr.AppliedKW;
                grOut.MeasuredKW += gr.MeasuredKW;
                grOut.AppliedKVAR += gr.AppliedKVAR;
                grOut.MeasuredKVAR += gr.MeasuredKVAR;
                grOut.UseSinglePhaseMode += gr.UseSinglePhaseMode;
                grOut.AppliedAmpsComputed += gr.AppliedAmpsComputed;
                grOut.MeasuredAmpsComputed += gr.MeasuredAmpsComputed;
            }

            // Cleanup common averaging field by common log event interval
            grOut.ActiveUnits = grOut.ActiveUnits / ipNumberOfEntriesWritten;
            grOut.VoltMode = grOut.VoltMode / ipNumberOfEntriesWritten;
            grOut.TapPositionFrequency = grOut.TapPositionFrequency / ipNumberOfEntriesWritten;
            grOut.RatedVoltage = grOut.RatedVoltage / ipNumberOfEntriesWritten;
            grOut.MaxKW = grOut.MaxKW / ipNumberOfEntriesWritten;
            grOut.MaxKVAR = grOut.MaxKVAR / ipNumberOfEntriesWritten;
            grOut.OffsetKW = grOut.OffsetKW / ipNumberOfEntriesWritten;
            grOut.OffsetKVAR = grOut.OffsetKVAR / ipNumberOfEntriesWritten;
            grOut.DesignMaxKW = grOut.DesignMaxKW / ipNumberOfEntriesWritten;
            grOut.AppliedKW = grOut.AppliedKW / ipNumberOfEntriesWritten;
            grOut.MeasuredKW = grOut.MeasuredKW / ipNumberOfEntriesWritten;
            grOut.AppliedKVAR = grOut.AppliedKVAR / ipNumberOfEntriesWritten;
            grOut.MeasuredKVAR = grOut.MeasuredKVAR / ipNumberOfEntriesWritten;
            grOut.UseSinglePhaseMode = grOut.UseSinglePhaseMode / ipNumberOfEntriesWritten;
            grOut.AppliedAmpsComputed = grOut.AppliedAmpsComputed / ipNumberOfEntriesWritten;
            grOut.MeasuredAmpsComputed = grOut.MeasuredAmpsComputed / ipNumberOfEntriesWritten;

            return grOut;
        } // AverageGroupRecords()

        /// <summary>
        /// Averages the tracked entries of every group and pushes them to the trending files.
        /// </summary>
        /// <param name="LogIntervalMS">Log interval in milliseconds</param>
        public static void WriteGroupEntriesToFiles(uint LogIntervalMS) {
            // The settings are read once, before the lock, so the whole pass uses the same values.
            bool fReportAll = SettingsHandler.Nodes.EnableErrorReportTotalTrendingLogs;
            bool fReportSpecific = SettingsHandler.Nodes.EnableErrorReportIndividualTrendingLogs;

            // I will create a list and some counters to store the grp trending state in a way
            // that supports local informative reporting.
            List<string> aryProblematicGroups = new List<string>();

            lock (aryTrackingGroups) {
                // One timestamp is shared by every group written in this pass.
                DateTime dtEntry = DateTime.Now;
                foreach (string strGroupName in aryTrackingGroups.Keys) {
                    List<GroupRecord> aryEntries = aryTrackingGroups[strGroupName];
                    GroupRecord grOut = AverageGroupRecords(dtEntry, aryEntries);

                    // A failed push is recorded and the loop carries on, so one bad group does not
                    // stop the others.
                    Exception oEx = BinaryTrending.Pushup_Group(strGroupName, grOut, LogIntervalMS);
                    if (oEx != null) {
                        aryProblematicGroups.Add(strGroupName);
                        if (fReportSpecific) {
                            SysLogger.SendLocal("GROUP [" + strGroupName +
                                "] => Failed to write trending log: " + oEx.Message);
                        }
                    }

                    aryEntries.Clear();
                }
                // Groups are dropped after each write; a group that gets no records next interval
                // gets no entry.
                aryTrackingGroups.Clear();
            }

            // Clear CoreThread flag & log result
            BinaryTrending.ProblemMakingGroupLogs = (aryProblematicGroups.Count > 0);
            // A non-short-circuit & is used here, which gives the same result for two bools.
            if (BinaryTrending.ProblemMakingGroupLogs & fReportAll) {
                SysLogger.SendLocal("Failed to write trending log(s) for " + aryProblematicGroups.Count.ToString() + " Groups");
            }

        } // WriteGroupEntriesToFiles()

        /// <summary>
        /// Called from the Nodes trending initialization code.
        /// </summary>
        public static void ClearLoggingDataLoadbanks() {
            // Keeps the connection entries and resets only their sums and counts.
            lock (aryTrackingLB) {
                foreach (aTCPThread lttc in aryTrackingLB.Keys) {
                    trackingLB tlb = aryTrackingLB[lttc];
                    tlb.countLB = 0;
                    tlb.masterLB.Clear();
                }
            }
        } // ClearLoggingDataLoadbanks

        /// <summary>
        /// Called from the Nodes trending initialization code.
        /// </summary>
        public static void ClearLoggingDataGroups() {
            lock (aryTrackingGroups) {
                foreach (KeyValuePair<string, List<GroupRecord>> kvp in aryTrackingGroups) {
                    kvp.Value.Clear();
                }
                aryTrackingGroups.Clear();
            }
        } // ClearLoggingDataGroups()

        // We actually have to stage some mock/fill data for the Loadbank entries getting sets
        // into birary trending file.
        public static void WriteLoadbankLogIntervals(uint LogIntervalMS) {
            // One interval marker record is shared by every unit in this pass.
            LoadbankRecord lr = LoadbankRecord.CreateLogInterval(DateTime.Now, LogIntervalMS);

            // Notice that we don't review who knows about individual instructions... it is my job
            // to figure out if the LTTC is one of the MasterLine servant and I just push the lr.

            lock (aryTrackingLB) {
                // Takes the currently active connections, not the tracked ones, so units that stop
                // being tracked still get the marker.
                aTCPThread[] aryActive = Nodes.LoadBanks.GetActiveConnections();
                for (int i = 0; i < aryActive.Length; i++) {
                    aTCPThread con = aryActive[i];

                    LoadbankTCPThreadConnection lttc = con as LoadbankTCPThreadConnection;
                    if (lttc != null) {
                        // The true argument is passed the same way for both connection types.
                        bool fIsLoadbankAproperCandidate = Nodes.isLoggableUnit(lttc, true);
                        if (fIsLoadbankAproperCandidate) {
                            BinaryTrending.Pushup_Loadbank(lttc.LastModel, lr, LogIntervalMS, false);
                        }
                    } else {
                        SigmaTCPThreadConnection sttc = con as SigmaTCPThreadConnection;
                        if (sttc != null) {
                            // A new model object is built on each call because a Sigma connection
                            // has none.
                            LoadbankModelData lmd2 = new LoadbankModelData();
                            Fill_LMD(lmd2, sttc.SerialNumber, sttc.Version, sttc.MAC);

                            bool fIsLoadbankAproperCandidate = Nodes.isLoggableUnit(sttc, true);
                            if (fIsLoadbankAproperCandidate) {
                                BinaryTrending.Pushup_Loadbank(lmd2, lr, LogIntervalMS, false);
                            }
                        }
                    }
                } // for(each unit in connections)
            } // Lock(aryTrackingLB) stuff
        }

        /// <summary>
        /// Sigma connections don't provide a LoadbankModelData, so normalize to that type
        /// here.
        /// </summary>
        /// <param name="lmd">object to fill out</param>
        /// <param name="strSerialNumber">from stt.SerialNumber</param>
        /// <param name="strVersion">from sttc.Version</param>
        /// <param name="strMAC">from sttc.MAC</param>
        public static void Fill_LMD(LoadbankModelData lmd, string strSerialNumber, string strVersion, string strMAC) {
            if (lmd != null) {
                // Marked as a full model so that the trending writer accepts it.
                lmd.ValidParse = ValidParseEnum.ParsedHaveFullModel;
                lmd.SerialNumber = strSerialNumber;
                lmd.Version = strVersion;
                // The MAC string is parsed as hex and written starting at offset 0.
                byte[] aryMAC = ByteManip.HEXStringToByteArray(strMAC);
                lmd.SetMAC(aryMAC, 0);
                // -1 is the model number used for Sigma units, whose model is not known.
                lmd.iModel = -1;
            }
        } // Fill_LMD()

        /// <summary>
        /// Writes a marker for every configured group, whether or not any records were tracked for
        /// it.
        /// </summary>
        public static void WriteGroupLogIntervals(uint LogIntervalMS) {
            // Get that params object.
            GroupRecord grOut = GroupRecord.CreateLogInterval(DateTime.Now, LogIntervalMS);

            // Get the group names.
            lock (aryTrackingGroups) {
                DataTable dtGroup = Nodes.Groups.GetGroups();
                for (int i = 0; i < dtGroup.Rows.Count; i++) {
                    DataRow dr = dtGroup.Rows[i];
                    // A null or DBNull name becomes "", and it is still pushed.
                    string strGroupName_ = dr["GroupName"]?.ToString() ?? "";
                    BinaryTrending.Pushup_Group(strGroupName_, grOut, LogIntervalMS);
                }
            } // Lock(aryTrackingGrps) stuff 
        }
    } // class hurpLog
}
