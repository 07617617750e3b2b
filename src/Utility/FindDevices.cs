using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;
using NorvoRo.Dialogs;
using LoadBankUI;
using NorvoRo.Loadbank;
using Velterex.SigmaAPI;

namespace LoadBankUI.Utility
{
    /// <summary>
    /// Per-address probe settings passed as the task state. The Want flags choose which device
    /// kinds are tried.
    /// </summary>
    internal class FindDevicePayload
    {
        public IPAddress ip = IPAddress.None;
        public int ConnectionTimeoutMS = 2750;

        public bool WantLoadbank = true;
        public bool WantSigmas = false;
        public bool WantCx = true;
        public bool WantTH = true;

        public object Tag = null;
        public object ReturnValues = null;

        public FindDevicePayload() { }

        public FindDevicePayload(IPAddress theIP, int TheConnectionTimeoutMS)
        {
            this.ip = theIP;
            this.ConnectionTimeoutMS = TheConnectionTimeoutMS;
        }
    }

    public static class FindDevices
    {
        /// <summary>
        /// Devices held here are stopped and dropped by ClearDevices.
        /// </summary>
        static List<aTCPThread> _devs = new List<aTCPThread>(10);
        static CxCommands.SystemType[] aryAllowedTypes = new CxCommands.SystemType[] { CxCommands.SystemType.Blackfin, CxCommands.SystemType.G6 };
        static List<Task> TaskCollection = new List<Task>();

        public static void ClearDevices()
        {
            bool stopThreads = true;
            if (stopThreads)
            {
                foreach (aTCPThread dev in _devs)
                {
                    if (dev != null)
                    {
                        dev.StopThread();
                    }
                }
            }

            _devs.Clear();
        }

        public static void CancelAll()
        {
            tsSearch.CancelTokens();
        }

        public static bool IsCxSysTypeAllowed(NorvoRo.SimpleCx.CxCommands.SystemType sType)
        {
            return aryAllowedTypes.Contains(sType);
        }

        /// <summary>
        /// Shared by every scan and reset at each launch, so two scans must not overlap.
        /// </summary>
        static CountdownEvent countdown_queryLoadBankCountdown = new CountdownEvent(0);

        private static void IWantToAddALoadbank(IPAddress ip, NorvoRo.Loadbank.LoadbankModelData lmd)
        {
            // Create an instance of a loadbank to put it into the wait b/c this gets done in a totally separate function
            Nodes.LoadBanks.AddLoadBankToDiscovered(Program.UIContext,
                ip,
                new System.EventHandler<NorvoRo.Loadbank.LoadbankEventArgs>(Program.lttc_AsyncResult),
                lmd);

            System.Diagnostics.Trace.WriteLine(String.Format("{0} Connected as Loadbank[iLB]", ip));
        }

        private static void IWantToAddASigmaGateway(IPAddress ip, object meh)
        {
            Nodes.LoadBanks.AddSigmaToDiscovered(Program.UIContext, ip);
            
            System.Diagnostics.Trace.WriteLine(String.Format("{0} Connected as Loadbank[SigmaG]", ip));
        }

        private static void IWantToAddACxMonitor(IPAddress ip)
        {
        }

