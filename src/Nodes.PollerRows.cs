/*
 * Keeps the poller table dtPoller in step with the live TCP connections to loadbanks and Sigma
 * units, and writes that table and related data out as JSON text. Each row holds its connection
 * object in the "Obj" column. UpdatePollerDataTable walks the rows and hands each one to
 * UpdateDRFromOBJ, which reads the connection, its group and its detail object, and works out
 * measured, capacity and applied power for the row. The AddTCPPoller overloads add one row per IP
 * address and reject duplicates; RemoveTCPPoller and __RemoveFromTable take rows out. Every method
 * here that reads or changes the table's rows does so inside lock_dtPoller, and the ToJSON
 * overloads append fragments to a caller's StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.Loadbank;
using NorvoRo.CustomControls;
using Velterex.SigmaAPI;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Poller
        {
            /// <summary>
            /// Refreshes one poller row from the connection object stored in its "Obj" column. A
            /// row whose Obj is not an aTCPThread is left as it is. Loadbank connections take the
            /// first branch and Sigma connections the second. Both branches compute a capacity
            /// string and applied power derated to the group's voltage. Most columns are written
            /// only when the new value differs from the stored one, so unchanged values do not
            /// raise the table's change events again on each poll.
            /// </summary>
            private static void UpdateDRFromOBJ(Control InvokerControl, DataRow dr, bool OkToAddLogEntries)
            {
                //
                // This function is much more complex.  It not only updates the 
                // datarow, it gets more information from the IP Object itself.
                // We then use that information to get MORE information from the Nodes.GROUP.
                // 
                // This lets us figure out the Loadbank's capacity and applied power
                // derated with the Nodes.Group's Voltage.
                // 


                aTCPThread casted_THREADY = dr["Obj"] as aTCPThread;
                if (casted_THREADY != null)
                {

                    // The group supplies the derating voltage and the single-phase flag, and the
                    // detail object supplies the nickname and tap positions used below.
                    Nodes.Groups.GroupObject Group   = Nodes.Groups.GetGroupInfoFromLoadbank(casted_THREADY);
                    Nodes.LoadbankDetails.DetailObject Ucca = Nodes.LoadbankDetails.GetObjectFromConnection(casted_THREADY);

                    // When the socket is down the address is shown with three exclamation marks in
                    // front of it, so a dropped connection stands out in the IPAddress column.
                    string _IPAddress = (casted_THREADY.SocketConnected ? "" : "!!!") + casted_THREADY.IPAddressString;

                    if (!dr["State"].Equals(casted_THREADY.SocketConnected)) { dr["State"] = casted_THREADY.SocketConnected; }
                    
                    if (!dr["IPAddress"].Equals(_IPAddress)) { dr["IPAddress"] = _IPAddress; }

                    if (!dr["Group"].Equals(Group.GroupName)) { dr["Group"] = Group.GroupName; }

                    // Nickname falls back to an empty string when there is no detail object, so
                    // the comparison and the stored value agree.
                    if (!dr["Nickname"].Equals(Ucca?.Nickname ?? "")) { dr["Nickname"] = Ucca?.Nickname ?? ""; }


                    LoadbankTCPThreadConnection p = casted_THREADY as LoadbankTCPThreadConnection;
                    if (p != null) // if we are posting a row for Isoloadbank (not a USA)
                    {
                        // The round-trip, reconnect, waiting-message and timeout statistics go
                        // only into columns the table actually has. The round-trip times are
                        // rounded to four decimals.
                        if (dtPoller.Columns.Contains("MRT")) { dr["MRT"] = Math.Round(p.MaxRoundTripMS, 4); }
                        if (dtPoller.Columns.Contains("ART")) { dr["ART"] = Math.Round(p.AvgRoundTripMS, 4); }
                        if (dtPoller.Columns.Contains("RCC")) { dr["RCC"] = p.TotalReconnectCount; }
                        if (dtPoller.Columns.Contains("MW")) { dr["MW"] = p.MessagesWaiting; }
                        if (dtPoller.Columns.Contains("TTC")) { dr["TTC"] = p.TriggerTimeoutCount; }
                        dr["LastResponse"] = p.LastPayloadResponse;

                        LoadbankPayloadData lpd = p.LastPayload;
                        LoadbankModelData model = p.LastModel;
                        aHardwareConfig cfg = p.LastHardwareConfig;
                        bool[] ary4States = p.arySwitchEnables;

                        // When the config says the tap position comes from UCCA and the reported
                        // position differs from the one stored by the UI, the UI's stored position
                        // wins and is used for the capacity lookup.
                        int iTapPosition = Ucca.TapPositionOrVM;
                        int iTapForMode = Ucca.UIStoredTapPosition;

                        if (cfg.TapPositionComesFrom == ValueComesFrom.UCCA && iTapPosition != iTapForMode)
                        {
                            iTapPosition = iTapForMode;
                        }

                        // default to the NODES.GROUP.VOLTAGE as the value to derate with...
                        double RealVoltageOrTheoretical, RealAmps, RealKW, RealKVAR;
                        // Rated capacity for the chosen tap position, limited by which of the
                        // switches are enabled in ary4States.
                        PowerTriangle fromConfig = cfg.GetTapPositionCapacity(iTapPosition, ary4States);

                        // A real group derates to its rated voltage. Otherwise the config's own
                        // system voltage is used, so the figures stay at the unit's own rating.
                        RealVoltageOrTheoretical = ((Group.isRealGroup) ? (Group.RatedVoltage) : fromConfig.SystemVolts);
                        
                        PowerTriangle outputCapability = fromConfig.DerateValues(RealVoltageOrTheoretical);


                        // Applied power is worked out from the IO bits of the last payload at the
                        // same derating voltage, so capacity and applied values are on the same
                        // voltage basis.
                        PowerTriangle operatingCapability = cfg.GetPowerValuesFromIO(iTapPosition, lpd.IO, RealVoltageOrTheoretical, ary4States);                  

                        // The Mode column shows the unit's nominal system voltage, rounded to
                        // whole volts.
                        string strSystemVolts = Math.Round(fromConfig.SystemVolts, 0).ToString();

                        double useKW, useKVAR, useAmps, applKW, applKVAR, applAmps;
                        
                        useKW = outputCapability.KW;
                        useKVAR = outputCapability.KVAR;
                        useAmps = outputCapability.SystemAmps;

                        applKW = operatingCapability.KW;
                        applKVAR = operatingCapability.KVAR;
                        applAmps = operatingCapability.SystemAmps;
                                                
                        // In single-phase mode every capacity and applied figure is replaced by
                        // its single-phase form, and Mode gets a marker in front, so "480" becomes
                        // "[1P] 480".
                        if (Group.UseSinglePhaseMode)
                        {
                            useKW = outputCapability.SinglePhaseForKW;
                            useKVAR = outputCapability.SinglePhaseForKVAR;
                            useAmps = outputCapability.SinglePhaseForAmps;
                            applKW = operatingCapability.SinglePhaseForKW;
                            applKVAR = operatingCapability.SinglePhaseForKVAR;
                            applAmps = operatingCapability.SinglePhaseForAmps;
                            strSystemVolts = "[1P] " + strSystemVolts;
                        }

                        // Builds the "KW/Amps" capacity text, adding KVAR only when it is
                        // positive. Math.Round rounds halves to even. For example, 250.4 kW, 300.7
                        // A and 0 KVAR give "250/301", and with 187.6 KVAR the text is "250/301
                        // (188KVAR)".
                        string strUseKW = Math.Round(useKW, 0).ToString() ?? "";
                        strUseKW += "/" + Math.Round(useAmps, 0).ToString();
                        if (useKVAR > 0)
                        {
                            strUseKW += " (" + Math.Round(useKVAR, 0).ToString() + "KVAR)";
                        }


                        // RealVoltageOrTheoretical held the derating voltage until now and is
                        // reused from here on for the measured voltage. The derating steps above
                        // must therefore stay before this point. With no socket or no valid parse,
                        // all measured values become NaN.
                        if ((!p.SocketConnected) || lpd.ValidParse == ValidParseEnum.NONE)
                        {
                            RealVoltageOrTheoretical = double.NaN;
                            RealAmps = double.NaN;
                            RealKW = double.NaN;
                            RealKVAR = double.NaN;
                        }
                        else
                        {
                            RealVoltageOrTheoretical = lpd.AverageVoltage;
                            RealAmps = lpd.AverageCurrent;
                            RealKW = lpd.KW;
                            RealKVAR = lpd.KVAR;
                        }


                        // Identity columns are rewritten only when the connection has flagged new
                        // model data, for example after a connect or reconnect. The flag is
                        // cleared once all four are written.
                        if (p.ModelDataIsDirty)
                        {

                            //
                            // This section gets invoked ONLY when the connection is "Successful"
                            // or connection establishments are made/broken
                            // - when we make new connection, or redo a reconnect.
                            //


                            dr["MAC"] = model.MAC;
                                                                     
                            // The generic name for the reported model number is used unless it
                            // matches the hardware config in use, in which case the config's own
                            // name replaces it.
                            dr["Model"] = aHardwareConfig.GetNameFromModel(model.iModel);
                            if (model.iModel == (int)cfg.HWConfig)
                            {
                                 dr["Model"] = cfg.Name;
                            }

                            dr["Serial#"] = model.SerialNumber;


                            dr["Version"] = (model.Version ?? "");
                            p.ModelDataIsDirty = false;
                        }


                        if (dr.Table.Columns.Contains("Temperature"))
                        {
                            // Temperature goes in only when that column exists, rounded to two
                            // decimals.
                            dr["Temperature"] = Math.Round((double)lpd.TemperatureF, 2);
                        }

                        if (!dr["IO"].Equals(lpd.IOBinary)) { dr["IO"] = lpd.IOBinary; }
                        if (!dr["Alarms"].Equals(lpd.AlarmsBinary)) { dr["Alarms"] = lpd.AlarmsBinary; }
                        // After a disconnect these four cells hold NaN, which the grid shows
                        // instead of the last readings.
                        if (!dr["Avg Vrms"].Equals(RealVoltageOrTheoretical)) { dr["Avg Vrms"] = RealVoltageOrTheoretical; }
                        if (!dr["Avg Irms"].Equals(RealAmps)) { dr["Avg Irms"] = RealAmps; }
                        if (!dr["Avg KW"].Equals(RealKW)) { dr["Avg KW"] = RealKW; }
                        if (!dr["Avg KVAR"].Equals(RealKVAR)) { dr["Avg KVAR"] = RealKVAR; }

                        if (!dr["Applied(KW)"].Equals(applKW)) { dr["Applied(KW)"] = applKW; }
                        if (!dr["Applied(KVAR)"].Equals(applKVAR)) { dr["Applied(KVAR)"] = applKVAR; }

                        if (!dr["Mode"].Equals(strSystemVolts)) { dr["Mode"] = strSystemVolts; }
                        if (!dr["Capacity (KW/A)"].Equals(strUseKW)) { dr["Capacity (KW/A)"] = strUseKW; }
                    }
                    else
                    {
                        // Sigma connections have no round-trip, reconnect or timeout statistics
                        // here. Those columns get NaN or zero so that stale values do not remain.
                        SigmaTCPThreadConnection stc = casted_THREADY as SigmaTCPThreadConnection;
                        if (stc != null) // if we are posting a row to the poller panel that is dealing with the SIGMA
                        {
                            if (dtPoller.Columns.Contains("MRT")) { dr["MRT"] = double.NaN; }
                            if (dtPoller.Columns.Contains("ART")) { dr["ART"] = double.NaN; }
                            if (dtPoller.Columns.Contains("RCC")) { dr["RCC"] = 0; }
                            if (dtPoller.Columns.Contains("MW")) { dr["MW"] = 0; }
                            if (dtPoller.Columns.Contains("TTC")) { dr["TTC"] = 0; }
                            dr["LastResponse"] = stc.LastPayloadResponse;

                            string strVersion;
                            string strIO;

                            // IO is always written as empty for a Sigma row. Version stays empty
                            // unless the setup check further down succeeds.
                            strVersion = "";
                            strIO = "";
                            
                            SigmaSetup ss = stc.LastSetup;
                            SigmaVersion sv = stc.LastVersion;
                            SigmaReadings sr = stc.LastPayload;

                            double RealVoltageOrTheoretical, RealAmps, RealKW, RealKVAR;

                            RealVoltageOrTheoretical = sr.AverageVoltage;
                            RealAmps = sr.AverageCurrent;
                            RealKW = sr.KW;
                            RealKVAR = sr.KVAR;

                            // Sigma capacity comes from the connection itself rather than from a
                            // tap position and a hardware config.
                            PowerTriangle operatingCapability = stc.ProduceOperatingCapacity();

                            // The same choice as the loadbank branch: a real group's rated
                            // voltage, otherwise the unit's own system voltage.
                            double deratingVoltage = (Group.isRealGroup ? Group.RatedVoltage : operatingCapability.SystemVolts);

                            PowerTriangle theVersionThatTAKESIntoAccountRatedVoltage = operatingCapability.DerateValues(deratingVoltage);

                            // Applied power is produced at the unit's own system voltage and then
                            // derated with the same voltage as the capacity, so both figures can
                            // be compared directly.
                            PowerTriangle theVersionThatTAKESIntoAccountReality = stc.ProduceApplied(operatingCapability.SystemVolts).DerateValues(deratingVoltage);
                                                        
                            string strSystemVolts = Math.Round(operatingCapability.SystemVolts, 0).ToString();
                            
                            double useKW = theVersionThatTAKESIntoAccountRatedVoltage.KW;
                            double useKVAR = theVersionThatTAKESIntoAccountRatedVoltage.KVAR;
                            double useAmps = theVersionThatTAKESIntoAccountRatedVoltage.SystemAmps;

                            double applKW = theVersionThatTAKESIntoAccountReality.KW;
                            double applKVAR = theVersionThatTAKESIntoAccountReality.KVAR;
                            double applAmps = theVersionThatTAKESIntoAccountReality.SystemAmps;

                            if (Group.UseSinglePhaseMode)
                            {
                                useKW = theVersionThatTAKESIntoAccountRatedVoltage.SinglePhaseForKW;
                                useKVAR = theVersionThatTAKESIntoAccountRatedVoltage.SinglePhaseForKVAR;
                                useAmps = theVersionThatTAKESIntoAccountRatedVoltage.SinglePhaseForAmps;
                                applKW = theVersionThatTAKESIntoAccountReality.SinglePhaseForKW;
                                applKVAR = theVersionThatTAKESIntoAccountReality.SinglePhaseForKVAR;
                                applAmps = theVersionThatTAKESIntoAccountReality.SinglePhaseForAmps;
                                strSystemVolts = "[1P] " + strSystemVolts;
                            }

                            string strUseKW = Math.Round(useKW, 0).ToString() ?? "";
                            strUseKW += "/" + Math.Round(useAmps, 0).ToString();
                            if (useKVAR > 0)
                            {
                                strUseKW += " (" + Math.Round(useKVAR, 0).ToString() + "KVAR)";
                            }



                            // Unlike the loadbank branch, the measured values are assigned first
                            // and only overwritten with NaN when the socket is down or nothing
                            // parsed.
                            if ((!stc.SocketConnected) || sr.ValidParse == ValidParseEnum.NONE)
                            {
                                RealVoltageOrTheoretical = double.NaN;
                                RealAmps = double.NaN;
                                RealKW = double.NaN;
                                RealKVAR = double.NaN;
                            }

                            //
                            // if we are a valid Group connection (not iSigma Standalone rows)
                            // so we ONLY use the first LB Structure here
                            if ((ss != null && ss.LoadbankCount > 0) && sr != null && stc?.LastPrimaryLB != null)
                            {
                                // For a Sigma with at least one loadbank in its setup, the model
                                // name is rebuilt from the primary loadbank's model and the
                                // derated KVA. A model "X" at 500 KVA gives "X_500KVA". The
                                // version is shown only in this case.
                                stc.ModelName = stc.LastPrimaryLB?.Model + "_" + theVersionThatTAKESIntoAccountRatedVoltage.KVA.ToString() + "KVA";
                                strVersion = stc.Version;
                            }

                            if (!dr["MAC"].Equals(stc.MAC)) { dr["MAC"] = stc.MAC; }
                            if (!dr["Model"].Equals(stc.ModelName)) { dr["Model"] = stc.ModelName; }
                            if (!dr["Serial#"].Equals(stc.SerialNumber)) { dr["Serial#"] = stc.SerialNumber; }
                            if (!dr["Version"].Equals(strVersion)) { dr["Version"] = strVersion; }
                            if (!dr["IO"].Equals(strIO)) { dr["IO"] = strIO; }
                            if (!dr["Alarms"].Equals(sr.AlarmsBinary)) { dr["Alarms"] = sr.AlarmsBinary; }

                            if (!dr["Avg Vrms"].Equals(RealVoltageOrTheoretical)) { dr["Avg Vrms"] = RealVoltageOrTheoretical; }
                            if (!dr["Avg Irms"].Equals(RealAmps)) { dr["Avg Irms"] = RealAmps; }
                            if (!dr["Avg KW"].Equals(RealKW)) { dr["Avg KW"] = RealKW; }
                            if (!dr["Avg KVAR"].Equals(RealKVAR)) { dr["Avg KVAR"] = RealKVAR; }

                            if (!dr["Applied(KW)"].Equals(applKW)) { dr["Applied(KW)"] = applKW; }
                            if (!dr["Applied(KVAR)"].Equals(applKVAR)) { dr["Applied(KVAR)"] = applKVAR; }

                            if (!dr["Mode"].Equals(strSystemVolts)) { dr["Mode"] = strSystemVolts; }
                            if (!dr["Capacity (KW/A)"].Equals(strUseKW)) { dr["Capacity (KW/A)"] = strUseKW; }
                        }
                    }
                }
            }


            #region POLLER CODE

            /// <summary>
            /// Removes the row bound to a grid row. The grid row's bound DataRowView gives the
            /// DataRow, and a null grid row or one with no bound item does nothing.
            /// </summary>
            public static void RemoveTCPPoller(System.Windows.Forms.DataGridViewRow dgr)
            {
                lock (lock_dtPoller)
                {
                    // 1. make sure we have the right object at all..
                    if (dgr != null && dgr.DataBoundItem != null)
                    {
                        DataRow casted_DR = ((DataRowView)dgr.DataBoundItem).Row;
                        if (casted_DR != null)
                        {
                            // here we at least remove the LoadbankTCP
                            // we don't check for a duplicate
                            casted_DR["Obj"] = null;
                            // Obj is cleared before the row leaves the table, so the removed row
                            // no longer refers to the connection. The row is then taken out of the
                            // table's collection and marked deleted.
                            dtPoller.Rows.Remove(casted_DR);
                            casted_DR.Delete();
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the first row whose connection has the same IP string as stc and logs the
            /// outcome with a timestamp. Rows whose Obj is empty are never matched. A null stc
            /// gives a null address, which only matches a connection whose address string is also
            /// null.
            /// </summary>
            public static void __RemoveFromTable(SigmaTCPThreadConnection stc)
            {
                lock (lock_dtPoller)
                {
                    string ipaddress = stc?.IPAddressString;
                    DataRow matchedRow = null;

                    foreach (DataRow dr in dtPoller.Rows)
                    {
                        aTCPThread dr_t = dr["Obj"] as aTCPThread;
                        if (dr_t != null && dr_t.IPAddressString == ipaddress)
                        {
                            matchedRow = dr;
                            break;
                        }
                    }

                    // Only one row is removed even if several share the address, because the
                    // search stops at the first match.
                    if (matchedRow != null)
                    {
                        matchedRow["Obj"] = null;
                        dtPoller.Rows.Remove(matchedRow);
                        matchedRow.Delete();

                        Console.WriteLine(DateTime.Now.ToString() + " ::: RemoveFromTable(" + ipaddress + ") success!");
                    }
                    else
                    {
                        Console.WriteLine(DateTime.Now.ToString() + " ::: RemoveFromTable(" + ipaddress + ") => Could not find!");
                    }
                }
            }

            
            /// <summary>
            /// Adds a row for a loadbank connection and returns true only when a row was added. A
            /// null connection or an address already in the list returns false, and in debug builds
            /// a duplicate is logged.
            /// </summary>
            public static bool AddTCPPoller(LoadbankTCPThreadConnection ltc)
            {
                bool bSuccess = false;
                if (ltc != null)
                {
                    // The duplicate check runs before the lock is taken.
                    bool bIsDuplicate = IsIPAddressAlreadyInConnectedList(ltc.TheIPAddress);

                    if (!bIsDuplicate)
                    {
                        LoadbankModelData model = ltc.LastModel;

                        lock (lock_dtPoller)
                        {
                            DataRow newRow = dtPoller.NewRow();
                            newRow["IPAddress"] = ltc.IPAddressString;
                            newRow["MAC"] = model.MAC;
                            newRow["Model"] = aHardwareConfig.GetNameFromModel(model.iModel);
                            newRow["Serial#"] = model.SerialNumber;
                            // State starts as the text of the connection flag, "True" or "False".
                            // UpdateDRFromOBJ later keeps it in step with the flag itself.
                            newRow["State"] = (ltc.SocketConnected.ToString() ?? "");
                            newRow["LastResponse"] = ltc.LastPayloadResponse;
                            newRow["Obj"] = ltc;

                            
                            // The group and nickname lookups run inside the lock, so the row is
                            // complete before it is added to the table.
                            Groups.GroupObject ltcGroup = Nodes.Groups.GetGroupInfoFromLoadbank(ltc);
                            newRow["Group"] = ltcGroup.GroupName;

                            LoadbankDetails.DetailObject ltcUcca = Nodes.LoadbankDetails.GetObjectFromConnection(ltc);
                            newRow["Nickname"] = ltcUcca.Nickname;

                            dtPoller.Rows.Add(newRow);
                        }

                        bSuccess = true;
                    }
                    else
                    {
                        if (Program.isDebug)
                        {
                            Console.WriteLine(DateTime.Now.ToString() + " ::: AddTCPPoller(iLB, {0}) is a duplicate, ignoring", ltc.IPAddressString);
                        }
                    }
                }

                return (bSuccess);
            }

            /// <summary>
            /// The Sigma version of AddTCPPoller. It returns the same results as the loadbank
            /// overload, but the identity columns come straight from the connection rather than
            /// from model data.
            /// </summary>
            public static bool AddTCPPoller(SigmaTCPThreadConnection stc)
            {
                bool bSuccess = false;
                if (stc != null)
                {
                    bool bIsDuplicate = IsIPAddressAlreadyInConnectedList(stc.TheIPAddress);

                    if (!bIsDuplicate)
                    {
                        lock (lock_dtPoller)
                        {
                            // The group and detail lookups are done first and their results
                            // captured. A missing detail object leaves the nickname null.
                            Groups.GroupObject stcGroup = Nodes.Groups.GetGroupInfoFromLoadbank(stc);
                            LoadbankDetails.DetailObject stcUcca = Nodes.LoadbankDetails.GetObjectFromConnection(stc);
                            string stcNickname = stcUcca?.Nickname;
                            string stcGroupName = stcGroup.GroupName;
                            {
                                DataRow newRow = dtPoller.NewRow();
                                newRow["IPAddress"] = stc.IPAddressString;
                                newRow["MAC"] = stc.MAC;
                                newRow["Model"] = stc.ModelName;
                                newRow["Serial#"] = stc.SerialNumber;
                                newRow["State"] = (stc.SocketConnected.ToString() ?? "");
                                newRow["LastResponse"] = (stc.LastPayloadResponse);
                                newRow["Obj"] = stc;
                                newRow["Group"] = (stcGroupName);
                                newRow["Nickname"] = (stcNickname);
                                dtPoller.Rows.Add(newRow);
                            }
                        }
                        bSuccess = true;
                    }
                    else
                    {
                        if (Program.isDebug)
                        {
                            Console.WriteLine(DateTime.Now.ToString() + " ::: AddTCPPoller(Sigma, {0}) is a duplicate, ignoring", stc.IPAddressString);
                        }
                    }
                }

                return (bSuccess);
            }

            /// <summary>
            /// Writes every live row as one JSON array, one row per line. Each row is written by
            /// PollerRowToJSON.
            /// </summary>
            public static void PollerDataToJSON(StringBuilder sbJSON)
            {
                sbJSON.AppendLine("[");

                lock (lock_dtPoller)
                {
                    // A separator goes before each row except the first one written, so skipped
                    // rows leave no stray comma. With rows A (deleted), B and C the output is "[",
                    // then B, then ", " and C, then "]".
                    bool bShouldAddCommaDelimiter = false;
                    for (int i = 0; i < dtPoller.Rows.Count; i++)
                    {
                        DataRow row = dtPoller.Rows[i];
                        // Rows that are detached or marked deleted are skipped, here and in
                        // UpdatePollerDataTable.
                        if (row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted)
                        {
                            if (bShouldAddCommaDelimiter)
                            {
                                sbJSON.Append(", ");
                            }
                            PollerRowToJSON(sbJSON, row);
                            sbJSON.AppendLine();
                            bShouldAddCommaDelimiter = true;
                        }
                    }
                }

                sbJSON.AppendLine("]");
            }

            /// <summary>
            /// Refreshes every live row under the lock while Program.OKUSA is true. The loop stops
            /// at the next row as soon as OKUSA turns false. A pass slower than OVERAGE_MS is
            /// traced with the caller's name and the row count, so 12 rows taking 950 ms is logged
            /// and 700 ms is not.
            /// </summary>
            internal static void UpdatePollerDataTable(string strWhoIsCallingMe, bool OkToAddLogEntries)
            {
                int OVERAGE_MS = 800;

                if (true == Program.OKUSA)
                {
                    Stopwatch sw = new Stopwatch();
                    lock (lock_dtPoller)
                    {
                        sw.Start();

                        for (int i = 0; i < dtPoller.Rows.Count; i++)
                        {
                            DataRow row = dtPoller.Rows[i];
                            if (true == Program.OKUSA)
                            {
                                if (row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted)
                                {
                                    UpdateDRFromOBJ(Program.FormForIOwner, row, OkToAddLogEntries);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        sw.Stop();
                    }
                    if (dtPoller.Rows.Count > 0 && sw.ElapsedMilliseconds > OVERAGE_MS)
                    {
                        Trace.WriteLine(strWhoIsCallingMe + " => UpdatePollerDataTable(" + dtPoller.Rows.Count.ToString() + ") took: " + sw.ElapsedMilliseconds.ToString());
                    }
                }
                
            }

            

            /// <summary>
            /// Writes one power triangle. Single-phase mode takes the single-phase kilo-unit values
            /// and multiplies them by 1000 to base units, so 12.5 kW becomes W 12500. The short
            /// form is a five-number array of volts, frequency, VA, W and VAR with no amps. The
            /// long form is an object with amps rounded to three decimals.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, PowerTriangle pt, bool UseSinglePhaseMode, bool useShortForm = false)
            {
                if (sbJSON != null && pt != null)
                {
                    double realVA = pt.VA;
                    double realW = pt.W;
                    double realVAR = pt.VAR;
                    double realAmps = pt.SystemAmps;

                    if (UseSinglePhaseMode)
                    {
                        realVA = pt.SinglePhaseForKVA * 1000;
                        realW = pt.SinglePhaseForKW * 1000;
                        realVAR = pt.SinglePhaseForKVAR * 1000;
                        realAmps = pt.SinglePhaseForAmps;
                    }

                    if (useShortForm)
                    {
                        sbJSON.AppendFormat("[{0},{1},{2},{3},{4}]",
                            pt.SystemVolts,
                            pt.Frequency,
                            realVA,
                            realW,
                            realVAR);
                    }
                    else
                    {

                        
                        sbJSON.Append("{");

                        sbJSON.AppendFormat("\"Voltage\":{0}", pt.SystemVolts);
                        sbJSON.AppendFormat(",\"Frequency\":{0}", pt.Frequency);
                        sbJSON.AppendFormat(",\"VA\":{0}", realVA);
                        sbJSON.AppendFormat(",\"W\":{0}", realW);
                        sbJSON.AppendFormat(",\"VAR\":{0}", realVAR);

                        sbJSON.AppendFormat(",\"Amps\":{0}", Math.Round(realAmps, 3));
                        // The mode flag is written twice, under two keys, each time as the quoted
                        // text "True" or "False".
                        sbJSON.AppendFormat(",\"Mode_1P\":\"{0}\"", (UseSinglePhaseMode));

                        sbJSON.AppendFormat(",\"UseSinglePhaseMode\":\"{0}\"", UseSinglePhaseMode);

                        sbJSON.Append("}");
                    }

                }
            }
            /// <summary>
            /// Writes a loadbank payload as a JSON object. The alarms, IO and bit fields are
            /// written as raw numbers, and the measured values go through F2J.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, LoadbankPayloadData lpd)
            {

                if (sbJSON != null && lpd != null)
                {
                    sbJSON.Append("{");

                    sbJSON.AppendFormat("\"Alarms\":{0}", lpd.Alarms);
                    sbJSON.AppendFormat(", \"IO\":{0}", lpd.IO);

                    sbJSON.AppendFormat(", \"Voltage\": [{0}, {1}, {2}]",
                        F2J(lpd.VoltsAB), F2J(lpd.VoltsBC), F2J(lpd.VoltsCA));
                    sbJSON.AppendFormat(", \"Current\": [{0}, {1}, {2}]",
                        F2J(lpd.CurrentA), F2J(lpd.CurrentB), F2J(lpd.CurrentC));

                    sbJSON.AppendFormat(", \"TotalWatts\":{0}", F2J(lpd.TotalWatts));
                    sbJSON.AppendFormat(", \"TotalVAR\":{0}", F2J(lpd.TotalVAR));
                    sbJSON.AppendFormat(", \"TotalVA\":{0}", F2J(lpd.TotalVA));
                    sbJSON.AppendFormat(", \"TotalPowerFactor\":{0}", F2J(lpd.TotalPowerFactor));
                    sbJSON.AppendFormat(", \"Frequency\":{0}", F2J(lpd.Frequency));

                    sbJSON.AppendFormat(", \"TemperatureF\":{0}", lpd.TemperatureF);

                    sbJSON.AppendFormat(", \"Sockets_Active\":{0}", lpd.Sockets_Active);
                    sbJSON.AppendFormat(", \"Sockets_Max\":{0}", lpd.Sockets_Max);

                    // IO2 and ExtendedOutputs carry the same bits under two keys.
                    sbJSON.AppendFormat(", \"IO2\":{0}", lpd.ExtendedOutputsBits);
                    sbJSON.AppendFormat(", \"ExtendedOutputs\":{0}", lpd.ExtendedOutputsBits);

                    sbJSON.AppendFormat(", \"hasEI\":\"{0}\"", lpd.supportsExtendedInputs);

                    sbJSON.AppendFormat(", \"ExtendedInputs\":{0}", lpd.ExtendedInputsBits);

                    sbJSON.AppendFormat(", \"cmdwatts\":{0}", lpd.cmdwatts);
                    sbJSON.AppendFormat(", \"cmdvars\":{0}", lpd.cmdvars);

                    sbJSON.Append("}");
                }
            }
            /// <summary>
            /// Writes a hardware config. The config kind, the name and each "comes from" source are
            /// quoted text, and the alarm mask is a number.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, aHardwareConfig ahc)
            {
                if (sbJSON != null && ahc != null)
                {
                    sbJSON.Append("{");
                    sbJSON.AppendFormat(" \"HWConfig\":\"{0}\"", ahc.HWConfig);
                    sbJSON.AppendFormat(", \"Name\":\"{0}\"", ahc.Name);
                    sbJSON.AppendFormat(", \"AlarmsEnabledMask\":{0}", ahc.AlarmsEnabledMask);
                    sbJSON.AppendFormat(", \"BlowersComesFrom\":\"{0}\"", ahc.BlowersComesFrom);
                    sbJSON.AppendFormat(", \"TapPositionComesFrom\":\"{0}\"", ahc.TapPositionComesFrom);

                    sbJSON.AppendFormat(", \"SwitchValuesComesFrom\":\"{0}\"", ahc.SwitchValuesComesFrom);
                    sbJSON.AppendFormat(", \"RemoteModeComesFrom\":\"{0}\"", ahc.RemoteModeComesFrom);
                    sbJSON.AppendFormat(", \"FaultClearComesFrom\":\"{0}\"", ahc.FaultClearComesFrom);
                    sbJSON.AppendFormat(", \"MasterContactorControlComesFrom\":\"{0}\"", ahc.MasterContactorControlComesFrom);
                    sbJSON.AppendFormat(", \"LouverControlComesFrom\":\"{0}\"", ahc.LouverControlComesFrom);

                    sbJSON.Append("}");
                }
            }
            /// <summary>
            /// Writes the steps as comma-separated triples of KVA, KW and KVAR, with no enclosing
            /// brackets; the caller adds those. The "0.0##" format keeps one to three decimals, so
            /// 12 prints as "12.0" and 12.34567 as "12.346".
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, PowerTriangle[] arySteps)
            {
                for (int i = 0; i < arySteps.Length; i++)
                {
                    if (i > 0)
                    {
                        sbJSON.Append(", ");
                    }
                    sbJSON.AppendFormat("[{0:0.0##}, {1:0.0##}, {2:0.0##}]", arySteps[i].KVA, arySteps[i].KW, arySteps[i].KVAR);
                }
            }
            /// <summary>
            /// Writes Sigma readings with the same keys as the loadbank payload, so one reader can
            /// handle both kinds. Fields a Sigma lacks get fixed values: IO 0, one active socket, a
            /// maximum of -1, and no extended inputs or outputs. The Sigma-only alarm and status
            /// fields are added at the end.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, SigmaReadings lpd)
            {
                if (sbJSON != null && lpd != null)
                {
                    sbJSON.Append("{");
                    // Any nonzero Sigma alarm set shows as 256 in the loadbank-style Alarms field
                    // and zero shows as 0. The full value is written separately as SigmaAlarms.
                    sbJSON.AppendFormat("\"Alarms\":{0}", ((uint)((int)lpd.Alarms) > 0 ? 256 : 0));
                    sbJSON.AppendFormat(", \"IO\":{0}", 0);

                    sbJSON.AppendFormat(", \"Voltage\": [{0}, {1}, {2}]",
                        D2J(lpd.VoltsAB), D2J(lpd.VoltsBC), D2J(lpd.VoltsCA));
                    sbJSON.AppendFormat(", \"Current\": [{0}, {1}, {2}]",
                        D2J(lpd.CurrentA), D2J(lpd.CurrentB), D2J(lpd.CurrentC));

                    sbJSON.AppendFormat(", \"TotalWatts\":{0}", D2J(lpd.TotalWatts));
                    sbJSON.AppendFormat(", \"TotalVAR\":{0}", D2J(lpd.TotalVAR));
                    sbJSON.AppendFormat(", \"TotalVA\":{0}", D2J(lpd.TotalVA));
                    sbJSON.AppendFormat(", \"TotalPowerFactor\":{0}", D2J(lpd.TotalPowerFactor));
                    sbJSON.AppendFormat(", \"Frequency\":{0}", D2J(lpd.Frequency));

                    sbJSON.AppendFormat(", \"TemperatureF\":\"{0}\"", double.NaN);

                    sbJSON.AppendFormat(", \"Sockets_Active\":{0}", 1);
                    sbJSON.AppendFormat(", \"Sockets_Max\":{0}", -1);

                    sbJSON.AppendFormat(", \"IO2\":{0}", 0);
                    sbJSON.AppendFormat(", \"ExtendedOutputs\":{0}", 0);

                    sbJSON.AppendFormat(", \"hasEI\":\"{0}\"", false);

                    sbJSON.AppendFormat(", \"ExtendedInputs\":{0}", 0);

                    sbJSON.AppendFormat(", \"cmdwatts\":{0}", D2J(lpd.AppliedWatts));
                    sbJSON.AppendFormat(", \"cmdvars\":{0}", D2J(lpd.AppliedVAR));

                    sbJSON.AppendFormat(", \"SigmaAlarms\":{0}", (uint)((int)lpd.Alarms));
                    // The alarm and status enums are also written as their text inside brackets,
                    // next to their numeric values.
                    sbJSON.AppendFormat(", \"AlarmsString\":\"[{0}]\"", lpd.Alarms);
                    sbJSON.AppendFormat(", \"Status\":{0}", (uint)((int)lpd.Status));
                    sbJSON.AppendFormat(", \"StatusString\":\"[{0}]\"", lpd.Status);

                    sbJSON.Append("}");

                }
            }


            /// <summary>
            /// Writes a sensor config. The Sensors array is written only when TestMatches is true,
            /// with each sensor in the compact form from ToJSON_min.
            /// </summary>
            private static void ToJSON(StringBuilder sbJSON, LoadbankSensorConfig SC)
            {
                if (sbJSON != null && SC != null)
                {
                    sbJSON.Append("{");

                    sbJSON.AppendFormat("\"Status\":{0}", SC.Status);

                    sbJSON.AppendFormat(", \"Version\":{0}", SC.Version);

                    sbJSON.AppendFormat(", \"TestMatches\":\"{0}\"", SC.TestMatches);
                    if (SC.TestMatches)
                    {
                        sbJSON.Append(", \"Sensors\":[");

                        for (int j = 0; j < SC.Sensors.Length; j++)
                        {
                            if (j > 0)
                            {
                                sbJSON.Append(", ");
                            }
                            ToJSON_min(sbJSON, SC.Sensors[j]);
                        }
                        sbJSON.Append("]");
                    }

                    sbJSON.Append("}");
                }
            }

            /// <summary>
            /// Writes one sensor as a compact array. The three type fields are written as unsigned
            /// numbers. The four range and alarm limits follow as quoted strings from D2J.
            /// </summary>
            private static void ToJSON_min(StringBuilder sbJSON, LoadbankSensorConfigItem SCI)
            {
                sbJSON.Append("[");
                sbJSON.AppendFormat("{0}", (uint)SCI.pertype);
                sbJSON.AppendFormat(", {0}", (uint)SCI.sensortype);
                sbJSON.AppendFormat(", {0}", (uint)SCI.safety);
                sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.RangeLow));
                sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.RangeHigh));
                sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.AlarmLow));
                sbJSON.AppendFormat(", \"{0}\"", D2J(SCI.AlarmHigh));
                sbJSON.Append("]");
            }
            #endregion
        }
    }
}
