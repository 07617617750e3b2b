/*
 * Keeps a rolling in-memory history of one-second chart samples for loadbank connections, groups
 * and the running script, and renders a chosen time window of it as a JSON-style text block for a
 * chart. A background thread wakes about every 10 ms and calls CollectLiveChartSamples once at
 * least a second has passed. That method appends one LiveChartEntry per source through
 * AddLoadbank, AddGroup and AddScript, then calls Prune to drop entries older than
 * TotalPastMinutesToKeep. All three stores share the lock_Loadbanks object, and readers copy lists
 * to arrays under it. _SettingsLiveChart holds the chart choices and per-chart channel lists that
 * ChartDataToJSON reads, and saves or loads them as XML.
 */
using NorvoRo.Loadbank;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace LoadBankUI.LiveCharts
{
    /// <summary>
    /// This is an experiment. Buckle Up:
    /// 
    /// A highly experimental LiveChart data handling class: 
    ///     Aim: 
    ///          handle concurrently adding and accessing data 
    ///       & Cut down on work the UI needs to do (1Hz timer) 
    ///       & Make use of the SynchronizationContext(s) to get to & from UI thread
    /// </summary>
    public static class LiveChartHandler
    {
        /// <summary>
        /// Retention window used by CollectLiveChartSamples for the prune cutoff. With 60, a sample
        /// stamped 10:00:00 is removed by the first collection run after 11:00:00.
        /// </summary>
        public static int TotalPastMinutesToKeep = 60;  // 60 minutes = 1 hour
        /// <summary>
        /// Start time of the last collection. Starting at MinValue makes the first loop pass
        /// collect at once, because the gap from MinValue is far over one second.
        /// </summary>
        private static DateTime dtLastDataPoint = DateTime.MinValue;
        /// <summary>
        /// Stored by the public StartThread overload before the worker is started.
        /// </summary>
        private static SynchronizationContext UIContext = null;

        // -- Thread ruled stuff --
        static bool TimeToShutDown = false;
        /// <summary>
        /// Loop condition of ThreadWorker; ShutdownTheThread clears it to end the loop.
        /// </summary>
        static bool ThreadKeepGoing = true;
        /// <summary>
        /// The single worker thread. StartThread only creates a new thread while this is null.
        /// </summary>
        static Thread myT = null;
        /// <summary>
        /// Auto-reset event that serves both as the loop's timed sleep and as a wake-up signal.
        /// Setting it lets a stop request be seen without waiting out the full timeout.
        /// </summary>
        static AutoResetEvent mARE = new AutoResetEvent(false);
        /// <summary>
        /// Wait per loop pass. The one-second check runs this often, so a collection starts within
        /// roughly 10 ms of the second elapsing.
        /// </summary>
        static TimeSpan tsLoopSleep = new TimeSpan(0, 0, 0, 0, 10);
        /// <summary>
        /// Grace period of 1.8 s that ShutdownTheThread gives the worker to leave its loop on its
        /// own.
        /// </summary>
        static TimeSpan tsThreadStop = new TimeSpan(0, 0, 0, 1, 800);
        static bool doneWithSetup = false;

        // -- PROFILING
        public static TimeSpan tsMaxLiveChartDataUpdate = TimeSpan.Zero;
        /// <summary>
        /// Longest prune so far, plus the last run's append and prune durations, all written by
        /// CollectLiveChartSamples. The maxima only grow, and each new maximum is logged to the
        /// console.
        /// </summary>
        public static TimeSpan tsMaxLiveChartPrune = TimeSpan.Zero;
        public static TimeSpan tsLiveChartDataUpdate = TimeSpan.Zero;
        public static TimeSpan tsLiveChartPrune = TimeSpan.Zero;


        /// <summary>
        /// Creates and starts the worker only when none exists yet, running it at above-normal
        /// priority and passing args through to ThreadWorker.
        /// </summary>
        private static void StartThread(object args)
        {
            ParameterizedThreadStart aPTS = new ParameterizedThreadStart(ThreadWorker);
            if (
                (myT == null) &&
                (aPTS != null)
                )
            {
                myT = new Thread(aPTS);
                myT.Priority = ThreadPriority.AboveNormal;
                myT.Start(args);
            }
        }
        /// <summary>
        /// Clears the loop flag and sets the event so a pending WaitOne returns at once and the
        /// loop re-checks its condition. Then it joins for up to tsThreadStop. Abort is reached
        /// only if the join times out and the state is exactly Running; a thread blocked in a wait
        /// reports WaitSleepJoin instead.
        /// </summary>
        private static void ShutdownTheThread()
        {
            if (myT != null)
            {
                ThreadKeepGoing = false;
                mARE.Set();
                ThreadKeepGoing = false;
                mARE.Set();
                if (!myT.Join(tsThreadStop))
                {
                    if (myT.ThreadState == System.Threading.ThreadState.Running)
                    {
                        myT.Abort();
                    }
                }
            }
        }
        /// <summary>
        /// Public start: records the context, then starts the worker. A later call replaces the
        /// stored context but starts no second thread while myT is set.
        /// </summary>
        public static void StartThread(SynchronizationContext context, object ThreadArgs)
        {
            UIContext = context;
            StartThread(ThreadArgs);
        }
        /// <summary>
        /// Sets the shutdown flag, wakes the worker, yields for a millisecond, then runs the
        /// join-or-abort shutdown.
        /// </summary>
        public static void StopThread()
        {
            TimeToShutDown = true;
            mARE.Set();
            Thread.Sleep(1);
            ShutdownTheThread();
        }
        /// <summary>
        /// Worker loop: collects roughly once per second until ThreadKeepGoing is cleared, sleeping
        /// on mARE between checks.
        /// </summary>
        private static void ThreadWorker(object arg)
        {
            Console.WriteLine($"{DateTime.Now.ToString()} ::: DataCollection.ThreadWorker() Entering.");
            while (ThreadKeepGoing)
            {
                DateTime dtNow = DateTime.Now;

                // 1) Add data at 1 second period
                if (((dtNow - dtLastDataPoint).TotalSeconds) >= 1.0)
                {   // add a new LiveChart data chunk 
                    CollectLiveChartSamples();
                    dtLastDataPoint = dtNow;
                }

                // 2) Kick up Thread Plate and put down
                bool didGetSig = mARE.WaitOne(tsLoopSleep);
                // doesn't go 'round here without allowing us a thread
            }
            Console.WriteLine($"{DateTime.Now.ToString()} ::: DataCollection.ThreadWorker() Exiting.");
        }

        //
        // The process of Delivering Current data To dicts and then Pruning Old is okay to be
        //  done without a background thread. starting it's own just-in-time timekeeping.
        //
        public static void CollectLiveChartSamples()
        {
            // One sampling pass. Every entry appended in this pass gets the same dtNow, so all
            // source lists line up point for point. These flags note whether this pass set a new
            // timing maximum.
            bool UpdatedProfileTime = false;
            bool PruningProfileTime = false;

            // 2) Write it to the dictionary Thing(s)
            var actives = Nodes.LoadBanks.GetActiveConnections();
            // Captured once: it timestamps every entry of the pass and marks the start of the
            // append-phase timing.
            DateTime dtNow = DateTime.Now;
            for (int i = 0; i < actives.Length; i++)
            {
                var aNode = actives[i];

                // Loadbank connections take the first branch and Sigma connections the second; a
                // node of any other type adds nothing.
                var aLBNode = aNode as LoadbankTCPThreadConnection;
                if (aLBNode != null)
                {
                    var aLB = aLBNode;
                    if (aLB != null)
                    {
                        // Only units that Nodes.isLoggableUnit accepts are sampled. The storage
                        // key is the MAC from the unit's last config.
                        bool isLoggable = Nodes.isLoggableUnit(aLB, false);
                        if (isLoggable)
                        {
                            var Unique = aLB.LastConfig.MAC;
                            var theGO = Nodes.Groups.GetGroupInfoFromLoadbank(aLB);
                            var hardw8r = aLB.LastHardwareConfig;
                            var thePld = aLB.LastPayload;

                            // Cool Trick #18: How to get a NodePowerTriangle to perform derates:

                            // 1st = Begin By: Getting the capcity for our current tap position
                            bool[] enableSwitches = aLB.arySwitchEnables;
                            // Capacity comes from the current tap position and the enabled
                            // switches. The working voltage is the group's rated voltage when the
                            // unit is in a real group, otherwise the capacity's own system volts.
                            // Applied power ptIO is then computed from the payload IO at that
                            // voltage.
                            int TP = Nodes.LoadbankDetails.GetCurrentTapPosition(aLB);
                            PowerTriangle ptLBCap = hardw8r.GetTapPositionCapacity(TP, enableSwitches); // I can has nodeCapacity?

                            // 2nd = Evaluate The Cooking System Volts for Node Capacity!
                            double dSystemVolts = (theGO.isRealGroup) ? theGO.RatedVoltage : ptLBCap.SystemVolts;

                            // 3rd = Scale the Node Capacity to the chosen SystemVolts (derate):
                            PowerTriangle ptNodeCapacityDerated = ptLBCap.DerateValues(dSystemVolts);    // do the cap derating..


                            // x) Determine injected power (ptAtVoltage) ??? (wasn't that yesterday!?)
                            PowerTriangle ptIO = hardw8r.GetPowerValuesFromIO(TP, thePld.IO, dSystemVolts, enableSwitches);

                            // 3) Write it to the dictionary Thing(s)
                            AddLoadbank(Unique, dtNow, aLBNode.LastPayload, ptIO, theGO.UseSinglePhaseMode);
                        }
                    }
                }
                else
                {
                    // Sigma branch: capacity and applied power come from the connection's own
                    // methods. The last readings are converted to LoadbankPayloadData so
                    // AddLoadbank can store them in the same entry layout as a loadbank.
                    var sAPI = aNode as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                    if (sAPI != null)
                    {
                        bool isLoggable = Nodes.isLoggableUnit(sAPI, false);
                        if (isLoggable)
                        {
                            // Keyed by this MAC in the same storageLB dictionary as loadbanks, so
                            // a Sigma unit and a loadbank with an equal MAC string would append to
                            // one list.
                            var Unique = sAPI.MAC;
                            var theGO = Nodes.Groups.GetGroupInfoFromLoadbank(sAPI);
                            var lastReads = sAPI.LastPayload;

                            // 2A) Determine capability
                            PowerTriangle ptLBCap = sAPI.ProduceOperatingCapacity();

                            // 2B) Evaluate The System Volts
                            double dSystemVolts = (theGO.isRealGroup) ? theGO.RatedVoltage : ptLBCap.SystemVolts;

                            // 2C) Perform The Derate(given SysVolts):
                            PowerTriangle ptNodeCapacityDerated = ptLBCap.DerateValues(dSystemVolts);    // do the cap derating..

                            // x) Determine injected power (ptAtVoltage) ??? (wasn't that yesterday!?)
                            PowerTriangle ptIO = sAPI.ProduceApplied(dSystemVolts);


                            // 3) Translate Sigma -> LB: EEK! Oof! This is going to be dodgy!
                            LoadbankPayloadData lpd = lastReads.To_iLBPayload();

                            // 4) Write it to the dictionary Thing(s)
                            AddLoadbank(Unique, dtNow, lpd, ptIO, theGO.UseSinglePhaseMode);
                        }
                    }
                }
            } // for all actives


            // 1.5) Add Groups as well
            var ary = Nodes.Groups.GetGroups().Copy();
            // Enumerates a copy of the groups table, so edits to the live table during the loop
            // don't affect it. A null or DBNull GroupName becomes an empty-string key.
            foreach (DataRow aRow in ary.Rows)
            {
                string strUnique = aRow["GroupName"]?.ToString() ?? "";

                Nodes.Groups.GroupObject go = new Nodes.Groups.GroupObject(aRow);
                AddGroup(strUnique, dtNow, go);
            }

            // 1.75) Add Script Applied as well
            bool isRun = LoadBankUI.Program.ScriptRunningState;
            PowerTriangle pt = null;
            // A script entry is appended on every pass. When no script is running, pt stays null
            // and AddScript leaves the applied fields unset.
            if (isRun)
            {
                pt = LoadBankUI.Program.ptLastScriptStep;
            }
            AddScript("Script", dtNow, pt);



            // 3) Prune Times "Now - 60 Minutes" <= dict[timekey] < "Now" daytime date keys
            DateTime dtUpdateDone = System.DateTime.Now;
            // Cutoff for pruning. With dtNow at 12:30:00 and 60 minutes kept, the cutoff is
            // 11:30:00; only entries strictly earlier are removed, so one stamped exactly 11:30:00
            // stays.
            DateTime dtOldestAllowed = dtNow.AddMinutes(-1 * TotalPastMinutesToKeep);
            int iPruned = Prune(dtOldestAllowed);
            DateTime dtPruneDone = System.DateTime.Now;

            // Durations of this pass. A value above the stored maximum replaces it and sets the
            // matching flag.
            tsLiveChartDataUpdate = dtUpdateDone - dtNow;
            tsLiveChartPrune = dtPruneDone - dtUpdateDone;
            if (tsLiveChartDataUpdate > tsMaxLiveChartDataUpdate)
            {
                tsMaxLiveChartDataUpdate = tsLiveChartDataUpdate;
                UpdatedProfileTime = true;
            }
            if (tsLiveChartPrune > tsMaxLiveChartPrune)
            {
                tsMaxLiveChartPrune = tsLiveChartPrune;
                PruningProfileTime = true;
            }

            // Console output happens only when a new maximum is set, so it thins out once typical
            // peak times are reached.
            if (UpdatedProfileTime)
            {
                Console.WriteLine($"{DateTime.Now.ToString()} ::: CollectLiveChartSamples() = Update({actives.Length.ToString()}): {tsLiveChartDataUpdate.TotalMilliseconds.ToString()}ms");
            }
            if (PruningProfileTime)
            {
                Console.WriteLine($"{DateTime.Now.ToString()} ::: CollectLiveChartSamples() = Prune({iPruned.ToString()}): {tsLiveChartPrune.TotalMilliseconds.ToString()}ms");
            }
        }

        /// <summary>
        /// The one lock for all three stores. It is held by every add, remove, rename, prune and
        /// read below.
        /// </summary>
        private static object lock_Loadbanks = new object();
        /// <summary>
        /// Per-unit sample lists keyed by MAC. Entries are appended in collection order, which
        /// RemoveChunk treats as oldest first.
        /// </summary>
        private static Dictionary<string, List<LiveChartEntry>> storageLB = new Dictionary<string, List<LiveChartEntry>>();
        /// <summary>
        /// Per-group sample lists keyed by group name; RenameGroup moves a list to a new key.
        /// </summary>
        private static Dictionary<string, List<LiveChartEntry>> storageGroup = new Dictionary<string, List<LiveChartEntry>>();
        /// <summary>
        /// One list for the script, with no key, since there is only one script source.
        /// </summary>
        private static List<LiveChartEntry> storageScript = new List<LiveChartEntry>();

        /// <summary>
        /// Produce for the given type (LB/GROUP/SCRIPT) a string formatted 'serialized' 
        /// description of what the chart's JSON data block should look like...
        /// </summary>
        /// <param name="whatChart"></param>
        /// <returns></returns>
        public static string ChartDataToJSON(LiveChartType whatChart)
        {
            StringBuilder sb = new StringBuilder("");

            // Columns are looked up by reflection, so a ChannelDesc.ColumnName must match a public
            // instance field of LiveChartEntry by exact name.
            Type myType = typeof(LiveChartEntry);
            var settings = LoadBankUI.Program.LiveChartSettings;
            DateTime epoch = new DateTime(1970, 1, 1);
            DateTime dtNow = DateTime.Now;
            // Floors to the whole second, for example 12:00:05.730 becomes 12:00:05.000.
            dtNow = dtNow.AddTicks(-(dtNow.Ticks % TimeSpan.TicksPerSecond)); // floor seconds

            int lastMinutesIntoThePast = settings.Last_MinutesIntoThePast;
            int lastTotalMinutesToShow = settings.Last_TotalMinutesToShow;

            // Window from settings. With 30 minutes back and 30 to show, it runs from now-30 to
            // now. With 45 back and 10 to show, it runs from now-45 to now-35. If the span to show
            // exceeds the minutes back, the end is clamped to now.
            DateTime dtStart = dtNow.AddMinutes(-1 * lastMinutesIntoThePast);
            DateTime dtEndpoint = dtStart.AddMinutes(lastTotalMinutesToShow);
            if (dtEndpoint > dtNow)
            {
                dtEndpoint = dtNow;
            }

            // 0 = Header
            sb.AppendLine("{");
            sb.AppendFormat("\"ChartType\": \"{0}\"", whatChart);
            // Times are milliseconds since 1970-01-01, written as quoted strings. dtStart is local
            // time and no UTC conversion is made, so the count follows local clock time.
            sb.AppendFormat(", \"FirstTime\": \"{0}\"", (ulong)(dtStart - epoch).TotalMilliseconds);
            sb.AppendFormat(", \"EndTime\": \"{0}\"", (ulong)(dtEndpoint - epoch).TotalMilliseconds);
            sb.AppendLine();

            // 1 = Channel data
            sb.AppendLine(", \"Channels\": ");
            sb.AppendLine("[");
            // Channels come from the current settings for this chart type; a type with no stored
            // channels gives an empty Channels array.
            var allChans = settings.GetChannelsForType(whatChart);
            bool foundOne = false;
            foreach (var aChan in allChans)
            {
                // A comma goes before every channel object except the first.
                if (foundOne)
                {
                    sb.Append(", ");
                }
                sb.Append("{ ");
                // ChannelName and UniqueID are JavaScript-escaped; ColumnName and WhatType are
                // written as they are.
                sb.AppendFormat("\"ChannelName\": \"{0}\"", System.Web.HttpUtility.JavaScriptStringEncode(aChan.ChannelName));
                sb.AppendFormat(", \"ColumnName\": \"{0}\"", aChan.ColumnName);
                sb.AppendFormat(", \"UniqueID\": \"{0}\"", System.Web.HttpUtility.JavaScriptStringEncode(aChan.UniqueID));
                sb.AppendFormat(", \"WhatType\": \"{0}\"", aChan.WhatType); // LB, Group, Script

                // A full array copy of the source's list, taken under the lock by GetData; the
                // window filter is applied below.
                var myData = GetData(aChan);

                FieldInfo fieldInfo = myType.GetField(aChan.ColumnName, BindingFlags.Public | BindingFlags.Instance);
                
                // XValues
                sb.Append(", \"XValues\": ").Append("[");
                bool foundXChan = false;
                foreach (var aData in myData)
                {
                    // Half-open window: dtStart is included and dtEndpoint excluded, so a sample
                    // stamped exactly at the floored now is left out.
                    if ((aData.Timestamp >= dtStart) && (aData.Timestamp < dtEndpoint))
                    {
                        // The field is unboxed as float, so a column must be a float field. An
                        // unknown column gives NaN for each in-window sample, so the array still
                        // has one element per sample.
                        double theValue = (fieldInfo != null) ? (float)fieldInfo.GetValue(aData) : Single.NaN;

                        if (foundXChan)
                        {
                            sb.Append(", ");
                        }
                        // NaN is written as the quoted string "NaN", since JSON has no NaN number
                        // literal. This also covers NaN per-line values stored for groups.
                        if (Double.IsNaN(theValue))
                        {
                            sb.Append($"\"NaN\"");
                        }
                        else
                        {
                            // The format keeps one to three decimals: 12.34567 gives 12.346, and 5
                            // gives 5.0. The decimal separator follows the current thread culture.
                            sb.AppendFormat("{0:0.0##}", theValue);
                        }
                        foundXChan = true;
                    }
                }
                sb.Append("] ");
                sb.AppendLine("} ");
                foundOne = true;
            }
            sb.AppendLine("]");
            sb.AppendLine("}");



            return sb.ToString();
        }

        /// <summary>
        /// Drops a unit's whole history; returns false when the key isn't present.
        /// </summary>
        public static bool RemoveLoadbank(string strUnique)
        {
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                retVal = storageLB.Remove(strUnique);
            }
            return retVal;
        }
        /// <summary>
        /// Drops a group's whole history; returns false when the key isn't present.
        /// </summary>
        public static bool RemoveGroup(string strUnique)
        {
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                retVal = storageGroup.Remove(strUnique);
            }
            return retVal;
        }
        /// <summary>
        /// Moves a group's history to a new key and always returns true. If the old key is absent,
        /// the new key gets an empty list. If the new key already had a list, that list is replaced
        /// by the moved one.
        /// </summary>
        public static bool RenameGroup(string strOldUnique, string strNewUnique)
        {
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                bool oldContained = storageGroup.ContainsKey(strOldUnique);
                bool newContained = storageGroup.ContainsKey(strNewUnique);

                // 1) Move data (if an 'old one' exists)
                List<LiveChartEntry> aList = new List<LiveChartEntry>();
                if (oldContained)
                {
                    aList = storageGroup[strOldUnique];
                    storageGroup.Remove(strOldUnique);
                }
                storageGroup[strNewUnique] = aList;

                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Appends one group sample, creating the group's list on its first sample. kVA is the
        /// square root of kW squared plus kVAR squared, and PF is kW divided by kVA. For example,
        /// 30 kW and 40 kVAR give 50 kVA and PF 0.6. Zero kW with zero kVAR gives 0/0, so PF is
        /// NaN.
        /// </summary>
        public static bool AddGroup(string strUnique, DateTime timestamp, Nodes.Groups.GroupObject theGo)
        {
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                try
                {
                    List<LiveChartEntry> atList = null;
                    if (storageGroup.ContainsKey(strUnique))
                    {
                        atList = storageGroup[strUnique];
                    }
                    else
                    {
                        atList = new List<LiveChartEntry>();
                        storageGroup.Add(strUnique, atList);
                    }
                    if (atList != null)
                    {
                        LiveChartEntry ent = new LiveChartEntry();
                        ent.ID = strUnique;
                        ent.Timestamp = timestamp;

                        double dGroupMeasKVA = Math.Sqrt(((theGo.MeasuredKW * theGo.MeasuredKW)
                                                        + (theGo.MeasuredKVAR * theGo.MeasuredKVAR)));
                        double pfMeasured = theGo.MeasuredKW / dGroupMeasKVA;

                        double dGroupAppyKVA = Math.Sqrt(((theGo.AppliedKW * theGo.AppliedKW)
                                                        + (theGo.AppliedKVAR * theGo.AppliedKVAR)));
                        double pfApplied = theGo.AppliedKW / dGroupAppyKVA;

                        ent.MeasuredPF = (float)pfMeasured;
                        ent.MeasuredKVA = (float)dGroupMeasKVA;
                        ent.MeasuredKW = (float)theGo.MeasuredKW;
                        ent.MeasuredKVAR = (float)theGo.MeasuredKVAR;
                        ent.MeasuredAvgAmps = (float)theGo.MeasuredAmpsComputed;

                        ent.AppliedPF = (float)pfApplied;
                        ent.AppliedKVA = (float)dGroupAppyKVA;
                        ent.AppliedKW = (float)theGo.AppliedKW;
                        ent.AppliedKVAR = (float)theGo.AppliedKVAR;
                        ent.AppliedAvgAmps = (float)theGo.AppliedAmpsComputed;

                        // A group has no per-line readings: average volts is its rated voltage,
                        // the line values are NaN, and frequency comes from the tap position.
                        ent.MeasuredAvgVolts = (float)theGo.RatedVoltage;
                        ent.MeasuredL1L2Volts = Single.NaN;
                        ent.MeasuredL2L3Volts = Single.NaN;
                        ent.MeasuredL3L1Volts = Single.NaN;
                        ent.MeasuredL1Amps = Single.NaN;
                        ent.MeasuredL2Amps = Single.NaN;
                        ent.MeasuredL3Amps = Single.NaN;
                        ent.MeasuredFrequency = (float)theGo.TapPositionFrequency;

                        // Offsets are filled only for group entries; loadbank and script entries
                        // leave them unset.
                        ent.GroupOffsetKW = (float)theGo.OffsetKW;
                        ent.GroupOffsetKVAR = (float)theGo.OffsetKVAR;


                        atList.Add(ent);

                        retVal = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and the method returns false; the entry may not have
                    // been added.
                    Console.WriteLine($"{DateTime.Now.ToString()} ::: LiveChartHandler.AddGroup() => {ex}");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Adds a single data point for the given timestamp under a unique key
        /// (could be any string). Ie. If 1,000 loadbanks, then LoadbankMAC == unique.
        /// </summary>
        /// <param name="strUnique"></param>
        /// <param name="timestamp"></param>
        /// <param name="lpd"></param>
        /// <param name="ptApplied"></param>
        /// <param name="UseSinglePhase"></param>
        /// <returns></returns>
        public static bool AddLoadbank(string strUnique, DateTime timestamp, NorvoRo.Loadbank.LoadbankPayloadData lpd, NorvoRo.Loadbank.PowerTriangle ptApplied, bool UseSinglePhase)
        {
            // Appends one unit sample under its key, creating the list on first use. On any
            // exception it logs and returns false.
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                try
                {
                    List<LiveChartEntry> atList = null;
                    if (storageLB.ContainsKey(strUnique))
                    {
                        atList = storageLB[strUnique];
                    }
                    else
                    {
                        atList = new List<LiveChartEntry>();
                        storageLB.Add(strUnique, atList);
                    }
                    if (atList != null)
                    {
                        LiveChartEntry ent = new LiveChartEntry();
                        ent.ID = strUnique;
                        ent.Timestamp = timestamp;
                        ent.MeasuredPF = lpd.TotalPowerFactor;
                        ent.MeasuredKVA = (float)lpd.KVA;
                        ent.MeasuredKW = (float)lpd.KW;
                        ent.MeasuredKVAR = (float)lpd.KVAR;
                        ent.MeasuredAvgAmps = (float)lpd.AverageCurrent;

                        // In single-phase mode the applied kVA, kW, kVAR and amps come from the
                        // triangle's single-phase figures. PF is taken from ptApplied.PF in both
                        // branches.
                        if (UseSinglePhase)
                        {
                            // This PT is sent along - only if LB is already set for single phase, or doubleDown
                            ent.AppliedPF = (float)ptApplied.PF;
                            ent.AppliedKVA = (float)ptApplied.SinglePhaseForKVA;
                            ent.AppliedKW = (float)ptApplied.SinglePhaseForKW;
                            ent.AppliedKVAR = (float)ptApplied.SinglePhaseForKVAR;
                            ent.AppliedAvgAmps = (float)ptApplied.SinglePhaseForAmps;
                        }
                        else
                        {
                            ent.AppliedPF = (float)ptApplied.PF;
                            ent.AppliedKVA = (float)ptApplied.KVA;
                            ent.AppliedKW = (float)ptApplied.KW;
                            ent.AppliedKVAR = (float)ptApplied.KVAR;
                            ent.AppliedAvgAmps = (float)ptApplied.SystemAmps;
                        }

                        // Per-line volts, currents and frequency are copied straight from the
                        // payload without a cast.
                        ent.MeasuredAvgVolts = (float)lpd.AverageVoltage;
                        ent.MeasuredL1L2Volts = lpd.VoltsAB;
                        ent.MeasuredL2L3Volts = lpd.VoltsBC;
                        ent.MeasuredL3L1Volts = lpd.VoltsCA;
                        ent.MeasuredL1Amps = lpd.CurrentA;
                        ent.MeasuredL2Amps = lpd.CurrentB;
                        ent.MeasuredL3Amps = lpd.CurrentC;
                        ent.MeasuredFrequency = lpd.Frequency;

                        atList.Add(ent);

                        retVal = true;
                    }
                    else
                    {
                        throw new Exception($"Could not make an entry for '{strUnique}' in Dictionary??!!");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{DateTime.Now.ToString()} ::: LiveChartHandler.AddLoadbank() => {ex}");
                }
            }
            return retVal;
        }
        public static bool AddScript(string strUnique, DateTime timestamp, NorvoRo.Loadbank.PowerTriangle ptApplied)
        {
            // Always appends to the one script list. strUnique is stored only as the entry ID.
            // With a null ptApplied, only ID and Timestamp are set.
            bool retVal = false;
            lock (lock_Loadbanks)
            {
                try
                {
                    List<LiveChartEntry> atList = storageScript;
                    if (atList != null)
                    {
                        LiveChartEntry ent = new LiveChartEntry();
                        ent.ID = strUnique;
                        ent.Timestamp = timestamp;

                        if (ptApplied != null)
                        {
                            ent.AppliedPF = (float)ptApplied.PF;
                            ent.AppliedKVA = (float)ptApplied.KVA;
                            ent.AppliedKW = (float)ptApplied.KW;
                            ent.AppliedKVAR = (float)ptApplied.KVAR;
                        }

                        atList.Add(ent);

                        retVal = true;
                    }
                    else
                    {
                        throw new Exception($"Could not make an entry for '{strUnique}' in Dictionary??!!");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{DateTime.Now.ToString()} ::: LiveChartHandler.AddScript() => {ex}");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Snapshot of all unit histories: a new dictionary holding a new array per key, built
        /// under the lock. Callers can walk it while collection keeps appending to the live lists.
        /// </summary>
        public static Dictionary<string, LiveChartEntry[]> DupLB()
        {
            Dictionary<string, LiveChartEntry[]> data = new Dictionary<string, LiveChartEntry[]>();
            lock (lock_Loadbanks)
            {
                // 1) Get all the keys
                var keyset = storageLB.Keys;
                foreach (var key in keyset)
                {
                    var aList = storageLB[key];
                    var aDup = aList.ToArray();
                    data.Add(key, aDup);
                }
            }
            return data;
        }
        /// <summary>
        /// Same snapshot as DupLB, taken over the group histories.
        /// </summary>
        public static Dictionary<string, LiveChartEntry[]> DupGroup()
        {
            Dictionary<string, LiveChartEntry[]> data = new Dictionary<string, LiveChartEntry[]>();
            lock (lock_Loadbanks)
            {
                // 1) Get all the keys
                var keyset = storageGroup.Keys;
                foreach (var key in keyset)
                {
                    var aList = storageGroup[key];
                    var aDup = aList.ToArray();
                    data.Add(key, aDup);
                }
            }
            return data;
        }
        /// <summary>
        /// Applies RemoveChunk to every unit list, every group list and the script list under one
        /// lock hold, and returns the total number of entries removed. Keys whose lists become
        /// empty stay in the dictionaries.
        /// </summary>
        public static int Prune(DateTime dtOldestAllowed)
        {
            int removed = 0;
            lock (lock_Loadbanks)
            {
                // 1) Toss all the LoadBank(s)
                foreach (var value in storageLB.Values)
                {
                    removed += RemoveChunk(value, dtOldestAllowed);
                }

                // 2) Toss all the Group(s)
                foreach (var value in storageGroup.Values)
                {
                    removed += RemoveChunk(value, dtOldestAllowed);
                }

                // 3) Script
                removed += RemoveChunk(storageScript, dtOldestAllowed);
            }
            return removed;
        }
        /// <summary>
        /// Scans from the front and stops at the first entry not older than the cutoff, then
        /// removes that leading run in one RemoveRange. For example, stamps 10:00, 10:01, 10:02,
        /// 10:03 with cutoff 10:02 give dateIndex 1 and remove 2 entries. A null or empty list
        /// returns 0.
        /// </summary>
        private static int RemoveChunk(List<LiveChartEntry> aryData, DateTime dtOldestAllowed)
        {
            int removed = 0;
            if ((aryData?.Count ?? 0) > 0)
            {
                int dateIndex = -1;
                for (int i = 0; i < aryData.Count; i++)
                {
                    if (aryData[i].Timestamp < dtOldestAllowed)
                    {
                        dateIndex = i;
                    }
                    else
                    {
                        // OKAY! Out of Crap data
                        break; 
                    }
                }
                if (dateIndex > -1)
                {
                    // ### REMOVE DATE RANGE ###
                    removed += dateIndex + 1;
                    aryData.RemoveRange(0, dateIndex + 1);
                }
            }
            return removed;
        }
        /// <summary>
        /// Dispatches on the exact-case strings LB, GROUP and SCRIPT. Any other WhatType returns an
        /// empty array, which gives that channel an empty value list.
        /// </summary>
        public static LiveChartEntry[] GetData(ChannelDesc achan)
        {
            LiveChartEntry[] retVal = new LiveChartEntry[0];
            if (achan.WhatType == "LB")
            {
                retVal = GetDataForLB(achan.UniqueID);
            }
            else if (achan.WhatType == "GROUP")
            {
                retVal = GetDataForGroup(achan.UniqueID);
            }
            else if (achan.WhatType == "SCRIPT")
            {
                retVal = GetDataForScript(achan.UniqueID);
            }
            return retVal;
        }
        /// <summary>
        /// Copy of one unit's list, or an empty array for an unknown key.
        /// </summary>
        public static LiveChartEntry[] GetDataForLB(string strUniqueID)
        {
            LiveChartEntry[] retVal = new LiveChartEntry[0];
            lock (lock_Loadbanks)
            {
                if (storageLB.ContainsKey(strUniqueID))
                {
                    retVal = storageLB[strUniqueID].ToArray();
                }
            }
            return retVal;
        }
        /// <summary>
        /// Copy of one group's list, or an empty array for an unknown key.
        /// </summary>
        public static LiveChartEntry[] GetDataForGroup(string strUniqueID)
        {
            LiveChartEntry[] retVal = new LiveChartEntry[0];
            lock (lock_Loadbanks)
            {
                if (storageGroup.ContainsKey(strUniqueID))
                {
                    retVal = storageGroup[strUniqueID].ToArray();
                }
            }
            return retVal;
        }

        public static LiveChartEntry[] GetDataForScript(string Ignore_strUniqueID)
        {
            // Since Script is one string, the UniqueID is ignored. Like its nothing:
            LiveChartEntry[] retVal = new LiveChartEntry[0];
            lock (lock_Loadbanks)
            {
                retVal = storageScript.ToArray();
            }
            return retVal;
        }
    }

    // ====================================================================================
    //  Serialize
    // ====================================================================================
    public class _SettingsLiveChart
    {
        /// <summary>
        /// Serializers are shared by all instances and built once. Index 2 is the
        /// _SettingsLiveChart serializer, because of its position in the type array passed to
        /// FromTypes below.
        /// </summary>
        private static XmlSerializer[] aryXS = new XmlSerializer[0];
        private static void EnsureSerializers()
        {
            if (
                (aryXS == null) || (aryXS.Length == 0)
                )
            {
                aryXS = XmlSerializer.FromTypes(new Type[] {
                        typeof(LiveChartType),
                        typeof(ChannelDesc[]),
                        typeof(_SettingsLiveChart)
                    });
            }
        }
        /// <summary>
        /// Field-by-field copy. ToB's channel dictionary is cleared first so keys missing from
        /// FromA are dropped. Channel arrays are assigned by reference, so both objects then share
        /// the same arrays.
        /// </summary>
        private static void CopyA_To_B(_SettingsLiveChart FromA, _SettingsLiveChart ToB)
        {
            if (
                (FromA != null) && (ToB != null)
                )
            {
                ToB.SelectedChart = FromA.SelectedChart;
                ToB.ChartChannels.Clear();
                foreach (var akey in FromA.ChartChannels.Keys)
                {
                    ToB.ChartChannels[akey] = FromA.ChartChannels[akey];
                }
                ToB.SelectedGroupName = FromA.SelectedGroupName;
                ToB.SelectedGroupColumnChoice = FromA.SelectedGroupColumnChoice;
                ToB.SelectedScriptColumnChoice = FromA.SelectedScriptColumnChoice;
                ToB.Last_MinutesIntoThePast = FromA.Last_MinutesIntoThePast;
                ToB.Last_TotalMinutesToShow = FromA.Last_TotalMinutesToShow;
            }
        }

        /// <summary>
        /// Defaults used when nothing is loaded: the Power chart, and a 30-minute window ending
        /// now.
        /// </summary>
        public LiveChartType SelectedChart = LiveChartType.Power;
        public SerializableDictionary<LiveChartType, ChannelDesc[]> ChartChannels = new SerializableDictionary<LiveChartType, ChannelDesc[]>();
        public string SelectedGroupName = "";
        public string SelectedGroupColumnChoice = "MeasuredKW";
        public string SelectedScriptColumnChoice = "MeasuredKW";
        public int Last_MinutesIntoThePast = 30;
        public int Last_TotalMinutesToShow = 30;

        /// <summary>
        /// XmlSerializer also runs this constructor when it creates an instance during
        /// deserialization.
        /// </summary>
        public _SettingsLiveChart()
        {
            EnsureSerializers();
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, or a new empty array when the chart type
        /// has no entry.
        /// </summary>
        public ChannelDesc[] GetChannelsForType(LiveChartType chartType)
        {
            ChannelDesc[] retVal = new ChannelDesc[0];
            var dict = ChartChannels;
            if (dict.ContainsKey(chartType))
            {
                retVal = dict[chartType];
            }
            return retVal;
        }
        /// <summary>
        /// A null array is ignored, leaving any existing channels for that chart type in place.
        /// </summary>
        public void SetChannelsForType(LiveChartType chartType, ChannelDesc[] theChannels)
        {
            if (theChannels != null)
            {
                ChartChannels[chartType] = theChannels;
            }
        }

        /// <summary>
        /// Applies a group rename to the channel lists of every chart type and returns how many
        /// channels changed.
        /// </summary>
        public int RenameGroupInChannels(string strOldUnique, string strNewUnique)
        {
            int numFound = 0;
            var dict = ChartChannels;
            foreach (var v in dict.Keys)
            {
                numFound += RenameGroupInChannel(dict[v], strOldUnique, strNewUnique);
            }
            return numFound;
        }

        /// <summary>
        /// Changes the array elements in place, so the arrays held in ChartChannels are updated
        /// without reassigning them. Only GROUP channels whose UniqueID matches the old name
        /// exactly are changed.
        /// </summary>
        private int RenameGroupInChannel(ChannelDesc[] theArray, string strOldUnique, string strNewUnique)
        {
            int numFound = 0;
            for (int i = 0; i < theArray.Length; i++)
            {
                if (
                    (theArray[i].WhatType == "GROUP") && (theArray[i].UniqueID == strOldUnique)
                    )
                {
                    theArray[i].UniqueID = strNewUnique;
                    numFound++;
                }
            }
            return numFound;
        }

        // ########################################################################
        //  SERIALIZATION
        // ########################################################################
        public string SaveToXMLString()
        {
            // Serializes to a string, then deserializes it once as a check. An exception from
            // either step propagates to the caller, including out of DoAnRxSave, which calls this
            // outside its try.
            StringBuilder sb = new StringBuilder("");
            EnsureSerializers();
            XmlSerializer ser = aryXS[2];

            // TEST THIS AS A STRING:
            using (var writer = new StringWriter())
            {
                ser.Serialize(writer, this);
                string docPayload = writer.ToString();

                // Reload It to ensure its good!
                StringReader sr = new StringReader(docPayload);
                var checkA = ser.Deserialize(sr);

                sb.Append(docPayload);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Deserializes into a separate instance and copies it onto this one only on success. A
        /// document that fails to parse leaves the current settings as they were, and the exception
        /// is swallowed.
        /// </summary>
        public void LoadFromXMLString(string strXML)
        {
            EnsureSerializers();
            XmlSerializer ser = aryXS[2];

            XmlReaderSettings xrs = new XmlReaderSettings();
            using (StringReader str = new StringReader(strXML))
            {
                using (XmlReader reader = XmlReader.Create(str, xrs))
                {
                    XmlNameTable nt = reader.NameTable;
                    try
                    {
                        var aV = reader.IsEmptyElement;
                        reader.Read();
                        if (aV)
                        {
                            return;
                        }

                        _SettingsLiveChart checkB = (_SettingsLiveChart)ser.Deserialize(reader);

                        CopyA_To_B(checkB, this);
                    }
                    catch (Exception exx)
                    {
                        int codeFall = exx.Message.Length;
                        // Ooops!
                    }
                }
            }
        }

        /// <summary>
        /// Writes the XML to the auto-save settings file named by Nodes. A failed write is logged
        /// and returns false.
        /// </summary>
        public bool DoAnRxSave()
        {
            bool retVal = false;
            var str = SaveToXMLString();

            try
            {
                var strSettingsFilename = Nodes.GetAutoSaveLiveChartSettingsFilename();
                File.WriteAllText(strSettingsFilename, str);

                retVal = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now.ToString()} ::: DoAnRxSave() => {ex}");
            }
            return retVal;
        }
        /// <summary>
        /// A missing file returns false and changes nothing. LoadFromXMLString swallows its own
        /// parse errors, so true means the file was read, not that the settings were applied.
        /// </summary>
        public bool DoAnRxLoad()
        {
            bool retVal = false; string strXML = "";
            try
            {
                var strSettingsFilename = Nodes.GetAutoSaveLiveChartSettingsFilename();
                if (File.Exists(strSettingsFilename))
                {
                    strXML = File.ReadAllText(strSettingsFilename);

                    LoadFromXMLString(strXML);

                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now.ToString()} ::: DoAnRxLoad() => {ex}");
            }
            return retVal;
        }

        /// <summary>
        /// A dictionary that XmlSerializer can write. Each entry becomes an item element holding a
        /// key element and a value element, each filled by its own type's serializer.
        /// </summary>
        [XmlRoot("Dictionary")]
        public class SerializableDictionary<TKey, TValue>
            : Dictionary<TKey, TValue>, IXmlSerializable
        {
            /// <summary>
            /// Built in field initializers, so every instance creates its own key and value
            /// serializers through FromTypes.
            /// </summary>
            public XmlSerializer keySerializer = XmlSerializer.FromTypes(new[] { typeof(TKey) })[0];
            public XmlSerializer valueSerializer = XmlSerializer.FromTypes(new[] { typeof(TValue) })[0];

            public SerializableDictionary() { }
            public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
            public SerializableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) : base(dictionary, comparer) { }
            public SerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
            public SerializableDictionary(int capacity) : base(capacity) { }
            public SerializableDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer) { }

            #region IXmlSerializable Members
            /// <summary>
            /// Returns null, which IXmlSerializable allows when no schema is supplied.
            /// </summary>
            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            /// <summary>
            /// An empty wrapper element adds nothing. Otherwise it reads item elements until the
            /// wrapper's end element. Entries go through Add onto whatever the dictionary already
            /// holds, so a key repeated in the XML throws ArgumentException.
            /// </summary>
            public void ReadXml(System.Xml.XmlReader reader)
            {
                var wasEmpty = reader.IsEmptyElement;
                reader.Read();

                if (wasEmpty)
                    return;

                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    reader.ReadStartElement("item");

                    reader.ReadStartElement("key");
                    TKey key = (TKey)keySerializer.Deserialize(reader); // Set object B to the Serial version of A
                    reader.ReadEndElement();

                    reader.ReadStartElement("value");
                    TValue value = (TValue)valueSerializer.Deserialize(reader); // Set object B to the Serial version of A
                    reader.ReadEndElement();

                    reader.ReadEndElement();

                    // Skips whitespace between items so the loop's NodeType check sees either the
                    // next item or the closing element.
                    reader.MoveToContent();

                    this.Add(key, value);
                }
                reader.ReadEndElement();
            }

            /// <summary>
            /// Writes only the item elements; the enclosing element is written by the caller's
            /// serializer. Items appear in the dictionary's enumeration order.
            /// </summary>
            public void WriteXml(System.Xml.XmlWriter writer)
            {
                foreach (TKey key in this.Keys)
                {
                    TValue value = this[key];

                    writer.WriteStartElement("item");

                    writer.WriteStartElement("key");
                    keySerializer.Serialize(writer, key);
                    writer.WriteEndElement();

                    writer.WriteStartElement("value");
                    valueSerializer.Serialize(writer, value);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }
            #endregion
        }
    }
}
