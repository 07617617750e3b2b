/*
 * Manages the shared state and shutdown steps for connected load banks, Sigma units and Cx
 * handlers. TurnDownForWhatG takes two groups of connections through a fixed order: optional load
 * relax, zero Sigma loads, load bank fan IO writes, a settle delay, and an optional final IO
 * write. Each batch of IO writes is tracked by a CountdownEvent that the connections receive. Cx
 * handlers live in a static DataTable guarded by Lock_dtListing: a row is added once a handler
 * signals it is ready, refreshed from the handler's cached values, and dropped after its thread is
 * stopped. The Poller table holds one connection object per row in a hidden "Obj" column; the
 * lookups here filter it by group or IP address, or collect distinct hardware configs from it.
 */
using Velterex.SigmaAPI;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.Loadbank.HardwareConfigs;
using NorvoRo.SimpleCx;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class LoadBanks
        {
            private static List<aTCPThread> ActiveConnections = new List<aTCPThread>();
            private static object Lock_ActiveLoadBanks = new object();
            private static AutoResetEvent areSingleItterative = new AutoResetEvent(false);

            /// <summary>
            /// Runs the shutdown sequence in order: load relax if needed, Sigma loads to zero, then
            /// load bank fan IO writes. It then waits a fixed settle time plus up to 5 s for the IO
            /// writes, and optionally writes an all-clear IO state. Application.DoEvents between
            /// steps keeps the UI message loop running, since this runs on the calling thread and
            /// blocks for the whole sequence.
            /// </summary>
            public static void TurnDownForWhatG(List<LoadbankTCPThreadConnection> Group_iLBs, List<SigmaTCPThreadConnection> Group_SigmaGs, bool AlsoLeaveRemoteMode)
            {
                // The relax step only runs when AnyoneNeedsLoadRelax reports true for the load
                // bank group, so a group already unloaded goes straight to the fan step.
                bool AnyoneNeedsARelax = AnyoneNeedsLoadRelax(Group_iLBs);
                if (AnyoneNeedsARelax)
                {
                    Program.SetSplash("Load Relax");
                    DoRelaxLoads(Group_iLBs);
                }

                Program.SetSplash("Fans Off");
                CountdownEvent cde = new CountdownEvent(0);

                // CountdownEvent.AddCount throws when the count is already zero, so the count is
                // set to 1 first. That extra count belongs to this method and stops the event from
                // completing while writes are still being queued; it is released by the Signal
                // call after the relax delay.
                cde.Reset(1);
                Application.DoEvents();
                // Null entries and connections whose socket is not connected are skipped in both
                // loops, and no count is added for them.
                foreach (SigmaTCPThreadConnection s in Group_SigmaGs)
                {
                    if ((s != null) && (s.SocketConnected == true))
                    {
                        // Sends three zero arguments to each connected Sigma. Nothing waits on
                        // these calls; only the delay below spaces them out.
                        s.TriggerSetLoad(0, 0, 0);
                        // The configured iteration delay spaces out successive commands so units
                        // are not all hit at once.
                        ItterativeDelay((int)SettingsHandler.Delays.Iteration_Fans);
                        Application.DoEvents();
                    }
                }
                foreach (LoadbankTCPThreadConnection c in Group_iLBs)
                {
                    if ((c != null) && (c.SocketConnected == true))
                    {
                        bool state1 = false;
                        bool state2 = false;
                        LoadbankPayloadData lpd = c.LastPayload;

                        // state1 and state2 capture the current SoftIO0 and SoftIO1 bits from the
                        // most recent payload the connection reported.
                        state1 = lpd.IO.IsSet(SoftIOBitMask.SoftIO0);
                        state2 = lpd.IO.IsSet(SoftIOBitMask.SoftIO1);
                        // The new IO word starts at zero, so every bit except the two set below is
                        // written as cleared. SoftIO0 is forced on and SoftIO1 keeps its last
                        // reported value. For example, if the last payload had SoftIO1 set, both
                        // bits are written set; otherwise only SoftIO0 is.
                        UInt32 SetState = 0;

                        SetState = SetState.SetBitState(SoftIOBitMask.SoftIO0, true);
                        SetState = SetState.SetBitState(SoftIOBitMask.SoftIO1, state2);

                        // The count is raised before the write is handed to the connection
                        // together with cde. The connection can therefore never signal a count
                        // that has not been added yet.
                        cde.AddCount(1);
                        c.SetIOState(SetState, SettingsHandler.Delays.IO_Fans, cde);
                        ItterativeDelay((int)SettingsHandler.Delays.Iteration_Fans);
                        Application.DoEvents();
                    }
                }

                // This fixed relax delay runs while the queued IO writes are still in progress, so
                // their time overlaps with it.
                Program.SetSplash("Fans Relax");
                Application.DoEvents();
                ItterativeDelay((int)SettingsHandler.Delays.Relax_FansOff);
                Application.DoEvents();

                // Releases this method's own count from Reset(1). Wait(5000) then returns once
                // every queued write has signalled, or after 5000 ms. The sequence carries on
                // either way.
                cde.Signal();
                bool signalled = cde.Wait(5000);
                ThingsThatHappenWithoutUI("frmGroups::TurnDownForWhat");

                // Local mode writes an IO word of 0 to each connected load bank. This clears every
                // bit, including the SoftIO0 bit set in the fan step. It uses a second countdown
                // with the same Reset(1), AddCount, Signal and Wait pattern.
                if (AlsoLeaveRemoteMode == true)
                {
                    Program.SetSplash("Switching to Local Mode...");
                    CountdownEvent cde2 = new CountdownEvent(0);
                    cde2.Reset(1);

                    foreach (LoadbankTCPThreadConnection c in Group_iLBs)
                    {
                        if ((c != null) && (c.SocketConnected == true))
                        {
                            UInt32 SetState = 0;
                            cde2.AddCount(1);
                            c.SetIOState(SetState, SettingsHandler.Delays.IO_RemoteMode, cde2);
                            ItterativeDelay((int)SettingsHandler.Delays.Iteration_RemoteMode);
                            Application.DoEvents();
                        }
                    }

                    cde2.Signal();
                    bool signalled2 = cde2.Wait(5000);

                    ThingsThatHappenWithoutUI("frmGroups::TurnDownForWhat::2");
                }
            }
        }

        /// <summary>
        /// Holds one row per Cx handler. Every write to dtListing shown here takes Lock_dtListing
        /// first.
        /// </summary>
        public static class Cxs
        {
            /// <summary>
            /// The static constructor builds the table before any member of Cxs is first used, so
            /// dtListing is set before AddCx or Cx_Update run.
            /// </summary>
            static Cxs()
            {
                dtListing = Create_CxConfigurationDataTable();
            }

            public static DataTable dtListing = null;
            private static object Lock_dtListing = new object();

            /// <summary>
            /// Six visible columns come first. State and Obj are set to MappingType.Hidden, which
            /// keeps them out of bound grid views and XML output while code can still read them by
            /// name.
            /// </summary>
            private static DataTable Create_CxConfigurationDataTable()
            {
                DataTable dtLocalListing = new DataTable("CxConfiguration");

                DataColumn Col1 = dtLocalListing.Columns.Add("Cx IP", typeof(string));
                DataColumn Col2 = dtLocalListing.Columns.Add("Status", typeof(string)); //filled by Code
                DataColumn Col3 = dtLocalListing.Columns.Add("FreeSpace", typeof(double)); //filled by Code
                DataColumn Col4 = dtLocalListing.Columns.Add("Vrms", typeof(string));
                DataColumn Col5 = dtLocalListing.Columns.Add("Irms", typeof(string));
                DataColumn Col6 = dtLocalListing.Columns.Add("UpdateTime", typeof(DateTime));

                DataColumn Col7 = dtLocalListing.Columns.Add("State", typeof(bool)); //Hidden
                DataColumn Col8 = dtLocalListing.Columns.Add("Obj", typeof(CxHandler)); //Hidden

                Col7.ColumnMapping = MappingType.Hidden;
                Col8.ColumnMapping = MappingType.Hidden;

                return dtLocalListing;
            }

            /// <summary>
            /// A null row is ignored. The handler's thread is stopped before its row is removed, so
            /// no running handler is left without a row. Unlike Cx_CloseEveryone, this does not
            /// call Disconnect.
            /// </summary>
            public static void RemoveEntry(DataRow drToEdit)
            {
                if (drToEdit != null)
                {
                    lock (Lock_dtListing)
                    {
                        CxHandler CurrentCx = drToEdit["Obj"] as CxHandler;
                        if (CurrentCx != null)
                        {
                            CurrentCx.StopThread();
                        }
                        dtListing.Rows.Remove(drToEdit);
                    }
                }
            }

            public static void AddCx(string strIP)
            {
                if (dtListing != null)
                {
                    lock (Lock_dtListing)
                    {
                        bool AddCx = true;

                        foreach (DataRow dr in dtListing.Rows)
                        {
                            CxHandler chtocheck = dr["Obj"] as CxHandler;
                            if (chtocheck != null)
                            {
                                if (chtocheck.IPAddressString.Equals(strIP))
                                {
                                    AddCx = false;
                                    break;
                                }
                            }
                        }

                        if (AddCx == true)
                        {
                            // The wait below happens while Lock_dtListing is held. For up to 2000
                            // ms, RemoveEntry, Cx_Update and Cx_CloseEveryone block on the lock.
                            AutoResetEvent are = new AutoResetEvent(false);
                            // The handler is created on port RX_SOFTWARE_PORT and signals the event once it is
                            // ready.
                            CxHandler CurrentCx = new CxHandler(Program.UIContext, strIP, CxHandler.RX_SOFTWARE_PORT, are);
                            bool OurIsSet = are.WaitOne(2000);
                            System.Console.WriteLine("Cx Signalled: " + OurIsSet.ToString());

                            // The row is added if the handler signalled within 2 s or reports a
                            // connected socket. If neither is true, no row is added and the
                            // handler is not kept in the table.
                            if ((OurIsSet == true) || (CurrentCx.SocketConnected == true))
                            {
                                DataRow drNew = dtListing.NewRow();
                                drNew["Cx IP"] = CurrentCx.TheIPAddress;
                                drNew["Obj"] = CurrentCx;
                                dtListing.Rows.Add(drNew);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Copies each handler's cached state, storage and display values into its row under
            /// the lock. Rows whose Obj is not a CxHandler are left untouched.
            /// </summary>
            public static void Cx_Update()
            {
                if (dtListing != null)
                {
                    lock (Lock_dtListing)
                    {
                        foreach (DataRow dr in dtListing.Rows)
                        {
                            CxHandler CurrentCx = dr["Obj"] as CxHandler;
                            if (CurrentCx != null)
                            {
                                MonitorSampleState mss = CurrentCx._Cached_SampleState;
                                SwellStateType swellState = CurrentCx._Cached_SwellState;
                                // The raw swell state number is cast straight to SwellStates
                                // before CxStatesToString maps it to a label.
                                SwellStates ss = (SwellStates)swellState.State;

                                StorageSizeType sst = CurrentCx._Cached_StorageSize;
                                DispValsType vals = CurrentCx._Cached_DisplayValues;

                                double AvgV_LN = (vals.volts[0] + vals.volts[1] + vals.volts[4]) / 3.0;

                                dr["Status"] = Nodes.Cxs.CxStatesToString(CurrentCx.SocketConnected, mss, ss);
                                dr["FreeSpace"] = sst.Available;

                                string strVoltages = "--/--/--";
                                string strCurrents = "--/--/--";
                                if (vals.stat == 0) //decode.. 0 = Okay, 1 = investigate..
                                {
                                    // Shows volts entries 0, 1 and 4 and curr entries 0, 1 and 2,
                                    // each rounded to a whole number. For example, volts 239.6,
                                    // 240.2 and 241.5 give "240/240/242". When stat is non-zero,
                                    // the "--/--/--" placeholders stay in place.
                                    strVoltages = vals.volts[0].ToString("0") + "/" + vals.volts[1].ToString("0") + "/" + vals.volts[4].ToString("0");
                                    strCurrents = vals.curr[0].ToString("0") + "/" + vals.curr[1].ToString("0") + "/" + vals.curr[2].ToString("0");
                                }
                                dr["Vrms"] = strVoltages;
                                dr["Irms"] = strCurrents;

                                dr["UpdateTime"] = CurrentCx.LastPollTime;
                                // The hidden State column mirrors socket connectivity, the same
                                // flag that drives the "Disconnected" status.
                                dr["State"] = CurrentCx.SocketConnected;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Stops and disconnects every handler, then Clear removes all rows. Everything runs
            /// under the same lock as the other table edits.
            /// </summary>
            public static void Cx_CloseEveryone()
            {
                lock (Lock_dtListing)
                {
                    foreach (DataRow dr in dtListing.Rows)
                    {
                        CxHandler CurrentCx = dr["Obj"] as CxHandler;
                        if (CurrentCx != null)
                        {
                            CurrentCx.StopThread();
                            CurrentCx.Disconnect(false);
                        }
                    }
                    dtListing.Clear();
                }
            }

            /// <summary>
            /// The checks run in order, and the first match wins. A disconnected socket always
            /// gives "Disconnected", whatever the other states are. InvalidCompare only becomes
            /// "Ready" or "Capturing" when paired with the Empty or Recording swell state; paired
            /// with any other swell state it falls through to "Invalid". For example, a connected
            /// unit with Stopped gives "Stopped" whatever its swell state is.
            /// </summary>
            public static string CxStatesToString(bool Connected, MonitorSampleState mss, SwellStates ss)
            {
                string Result = "";

                if (Connected == false)
                {
                    Result = "Disconnected";
                }
                else if ((mss == MonitorSampleState.InvalidCompare) && (ss == SwellStates.Empty))
                {
                    Result = "Ready";
                }
                else if ((mss == MonitorSampleState.InvalidCompare) && (ss == SwellStates.Recording))
                {
                    Result = "Capturing";
                }
                else if (mss == MonitorSampleState.Stopped)
                {
                    Result = "Stopped";
                }
                else if (mss == MonitorSampleState.SampleInMemory)
                {
                    Result = "Full";
                }
                else if (mss == MonitorSampleState.InProgress_PollingForFinish)
                {
                    Result = "Busy";
                }
                else
                {
                    Result = "Invalid";
                }

                return Result;
            }
        }

        public static partial class Poller
        {
            /// <summary>
            /// Builds dtPoller on first use of Poller. lock_dtPoller is public, so code outside
            /// this class can share the lock.
            /// </summary>
            static Poller()
            {
                dtPoller = CreateTCPPollerTable();
            }

            public static object lock_dtPoller = new object();
            private static DataTable dtPoller = null;

            /// <summary>
            /// Default values let a bare NewRow hold empty strings, zeros and a Group of "--". A
            /// new row therefore only matches a group filter for "--" until its Group is set. State
            /// and LastResponse have no default and start as DBNull.
            /// </summary>
            private static DataTable CreateTCPPollerTable()
            {
                DataTable dtLocalPoll = new DataTable("Loadbanks");

                DataColumn dcIP = dtLocalPoll.Columns.Add("IPAddress", typeof(string));
                DataColumn dcMAC = dtLocalPoll.Columns.Add("MAC", typeof(string));
                DataColumn dcModel = dtLocalPoll.Columns.Add("Model", typeof(string));
                DataColumn dcSerial = dtLocalPoll.Columns.Add("Serial#", typeof(string));
                DataColumn dcFW = dtLocalPoll.Columns.Add("Version", typeof(string));

                DataColumn dcGroup = dtLocalPoll.Columns.Add("Group", typeof(string));
                DataColumn dcNickname = dtLocalPoll.Columns.Add("Nickname", typeof(string));

                DataColumn dcMode = dtLocalPoll.Columns.Add("Mode", typeof(string));
                DataColumn dcCapacity = dtLocalPoll.Columns.Add("Capacity (KW/A)", typeof(string));
                DataColumn dcApplied_KW = dtLocalPoll.Columns.Add("Applied(KW)", typeof(double));
                DataColumn dcApplied_KVAR = dtLocalPoll.Columns.Add("Applied(KVAR)", typeof(double));

                DataColumn dcAvgVrms = dtLocalPoll.Columns.Add("Avg Vrms", typeof(double));
                DataColumn dcAvgIrms = dtLocalPoll.Columns.Add("Avg Irms", typeof(double));
                DataColumn dcAvgKW = dtLocalPoll.Columns.Add("Avg KW", typeof(double));
                DataColumn dcAvgKVAR = dtLocalPoll.Columns.Add("Avg KVAR", typeof(double));

                DataColumn dcIO = dtLocalPoll.Columns.Add("IO", typeof(string));
                DataColumn dcAlarms = dtLocalPoll.Columns.Add("Alarms", typeof(string));
                DataColumn dcLastResponse = dtLocalPoll.Columns.Add("LastResponse", typeof(DateTime));

                DataColumn dcMRT = dtLocalPoll.Columns.Add("MRT", typeof(double));
                DataColumn dcART = dtLocalPoll.Columns.Add("ART", typeof(double));
                DataColumn dcRCC = dtLocalPoll.Columns.Add("RCC", typeof(int));
                DataColumn dcMW = dtLocalPoll.Columns.Add("MW", typeof(int));
                DataColumn dcTTC = dtLocalPoll.Columns.Add("TTC", typeof(int));

                DataColumn dcState = dtLocalPoll.Columns.Add("State", typeof(bool)); // Just for Coloring the background cell
                DataColumn dcStatus = dtLocalPoll.Columns.Add("Status", typeof(string)); // Just for Coloring the background cell
                DataColumn dcCanBeInGroups = dtLocalPoll.Columns.Add("CanBeInGroups", typeof(bool));
                DataColumn dcObj = dtLocalPoll.Columns.Add("Obj", typeof(object));

                dcState.ColumnMapping = MappingType.Hidden;
                dcStatus.ColumnMapping = MappingType.Hidden;
                dcCanBeInGroups.ColumnMapping = MappingType.Hidden;
                dcObj.ColumnMapping = MappingType.Hidden;

                //now set them
                dcIP.DefaultValue = "";
                dcMAC.DefaultValue = "";
                dcModel.DefaultValue = "";
                dcSerial.DefaultValue = "";
                dcFW.DefaultValue = "";
                dcGroup.DefaultValue = "--";
                dcNickname.DefaultValue = "";

                dcMode.DefaultValue = "";
                dcCapacity.DefaultValue = "";
                dcApplied_KW.DefaultValue = 0.0;
                dcApplied_KVAR.DefaultValue = 0.0;

                dcAvgVrms.DefaultValue = 0.0;
                dcAvgIrms.DefaultValue = 0.0;
                dcAvgKW.DefaultValue = 0.0;
                dcAvgKVAR.DefaultValue = 0.0;

                dcIO.DefaultValue = "";
                dcAlarms.DefaultValue = "";

                dcMRT.DefaultValue = 0.0;
                dcART.DefaultValue = 0.0;
                dcRCC.DefaultValue = 0;
                dcMW.DefaultValue = 0;
                dcTTC.DefaultValue = 0;

                dcStatus.DefaultValue = ""; // Just for Coloring the background cell
                dcCanBeInGroups.DefaultValue = true;

                foreach (string colNames in new String[] { "State", "Status", "Obj", "CanBeInGroups" })
                {
                    if (dtLocalPoll.Columns.Contains(colNames) == true)
                    {
                        dtLocalPoll.Columns[colNames].ColumnMapping = System.Data.MappingType.Hidden;
                    }
                }
                return dtLocalPoll;
            }

            /// <summary>
            /// Doubles each single quote so the name can sit inside a quoted DataTable.Select
            /// literal, and turns null into an empty name. For example, "Bob's" becomes "Bob''s",
            /// giving the filter Group='Bob''s'.
            /// </summary>
            private static string EscapeGroupFilterValue(string strGroupName)
            {
                return (strGroupName ?? "").Replace("'", "''");
            }

            /// <summary>
            /// Returns the shared table object itself. Changes made through it affect every other
            /// caller.
            /// </summary>
            public static DataTable GetPollerDataTable()
            {
                return dtPoller;
            }

            /// <summary>
            /// The match is on the whole Group value. DataTable.Select follows the table's
            /// CaseSensitive setting, which defaults to false, so "GroupA" also matches "groupa".
            /// </summary>
            public static DataRow[] GetFilteredByGroupRows(string strGroupName)
            {
                return dtPoller.Select("Group='" + EscapeGroupFilterValue(strGroupName) + "'");
            }

            /// <summary>
            /// Returns the load bank connections for a group. Rows whose Obj holds another type, or
            /// DBNull, give null from the as cast and are skipped.
            /// </summary>
            public static List<LoadbankTCPThreadConnection> GetGroupLoadBanks(string strGroupName)
            {
                List<LoadbankTCPThreadConnection> lTLBTCP = new List<LoadbankTCPThreadConnection>();

                string sortOrder = "";
                DataRow[] drGroup = dtPoller.Select("Group='" + EscapeGroupFilterValue(strGroupName) + "'", sortOrder);

                foreach (DataRow dr in drGroup)
                {
                    LoadbankTCPThreadConnection lttc = dr["Obj"] as LoadbankTCPThreadConnection;
                    if (lttc != null)
                    {
                        lTLBTCP.Add(lttc);
                    }
                }
                return lTLBTCP;
            }

            /// <summary>
            /// Same group filter as GetGroupLoadBanks, but the cast is to the aTCPThread base, so
            /// any connection type derived from it is returned.
            /// </summary>
            public static List<aTCPThread> GetGroupConnections(string strGroupName)
            {
                List<aTCPThread> lTLBTCP = new List<aTCPThread>();

                string sortOrder = "";
                DataRow[] drGroup = dtPoller.Select("Group='" + EscapeGroupFilterValue(strGroupName) + "'", sortOrder);

                foreach (DataRow dr in drGroup)
                {
                    aTCPThread lttc = dr["Obj"] as aTCPThread;
                    if (lttc != null)
                    {
                        lTLBTCP.Add(lttc);
                    }
                }
                return lTLBTCP;
            }

            /// <summary>
            /// Builds a list of distinct hardware configs. Configs whose switch values come from
            /// GenericUnit are compared with the generic-unit comparer; all others use the enum
            /// comparer. Each check runs against the whole list so far, including the optional
            /// LPH100Config. A connected config equal to that default under the chosen comparer is
            /// therefore not added again. Rows without a load bank connection or without a
            /// LastHardwareConfig add nothing.
            /// </summary>
            public static aHardwareConfig[] GetConnectedLoadbankConfigs(bool AlwaysIncludeLPH100)
            {
                List<aHardwareConfig> ListResults = new List<aHardwareConfig>();

                //load the defaults only..
                if (AlwaysIncludeLPH100 == true)
                {
                    ListResults.Add(new LPH100Config());
                }

                IEqualityComparer<aHardwareConfig> Compare_EnumType = aHardwareConfig.GetConfigENUMCompare();
                IEqualityComparer<aHardwareConfig> Compare_GenericUnit = aHardwareConfig.GetConfigGenericUnitCompare();

                foreach (DataRow dr in dtPoller.Rows)
                {
                    LoadbankTCPThreadConnection lttc = dr["Obj"] as LoadbankTCPThreadConnection;
                    if (lttc != null)
                    {
                        if (lttc.LastHardwareConfig != null)
                        {
                            if (lttc.LastHardwareConfig.SwitchValuesComesFrom == ValueComesFrom.GenericUnit)
                            {
                                bool AlreadyInList = ListResults.Contains(lttc.LastHardwareConfig, Compare_GenericUnit);
                                if (AlreadyInList == false)
                                {
                                    ListResults.Add(lttc.LastHardwareConfig);
                                }
                            }
                            else
                            {
                                if (ListResults.Contains(lttc.LastHardwareConfig, Compare_EnumType) == false)
                                {
                                    ListResults.Add(lttc.LastHardwareConfig);
                                }
                            }
                        }
                    }
                }


                return ListResults.ToArray();
            }

            /// <summary>
            /// Passes true so the LPH100 default is always checked along with the connected
            /// configs. Returns true as soon as any config reports at least 1 VAR for tap position
            /// 0.
            /// </summary>
            public static bool AnyConnectedUnitsHaveKVAR()
            {
                bool Result = false;
                aHardwareConfig[] AllConfigs = GetConnectedLoadbankConfigs(true);
                foreach (aHardwareConfig config in AllConfigs)
                {
                    var TapCapacity = config.GetTapPositionCapacity(0, null);
                    if (TapCapacity.VAR >= 1)
                    {
                        Result = true;
                        break;
                    }
                }
                return Result;
            }

            /// <summary>
            /// ToTable(true, ...) keeps one row per distinct Model seen through the DefaultView, so
            /// any filter set on that view limits the result. A DBNull model becomes an empty
            /// string through ToString.
            /// </summary>
            private static string[] ___GetConnectedLoadbankModels()
            {
                List<string> lstStr = new List<string>();

                DataTable dtModels = dtPoller.DefaultView.ToTable(true, new string[] { "Model" });

                foreach (DataRow dr in dtModels.Rows)
                {
                    lstStr.Add(dr["Model"]?.ToString() ?? "");
                }
                return lstStr.ToArray();
            }

            /// <summary>
            /// IPAddress.Equals compares the address value, not the object, and any aTCPThread row
            /// counts. A null argument matches nothing.
            /// </summary>
            public static bool IsIPAddressAlreadyInConnectedList(IPAddress ipa)
            {
                bool Result = false;
                foreach (DataRow dr in dtPoller.Rows)
                {
                    aTCPThread tt = dr["Obj"] as aTCPThread;
                    if (tt != null)
                    {
                        if (tt.TheIPAddress.Equals(ipa))
                        {
                            Result = true;
                            break;
                        }
                    }
                }
                return Result;
            }

            /// <summary>
            /// Returns the first load bank connection with the given address, or null. A Sigma row
            /// with the same address is skipped because the cast fails.
            /// </summary>
            private static LoadbankTCPThreadConnection __GetConnectionFromIPAddress(IPAddress ipa)
            {
                LoadbankTCPThreadConnection Result = null;

                foreach (DataRow dr in dtPoller.Rows)
                {
                    LoadbankTCPThreadConnection tt = dr["Obj"] as LoadbankTCPThreadConnection;
                    if (tt != null)
                    {
                        if (tt.TheIPAddress.Equals(ipa))
                        {
                            Result = tt;
                            break;
                        }
                    }
                }
                return Result;
            }

            /// <summary>
            /// The Sigma counterpart of __GetConnectionFromIPAddress. It returns the first matching
            /// Sigma connection, or null.
            /// </summary>
            private static SigmaTCPThreadConnection __GetSigmaConnectionFromIPAddress(IPAddress ipa)
            {
                SigmaTCPThreadConnection Result = null;

                foreach (DataRow dr in dtPoller.Rows)
                {
                    SigmaTCPThreadConnection tt = dr["Obj"] as SigmaTCPThreadConnection;
                    if (tt != null)
                    {
                        if (tt.TheIPAddress.Equals(ipa))
                        {
                            Result = tt;
                            break;
                        }
                    }
                }
                return Result;
            }

            /// <summary>
            /// The column is named "obj" here. DataRow falls back to a case-insensitive column
            /// lookup when there is no exact match, so this still reads the "Obj" column.
            /// DBNull.Equals returns false for a connection object, and the method returns null
            /// when no row matches.
            /// </summary>
            private static DataRow GetRowFromConnection(LoadbankTCPThreadConnection lttc)
            {
                DataRow Result = null;

                foreach (DataRow dr in dtPoller.Rows)
                {
                    if (dr["obj"].Equals(lttc))
                    {
                        Result = dr;
                        break;
                    }
                }

                return Result;
            }
        }
    }
}
