/*
 * Keeps the shared list of live device connections and drives power-down, blower, volt-mode and
 * remote-mode sequences on loadbank units. Discovery creates a LoadbankTCPThreadConnection or
 * SigmaTCPThreadConnection, hooks its events to the static handlers here and adds it to
 * ActiveConnections while holding Lock_ActiveLoadBanks. The device message and error handlers add
 * lines to DeviceMessages under Lock_DeviceMessages, and GetDeviceMessages copies them out.
 * Lookup, snapshot and removal methods take the same ActiveConnections lock. The IO sequences
 * build bit masks from each unit's last payload and send them in a fixed order with timed delays,
 * pumping UI messages between steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Velterex.SigmaAPI;
using NorvoRo.Dialogs;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;

using NorvoRo;

using NorvoRo.CustomControls;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        /// <summary>
        /// Pairs a column name with a value, so a data row can be identified by one cell; the
        /// column name defaults to "Serial#" and the value to null.
        /// </summary>
        public class UniqueDataRowID
        {
            public string ColumnName = "Serial#";
            public object ColumnValue = null;

            public UniqueDataRowID() { }
            /// <summary>
            /// The name comes first and the value is optional, so new UniqueDataRowID("IP") keeps
            /// ColumnValue null.
            /// </summary>
            public UniqueDataRowID(string strColumnName, object oColumnValue = null)
            {
                this.ColumnValue = oColumnValue;
                this.ColumnName = strColumnName;
            }
        }


        /// <summary>
        /// Holds a DataGridView scroll position so it can be read or logged; each field stays -1
        /// until Parse runs.
        /// </summary>
        class dgvState
        {
            public int rowIDX = -1;
            public int colIDX = -1;
            public int extraCol = -1;
            public int horizScroll = -1;

            public dgvState() { }
            /// <summary>
            /// Captures the grid's position at once, the same as calling Parse on a default
            /// instance.
            /// </summary>
            public dgvState(DataGridView dgv)
            {
                Parse(dgv);
            }

            /// <summary>
            /// Reads the first visible scrolling row and column, the hidden pixel width of the
            /// first visible column and the horizontal offset. The values are copied, so later
            /// scrolling does not change this object.
            /// </summary>
            public void Parse(DataGridView dgv)
            {
                this.rowIDX = dgv.FirstDisplayedScrollingRowIndex;
                this.colIDX = dgv.FirstDisplayedScrollingColumnIndex;
                this.extraCol = dgv.FirstDisplayedScrollingColumnHiddenWidth;
                this.horizScroll = dgv.HorizontalScrollingOffset;
            }

            /// <summary>
            /// Produces text such as "[12, 3], extraC=5, hScroll=140" for row 12, column 3, 5
            /// hidden pixels and a 140-pixel offset.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[{0}, {1}], extraC={2}, hScroll={3}", rowIDX, colIDX, extraCol, horizScroll);
            }
        }

        /// <summary>
        /// Flash light for a period
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="myMsgBox"></param>
        /// <param name="strOptionalGroupName"></param>
        /// <param name="aryLBs"></param>
        public static void LocateUnits(IWin32Window owner, MsgBox myMsgBox
                                    , string strOptionalGroupName
                                    , List<aTCPThread> aryLBs)
        {
            ResultStatus rs = ResultStatus.Unknown_Error;

            // A LocateTimeSeconds of zero, or an empty list, skips both the question and the
            // paging, and no dialog is shown.
            uint secondsToBlink = SettingsHandler.Connection.LocateTimeSeconds;
            bool ReadyToSend = (aryLBs.Count > 0 && secondsToBlink != 0);
            if (ReadyToSend)
            {
                string strQuestion = "";
                // A group name switches the wording to name that group; otherwise the text speaks
                // of the selected units. Both forms include the blink time in seconds.
                if (!string.IsNullOrEmpty(strOptionalGroupName))
                {
                    strQuestion = string.Format("\r\nAll iLB units in Group [{0}] will rapidly blink their green light for {1} second(s).\r\n\r\nContinue?"
                        , strOptionalGroupName, secondsToBlink);
                }
                else
                {
                    strQuestion = string.Format("\r\nAll selected iLB units will rapidly blink their green light for {0} second(s).\r\n\r\nContinue?"
                        , secondsToBlink);
                }

                // Nothing is sent unless the user answers OK, so cancelling leaves every unit
                // alone.
                DialogResult dr = myMsgBox.ShowDialog(owner, strQuestion, "Locate Group", true, false);
                if (dr == DialogResult.OK)
                {
                    // Only entries that cast to LoadbankTCPThreadConnection are paged, one at a
                    // time, each with the same blink time. rs holds only the status of the last
                    // unit paged.
                    foreach (aTCPThread ath in aryLBs)
                    {
                        LoadbankTCPThreadConnection theLoadbank = ath as LoadbankTCPThreadConnection;
                        if (theLoadbank != null)
                        {
                            rs = theLoadbank.PageUnitQueued(secondsToBlink);
                        }
                        else
                        {
                            SigmaTCPThreadConnection theSigma = ath as SigmaTCPThreadConnection;
                            if (theSigma != null)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps special float values to JSON-style tokens and returns any other value as the boxed
        /// float. Negative and positive infinity become strings that carry their own double quotes,
        /// for example "\"-Infinity\"".
        /// </summary>
        public static object F2J2(float f)
        {
            object jsonMath = f;
            if (float.IsNegativeInfinity(f))
            {
                jsonMath = "\"-Infinity\"";
            }
            else if (float.IsPositiveInfinity(f))
            {
                jsonMath = "\"+Infinity\"";
            }
            else if (float.IsNaN(f))
            {
                // NaN gets the bare text NaN, with no surrounding quotes, unlike the two infinity
                // cases.
                jsonMath = "NaN";
            }
            return jsonMath;
        }
        /// <summary>
        /// Only NaN is replaced, by the text null; infinities and ordinary numbers come back as the
        /// boxed float.
        /// </summary>
        public static object F2J(float f)
        {
            object jsonMath = f;
            if (float.IsNaN(f))
            {
                jsonMath = "null";
            }
            return jsonMath;
        }
        /// <summary>
        /// Double version of F2J: NaN becomes the text null and every other value, infinities
        /// included, is returned boxed as a double.
        /// </summary>
        public static object D2J(double f)
        {
            object jsonMath = f;
            if (double.IsNaN(f))
            {
                jsonMath = "null";
            }
            return jsonMath;
        }

        /// <summary>
        /// Every writer to DeviceMessages goes through this lock, which GetDeviceMessages also
        /// takes, so adds and copies never overlap.
        /// </summary>
        private static void AddDeviceMessage(string strMsg)
        {
            lock (Lock_DeviceMessages)
            {
                DeviceMessages.Add(strMsg);
            }
        }

        /// <summary>
        /// Writes the unit's RTC time reset to the local system log; a missing serial number or IP
        /// is shown as empty text inside the brackets.
        /// </summary>
        private static void lttc_TimeResetOnRTC(object sender, DeviceIPAndMessageEventArgs e)
        {
            string SN = e.SerialNumber ?? "";
            string IP = e.theIP?.ToString() ?? "";
            SysLogger.SendLocal("LB [" + SN + "(" + IP + ")] => RTC Time Reset [" + e.Message + "]");
        }

        /// <summary>
        /// The sender is cast to aTCPThread to find the IP, and a sender of another type is logged
        /// as {Unknown}.
        /// </summary>
        private static void ltc_DeviceMessage(object sender, DeviceMessageEventArgs e)
        {
            aTCPThread obj = sender as aTCPThread;
            string strIP = obj != null ? obj.IPAddressString : "{Unknown}";
            // Each line carries the local time it was received, then the IP in brackets, then the
            // device's message text.
            string msg = string.Format("{0} ::: [{1}] {2}", DateTime.Now, strIP, e.Message);

            AddDeviceMessage(msg);
        }

        /// <summary>
        /// Same IP lookup as the message handler, but the line has no time stamp and shows both the
        /// message and the error object.
        /// </summary>
        private static void ltc_DeviceError(object sender, ExceptionEventArgs e)
        {
            aTCPThread obj = sender as aTCPThread;
            string strIP = obj != null ? obj.IPAddressString : "{Unknown}";
            string msg = string.Format("[{0}] error: {1} {2}", strIP, e.Message, e.Error);

            AddDeviceMessage(msg);
        }

        /// <summary>
        /// Logs reconnects in the same "LB [serial(IP)]" form as the RTC reset handler.
        /// </summary>
        private static void lttc_ReconnectedMessage(object sender, DeviceIPAndMessageEventArgs e)
        {
            string SN = e.SerialNumber ?? "";
            string IP = e.theIP?.ToString() ?? "";
            SysLogger.SendLocal("LB [" + SN + "(" + IP + ")] => Reconnect [" + e.Message + "]");
        }

        /// <summary>
        /// Returns a copy taken under the lock, so the caller can read it while handlers keep
        /// adding. The stored list is not cleared here, so each call returns every message added so
        /// far.
        /// </summary>
        public static string[] GetDeviceMessages()
        {
            string[] msgs = new string[0];

            lock (Lock_DeviceMessages)
            {
                msgs = DeviceMessages.ToArray();
            }

            return msgs;
        }

        /// <summary>
        /// A null connection is ignored. Without an AsyncResult handler the connection is still
        /// registered for errors, messages, RTC resets and reconnects; only the console line
        /// records that the handler is missing.
        /// </summary>
        public static void AssignMessageHandlers(LoadbankTCPThreadConnection lttc
                                                , EventHandler<LoadbankEventArgs> AsyncResultHandler)
        {
            if (lttc != null)
            {
                if (AsyncResultHandler != null)
                {
                    lttc.AsyncResult += AsyncResultHandler;
                }
                else
                {
                    Console.WriteLine(DateTime.Now.ToString() + " ::: Could not attach Program.frmMainForm.frmLoadbanks.lttc_AsyncResult()");
                }
                // These four subscriptions are added on every call, so calling this twice for one
                // connection makes each handler run twice per event.
                lttc.DeviceError += new EventHandler<ExceptionEventArgs>(ltc_DeviceError);
                lttc.DeviceMessage += new EventHandler<DeviceMessageEventArgs>(ltc_DeviceMessage);
                lttc.TimeResetOnRTC += new EventHandler<DeviceIPAndMessageEventArgs>(lttc_TimeResetOnRTC);
                lttc.ReconnectedMessage += new EventHandler<DeviceIPAndMessageEventArgs>(lttc_ReconnectedMessage);



            }
        }


        /// <summary>
        /// Gives display text for the three listed algorithms; any other value returns an empty
        /// string.
        /// </summary>
        public static string LSA_ToString(LoadSharingAlgorithm lsa)
        {
            string str = "";
            switch (lsa)
            {
                case LoadSharingAlgorithm.Balanced: str = "Balanced(Default)"; break;
                case LoadSharingAlgorithm.PriorityCapacity: str = "Priority: Capacity"; break;
                case LoadSharingAlgorithm.PriorityNickname: str = "Priority: Nickname"; break;
            }
            return str;
        }

        public static partial class LoadBanks
        {
            /// <summary>
            /// Upper limit in milliseconds for the CountdownEvent waits in SetVoltMode.
            /// </summary>
            public const int WaitForIOCompleteMS = 3000;

            /// <summary>
            /// Stops every connection and empties the list in one pass under the lock, so no lookup
            /// can see a half-closed set.
            /// </summary>
            public static void CloseOutEveryone()
            {
                lock (Lock_ActiveLoadBanks)
                {
                    // All threads are signalled to stop first and only then joined one by one, so
                    // they shut down in parallel and the total wait is close to that of the
                    // slowest thread rather than the sum of all.
                    List<aTCPThread> lstAths = ActiveConnections;

                    //signal all to stop, no wait
                    for (int i = 0; i < lstAths.Count; i++)
                    {
                        //stop thread and closeout offline
                        lstAths[i].QuickStopNoWait();
                    }
                    //wait for thread to finish
                    for (int i = 0; i < lstAths.Count; i++)
                    {
                        //stop thread and closeout offline
                        lstAths[i].StopThread();
                    }

                    // The list is emptied only after every StopThread call has returned.
                    lstAths.Clear();
                }

            }

            /// <summary>
            /// Sigma connections always use the Modbus port and get only the error, message and
            /// reconnect handlers; no AsyncResult or RTC reset handler is attached.
            /// </summary>
            public static SigmaTCPThreadConnection AddSigmaToDiscovered(SynchronizationContext ThreadInvokerContext, IPAddress ip)
            {
                SigmaTCPThreadConnection theSigma = new SigmaTCPThreadConnection(ThreadInvokerContext, ip, SigmaTCPThreadConnection.MODBUS_PORT);

                // Handlers are attached before the connection enters the list, so any caller that
                // finds it there already has its events hooked.
                lock (Lock_ActiveLoadBanks)
                {
                    theSigma.DeviceError += new EventHandler<ExceptionEventArgs>(Nodes.ltc_DeviceError);
                    theSigma.DeviceMessage += new EventHandler<DeviceMessageEventArgs>(Nodes.ltc_DeviceMessage);
                    theSigma.ReconnectedMessage += new EventHandler<DeviceIPAndMessageEventArgs>(Nodes.lttc_ReconnectedMessage);

                    ActiveConnections.Add(theSigma);
                }

                return theSigma;
            }
            
            /// <summary>
            /// Creates and registers a loadbank connection, then may push its group's remote
            /// temperature setup to it. lmd may be null; the MAC then counts as empty.
            /// </summary>
            public static LoadbankTCPThreadConnection AddLoadBankToDiscovered(SynchronizationContext ThreadInvokerContext, IPAddress ip,
                                                                        EventHandler<LoadbankEventArgs> AsyncResultHandler,
                                                                        LoadbankModelData lmd)
            {
                // These flags are fixed locals, so only units whose MAC maps to a real group are
                // given the group's setup, and units without a group are left alone.
                bool assign_colorCode_group = true;     //T=set all units that are assigned to groupname(real group) a new remote temp setup with group properties
                bool assign_noColorCode_group = false;   //T=set all units that aren't assigned to groupname(real group) a new remote temp setup with group properties
                bool use_session_assignments = true;    //T=use group remote temp setup assignments from last config file, F=use whatever
                
                LoadbankTCPThreadConnection lttc = new LoadbankTCPThreadConnection(ThreadInvokerContext, ip);

                lock (Lock_ActiveLoadBanks)
                {
                    Nodes.AssignMessageHandlers(lttc, AsyncResultHandler);

                    ActiveConnections.Add(lttc);
                }

                if (use_session_assignments) //T=use group remote temp setup assignments from last config file, F=use whatever
                {
                    // An empty or all-zero MAC only writes a trace line; the group lookup below
                    // still runs with that value.
                    string strMAC = lmd?.MAC ?? "";
                    if (strMAC == "" || strMAC == "000000000000")
                    {
                        Trace.WriteLine("AddLoadBankToDiscovered() Did not get MAC in time for: " + ip);
                    }
                    Groups.GroupObject go = Groups.GetGroupInfoFromMAC(strMAC);

                    bool applyGroupTemperatureSetup = false;
                    // With assign_noColorCode_group false, the second test can never set the flag,
                    // so the choice rests on go.isRealGroup alone.
                    if (assign_colorCode_group && go.isRealGroup)
                    {
                        applyGroupTemperatureSetup = true;
                    }
                    if (assign_noColorCode_group && !go.isRealGroup)
                    {
                        applyGroupTemperatureSetup = true;
                    }

                    // The group setter takes a list, so the single new connection is wrapped in a
                    // one-item list, and only that unit is changed.
                    if (applyGroupTemperatureSetup)
                    {
                        List<aTCPThread> Connected = new List<aTCPThread>();
                        Connected.Add(lttc);

                        Groups.SetEveryonesRemoteTemperatureSetupForGroup(Connected
                            , go);
                    }
                }

                return lttc;
            }

            /// <summary>
            /// Removes every connection with this IP, not just the first, and returns how many
            /// went; a null IP returns 0 without locking.
            /// </summary>
            public static int RemoveAllLoadBanksByIP(IPAddress ip, bool AlsoDisconnect)
            {
                int nRemoved = 0;

                if (ip != null)
                {
                    lock (Lock_ActiveLoadBanks)
                    {
                        List<aTCPThread> lstAths = ActiveConnections;
                        for (int i = 0; i < lstAths.Count; i++)
                        {
                            // Equals compares address values, so a separate IPAddress object with
                            // the same address still matches.
                            if (lstAths[i].TheIPAddress.Equals(ip)) //if we find a match
                            {
                                if (AlsoDisconnect)
                                {
                                    //stop thread and closeout offline
                                    lstAths[i].StopThread();
                                }

                                //remove from list
                                lstAths.RemoveAt(i);
                                nRemoved++;

                                // After RemoveAt, the next item shifts into slot i. For [A, B, B,
                                // C] with B matching, removing index 1 and stepping back to 0 lets
                                // the loop check the second B at index 1 again.
                                i--; //rewind one
                            }
                        }
                    }
                }

                return nRemoved;
            }

            /// <summary>
            /// Matches by reference rather than by IP, so only this exact connection object is
            /// stopped and removed. The count is 0 or 1 unless it was added more than once.
            /// </summary>
            public static int RemoveAllLoadBanksByObject(LoadbankTCPThreadConnection lttc, bool AlsoDisconnect)
            {
                int nRemoved = 0;

                if (lttc != null)
                {
                    lock (Lock_ActiveLoadBanks)
                    {
                        List<aTCPThread> lstAths = ActiveConnections;
                        for (int i = 0; i < lstAths.Count; i++)
                        {
                            if (lstAths[i] == lttc) //if we find a match
                            {
                                if (AlsoDisconnect)
                                {
                                    //stop thread and closeout offline
                                    lstAths[i].StopThread();
                                }

                                //remove from list
                                lstAths.RemoveAt(i);
                                nRemoved++;

                                i--; //rewind one
                            }
                        }
                    }
                }

                return nRemoved;
            }

            /// <summary>
            /// Sigma overload with the same reference match, optional stop and step-back removal as
            /// the loadbank version.
            /// </summary>
            public static int RemoveAllLoadBanksByObject(SigmaTCPThreadConnection sttc, bool AlsoDisconnect)
            {
                int nRemoved = 0;

                if (sttc != null)
                {
                    lock (Lock_ActiveLoadBanks)
                    {
                        List<aTCPThread> lstAths = ActiveConnections;
                        for (int i = 0; i < lstAths.Count; i++)
                        {
                            if (lstAths[i] == sttc) //if we find a match
                            {
                                if (AlsoDisconnect)
                                {
                                    //stop thread and closeout offline
                                    lstAths[i].StopThread();
                                }

                                //remove from list
                                lstAths.RemoveAt(i);
                                nRemoved++;

                                i--; //rewind one
                            }
                        }
                    }
                }

                return nRemoved;
            }

            /// <summary>
            /// Returns the first connection in list order whose IP equals ip, or null if there is
            /// none; both loadbank and Sigma connections are searched.
            /// </summary>
            public static aTCPThread GetConnectionByIP(IPAddress ip)
            {
                aTCPThread temp = null;

                lock (Lock_ActiveLoadBanks)
                {
                    if (temp == null)
                    {
                        //search for whatever connected
                        foreach (aTCPThread lth in ActiveConnections)
                        {
                            if (lth.TheIPAddress.Equals(ip))  //if we find a match
                            {
                                temp = lth;
                                break;
                            }
                        }
                    }
                }

                return temp;
            }

            /// <summary>
            /// Compares against the serial number in a loadbank's last model data, or a Sigma's own
            /// SerialNumber, using ordinal rules with or without case. The first match in list
            /// order wins, and a null serial number is compared as empty text.
            /// </summary>
            public static aTCPThread GetConnectionBySerialNumber(string strSerialNumber, bool IgnoreCase)
            {
                aTCPThread temp = null;

                StringComparison sc = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

                lock (Lock_ActiveLoadBanks)
                {
                    //search for whatever connected
                    foreach (aTCPThread lth in ActiveConnections)
                    {
                        LoadbankTCPThreadConnection lttc = lth as LoadbankTCPThreadConnection;
                        if (lttc != null)
                        {
                            // On a match, break leaves the foreach at once, so the Sigma check
                            // below is skipped for this entry.
                            if ((lttc?.LastModel.SerialNumber ?? "").Equals(strSerialNumber, sc))  //if we find a match
                            {
                                temp = lttc;
                                break;
                            }
                        }

                        SigmaTCPThreadConnection sttc = lth as SigmaTCPThreadConnection;
                        if (sttc != null)
                        {
                            if ((sttc?.SerialNumber ?? "").Equals(strSerialNumber, sc))  //if we find a match
                            {
                                temp = sttc;
                                break;
                            }
                        }

                    }
                }

                return temp;
            }

            /// <summary>
            /// The array holds one IP per connection, in list order; two connections to one address
            /// give two entries.
            /// </summary>
            public static IPAddress[] GetActiveLoadBanksAsIPs()
            {
                List<IPAddress> ary = new List<IPAddress>();

                lock (Lock_ActiveLoadBanks)
                {
                    foreach (aTCPThread lt in ActiveConnections)
                    {
                        ary.Add(lt.TheIPAddress);
                    }
                }

                return ary.ToArray();
            }

            /// <summary>
            /// Returns an array copied under the lock, so callers can loop over it without holding
            /// Lock_ActiveLoadBanks, even while connections are added or removed.
            /// </summary>
            public static aTCPThread[] GetActiveConnections()
            {
                aTCPThread[] ary = new aTCPThread[0];

                lock (Lock_ActiveLoadBanks)
                {
                    ary = ActiveConnections.ToArray();
                }

                return ary;
            }

            /// <summary>
            /// Filters the snapshot down to loadbank connections, dropping Sigma entries; the order
            /// of the list is kept.
            /// </summary>
            public static LoadbankTCPThreadConnection[] GetActiveLoadBanks()
            {
                List<LoadbankTCPThreadConnection> ary = new List<LoadbankTCPThreadConnection>();

                lock (Lock_ActiveLoadBanks)
                {
                    foreach (aTCPThread lt in ActiveConnections)
                    {
                        LoadbankTCPThreadConnection lttc = lt as LoadbankTCPThreadConnection;
                        if (lttc != null)
                        {
                            ary.Add(lttc);
                        }
                    }
                }

                return ary.ToArray();
            }

            /// <summary>
            /// Filters the snapshot down to Sigma connections and drops loadbank entries.
            /// </summary>
            public static SigmaTCPThreadConnection[] GetActiveSigmaLoadBanks()
            {
                List<SigmaTCPThreadConnection> ary = new List<SigmaTCPThreadConnection>();

                lock (Lock_ActiveLoadBanks)
                {
                    foreach (aTCPThread lt in ActiveConnections)
                    {
                        SigmaTCPThreadConnection lttc = lt as SigmaTCPThreadConnection;
                        if (lttc != null)
                        {
                            ary.Add(lttc);
                        }
                    }
                }

                return ary.ToArray();
            }

            /// <summary>
            /// Counts every connection of both kinds, not just loadbank units.
            /// </summary>
            public static int CountOfLoadBanks
            {
                get
                {
                    int count = 0;

                    lock (Lock_ActiveLoadBanks)
                    {
                        count += ActiveConnections.Count;
                    }

                    return count;
                }
            }

            /// <summary>
            /// Sets the shared areSingleItterative handle that ItterativeDelay hands to
            /// Utility.ItterativeDelay.
            /// </summary>
            private static void CancelItterativeDelay()
            {
                areSingleItterative.Set();
            }

            /// <summary>
            /// Every delay in this class waits on the same static handle. The result of the utility
            /// call is kept only in a local.
            /// </summary>
            private static void ItterativeDelay(int itr_DelayMS)
            {
                bool Completed = NorvoRo.Loadbank.Utility.ItterativeDelay(areSingleItterative, itr_DelayMS);
            }                  

            /// <summary>
            /// Powers a unit down in stages: drop the loads while the blowers run, then stop the
            /// blowers, then, if asked, clear all bits to leave remote mode. Nothing happens unless
            /// the socket is connected and the last fully parsed payload shows SystemInControl.
            /// </summary>
            public static void TurnDownForWhatS(LoadbankTCPThreadConnection lttc
                                                , bool AlsoLeaveRemoteMode)
            {
                // Limit on the busy-wait loops below. Each pass sleeps at least 1 ms, so a wait
                // lasts at least about 5 seconds before giving up.
                uint MaxLoops = 5000;

                if (lttc != null)
                {
                    if (lttc.SocketConnected)
                    {
                        bool bHasSetConfigPowerWithIO = lttc.LastModel.UseSetPowerWithSetIO;

                        bool hasLoadStepsEnabled = false;
                        bool is240 = false;
                        bool isSystemInControl = false;

                        LoadbankPayloadData lpd = lttc.LastPayload;
                        // Without a fully parsed payload, isSystemInControl stays false and the
                        // whole shutdown is skipped.
                        if (lpd.ValidParse == ValidParseEnum.Full)
                        {
                            isSystemInControl = lpd.IO.IsSet(SoftIOBitMask.SystemInControl);
                            is240 = lpd.IO.IsSet(SoftIOBitMask.VoltMode);

                            if (lpd.hasLoadStepsEnabled)
                            {
                                hasLoadStepsEnabled = true;
                            }
                        }

                        if (isSystemInControl)  //if we are in control, we must turn off
                        {
                            int itr_TimeMS = (int)SettingsHandler.Delays.Relax_LoadsOff;   //wait time or delay

                            // The load-drop stage runs only when load steps are on and
                            // Relax_LoadsOff is positive; otherwise the sequence goes straight to
                            // stopping the blowers.
                            if (hasLoadStepsEnabled && itr_TimeMS > 0)
                            {
                                //first: anything turned off
                                uint mbmMask = 0;
                                // The mask keeps control, the current volt mode and the blowers,
                                // but sets no load bits, so the loads drop while cooling goes on.
                                mbmMask = mbmMask.SetBitState(SoftIOBitMask.SystemInControl, true);
                                mbmMask = mbmMask.SetBitState(SoftIOBitMask.VoltMode, is240);
                                mbmMask = mbmMask.SetBitState(SoftIOBitMask.BlowersOn, true);

                                uint BinaryIter_MS_IO = SettingsHandler.Delays.IO_Switches;
                                // Units that set power along with IO get a 0 ms IO step, and the
                                // IO_Switches time goes to the SetLoadPower(0, 0) call instead.
                                // Other units get IO_Switches on the IO command alone.
                                uint BinaryIter_MS_SetLoad = bHasSetConfigPowerWithIO ? 0 : BinaryIter_MS_IO;

                                lttc.SetIOState(mbmMask
                                                , BinaryIter_MS_SetLoad
                                                , null
                                                );
                                if (bHasSetConfigPowerWithIO)
                                {
                                    lttc.SetLoadPower(0, 0, BinaryIter_MS_IO
                                                    , null
                                                    );
                                }
                                // DoEvents lets the window handle pending messages, so the UI
                                // stays responsive while this method blocks its thread.
                                Application.DoEvents();

                                //then a moment after bufferTimeMS, we turn off load
                                ItterativeDelay(itr_TimeMS);
                                
                                Application.DoEvents();
                                {
                                    uint tempMax = 0;

                                    // Waits for the load command to finish before the blowers are
                                    // switched off, giving up after MaxLoops passes. A non-zero
                                    // count is traced.
                                    while (lttc.isBusy_SettingLoad && tempMax < MaxLoops)
                                    {
                                        tempMax++;
                                        Application.DoEvents();
                                        Thread.Sleep(1);
                                    }

                                    if (tempMax != 0)
                                    {
                                        Trace.WriteLine("SetBlowers() was busy for " + tempMax + " loop(s)");
                                    }
                                }
                            }

                            //composite turn off all
                            uint mask = 0;

                            // The blower bit is left clear, so this mask keeps control and volt
                            // mode while stopping the blowers; Relax_FansOff then gives them time
                            // to spin down.
                            mask = mask.SetBitState(SoftIOBitMask.SystemInControl, true);
                            mask = mask.SetBitState(SoftIOBitMask.VoltMode, is240);
                            lttc.SetIOState(mask, SettingsHandler.Delays.IO_Fans, null);
                            Application.DoEvents();
                            ItterativeDelay((int)SettingsHandler.Delays.Relax_FansOff);
                            Application.DoEvents();

                            // Leaving remote mode waits again for any pending load command, then
                            // sends an all-zero mask that also clears SystemInControl.
                            if (AlsoLeaveRemoteMode)
                            {
                                //turnoff everything, check if load is busy first
                                uint temp = 0;
                                while (lttc.isBusy_SettingLoad && temp < MaxLoops)
                                {
                                    temp++;
                                    Application.DoEvents();
                                    Thread.Sleep(1);
                                }

                                uint mask1 = 0;
                                lttc.SetIOState(mask1, SettingsHandler.Delays.IO_RemoteMode, null);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Turning the blowers off runs the full shutdown while staying in remote mode. Turning
            /// them on only sends a mask when the unit already reports SystemInControl.
            /// </summary>
            public static void SetBlowers(LoadbankTCPThreadConnection lttc, bool BlowersOn)
            {
                if (BlowersOn == false)
                {
                    TurnDownForWhatS(lttc, false);
                }
                else if (lttc != null)
                {
                    if (lttc.SocketConnected)
                    {
                        // Reads the IO bits of the last payload without checking ValidParse,
                        // unlike TurnDownForWhatS.
                        uint ioState = lttc.LastPayload.IO;
                        bool isSystemInControl = ioState.IsSet(SoftIOBitMask.SystemInControl);
                        bool isVoltMode = ioState.IsSet(SoftIOBitMask.VoltMode);

                        // The new mask carries over control and volt mode and sets the blower bit,
                        // but no load bits.
                        if (isSystemInControl)
                        {
                            uint mask = 0;
                            mask = mask.SetBitState(SoftIOBitMask.SystemInControl, true);
                            mask = mask.SetBitState(SoftIOBitMask.VoltMode, isVoltMode);
                            mask = mask.SetBitState(SoftIOBitMask.BlowersOn, BlowersOn);
                            lttc.SetIOState(mask, SettingsHandler.Delays.IO_Fans, null);
                        }
                    }
                }
            }


            /// <summary>
            /// Switches a loadbank between volt modes by first sending a mask with no load bits,
            /// waiting for it to finish, pausing, and then sending the new volt mode. The whole
            /// sequence runs only when the unit is connected and in control.
            /// </summary>
            public static void SetVoltMode(LoadbankTCPThreadConnection lttc
                                            , bool is240
                                            , bool WaitForSecondSignal = false)
            {
                uint BinaryIterTimeMS = SettingsHandler.Delays.IO_Switches;

                // The relax delay is capped at 500 ms: a setting of 800 gives 500, while a setting
                // of 200 stays 200.
                int itr_TimeMS = (int)Math.Min(500, SettingsHandler.Delays.Relax_VoltMode); //max 500ms disco time

                if (lttc != null)
                {
                    if (lttc.SocketConnected)
                    {
                        bool bHasSetConfigPowerWithIO = lttc.LastModel.UseSetPowerWithSetIO;
                        bool isSystemInControl = lttc.LastPayload.IO.IsSet(SoftIOBitMask.SystemInControl);
                        bool BlowersOn = lttc.LastPayload.IO.IsSet(SoftIOBitMask.BlowersOn);
                        bool isVoltMode = lttc.LastPayload.IO.IsSet(SoftIOBitMask.VoltMode);

                        //first: anything turned off
                        if (isSystemInControl)
                        {
                            // The counter goes 1, Reset(1) to 1, AddCount(1) to 2, and to 3 when
                            // SetLoadPower is also sent. The Signal below removes the method's own
                            // count, so Wait returns true only after the issued commands have used
                            // up the rest.
                            CountdownEvent ce_SetIO = new CountdownEvent(1);
                            uint mask = 0;
                            mask = mask.SetBitState(SoftIOBitMask.SystemInControl, true);
                            mask = mask.SetBitState(SoftIOBitMask.BlowersOn, BlowersOn);
                            mask = mask.SetBitState(SoftIOBitMask.VoltMode, isVoltMode);
                            ce_SetIO.Reset(1);
                            ce_SetIO.AddCount(1);

                            lttc.SetIOState(mask, BinaryIterTimeMS, ce_SetIO);

                            if (bHasSetConfigPowerWithIO)
                            {
                                ce_SetIO.AddCount(1);
                                lttc.SetLoadPower(0, 0, BinaryIterTimeMS, ce_SetIO);
                            }
                            // Removes the method's own count only after every command has been
                            // given the event, so the count cannot hit zero while commands are
                            // still being issued.
                            ce_SetIO.Signal();      //internal use count

                            Stopwatch TimeForIO = new Stopwatch();
                            TimeForIO.Start();
                            // If the IO does not finish within WaitForIOCompleteMS, Wait returns
                            // false and the sequence goes on anyway; the result is only written to
                            // the console.
                            bool loaddrop_completed = ce_SetIO.Wait(WaitForIOCompleteMS); //let it go through until completed, 3000ms max delay
                            TimeForIO.Stop();
                            Console.WriteLine("SetVoltMode({0}), loaddrop={1} after {2}ms", is240, loaddrop_completed, TimeForIO.ElapsedMilliseconds);
                            Application.DoEvents();

                            //then a moment after bufferTimeMS, we turn on vmode
                            ItterativeDelay(itr_TimeMS);

                            Application.DoEvents();

                            // This mask starts from 0x1, not zero, before the blower state and the
                            // new volt mode are set on top of it.
                            uint mask2 = 0x1;
                            mask2 = mask2.SetBitState(SoftIOBitMask.BlowersOn, BlowersOn);
                            mask2 = mask2.SetBitState(SoftIOBitMask.VoltMode, is240);

                            // A new event is used for the second command, so late signals from the
                            // first commands cannot reach it. Starting at 1 and then AddCount(1)
                            // again give a count of 2.
                            ce_SetIO = new CountdownEvent(1);
                            ce_SetIO.AddCount(1);

                            lttc.SetIOState(mask2, BinaryIterTimeMS, ce_SetIO);
                            ce_SetIO.Signal();

                            // By default the second command is sent and the method returns at
                            // once. Only a caller that asks for it waits up to WaitForIOCompleteMS
                            // for that command to finish.
                            if (WaitForSecondSignal)
                            {
                                //wait for the 2nd arrival of IO dataframe?
                                TimeForIO.Restart();
                                bool setvmode_completed = ce_SetIO.Wait(WaitForIOCompleteMS); //let it go through until completed, 3000ms max delay
                                TimeForIO.Stop();
                                Console.WriteLine("SetVoltMode({0}), setVM={1} after {2}ms", is240, setvmode_completed, TimeForIO.ElapsedMilliseconds);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Sets a Sigma unit's operating voltage: its load is dropped to zero first, then the
            /// new voltage is applied at the frequency the unit now reports.
            /// </summary>
            public static void SetVoltMode(SigmaTCPThreadConnection sttc, double V)
            {
                if (sttc != null)
                {
                    if (sttc.SocketConnected)
                    {
                        // Nothing else holds or signals this event, so each Wait(100) acts as a
                        // fixed 100 ms pause.
                        CountdownEvent ce_SetIO = new CountdownEvent(1);
                        sttc.TriggerSetLoad(0, 0, 0);
                        ce_SetIO.Wait(100);
                        // The frequency is read after the load is dropped, so only the voltage
                        // changes in the new operating setting.
                        PowerTriangle pt = sttc.ProduceOperatingCapacity();
                        sttc.SetOperatingTAP(V, pt.Frequency);
                        ce_SetIO.Wait(100);
                        ce_SetIO.Dispose();
                    }
                }
            }


            /// <summary>
            /// Giving up control runs the full shutdown and then clears all bits. Taking control
            /// sends only the control bit and the current volt mode, so blowers and loads start
            /// off.
            /// </summary>
            public static void SetRemoteMode(LoadbankTCPThreadConnection lttc
                                            , bool RemoteIsInControl)
            {
                if (!RemoteIsInControl)
                {
                    TurnDownForWhatS(lttc, true);
                }
                else
                {
                    // The current volt mode is taken from the last payload, so taking control does
                    // not switch 120/240 mode.
                    bool is240 = lttc.LastPayload.IO.IsSet(SoftIOBitMask.VoltMode);

                    uint mask = 0;
                    mask = mask.SetBitState(SoftIOBitMask.SystemInControl, true);
                    mask = mask.SetBitState(SoftIOBitMask.VoltMode, is240);

                    lttc.SetIOState(mask, SettingsHandler.Delays.IO_RemoteMode, null);
                }
            }

            /// <summary>
            /// Returns true if any connected unit with a fully parsed payload has load steps on; an
            /// empty or all-null list returns false.
            /// </summary>
            private static bool AnyoneNeedsLoadRelax(List<LoadbankTCPThreadConnection> GroupUnits)
            {
                bool needed = false;

                foreach (LoadbankTCPThreadConnection lttc in GroupUnits)
                {
                    if (lttc != null)
                    {
                        if (lttc.SocketConnected)
                        {
                            LoadbankPayloadData lpd = lttc.LastPayload;
                            if (lpd.ValidParse == ValidParseEnum.Full)
                            {
                                if (lpd.hasLoadStepsEnabled)
                                {
                                    needed = true;
                                }
                            }
                        }
                    }
                }

                return needed;
            }

            /// <summary>
            /// Drops the loads on every connected unit in control while keeping its blowers and
            /// volt mode, with an Iteration_Switches pause between units, then waits Relax_LoadsOff
            /// once for the whole group.
            /// </summary>
            private static void DoRelaxLoads(List<LoadbankTCPThreadConnection> GroupUnits)
            {
                int itr_TimeMS = (int)SettingsHandler.Delays.Relax_LoadsOff;
                // A Relax_LoadsOff of zero skips the group entirely, so no unit gets a load-drop
                // command.
                if (itr_TimeMS > 0)
                {
                    foreach (LoadbankTCPThreadConnection lttc in GroupUnits)
                    {
                        if (lttc != null)
                        {
                            if (lttc.SocketConnected)
                            {
                                bool bHasSetConfigPowerWithIO = lttc.LastModel.UseSetPowerWithSetIO;

                                bool is240 = false;
                                bool isSystemInControl = false;
                                bool BlowersOn = false;

                                LoadbankPayloadData lpd = lttc.LastPayload;
                                isSystemInControl = lpd.IO.IsSet(SoftIOBitMask.SystemInControl);
                                is240 = lpd.IO.IsSet(SoftIOBitMask.VoltMode);
                                BlowersOn = lpd.IO.IsSet(SoftIOBitMask.BlowersOn);

                                // Unlike TurnDownForWhatS, this checks SystemInControl without
                                // first requiring a fully parsed payload.
                                if (isSystemInControl)
                                {
                                    uint mbmMask = 0;
                                    mbmMask = mbmMask.SetBitState(SoftIOBitMask.SystemInControl, true);
                                    mbmMask = mbmMask.SetBitState(SoftIOBitMask.VoltMode, is240);
                                    mbmMask = mbmMask.SetBitState(SoftIOBitMask.BlowersOn, BlowersOn);

                                    uint BinaryIter_MS_IO = SettingsHandler.Delays.IO_Switches;
                                    // The same timing split as in TurnDownForWhatS: the IO step
                                    // takes 0 ms when SetLoadPower will also be sent.
                                    uint BinaryIter_MS_SetLoad = bHasSetConfigPowerWithIO ? 0 : BinaryIter_MS_IO;

                                    lttc.SetIOState(mbmMask
                                                    , BinaryIter_MS_SetLoad
                                                    , null 
                                                    );
                                    if (bHasSetConfigPowerWithIO)
                                    {
                                        lttc.SetLoadPower(0, 0, BinaryIter_MS_IO
                                                        , null
                                                        );
                                    }
                                    
                                    // The pause between units spreads the switching out, so units
                                    // do not all change at the same moment.
                                    ItterativeDelay
                                        ((int)SettingsHandler.Delays.Iteration_Switches);
                                    
                                    Application.DoEvents();
                                }
                            }
                        }
                    }

                    // The single group-wide delay comes after every unit has been sent its
                    // commands, not once per unit.
                    Application.DoEvents();
                    ItterativeDelay
                        (itr_TimeMS);
                    
                    Application.DoEvents();
                }
            }
        }
    }
}
