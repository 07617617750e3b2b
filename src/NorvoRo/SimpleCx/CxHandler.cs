/*
 * Keeps one command connection open to a loadbank's RX port on a background thread, serving both
 * polling and on-demand commands. The thread connects once, optionally takes a first poll of
 * sample state, swell state, free log storage and display values, then signals any setup waiter.
 * After that it loops: re-polling about once a second into public cache fields, firing an armed
 * timed snapshot, and retrying the connection at most every three seconds while it is down. Every
 * exchange on the shared socket is wrapped in lock_cmdLocker, so commands from caller threads wait
 * for the poll thread and never interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.SimpleCx
{
    /// <summary>
    /// Responds to the RX software on the command port
    /// </summary>
    public class CxHandler : aTCPThread
    {
        #region DEFAULTS
        /// <summary>
        /// The default port to talk to.
        /// </summary>
        public const int RX_SOFTWARE_PORT = 6606;
        #endregion
        /// <summary>
        /// Gates the polling and timed-snapshot part of each loop pass; when false the loop only
        /// does reconnects, triggers and sleeping.
        /// </summary>
        private bool FLAG_OK_TO_POLL = true;
        /// <summary>
        /// Gates the reconnect part of the loop; when false a dropped socket stays down.
        /// </summary>
        private bool FLAG_OK_TO_RECONNECT = true;
        private bool Trigger_Disconnect = false;
        private bool Trigger_Connect = false;
        private DateTime dtLastReconnectAttempt = DateTime.MinValue;
        /// <summary>
        /// Throttle for reconnect attempts: with 3000 ms, a drop detected 2.5 s after the last
        /// attempt waits until the next loop pass past 3 s.
        /// </summary>
        private double _MinimumReconnectTimeMS = 3000.0;
        /// <summary>
        /// Polling period in seconds, compared against LastPollTime each loop pass.
        /// </summary>
        private double _SecondsBetweenAutoUpdate = 1.0;
        /// <summary>
        /// The cache fields are public and written by the poll thread without other
        /// synchronisation; readers get whatever the last poll stored.
        /// </summary>
        public DateTime[] _Cached_DateTimes = new DateTime[] { DateTime.MinValue, DateTime.MinValue, DateTime.MinValue };
        public MonitorSampleState _Cached_SampleState = MonitorSampleState.Invalid;
        public SwellStateType _Cached_SwellState = new SwellStateType();
        public StorageSizeType _Cached_StorageSize = new StorageSizeType();
        public DispValsType _Cached_DisplayValues = new DispValsType();
        public string _Cached_LogsDirectory = "";
        /// <summary>
        /// Holds field notes from timed snapshots whose write to the device failed, so they can be
        /// written later, for example through WriteNewFieldNotes.
        /// </summary>
        public List<FieldNoteCommandType> _Added_FieldNotes = new List<FieldNoteCommandType>();
        /// <summary>
        /// Counts every timed reconnect attempt made by the loop.
        /// </summary>
        private int reconnectCount = 0;


        #region CONSTRUCTORS
        /// <summary>
        /// Creates a thread which will attempt to connect to a loadbank at the supplied ip.
        /// 
        /// The IO is polled regularly on the thread and the results are cached,
        /// so that requests for data can be answered with whatever was last updated.
        /// The cached fields are NOT cleared when the calls fail.
        /// </summary>
        /// <param name="Context">The 'form' that is the parent to this</param>
        /// <param name="ipaddress">The IP to connect to</param>
        public CxHandler(SynchronizationContext Context, IPAddress ipaddress)
        {
            // Uses the default RX port and passes no setup event, so nobody is signalled when the
            // first connect and poll finish.
            cCxHandler(Context, ipaddress, RX_SOFTWARE_PORT, null);
        }

        public CxHandler(SynchronizationContext Context, string ipaddress, ushort port, AutoResetEvent setupDone)
        {
            IPAddress ip;
            // An unparsable address becomes IPAddress.None, so the thread still starts but its
            // connect attempts target that address.
            if (!IPAddress.TryParse(ipaddress, out ip))
            {
                ip = IPAddress.None;
            }
            cCxHandler(Context, ip, port, setupDone);
        }

        /// <summary>
        /// Fields must be assigned before StartThread, because the worker reads the address and
        /// port as soon as it runs.
        /// </summary>
        private void cCxHandler(SynchronizationContext Context, IPAddress ipaddress, ushort port, AutoResetEvent setupDone)
        {
            this.UIContext = Context;
            this._ipaddress = ipaddress;
            this._port = port;
            // The argument keeps GetCopiesOfDataFirst at its default of true, so the worker does
            // an initial poll before signalling setup.
            CxThreadArgument arg = new CxThreadArgument(setupDone);
            StartThread(arg);
        }
        #endregion

        public void Connect()
        {

        }

        public void Disconnect(bool DirectDisconnect = false)
        {

        }

        /// <summary>
        /// Runs on the background thread; if the argument is not a CxThreadArgument it skips all
        /// work and just logs the exit.
        /// </summary>
        protected override void ThreadWorker(object arg)
        {
            CxThreadArgument targ = arg as CxThreadArgument;
            if (targ != null)
            {
                bool connected = ConnectSocket();
                // Starting the reconnect timer here means the loop's first retry after a failed
                // initial connect waits the full minimum interval.
                dtLastReconnectAttempt = DateTime.Now;
                if (targ.GetCopiesOfDataFirst && _sockASYNC.Connected)
                {
                    Thread.Sleep(20);
                    this.ThingsThatAutoUpdate();
                    // Recording the poll time stops the loop from polling again on its first pass.
                    LastPollTime = DateTime.Now;
                    Thread.Sleep(20);
                    ConsoleWriteLine(this.TheIPAddress, string.Format("Initial values: [{0}]/[{1}]", _Cached_SampleState, _Cached_SwellState));
                }
                // Setup is marked done and the event set whether or not the connection succeeded,
                // so a caller waiting on it is never left blocked by a dead loadbank.
                this.doneWithSetup = true;
                if (targ.ewhFinishedSetup != null)
                {
                    targ.ewhFinishedSetup.Set();
                }
                Thread.Sleep(20);

                while (this.ThreadKeepGoing)
                {
                    if (FLAG_OK_TO_POLL)
                    {
                        if (this._sockASYNC.Connected)
                        {
                            // With a one-second period, a poll 0.6 s ago is skipped and the loop
                            // checks again after its next sleep.
                            if ((DateTime.Now - this.LastPollTime).TotalSeconds >= _SecondsBetweenAutoUpdate)
                            {
                                ThingsThatAutoUpdate();
                                LastPollTime = DateTime.Now;
                            }
                            // Fires only when armed (state 1) and the time is a real value, not
                            // one of the MinValue/MaxValue sentinels used after a snapshot.
                            if (State_FutureSnapshot == 1 && dtFutureSnapshotTime != DateTime.MaxValue && dtFutureSnapshotTime != DateTime.MinValue)
                            {
                                if (DateTime.Now >= dtFutureSnapshotTime)
                                {
                                    // Moving to state 2 before sending the command makes
                                    // TriggerAFutureSnapshot refuse new requests while this one
                                    // runs.
                                    State_FutureSnapshot = 2;
                                    dtFutureSnapshotTime = DateTime.MinValue;
                                    lock (this.lock_cmdLocker)
                                    {
                                        WaveformResultType rType = new WaveformResultType();
                                        // The snapshot mode is always the FieldNote mode set at
                                        // field initialisation in the shown code.
                                        ResultStatus ret = CxCommands.TakeSnapshot(this._sockASYNC, smFutureSnapshot, out rType);
                                        if (ret == ResultStatus.SUCCESSFUL)
                                        {
                                            // Builds the note from the snapshot's own timestamp
                                            // and event ID, so the note refers to the captured
                                            // waveform.
                                            FieldNoteCommandType fn = new FieldNoteCommandType(rType.TimeStamp,(int)rType.EventID,strFutureSnapshotFieldNote);
                                            bool fnok = WriteFieldNote(fn);
                                            if (!fnok)
                                            {
                                                // A note the device rejected is kept in memory
                                                // instead of being lost.
                                                this._Added_FieldNotes.Add(fn);
                                            }
                                            // The note text is cleared only on success; after a
                                            // failure it stays until the next
                                            // TriggerAFutureSnapshot overwrites it.
                                            strFutureSnapshotFieldNote = null;
                                        }
                                        else
                                        {
                                            ConsoleWriteLine(this.TheIPAddress, "TakeSnapshot()=" + ret.ToString(), true);
                                        }
                                    }
                                    // Reset happens after success and failure alike, so a failed
                                    // snapshot is not retried and a new one can be armed.
                                    this.dtFutureSnapshotTime = DateTime.MaxValue;
                                    State_FutureSnapshot = 0;
                                }
                            }
                        }
                    }
                    //----------------------------------------
                    if (FLAG_OK_TO_RECONNECT)
                    {
                        //Case #1: Not connected
                        bool previously = this._sockASYNC.Connected;

                        // Only a socket reporting not connected is retried; a connected socket
                        // that polls with errors is handled by ClearSocket instead.
                        if (previously == false)
                        {

                            if ((DateTime.Now - dtLastReconnectAttempt).TotalMilliseconds >= _MinimumReconnectTimeMS)
                            {
                                dtLastReconnectAttempt = DateTime.Now;
                                this.reconnectCount++;
                                bool cok = ConnectSocket();

                                // Logs each attempt's result, including repeated failures every
                                // few seconds while the loadbank is unreachable.
                                ConsoleWriteLine(this._ipaddress, "tried to reconnect with: " + cok.ToString());

                                bool now = this._sockASYNC.Connected;
                                if (previously != now)
                                {
                                    // Prints the previous state, so "False" here means the socket
                                    // has just come up.
                                    ConsoleWriteLine(this._ipaddress, "connection change " + previously.ToString());
                                }

                            }
                        }
                    }
                    //----------------------------------------
                    if (Trigger_Disconnect)
                    {
                        // Each trigger flag is cleared before acting, so one request causes
                        // exactly one disconnect or connect.
                        Trigger_Disconnect = false;
                        DisconnectSocket();
                    }
                    if (Trigger_Connect)
                    {
                        Trigger_Connect = false;
                        ConnectSocket();
                        // A requested connect restarts the reconnect timer so the loop does not
                        // immediately retry on top of it.
                        dtLastReconnectAttempt = DateTime.Now;
                    }
                    //---SLEEP TIL NEXT LOOP--------------------------
                    bool wok = mARE.WaitOne(tsLoopSleep);
                }
                // Runs once the loop is told to stop, so the socket is closed on the worker
                // thread.
                DisconnectSocket();
            }
            ConsoleWriteLine(_ipaddress, "thread exit");
            
        }

        /// <summary>
        /// Called (in some cases *before* the thread is launched) to determine the
        /// type of system that has alegedly just responded on a given IP.
        /// 
        /// If the ip is not responding, or not speaking the Loadbank RX protocol, it
        /// will return SystemType.Invalid.
        /// </summary>
        public static CxCommands.SystemType IsolatedGetSystemType(IPAddress ip, out int SocketErrorCode, int ConnectTimeoutMS=CONNECT_TIMEOUT_MS)
        {
            // Invalid means no connection or no valid reply; Unknown means a reply whose value is
            // not a defined SystemType.
            CxCommands.SystemType ret = CxCommands.SystemType.Invalid;
            // Uses its own short-lived socket rather than the shared one, so it needs no lock and
            // can run before the thread starts.
            Socket tempsocket = Communication.CreateSocket(-1, false);
            // The connect error code is passed back even when the connect fails, letting callers
            // tell a timeout from a refusal.
            SocketErrorCode = Communication.TimeoutConnectWithErrorCode(tempsocket, ip, RX_SOFTWARE_PORT, ConnectTimeoutMS);
            if (tempsocket.Connected)
            {
                int sysType;
                ResultStatus ok = CxCommands.GetSystemType(tempsocket, out sysType);
                if (ok == ResultStatus.SUCCESSFUL)
                {
                    // Example: a reply of a number outside the enum's defined values yields
                    // Unknown rather than a meaningless cast.
                    if (Enum.IsDefined(typeof(CxCommands.SystemType), sysType))
                    {
                        ret = (CxCommands.SystemType)sysType;
                    }
                    else
                    {
                        ret = CxCommands.SystemType.Unknown;
                    }
                }

                // The temporary socket is closed only when it connected.
                DisconnectSocket(tempsocket, ip);
            }
            return ret;
        }

        /// <summary>
        /// Serialises every command on the shared socket between the poll thread and caller threads
        /// so request and reply pairs stay matched.
        /// </summary>
        private object lock_cmdLocker = new object();

        /// <summary>
        /// Runs four queries in a fixed order, storing each out value in its cache field whether or
        /// not that call reported success.
        /// </summary>
        private void ThingsThatAutoUpdate()
        {
            lock (this.lock_cmdLocker)
            {
                bool troubleseen = false;
                List<ResultStatus> _ret = new List<ResultStatus>();

                // Connected is rechecked before each query because a failed exchange can drop the
                // socket partway through the sequence.
                if (this._sockASYNC.Connected)
                {
                    MonitorSampleState mstate;
                    _ret.Add(CxCommands.GetSampleState(_sockASYNC, out mstate));
                    _Cached_SampleState = mstate;
                }
                if (this._sockASYNC.Connected)
                {
                    SwellStateType sst;
                    _ret.Add(CxCommands.GetSwellState(this._sockASYNC, out sst));
                    _Cached_SwellState = sst;
                }
                if (this._sockASYNC.Connected)
                {
                    StorageSizeType ss;
                    _ret.Add(CxCommands.GetLogsFree(this._sockASYNC, out ss));
                    _Cached_StorageSize = ss;
                }
                if (this._sockASYNC.Connected)
                {
                    DispValsType dvt;
                    _ret.Add(CxCommands.GetDisplayValues(this._sockASYNC, out dvt));
                    _Cached_DisplayValues = dvt;
                }

                // Any single non-successful status among the queries counts as trouble.
                foreach (ResultStatus r in _ret)
                {
                    if (r != ResultStatus.SUCCESSFUL)
                    {
                        troubleseen = true;
                    }
                }
                if (troubleseen)
                {
                    // Clears the socket once, after all queries, so leftover reply bytes do not
                    // corrupt the next exchange.
                    Communication.ClearSocket(this._sockASYNC);
                }
            }
        }

        /// <summary>
        /// Queries the device directly under the lock rather than using the cache; the caller gets
        /// only the out value, not the status.
        /// </summary>
        public DateTime[] GetDateTime()
        {
            DateTime[] datetimes = new DateTime[] { DateTime.MinValue, DateTime.MinValue, DateTime.MinValue };
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.GetDateTime(this._sockASYNC, out datetimes);
            }
            return datetimes;
        }
        /// <summary>
        /// Returns whatever directory string the command leaves in its out parameter.
        /// </summary>
        public string GetLogsDirectory()
        {
            string getlogsdir = "";
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.GetCurrentLogsDirectory(this._sockASYNC, out getlogsdir);
            }
            return getlogsdir;
        }

        public MonitorSampleState GetLoggingState()
        {
            MonitorSampleState ret = MonitorSampleState.Invalid;
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.GetSampleState(this._sockASYNC, out ret);
            }
            return ret;
        }
        /// <summary>
        /// The enum is sent as a short, so its underlying values must fit that range.
        /// </summary>
        public void SetLoggingState(MonitorSampleState mState)
        {
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.SetSampleState(this._sockASYNC, (short)mState);
            }
        }

        public SwellStateType GetSwellState()
        {
            SwellStateType ret = new SwellStateType();
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.GetSwellState(this._sockASYNC, out ret);
            }
            return ret;
        }
        /// <summary>
        /// Returns the waveform result the device reports for the swell request.
        /// </summary>
        public WaveformResultType SetSwellState(int State, int DurationCycles)
        {
            WaveformResultType ret = new WaveformResultType();
            lock (this.lock_cmdLocker)
            {
                ResultStatus rs = CxCommands.SetSwellState(this._sockASYNC, State, DurationCycles, out ret);
            }
            return ret;
        }

        /// <summary>
        /// state with 0=idle, 1=primed, 2=done (when done, it'll droptop back to idle)
        /// </summary>
        private int State_FutureSnapshot = 0;
        /// <summary>
        /// Starts as a real time, but the loop ignores it until state 1 is set by
        /// TriggerAFutureSnapshot.
        /// </summary>
        private DateTime dtFutureSnapshotTime = DateTime.Now;
        private SnapshotMode smFutureSnapshot = SnapshotMode.FieldNote;
        private string strFutureSnapshotFieldNote = null;
        /// <summary>
        /// Arms a one-shot snapshot: with a 5 s span it fires on the first loop pass at least 5 s
        /// later while connected and polling is enabled; it returns false if one is already armed
        /// or running.
        /// </summary>
        public bool TriggerAFutureSnapshot(TimeSpan tsTimeBeforeTrigger, string strFieldNote)
        {
            bool ret = false;
            if (State_FutureSnapshot == 0)
            {
                this.strFutureSnapshotFieldNote = strFieldNote;
                this.dtFutureSnapshotTime = DateTime.Now.Add(tsTimeBeforeTrigger);
                State_FutureSnapshot = 1;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Reads the device's field note file page by page from the current logs directory; returns
        /// an empty array if the directory lookup fails.
        /// </summary>
        public byte[] GetFieldNoteFile()
        {
            List<byte> fieldnotes = new List<byte>();
            lock (this.lock_cmdLocker)
            {
                string dir = "";
                ResultStatus rs = CxCommands.GetCurrentLogsDirectory(this._sockASYNC, out dir);
                if (rs == ResultStatus.SUCCESSFUL)
                {

                    string filename = "FieldNotes.lgd";
                    uint offset = 0;
                    ResultStatus temprs = ResultStatus.SUCCESSFUL;
                    // Example: pages of 512, 512 and 100 bytes then an empty page give offset 1124
                    // and 1124 bytes collected.
                    while (temprs == ResultStatus.SUCCESSFUL)
                    {
                        byte[] page = new byte[0];
                        temprs = CxCommands.GetLogFile(this._sockASYNC, dir, filename, offset, out page);
                        // An empty page ends the read even when the status was successful.
                        if (page.Length == 0)
                        {
                            break;
                        }
                        // A non-successful page is not appended and also ends the loop through the
                        // while condition.
                        if (temprs == ResultStatus.SUCCESSFUL)
                        {
                            offset += (uint)page.Length;
                            fieldnotes.AddRange(page);
                        }
                    }
                    // With no file data, falls back to the file header followed by a four-byte
                    // uint of 1.
                    if (fieldnotes.Count == 0)
                    {
                        byte[] hdr = new byte[0];
                        rs = CxCommands.GetHeaderInfo(this._sockASYNC, dir, filename, out hdr);
                        if (rs == ResultStatus.SUCCESSFUL)
                        {
                            fieldnotes.AddRange(hdr);
                            fieldnotes.AddRange(BitConverter.GetBytes((uint)1));
                        }
                        
                    }
                }
            }
            return fieldnotes.ToArray();
        }

        /// <summary>
        /// This takes a FieldNote (that perhaps has not been written to the loadbank logging FN file)
        /// and then writes it IN TO the loadbank's fieldnote logging file (which means that it exists
        /// to be exported by any future calls to GetFieldNoteFile)
        /// </summary>
        public bool WriteFieldNote(FieldNoteCommandType fn)
        {
            // Returns false and logs when the device rejects the note; on success the
            // device-assigned ID is stored in fn.FieldNoteID.
            bool ok = false;
            lock (this.lock_cmdLocker)
            {
                int fnid = 0;
                ResultStatus ret = CxCommands.SetFieldNote(this._sockASYNC, fn, out fnid);
                if (ret != ResultStatus.SUCCESSFUL)
                {
                    ConsoleWriteLine(this.TheIPAddress, "WriteNewFieldNotes(" + fn.NoteDate.ToString() + ") = " + fnid.ToString() + "  => " + ret.ToString());
                }
                else
                {
                    fn.FieldNoteID = fnid;
                    ok = true;
                }
            }
            return ok;
        }

        /// <summary>
        /// For N fieldnotes in the list, send a SetFieldNote() to the fieldnote file in the loadbank
        /// </summary>
        public bool WriteNewFieldNotes(List<FieldNoteCommandType> Additional)
        {
            // An empty list sends nothing and returns true.
            bool ok = true;
            lock (this.lock_cmdLocker)
            {
                // The lock is held for the whole list, so polling waits until every note is sent;
                // a failure does not stop the remaining notes.
                foreach (FieldNoteCommandType fn in Additional)
                {
                    int fnid = 0;
                    ResultStatus ret = CxCommands.SetFieldNote(this._sockASYNC, fn, out fnid);
                    if (ret != ResultStatus.SUCCESSFUL)
                    {
                        ConsoleWriteLine(this.TheIPAddress, "WriteNewFieldNotes(" + fn.NoteDate.ToString() + ") = " + fnid.ToString() + "  => " + ret.ToString());
                        ok = false;
                    }
                    else
                    {
                        fn.FieldNoteID = fnid;
                    }
                }
            }
            // True only when every note was written.
            return ok;
        }

        /// <summary>
        /// Rebuilds the field note file as the supplied base bytes followed by each extra entry's
        /// bytes, then uploads it whole to the current logs directory.
        /// </summary>
        public bool WriteBackFieldNotes(byte[] baseFieldNotes, List<FieldNoteEntry> Additional)
        {
            bool ok = false;
            if (baseFieldNotes != null)
            {
                // A null or shorter base returns false without contacting the device.
                if (baseFieldNotes.Length >= 84)
                {
                //true condition will have at least 1 real (potential) fn entry in the existing payload
                    List<byte> newFieldNotesFile = new List<byte>();
                    newFieldNotesFile.AddRange(baseFieldNotes);
                    // A null or empty list uploads the base bytes unchanged.
                    if (Additional != null)
                    {
                        if (Additional.Count > 0)
                        {
                            foreach (FieldNoteEntry fne in Additional)
                            {
                                newFieldNotesFile.AddRange(fne.ToBytes());
                            }
                        }
                    }
                    // The new file is built before taking the lock, so only the two device
                    // commands hold up polling.
                    lock (this.lock_cmdLocker)
                    {
                        string dir = "";
                        ResultStatus ret1 = CxCommands.GetCurrentLogsDirectory(this._sockASYNC, out dir);
                        if (ret1 == ResultStatus.SUCCESSFUL)
                        {
                            string fn = "FieldNotes.lgd";
                            // Writes the complete file in one call, replacing the device's copy
                            // with the rebuilt bytes.
                            ResultStatus ret2 = CxCommands.SetLogFile(this._sockASYNC, dir, fn, newFieldNotesFile.ToArray());
                            if (ret2 == ResultStatus.SUCCESSFUL)
                            {
                                ok = true;
                            }
                            else
                            {
                                ConsoleWriteLine(this.TheIPAddress, "SetLogFile(" + dir + ", " + fn + ", " + newFieldNotesFile.Count.ToString() + ") = " + ret2.ToString());
                            }
                        }
                        else
                        {
                            ConsoleWriteLine(this.TheIPAddress, "WriteBackFieldNotes() => Failed GetCurrentLogsDirectory()==" + ret1.ToString(), true);
                        }
                    }
                }
            }
            return ok;
        }

    }
}