        private static Action<Object> aRunCheckForDevices = new Action<object>(CheckIPForDevice);
        private static void CheckIPForDevice(Object o)
        {
            int myMBPort = 10060;
            FindDevicePayload fdp = o as FindDevicePayload;
            if (fdp != null)
            {
                try
                {
                    System.Console.WriteLine(DateTime.Now.ToString() + " ::: CheckIPForDevice(" + fdp.ip?.ToString() + ")");
                    bool bAddedSomething = false;
                    int sockErr = 0;

                    // Each stage runs only if no earlier stage added something, so one address is
                    // added at most once. The order is loadbank, then Sigma gateway, then CX.
                    if (bAddedSomething == false)
                    {
                        // 10/16/2018 - Just because it answered the Modbus port doesn't mean it answered on the right socket #.

                        if (fdp.WantLoadbank)
                        {
                            var lmd = NorvoRo.Loadbank.LoadbankTCPThreadConnection.IsolatedGetLoadbankModelData(fdp.ip,
                                out sockErr,
                                fdp.ConnectionTimeoutMS);

                            if (lmd.ValidParse != 0)
                            {
                                IWantToAddALoadbank(fdp.ip, lmd);
                                bAddedSomething = true;
                            }
                        }
                    }

                    if (bAddedSomething == false)
                    {
                        if (fdp.WantSigmas)
                        {
                            SigmaTCPThreadConnection.SigmaGatewayTestPayload sgtp = new SigmaTCPThreadConnection.SigmaGatewayTestPayload()
                            {
                                ip = fdp.ip,
                                ConnectTimeoutMS = fdp.ConnectionTimeoutMS
                            };
                            SigmaTCPThreadConnection.IsolatedTestForSigmaGateway(sgtp);

                            // test //
                            if (sgtp.SocketErrorCode == 0)
                            {
                                System.Console.WriteLine(DateTime.Now.ToString() + " ::: " + fdp.ip?.ToString() + " Answered on modbus port");
                            }
                            // test //

                            if (sgtp.IsASigmaGateway)
                            {
                                // if the sigma gateway had loadbank models connected, prefer connecting to them as loadbanks
                                // as we don't get the all the info from the sigma gatway as loadbanks and polling should show
                                // the changes as they occur on the loadbank itself.

                                bool sigmaIWantToAddASigmaGateway = true;
                                // A Sigma gateway that also returns valid loadbank model data is
                                // added as a loadbank instead, so polling reads the loadbank
                                // directly.
                                if (fdp.WantLoadbank)
                                {
                                    var lmd = NorvoRo.Loadbank.LoadbankTCPThreadConnection.IsolatedGetLoadbankModelData(fdp.ip,
                                        out sockErr,
                                        fdp.ConnectionTimeoutMS);

                                    if (lmd.ValidParse != 0)
                                    {
                                        sigmaIWantToAddASigmaGateway = false;
                                        IWantToAddALoadbank(fdp.ip, lmd);
                                        bAddedSomething = true;
                                    }
                                }

                                if (sigmaIWantToAddASigmaGateway)
                                {
                                    IWantToAddASigmaGateway(fdp.ip, null);
                                    bAddedSomething = true;
                                }
                            }
                        }
                    }

                    if (bAddedSomething == false)
                    {
                        if (fdp.WantCx)
                        {
                            // CX //
                            CxCommands.SystemType systemType = NorvoRo.SimpleCx.CxHandler.IsolatedGetSystemType(fdp.ip,  // all devices return their system type on connection without needining to send a command.
                                    out sockErr,
                                    fdp.ConnectionTimeoutMS);

                            if (IsCxSysTypeAllowed(systemType))
                            {
                                IWantToAddACxMonitor(fdp.ip);
                                bAddedSomething = true;
                                System.Diagnostics.Trace.WriteLine(String.Format("{0} Connected as {1}", fdp.ip, CxCommands.SystemTypeToString(systemType)));
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("ERROR: CheckIPForDevice(" + fdp.ip?.ToString() + ") " + e.GetType()?.ToString() + " => " + e.Message);
                }
            }
            // Signalled on every path, including a null payload or a caught exception, so each
            // AddCount made before a task starts is matched and the wait can finish.
            countdown_queryLoadBankCountdown.Signal();  // finished so increment the available count.
        }

        static TokenSystem tsSearch = new TokenSystem();
        public static void LaunchFullScan(TokenSystem tsCompletionTrigger, iUpdatableDialog iud, NetworkAndIP nap)
        {
            var scanAction = new System.Action<Object>(ScanForDevices);
            var taskOptions = TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning;
            // The fourth array slot is null, so ScanForDevices runs without a progress bar. The
            // slot at index 1, the dialog, is not read.
            Task t = new Task(scanAction, new Object[] {tsCompletionTrigger, iud, nap, null}, CancellationToken.None, taskOptions);
            t.Start();
        }

        private static void ScanForDevices(Object arg)
        {
            Object[] ao = arg as Object[];
            if (ao != null)
            {
                // token to cancel all asynchronous calls
                TokenSystem mytoks = (TokenSystem)ao[0];

                // use the Network and IP that was automatically detected OR from a dialog.
                NetworkAndIP nap = ao[2] as NetworkAndIP;

                ProgressBar pgb1 = ao[3] as ProgressBar;

                // now go find some devices.
                ScanForDevices(nap, pgb1);

                // Cancelling the caller's tokens serves as the completion signal once the scan has
                // returned.
                mytoks.CancelTokens();
            }
        }
        public static void ScanForDevices(NetworkAndIP nap, ProgressBar pgb1)
        {
            int ConnectionTimeoutToUse = 3000;

            ConnectionTimeoutToUse = SettingsHandler.Connection.DeviceSearchConnectionTimeoutMS;

            // the two possibilities from earlier are only different in the way that we discover all of the possible ip addresses
            // from nap.
            if (null != nap)
            {
                // 2019-04-09 : save the last network ip done
                SettingsHandler.Connection.LastNetworkIP = nap.ip;
                Nodes.AutoSaveCluster();

                // 2019-02-23 : cluster from async. Discover IPs and report back added additional ip addresses.
                // ################ GET ADDRESS LIST AND REMOVE ALREADY ADDED IP ADDRESSES ################
                List<IPAddress> oldActiveList = new List<IPAddress>(Nodes.LoadBanks.GetActiveLoadBanksAsIPs());

                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                System.Diagnostics.Trace.WriteLine("SEARCH :: Discovering IP Addresses");
                List<IPAddress> NodeIPAdresses = DiscoverIPs.MakeIPAddressList(nap.ip, nap.mask);
                foreach (IPAddress ipAdd in oldActiveList)
                {
                    if (NodeIPAdresses.Contains(ipAdd))
                    {
                        NodeIPAdresses.Remove(ipAdd);
                    }
                }
                sw.Stop();
                double ts = (double)sw.ElapsedMilliseconds / 1000.0;
                System.Diagnostics.Trace.WriteLine(String.Format("SEARCH :: Finished ({0}) in {1} seconds.", NodeIPAdresses.Count, ts));
                System.Windows.Forms.Application.DoEvents();

                // The stopwatch is resumed, not restarted, so the later elapsed times include the
                // address discovery time.
                sw.Start();
                int beforeSendOutC = Nodes.LoadBanks.CountOfLoadBanks;
                SendOutAllRequests(ConnectionTimeoutToUse, NodeIPAdresses, oldActiveList, pgb1);
                WaitingForAllResults();
                sw.Stop();
                ts = (double)sw.ElapsedMilliseconds / 1000.0;

                int afterSendOutC = Nodes.LoadBanks.CountOfLoadBanks;
                // Only loadbanks are counted. Sigma gateways added during the scan are not part of
                // newC.
                int newC = afterSendOutC - beforeSendOutC;
                System.Diagnostics.Trace.WriteLine(String.Format("\r\nDiscovery finished in {0} seconds\r\nFound {1} new Loadbanks, for total={2}", ts, newC, afterSendOutC));
                sw.Stop();
                double tt = (double)sw.ElapsedMilliseconds / 1000.0;
                System.Diagnostics.Trace.WriteLine("Total Time: " + tt);
                System.Diagnostics.Trace.WriteLine("Internal Device Count: " + _devs.Count);

                // #####################  BELOW ADDS THE COMMAND MANAGER TO THE NEWLY ADDED LOADBANKS  #####################

                // get the added loadbanks
                LoadbankTCPThreadConnection[] activeArray = Nodes.LoadBanks.GetActiveLoadBanks();

                // then add to the command manager
                foreach (LoadbankTCPThreadConnection lttc in activeArray)
                {
                    Nodes.Poller.AddTCPPoller(lttc);
                }

                SigmaTCPThreadConnection[] activeSigmaG = Nodes.LoadBanks.GetActiveSigmaLoadBanks();
                foreach (SigmaTCPThreadConnection stc in activeSigmaG)
                {
                    Nodes.Poller.AddTCPPoller(stc);
                }

            }
        }

        /// <summary>
        /// Manual Add: probes one address as a scan probes each of its addresses, and has the
        /// device found there polled.
        /// </summary>
        public static void ScanForDevice(IPAddress ip)
        {
            SendOutAllRequests(SettingsHandler.Connection.DeviceSearchConnectionTimeoutMS, new List<IPAddress> { ip }, new List<IPAddress>(Nodes.LoadBanks.GetActiveLoadBanksAsIPs()), null);
            WaitingForAllResults();

            aTCPThread found = Nodes.LoadBanks.GetConnectionByIP(ip);
            if (found is LoadbankTCPThreadConnection lttc) { Nodes.Poller.AddTCPPoller(lttc); }
            else if (found is SigmaTCPThreadConnection stc) { Nodes.Poller.AddTCPPoller(stc); }
        }

        private static void SendOutAllRequests(int ConnectionTimeoutToUse, List<IPAddress> NodeIPAdresses, List<IPAddress> ActiveList, ProgressBar pgb1)
        {
            int beforeFullScanCount = Nodes.LoadBanks.CountOfLoadBanks;
            if (NodeIPAdresses.Count > 0)
            {
                System.Diagnostics.Trace.WriteLine("Checking " + NodeIPAdresses.Count + " ip(s), ignoring " + ActiveList.Count + " ip(s) if found");
                // The count starts at 1, not 0, so fast probes that finish during the launch loop
                // cannot bring the count to zero and set the event early. The extra 1 is removed
                // by the Signal after the loop.
                countdown_queryLoadBankCountdown.Reset(1); // number of loadbanks on the network, initially one is active so the wait doesnt get started before the last one finishes.

                TaskCollection.Clear();
                var tok = tsSearch.GetCancelToken();
                bool WantSigmas = SettingsHandler.Connection.AlsoScanForSigmaGateways;

                var taskOptions = TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning;
                foreach (System.Net.IPAddress ipAddress in NodeIPAdresses)
                {
                    // This is a second guard. Active addresses were already removed in
                    // ScanForDevices, so here it matters only for other callers.
                    bool isInActiveList = (null != ActiveList) ? ActiveList.Contains(ipAddress) : false;
                    if (false == isInActiveList)
                    {
                        FindDevicePayload fdp = new FindDevicePayload(ipAddress, ConnectionTimeoutToUse);
                        // Loadbank probing is always on. CX and TH probing are turned off, and
                        // Sigma probing follows the settings.
                        fdp.WantLoadbank = true;    // all we want to do now.
                        fdp.WantTH = false;
                        fdp.WantCx = false;
                        fdp.WantSigmas = WantSigmas;

                        // The count is raised before Start so a task that finishes at once never
                        // signals below the number launched.
                        countdown_queryLoadBankCountdown.AddCount();  // increment the counter prior to launching task to avoid prepostreros etc.
                        // All probes share one cancel token. A task cancelled before it starts
                        // never runs CheckIPForDevice, so it never signals.
                        Task t = new Task(aRunCheckForDevices, fdp, tok, taskOptions);
                        TaskCollection.Add(t);
                        t.Start();

                        // these threads take a while to fall out and will gum up the works and end up locking us for a long time.
                        System.Threading.Thread.Sleep(5);


                        if (null != pgb1)
                        {
                            pgb1.Update();
                        }
                        // additionally, go ahead and doevents...
                        System.Windows.Forms.Application.DoEvents();
                    }
                }// foreach ip address to get going

                System.Diagnostics.Trace.WriteLine(" ::: Done Looping to create Tasks");

                // Releases the initial 1 from Reset(1). From here the event becomes set when the
                // last probe signals. With 254 launched probes the count peaks at 255 and ends at
                // 0.
                countdown_queryLoadBankCountdown.Signal();
            }
            else
            {
                // With no addresses to probe, a count of zero sets the event, so
                // WaitingForAllResults returns at once.
                countdown_queryLoadBankCountdown.Reset(0); // there are no additional addresses to check, therefore, reset the count to zero and finish immediately.
            }

            System.Windows.Forms.Application.DoEvents();
        }

        private static void WaitingForAllResults()
        {
            int currentCount = countdown_queryLoadBankCountdown.CurrentCount;
            System.Diagnostics.Trace.WriteLine("Finished Sending out Connection Requests, waiting on: " + currentCount);

            System.DateTime begin = System.DateTime.Now;
            System.DateTime lastCheck = System.DateTime.Now;

            // Polls in 100 ms steps and pumps messages between waits rather than blocking, so the
            // UI keeps drawing and closing forms can cancel the scan.
            while (false == countdown_queryLoadBankCountdown.IsSet)
            {
                // ALERT! IF FORMS ARE CLOSING, CANCEL THIS
                if (DiscoverIPs.FormsAreNotOK())
                {
                    tsSearch.CancelTokens();
                    return;
                }

                // get a time so we can check the task states
                System.DateTime now = System.DateTime.Now;
                System.TimeSpan span = now - begin;
                System.TimeSpan TSsincelastScheduledCheck = now - lastCheck;

                // check the status of all of the tasks IF the span is greater than this
                if (span.TotalSeconds > 15 && TSsincelastScheduledCheck.TotalSeconds > 2)
                {
                    for (int i = 0; i < TaskCollection.Count; i++)
                    {
                        Task task = TaskCollection[i];

                        Object[] ao = task.AsyncState as Object[];
                        // AsyncState is the object passed to the Task constructor. When it is not
                        // an object array, s stays empty and the log line carries only the task
                        // id.
                        string s = ao?[0]?.ToString() ?? "";

                        if (task.IsFaulted) // something happened inside the task that raised an exception and wasn't handled/caught.
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format("[{0}] Task({1}) has excepted => {2}", s, task.Id, task.Exception));
                            countdown_queryLoadBankCountdown.Signal();
                        }
                    }
                    lastCheck = System.DateTime.Now;
                }

                // We may have gotten cancelled....
                if (tsSearch.GetCancelToken().IsCancellationRequested)
                {
                    break;
                }

                // A line is logged only when the count changes, not on every 100 ms poll.
                if (false == (countdown_queryLoadBankCountdown.CurrentCount == currentCount))
                {
                    currentCount = countdown_queryLoadBankCountdown.CurrentCount;
                    System.Diagnostics.Trace.WriteLine("ScanForDevices() waiting on: " + currentCount);
                }

                bool waitout = countdown_queryLoadBankCountdown.Wait(100);
                System.Windows.Forms.Application.DoEvents();
            }
        }

    }
}
