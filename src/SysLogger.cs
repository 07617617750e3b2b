using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Diagnostics;


namespace LoadBankUI
{
    /// <summary>
    /// Listens for syslog UDP datagrams on port 514 on one background thread and passes each one to
    /// IncomingMessage.
    /// </summary>
    public static class SysLogger
    {
        #region Class Variables
        /// <summary> The UDP standard port for SysLog </summary>
        public const int SysLogPort = 514;

        /// <summary> The remote endpoint of the last received message </summary>
        static IPEndPoint anyIP;
        static UdpClient udpListener;

        /// <summary> Is this process active </summary>
        static bool KeepThreadGoing = true;
        /// <summary> Whether the thread is already being done (used in startup) </summary>
        static bool _isRunning = false;
        /// <summary> The thread that is listening for syslog messages </summary>
        private static Thread tSysLog = null;
        /// <summary> The syncronizer used in the listening thread </summary>
        private static AutoResetEvent are = new AutoResetEvent(false);
        /// <summary> A local network connection object to use to send information to the SysLog server during a session </summary>
        static UdpClient LocalSender = new UdpClient();
        /// <summary> 127.0.0.1 </summary>
        static IPAddress LocalSenderIP = IPAddress.Loopback;
        /// <summary> The endpoint for localized communication (much better performance than external with local receipient) </summary>
        static IPEndPoint tome = new IPEndPoint(LocalSenderIP, SysLogPort);
        /// <summary> Raised for each received message with the time, the sender and the text </summary>
        public static Action<DateTime, IPAddress, string> IncomingMessage;
        /// <summary> A datetime that can be checked (not null) that represents the last time traffic was received on Port 514 </summary>
        public static DateTime? LastActivity;
        #endregion

        /// <summary>
        /// A true result needs both the running flag set by the thread and a thread object.
        /// </summary>
        public static bool AmIRunning()
        {
            bool T = _isRunning;
            T &= tSysLog != null;
            return T;
        }
        public static void SendLocal(string msg)
        {
            // ASCII turns characters outside its range into '?'.
            byte[] sendbuf = System.Text.Encoding.ASCII.GetBytes(msg);
            // Goes to the local listener through the loopback endpoint; it is sent only while the
            // sender exists and is dropped after StopSysLogServer.
            if (LocalSender != null) { int R_Local_Count = LocalSender.Send(sendbuf, sendbuf.Length, tome); }
        }
        public static void StartSysLogServer()
        {
            // _isRunning is set by the thread itself, so two quick calls can both get past this
            // check before it is set.
            if (!_isRunning)
            {
                if(tSysLog != null) {
                    // A thread object that has finished cannot be restarted, so it is dropped and
                    // a new one is made.
                    if(!tSysLog.IsAlive) { tSysLog = null; }
                }
                if (tSysLog == null)
                {
                    // Assignments
                    KeepThreadGoing = true;
                    // StopSysLogServer closes and clears the sender, so a restart needs a new one.
                    if (LocalSender == null) { LocalSender = new UdpClient(); }

                    // Thread assignments
                    // Start is called on whatever thread object exists; calling it on one that is
                    // already running throws.
                    tSysLog = new Thread(ThreadLoop);
                }
                // Start thread
                tSysLog.Start(null);
            }
        }
        /// <summary>
        /// Only signals the thread; it returns without waiting, and the socket is closed later by
        /// the thread itself.
        /// </summary>
        public static void StopSysLogServer()
        {
            // Sent before the sender is closed so the stop message still goes out.
            SendLocal("SysLogServer Stopping.");
            // Gives the message a moment to reach the listener before the loop is told to end.
            Thread.Sleep(10);
            // This thread WILL DIE now.
            KeepThreadGoing = false;
            // Set the ARE to signal the thread loop to not wait for the value - allow it to run the loop again and hit the sentinel KeepThreadGoing to stop running
            are.Set();
            // Remove the local sender
            if (LocalSender != null)
            {
                // Sending is gone from here on, even while the listener thread finishes its last
                // pass.
                LocalSender.Close();
                LocalSender = null;
            }
            // Console output only; Trace gets nothing here.
            Console.WriteLine(DateTime.Now.ToString() + " ::: StopSysLogServer()");
        }
        /// <summary>
        /// One pass of the outer loop drains everything waiting, then waits up to 10 ms or until
        /// Stop signals.
        /// </summary>
        private static void ThreadLoop(object args)
        {
            // Set before binding, so AmIRunning is true even if binding fails, until the end of
            // this method.
            _isRunning = true;
                try
                {
                // Setup the anyIP from which to accept connections:
                anyIP = new IPEndPoint(IPAddress.Any, 0);
                // Setup the expected SyslogServer inbound endpoint:
                IPEndPoint endpt = new IPEndPoint(IPAddress.Any, SysLogPort);

                // Setup the socket
                udpListener = new UdpClient();
                //  Tell the server socket to enable broadcast on it
                udpListener.Client.EnableBroadcast = true;
                // Allow the port to be reused by all instances of our syslogger
                udpListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Bind to the local address and port number
                udpListener.Client.Bind(endpt);

                //Variables for receive loop inside
                byte[] bytes;
                // ReuseAddress lets another process already using port 514 share the port.
                string msg = "";
                // Looped back to the socket just bound, so the startup message arrives here too.
                SendLocal("SysLogServer Startup");
                // Endless loop receiving lots of data to pass onto the receiver
                Console.WriteLine(DateTime.Now.ToString() + " ::: SysLogServer entering listen loop");
                // Checked between drains, so stopping takes at most about one 10 ms wait.
                while (KeepThreadGoing)
                {
                    try
                    {
                        // Receive is only called when data is waiting, so it does not block and
                        // the loop can see the stop flag.
                        while (KeepThreadGoing && udpListener.Available > 0)
                        {
                            // anyIP is overwritten with the sender of each datagram.
                            bytes = udpListener.Receive(ref anyIP);
                            // A datagram counts as one message; bytes above 127 come out as '?'.
                            msg = Encoding.ASCII.GetString(bytes);
                            IPAddress sender = anyIP.Address;
                            // Updated even when the event is turned off, so activity can be seen
                            // without subscribers.
                            LastActivity = DateTime.Now;
                            // The handler runs on this listener thread, so UI handlers have to
                            // marshal the call themselves.
                            if (SettingsHandler.SysLog.FireSysLogEvent && IncomingMessage != null && Program.OKUSA)
                            {
                                IncomingMessage(DateTime.Now, sender, msg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in a single pass is logged and the loop goes on.
                        Trace.WriteLine("SysLogger.ThreadLoop_while: \r\n" + ex.ToString());
                    }
                    // Cuts the wait short when StopSysLogServer calls Set.
                    are.WaitOne(10);
                }

                }
                catch(Exception ex3)
                {
                // Reached mainly when setup or binding fails, for example when the port cannot be
                // opened.
                Trace.WriteLine("SysLogger.ThreadLoop: \r\n" + ex3.ToString());
            }

            // If the UdpClient was never created, udpListener is null here and Close throws.
            udpListener.Close();
            // Logged before the flag is cleared, so the thread can still be seen as running while
            // this line prints.
            Console.WriteLine(DateTime.Now.ToString() + " ::: Syslog Exiting");
            // Cleared only at the very end, so a new start is possible after this thread finishes.
            _isRunning = false;
        }
    }
}
