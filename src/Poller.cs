/*
 * Turns each polled connection into a hand-built JSON object and provides filters and an emergency
 * stop over the poller table. PollerRowToJSON writes shared fields from the row, then branches on
 * the connection type: a LoadbankTCPThreadConnection contributes model, payload, extended IO,
 * capacity, applied power and sensor data, and a Sigma connection contributes its readings and
 * watt steps, with fixed values where it has no equivalent. Group settings from Groups supply the
 * derating voltage and the single-phase flag for both branches. The list methods scan the table
 * for connected real load banks or emulators, and RunESTOPOnEveryone sends a kill state to every
 * connection under the poller lock, repeating it for those busy setting load.
 */
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Poller
        {
            /// <summary>
            /// Writes one sensor config. SimpleArray gives a seven-element array in which every
            /// value, the four range and alarm numbers included, is a quoted string; otherwise an
            /// object with quoted type strings, bare numbers, and _sensoridx_ only when SensorIDX
            /// is given. A null builder or config writes nothing at all.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, LoadbankSensorConfigItem SCI, int? SensorIDX = null, bool SimpleArray = false)
            {
                if (sbJSON != null && SCI != null)
                {
                    if (SimpleArray)
                    {
                        sbJSON.Append("[");
                        sbJSON.AppendFormat("\"{0}\"", SCI.pertype);
                        sbJSON.AppendFormat(", \"{0}\"", SCI.sensortype);
                        sbJSON.AppendFormat(", \"{0}\"", SCI.safety);
                        sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.RangeLow));
                        sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.RangeHigh));
                        sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.AlarmLow));
                        sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.AlarmHigh));
                        sbJSON.Append("]");
                    }
                    else
                    {
                        sbJSON.Append("{");
                        sbJSON.AppendFormat("\"pertype\":\"{0}\"", SCI.pertype);
                        sbJSON.AppendFormat(", \"sensortype\":\"{0}\"", SCI.sensortype);
                        sbJSON.AppendFormat(", \"safety\":\"{0}\"", SCI.safety);
                        sbJSON.AppendFormat(", \"RangeLow\":{0}", D2J(SCI.RangeLow));
                        sbJSON.AppendFormat(", \"RangeHigh\":{0}", D2J(SCI.RangeHigh));
                        sbJSON.AppendFormat(", \"AlarmLow\":{0}", D2J(SCI.AlarmLow));
                        sbJSON.AppendFormat(", \"AlarmHigh\":{0}", D2J(SCI.AlarmHigh));
                        if (SensorIDX.HasValue)
                        {
                            sbJSON.AppendFormat(", \"_sensoridx_\":{0}", SensorIDX.Value);
                        }
                        sbJSON.Append("}");
                    }
                }
            }

            /// <summary>
            /// Writes an object with Status and a Values array; a separator goes before every
            /// element but the first, so an empty Values gives "Values":[].
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, LoadbankSensorValues SV)
            {
                if (sbJSON != null && SV != null)
                {
                    sbJSON.Append("{");

                    sbJSON.AppendFormat("\"Status\":{0}", SV.Status);

                    sbJSON.Append(", \"Values\":[");
                    for (int idx = 0; idx < SV.Values.Length; idx++)
                    {
                        if ((idx > 0))
                        {
                            sbJSON.Append(", ");
                        }

                        sbJSON.AppendFormat("{0:0.0}", D2J(SV.Values[idx]));
                    }
                    sbJSON.Append("]");

                    sbJSON.Append("}");
                }
            }

            /// <summary>
            /// Convert the row in poller data table into JSON, keyed on an object
            /// </summary>
            /// <param name="sbJSON"></param>
            /// <param name="dr"></param>
            public static void PollerRowToJSON(StringBuilder sbJSON, DataRow dr)
            {
                // The row's Obj is used as an aTCPThread, and the group and detail objects looked
                // up for it are read directly, so the row must hold a live connection.
                if (sbJSON != null && dr != null)
                {
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    aTCPThread TCPThread = dr["Obj"] as aTCPThread;
                    // DBNull.ToString() yields an empty string, so an empty cell also becomes "".
                    string Group = dr["Group"]?.ToString() ?? "";
                    string Nickname = dr["Nickname"]?.ToString() ?? "";

                    Groups.GroupObject go = Groups.GetGroupInfoFromLoadbank(TCPThread);
                    LoadbankDetails.DetailObject lb_detail = LoadbankDetails.GetObjectFromConnection(TCPThread);

                    // This will allow the UI to ignore the 2nd phase in the emulator
                    bool UseSinglePhase = go.UseSinglePhaseMode;
                    uint uintofIP = BitConverter.ToUInt32(TCPThread.TheIPAddress.GetAddressBytes(), 0);

                    // Only the fields up to Nickname are shared; a row whose object is neither
                    // connection type still gets a closed object holding just these five.
                    sbJSON.AppendLine("{");

                    sbJSON.AppendFormat("\"IPAddress\":\"{0}\"", TCPThread.IPAddressString).AppendLine();
                    sbJSON.AppendFormat(", \"uIPAddress\":{0}", uintofIP).AppendLine();
                    sbJSON.AppendFormat(", \"SocketConnected\":\"{0}\"", TCPThread.SocketConnected).AppendLine();
                    sbJSON.AppendFormat(", \"Group\":\"{0}\"", Group).AppendLine();
                    sbJSON.AppendFormat(", \"Nickname\":\"{0}\"", Nickname).AppendLine();

                    // Left as a natrually sorted series of elements for sake of humanity
                    LoadbankTCPThreadConnection lbTCPThread = TCPThread as LoadbankTCPThreadConnection;
                    if (lbTCPThread != null)
                    {
                        // Payload, model and config fall back to fresh empty objects when nothing
                        // has been received yet; the hardware config is used as it is.
                        LoadbankPayloadData lpd = lbTCPThread?.LastPayload ?? new LoadbankPayloadData();
                        LoadbankModelData lmd = lbTCPThread?.LastModel ?? new LoadbankModelData();
                        aHardwareConfig lhd = lbTCPThread.LastHardwareConfig;
                        LoadbankConfig lcfg = lbTCPThread?.LastConfig ?? new LoadbankConfig();

                        bool[] arySwitchEnables = lbTCPThread.arySwitchEnables;
                        DateTime LastPayloadResponse = lbTCPThread.LastPayloadResponse;
                        string ModelName = lhd.Name;
                        DateTime dtReconnected = lbTCPThread.LastReconnectTime;
                        int nTapPosition = lb_detail.TapPositionOrVM;

                        // cache the stored value and use that if Hardware config says stored tap position does not come from NVRAM
                        int nStoredTapPosition = lb_detail.UIStoredTapPosition;

                        // Hardware configs that provide an immediate way to determine TapPosition will do so
                        // Otherwise, changes made on the UI before they are flushed/read back will be used because TapPosition
                        // comes from nvram
                        if (lhd.TapPositionComesFrom == ValueComesFrom.NVRAM)
                        {
                            // For example, the device reports 3 while the UI stored 5: 5 is used
                            // here and for every power value computed below.
                            if (nTapPosition != nStoredTapPosition) nTapPosition = nStoredTapPosition;
                        }

                        sbJSON.AppendFormat(", \"ConnectionType\":\"iLB\"", "").AppendLine();
                        sbJSON.AppendFormat(", \"MAC\":\"{0}\"", lmd.MAC).AppendLine();
                        sbJSON.AppendFormat(", \"BoardGeneration\":\"{0}\"", lmd.BoardGenerationString).AppendLine();
                        sbJSON.AppendFormat(", \"Model\":\"{0}\"", ModelName).AppendLine();
                        sbJSON.AppendFormat(", \"iModel\":{0}", lmd.iModel).AppendLine();
                        sbJSON.AppendFormat(", \"HWConfig\":\"{0}\"", lhd.HWConfig).AppendLine();
                        sbJSON.AppendFormat(", \"SerialNumber\":\"{0}\"", lmd.SerialNumber).AppendLine();
                        sbJSON.AppendFormat(", \"Version\":\"{0}\"", lmd.Version).AppendLine();
                        // Milliseconds since 1970-01-01 taken straight from the DateTime ticks
                        // with no time-zone conversion; a response at 1970-01-01 00:00:01 gives
                        // 1000. LastResponse carries the same moment as text.
                        ulong tsLR = (ulong)LastPayloadResponse.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
                        sbJSON.AppendFormat(", \"LastResponse\":\"{0:yyyy-MM-dd HH:mm:ss}\"", LastPayloadResponse).AppendLine();
                        sbJSON.AppendFormat(", \"iLastResponse\":{0}", tsLR).AppendLine();
                        TimeSpan ts = DateTime.Now - dtReconnected;
                        // The int cast truncates, so 90.9 seconds is reported as 90.
                        sbJSON.AppendFormat(", \"SecondsSinceConnectionChange\":{0}", (int)ts.TotalSeconds).AppendLine();
                        sbJSON.AppendFormat(", \"TotalReconnectCount\":{0}", lbTCPThread.TotalReconnectCount).AppendLine();
                        sbJSON.AppendFormat(", \"FailedConnectionAttempts\":{0}", lbTCPThread.FailedConnectionAttempts).AppendLine();
                        sbJSON.AppendFormat(", \"MessagesWaiting\":{0}", lbTCPThread.MessagesWaiting).AppendLine();
                        sbJSON.AppendFormat(", \"TriggerTimeoutCount\":{0}", lbTCPThread.TriggerTimeoutCount).AppendLine();
                        sbJSON.Append(", \"Payload\":");
                        ToJSON(sbJSON, lpd);
                        sbJSON.AppendLine();

                        // Extended IO Features
                        if (true)
                        {
                            // Model Specific Action Features
                            // Cheesy way to add o this JSON object since it'd be a pain to update the ToJSON routine
                            // that I need to wrap with [ ]
                            Array featureTypes = Enum.GetValues(typeof(aHardwareConfig.ModelSpecificActionEnum));
                            // Every enum value is checked but only features with a non-zero output
                            // mask are listed; bComma puts a separator before each listed item
                            // after the first, so a model with no such features yields [].
                            sbJSON.Append(", \"ModelSpecificAction\": ");
                            sbJSON.Append("[");
                            bool bComma = false;
                            foreach (aHardwareConfig.ModelSpecificActionEnum featureType in featureTypes)
                            {
                                uint mask = lhd.GetExtendedOutputsMaskForFeature(featureType);
                                if (mask != 0)
                                {
                                    if (bComma) sbJSON.Append(", ");

                                    sbJSON.Append("{");
                                    sbJSON.AppendFormat("\"Name\":\"{0}\", \"Mask\":{1}", featureType, mask);
                                    sbJSON.Append("}");

                                    bComma = true;
                                }
                            }
                            sbJSON.Append("]");
                            sbJSON.AppendLine();

                            // Model Specific Sense Features
                            // *ALREADY* JSON
                            string strModelSpecificSense = lhd.DecodeExtendedInputsToJSON();
                            // The string is inserted as raw JSON, so an empty result is replaced
                            // by an empty array to keep the document valid.
                            if (string.IsNullOrEmpty(strModelSpecificSense)) strModelSpecificSense = "[]";
                            sbJSON.Append(", \"ModelSpecificSense\": ");
                            sbJSON.Append(strModelSpecificSense);
                            sbJSON.AppendLine();

                        }


                        // Per-step power values for the chosen tap position, computed with no
                        // switch enables applied, unlike the capacity on the next line.
                        PowerTriangle[] lpStepsCx = lhd.GetTapPositionPowerValues(nTapPosition, null);
                        PowerTriangle pOperationalCxNominal = lhd.GetTapPositionCapacity(nTapPosition, arySwitchEnables);
                        // A group flagged isRealGroup sets the voltage used for derating and for
                        // the applied values; otherwise the capacity's own system voltage is used.
                        double GoldenVoltage = go.isRealGroup ? go.RatedVoltage : pOperationalCxNominal.SystemVolts;       // 480, or 380
                        PowerTriangle pOperationalCxDerated = pOperationalCxNominal.DerateValues(GoldenVoltage);
                        PowerTriangle pSet = lhd.GetPowerValuesFromIO(nTapPosition, lpd.IO, GoldenVoltage, arySwitchEnables);

                        sbJSON.Append(", \"Capacity\":");
                        // Nominal capacity is always written with the single-phase flag off, while
                        // the derated and applied values follow the group's UseSinglePhaseMode.
                        ToJSON(sbJSON, pOperationalCxNominal, false);
                        sbJSON.AppendLine();

                        sbJSON.Append(", \"CapacityDerated\":");
                        ToJSON(sbJSON, pOperationalCxDerated, UseSinglePhase);
                        sbJSON.AppendLine();

                        sbJSON.Append(", \"Applied\":");
                        ToJSON(sbJSON, pSet, UseSinglePhase);
                        sbJSON.AppendLine();

                        sbJSON.Append(", \"UserSwitchEnables\": [");
                        for (int i2 = 0; i2 < arySwitchEnables.Length; i2++)
                        {
                            if (i2 > 0) sbJSON.Append(", ");
                            // Each switch enable is written as 1 or 0, in the order of
                            // arySwitchEnables.
                            sbJSON.Append((arySwitchEnables[i2] ? 1 : 0));
                        }
                        sbJSON.AppendLine("]");

                        sbJSON.AppendFormat(", \"AmpLimit\": {0}", lcfg.AmpLimit).AppendLine();

                        sbJSON.Append(", \"CurrentSwitches\": [");
                        // The brackets around the step list are written here, around whatever
                        // ToJSON produces for the array.
                        ToJSON(sbJSON, lpStepsCx);
                        sbJSON.AppendLine("]");

                        sbJSON.Append(", \"SensorConfig\":");
                        ToJSON(sbJSON, lbTCPThread.LastSensorConfig);
                        sbJSON.AppendLine();

                        sbJSON.Append(", \"SensorValues\":");
                        ToJSON(sbJSON, lbTCPThread.LastSensorValues);
                        sbJSON.AppendLine();
                    }
                    else
                    {
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        Velterex.SigmaAPI.SigmaTCPThreadConnection sigTCPThread = TCPThread as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                        if (sigTCPThread != null)
                        {

                            const bool bSnapToActiveWattStep = true;

                            Velterex.SigmaAPI.SigmaReadings rdgs = sigTCPThread.LastPayload;
                            DateTime LastPayloadResponse = sigTCPThread.LastPayloadResponse;
                            string ModelName = sigTCPThread.ModelName;
                            DateTime dtReconnected = sigTCPThread.LastReconnectTime;
                            // Sigma connections have no tap position, so 0 is used and later
                            // reported as AmpLimit.
                            int nTapPosition = 0;

                            // Fields a Sigma unit lacks get fixed values: iModel -1, HWConfig
                            // Invalid, and zero message and timeout counts, keeping the same keys
                            // as the load bank branch.
                            sbJSON.AppendFormat(", \"ConnectionType\":\"SigmaG\"", "").AppendLine();
                            sbJSON.AppendFormat(", \"MAC\":\"{0}\"", sigTCPThread.MAC).AppendLine();
                            sbJSON.AppendFormat(", \"BoardGeneration\":\"{0}\"", "SigmaG").AppendLine();
                            sbJSON.AppendFormat(", \"Model\":\"{0}\"", ModelName).AppendLine();
                            sbJSON.AppendFormat(", \"iModel\":{0}", -1).AppendLine();
                            sbJSON.AppendFormat(", \"HWConfig\":\"{0}\"", SupportedHWConfigs.Invalid).AppendLine();
                            sbJSON.AppendFormat(", \"SerialNumber\":\"{0}\"", sigTCPThread.SerialNumber).AppendLine();
                            sbJSON.AppendFormat(", \"Version\":\"{0}\"", sigTCPThread.Version).AppendLine();
                            ulong tsLR = (ulong)LastPayloadResponse.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
                            sbJSON.AppendFormat(", \"LastResponse\":\"{0:yyyy-MM-dd HH:mm:ss}\"", LastPayloadResponse).AppendLine();
                            sbJSON.AppendFormat(", \"iLastResponse\":{0}", tsLR).AppendLine();
                            TimeSpan ts = DateTime.Now - dtReconnected;
                            sbJSON.AppendFormat(", \"SecondsSinceConnectionChange\":{0}", (int)ts.TotalSeconds).AppendLine();
                            sbJSON.AppendFormat(", \"TotalReconnectCount\":{0}", sigTCPThread.TotalReconnectCount).AppendLine();
                            sbJSON.AppendFormat(", \"FailedConnectionAttempts\":{0}", sigTCPThread.FailedConnectionAttempts).AppendLine();
                            sbJSON.AppendFormat(", \"MessagesWaiting\":{0}", 0).AppendLine();
                            sbJSON.AppendFormat(", \"TriggerTimeoutCount\":{0}", 0).AppendLine();
                            sbJSON.Append(", \"Payload\":");
                            ToJSON(sbJSON, rdgs);
                            sbJSON.AppendLine();

                            PowerTriangle[] lpStepsCx = sigTCPThread.ProduceWattSteps();
                            PowerTriangle pOperationalCxNominal = sigTCPThread.ProduceOperatingCapacity();
                            double GoldenVoltage = go.isRealGroup ? go.RatedVoltage : pOperationalCxNominal.SystemVolts;       // 480, or 380
                            PowerTriangle pOperationalCxDerated = pOperationalCxNominal.DerateValues(GoldenVoltage);
                            PowerTriangle pSet = sigTCPThread.ProduceApplied(GoldenVoltage);

                            sbJSON.Append(", \"Capacity\":");
                            ToJSON(sbJSON, pOperationalCxNominal, false);
                            sbJSON.AppendLine();

                            sbJSON.Append(", \"CapacityDerated\":");
                            ToJSON(sbJSON, pOperationalCxDerated, UseSinglePhase);
                            sbJSON.AppendLine();

                            sbJSON.Append(", \"Applied\":");
                            ToJSON(sbJSON, pSet, UseSinglePhase);
                            sbJSON.AppendLine();

                            sbJSON.Append(", \"UserSwitchEnables\": [");
                            // Every watt step is reported as enabled, one 1 per step, since no
                            // user enables exist for Sigma units.
                            for (int i2 = 0; i2 < lpStepsCx.Length; i2++)
                            {
                                if (i2 > 0) sbJSON.Append(", ");
                                sbJSON.Append("1");
                            }
                            sbJSON.AppendLine("]");

                            sbJSON.AppendFormat(", \"AmpLimit\": {0}", nTapPosition).AppendLine();

                            // As the flag is a constant true, CurrentSwitches always holds one
                            // triangle: the applied values when pSet.VA is above 0, otherwise the
                            // derated capacity; a VA of 0 or NaN takes the capacity branch.
                            if (bSnapToActiveWattStep)
                            {
                                if (!(pSet.VA > 0))
                                {
                                    lpStepsCx = new PowerTriangle[] { pOperationalCxDerated };
                                }
                                else
                                {
                                    lpStepsCx = new PowerTriangle[] { pSet };
                                }
                            }

                            sbJSON.Append(", \"CurrentSwitches\": [");
                            ToJSON(sbJSON, lpStepsCx);
                            sbJSON.AppendLine("]");
                        }

                    }
                    // Closes the object opened before the type branch, whichever branch ran.
                    sbJSON.Append("}");
                }
            }


            /// <summary>
            /// Gets a list of connections that are wsitch modules and connected
            /// </summary>
            /// <param name="SpecificGeneration"></param>
            /// <returns></returns>
            public static List<LoadbankTCPThreadConnection> GetListOfRealLoadBanks(BoardRevision? SpecificGeneration = null)
            {
                // Keeps only LoadbankTCPThreadConnection rows whose socket is connected and whose
                // model is not an emulator, so Sigma rows never appear. With SpecificGeneration
                // set the board generation must also match. Returns an empty list when none
                // qualify.
                List<LoadbankTCPThreadConnection> aryReturns = new List<LoadbankTCPThreadConnection>();
                DataTable dtPoller = GetPollerDataTable();

                for (int idx = 0; idx < dtPoller.Rows.Count; idx++)
                {
                    LoadbankTCPThreadConnection LBC = dtPoller.Rows[idx]["Obj"] as LoadbankTCPThreadConnection;
                    if (LBC != null && LBC.SocketConnected)
                    {
                        bool bc1 = ((!LBC.LastModel.isEmulator));
                        bool bc2 = true;
                        if (SpecificGeneration != null)
                        {
                            bc2 = (LBC.LastModel.TheBoardGeneration == SpecificGeneration.Value);
                        }
                        if (bc1 && bc2)
                        {
                            aryReturns.Add(LBC);
                        }
                    }
                }

                return aryReturns;
            }


            /// <summary>
            /// Returns a list of connections that are emulators and connected
            /// </summary>
            /// <param name="SpecificModel"></param>
            /// <returns></returns>
            public static List<LoadbankTCPThreadConnection> GetListOfEmulators(SupportedHWConfigs? SpecificModel = null)
            {
                // Mirror of GetListOfRealLoadBanks keeping only connected emulators; SpecificModel
                // is matched against iModel through the enum's integer value.
                List<LoadbankTCPThreadConnection> aryReturns = new List<LoadbankTCPThreadConnection>();
                DataTable dtPoller = GetPollerDataTable();

                for (int idx = 0; idx < dtPoller.Rows.Count; idx++)
                {
                    LoadbankTCPThreadConnection LBC = dtPoller.Rows[idx]["Obj"] as LoadbankTCPThreadConnection;
                    if (LBC != null && LBC.SocketConnected)
                    {
                        bool bc1 = ((LBC.LastModel.isEmulator));
                        bool bc2 = true;
                        if (SpecificModel != null)
                        {
                            bc2 = (LBC.LastModel.iModel == (int)SpecificModel.Value);
                        }
                        if (bc1 && bc2)
                        {
                            aryReturns.Add(LBC);
                        }
                    }
                }

                return aryReturns;
            }



            public static void RunESTOPOnEveryone()
            {
                // A zero delay is passed to every SetIOState call below.
                uint ioDelayMS = 0;
                AutoResetEvent wait = new AutoResetEvent(false);

                // The poller table lock is held for the whole stop, including the wait for busy
                // connections, so other work taking the same lock waits until every stop has been
                // sent.
                lock (lock_dtPoller)
                {
                    // Target IO state: KillLoad set, ResumeLoad cleared, every other bit 0.
                    uint newState = 0;
                    newState = newState.SetBitState(SoftIOBitMask.KillLoad, true);
                    newState = newState.SetBitState(SoftIOBitMask.ResumeLoad, false);

                    if (dtPoller.Rows.Count > 0)
                    {
                        List<LoadbankTCPThreadConnection> lbcsWithByteDataAssertions = new List<LoadbankTCPThreadConnection>();
                        List<LoadbankTCPThreadConnection> lbcsStillInThemiddleOfSettingLoads = new List<LoadbankTCPThreadConnection>();

                        foreach (DataRow dr in dtPoller.Rows)
                        {
                            object o = dr["Obj"];
                            LoadbankTCPThreadConnection LBC = o as LoadbankTCPThreadConnection;
                            if (LBC != null)
                            {
                                #region LOADBANK TCP CONNECTION ESTOP

                                if ((LBC.LastPayload != null && LBC.LastPayload.IO > 8))
                                {
                                    lbcsWithByteDataAssertions.Add(LBC);
                                }

                                    // A busy connection still gets the stop now; it is also
                                    // remembered so that a second stop follows after the delay.
                                    bool bBusy = LBC.isBusy_SettingLoad;
                                    if (bBusy)
                                    {
                                        lbcsStillInThemiddleOfSettingLoads.Add(LBC);
                                        Trace.WriteLine(string.Format("{0} IO-BUSY trying to RunESTOPOnEveryone-KillLoad", LBC.IPAddressString));
                                    }

                                    // Models with UseSetPowerWithSetIO have their power set to
                                    // zero before the kill IO state is sent.
                                    if (LBC.LastModel.UseSetPowerWithSetIO)
                                    {
                                        LBC.SetLoadPower(0, 0, 0, null);
                                    }

                                    var resSetIO = LBC.SetIOState(newState, ioDelayMS, null);

                                #endregion LOADBANK TCP CONNECTION ESTOP
                            }
                            else
                            {
                                #region SIGMA TCP CONNECTION ESTOP

                                // ReSharper disable once SuspiciousTypeConversion.Global
                                Velterex.SigmaAPI.SigmaTCPThreadConnection STC = o as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                                if (STC != null)
                                {
                                    // Sigma units are stopped by TriggerRejectLoad rather than by
                                    // IO bits, and are not retried.
                                    STC.TriggerRejectLoad();
                                }

                                #endregion SIGMA TCP CONNECTION ESTOP
                            }
                        }


                        // After the wait from ItterativeDelay, each busy connection receives the
                        // same zero-power and kill sequence a second time.
                        if (lbcsStillInThemiddleOfSettingLoads.Count > 0)
                        {
                            NorvoRo.Loadbank.Utility.ItterativeDelay(wait, 50);

                            foreach (LoadbankTCPThreadConnection LBC in lbcsStillInThemiddleOfSettingLoads)
                            {
                                if (LBC.LastModel.UseSetPowerWithSetIO)
                                {
                                    LBC.SetLoadPower(0, 0, 0, null);
                                }

                                var resSetIO = LBC.SetIOState(newState, ioDelayMS, null);
                            }

                            lbcsStillInThemiddleOfSettingLoads.Clear();
                        }



                        if (lbcsWithByteDataAssertions.Count > 0)
                        {
                            lbcsWithByteDataAssertions.Clear();
                        }
                    }
                }
            }
        }
    }
}
