using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Base of the device connections: one socket to one device, worked by one background thread
    /// that the derived class's constructor starts and whose ThreadWorker is the derived class's
    /// polling loop.
    /// </summary>
    public abstract class aTCPThread
    {
        #region DEFAULTS
        /// <summary>
        /// How long ConnectSocket waits for a device that does not answer.
        /// </summary>
        public const int CONNECT_TIMEOUT_MS = 1500;
        #endregion

        protected IPAddress _ipaddress = IPAddress.None;
        protected ushort _port;
        /// <summary>
        /// The device socket; ConnectSocket replaces it with a new one on every attempt.
        /// </summary>
        public Socket _sockASYNC;
        /// <summary>
        /// Wakes the worker before its loop sleep (tsLoopSleep) is over: set by StopThread and
        /// by anything that queues work for the thread.
        /// </summary>
        protected AutoResetEvent mARE = new AutoResetEvent(false);
        protected TimeSpan tsLoopSleep = TimeSpan.FromMilliseconds(100);

        private Thread _thread = null;
        private volatile bool _ThreadKeepGoing = false;

        public DateTime LastPollTime { get; protected set; } = DateTime.MinValue;
        public SynchronizationContext UIContext { get; protected set; }
        public bool doneWithSetup { get; protected set; }

        public bool SocketConnected
        {
            get
            {
                Socket sock = _sockASYNC;
                return sock != null && sock.Connected;
            }
        }
        public IPAddress TheIPAddress { get { return _ipaddress; } }
        public string IPAddressString { get { return _ipaddress?.ToString() ?? ""; } }
        public bool ThreadKeepGoing { get { return _ThreadKeepGoing; } }

        #region THREAD
        protected void StartThread(object arg)
        {
            _ThreadKeepGoing = true;
            _thread = new Thread(new ParameterizedThreadStart(ThreadWorker));
            _thread.IsBackground = true;
            _thread.Name = GetType().Name + " " + IPAddressString;
            _thread.Start(arg);
        }

        /// <summary>
        /// The polling loop: it runs while ThreadKeepGoing and sleeps on mARE between passes.
        /// </summary>
        protected abstract void ThreadWorker(object arg);

        /// <summary>
        /// Tells the thread to finish without waiting for it.
        /// </summary>
        public void QuickStopNoWait()
        {
            _ThreadKeepGoing = false;
            mARE.Set();
        }

        /// <summary>
        /// Tells the thread to finish and waits until it has.
        /// </summary>
        public void StopThread()
        {
            QuickStopNoWait();
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
        }
        #endregion

        #region SOCKET
        /// <summary>
        /// Drops the old socket and connects a new one to the device; true when connected.
        /// </summary>
        protected bool ConnectSocket()
        {
            DisconnectSocket();
            Socket sock = Communication.CreateSocket(-1, true);
            int err = Communication.TimeoutConnectWithErrorCode(sock, _ipaddress, _port, CONNECT_TIMEOUT_MS);
            _sockASYNC = sock;
            return err == 0 && sock.Connected;
        }

        protected void DisconnectSocket()
        {
            DisconnectSocket(_sockASYNC, _ipaddress);
        }

        protected static void DisconnectSocket(Socket sock, IPAddress ip)
        {
            if (sock != null)
            {
                try
                {
                    if (sock.Connected)
                    {
                        sock.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (SocketException)
                {
                }
                sock.Close();
            }
        }
        #endregion

        /// <summary>
        /// One console line per device event; errors go to the error stream.
        /// </summary>
        protected static void ConsoleWriteLine(IPAddress ip, string msg, bool IsError = false)
        {
            string line = DateTime.Now.ToString() + " ::: [" + ip + "] " + msg;
            if (IsError)
            {
                Console.Error.WriteLine(line);
            }
            else
            {
                Console.WriteLine(line);
            }
        }
    }
}
