using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Base of the device connections: one socket to one device, worked by one background thread
    /// that the derived class's constructor starts. Its ThreadWorker is the polling loop of the
    /// load banks and Sigma gateways, which fill in its steps (RunQueued, Poll, ...); CxHandler
    /// runs a loop of its own.
    /// </summary>
    public abstract class aTCPThread
    {
        #region DEFAULTS
        /// <summary>
        /// How long ConnectSocket waits for a device that does not answer.
        /// </summary>
        public const int CONNECT_TIMEOUT_MS = 1500;
        private const double SECONDS_BETWEEN_POLLS = 1.0;
        private const double MINIMUM_RECONNECT_MS = 3000.0;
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
        private DateTime dtLastReconnectAttempt = DateTime.MinValue;
        private bool everConnected = false;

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
        public int TotalReconnectCount { get; private set; } = 0;
        public int FailedConnectionAttempts { get; private set; } = 0;
        public DateTime LastPayloadResponse { get; protected set; } = DateTime.MinValue;
        public DateTime LastReconnectTime { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// The device's serial number, as the reconnect message names it.
        /// </summary>
        public virtual string SerialNumber { get { return ""; } }

        public event EventHandler<ExceptionEventArgs> DeviceError;
        public event EventHandler<DeviceMessageEventArgs> DeviceMessage;
        public event EventHandler<DeviceIPAndMessageEventArgs> ReconnectedMessage;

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
        protected virtual void ThreadWorker(object arg)
        {
            while (this.ThreadKeepGoing)
            {
                try
                {
                    WorkerPass();
                }
                catch (Exception e)
                {
                    Raise(DeviceError, new ExceptionEventArgs { Message = "ThreadWorker", Error = e });
                }
                mARE.WaitOne(tsLoopSleep);
            }
            DropQueued();
            DisconnectSocket();
        }

        /// <summary>
        /// One pass of the loop: while connected, what is queued and the poll that is due; else a
        /// reconnect every MINIMUM_RECONNECT_MS.
        /// </summary>
        private void WorkerPass()
        {
            if (this.SocketConnected)
            {
                RunQueued();
                if ((DateTime.Now - this.LastPollTime).TotalSeconds >= SECONDS_BETWEEN_POLLS)
                {
                    LastPollTime = DateTime.Now;
                    Poll();
                }
                if (!this.SocketConnected)
                {
                    ConsoleWriteLine(_ipaddress, "connection lost");
                    Raise(DeviceMessage, new DeviceMessageEventArgs { Message = "Connection lost" });
                    OnConnectionLost();
                }
            }
            else
            {
                DropQueued();
                if ((DateTime.Now - dtLastReconnectAttempt).TotalMilliseconds >= MINIMUM_RECONNECT_MS)
                {
                    dtLastReconnectAttempt = DateTime.Now;
                    if (ConnectSocket())
                    {
                        OnConnected();
                    }
                    else
                    {
                        FailedConnectionAttempts++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads what the device is (ReadSetup) and tells of a reconnect.
        /// </summary>
        private void OnConnected()
        {
            LastReconnectTime = DateTime.Now;
            if (everConnected)
            {
                TotalReconnectCount++;
            }
            ReadSetup();

            Raise(DeviceMessage, new DeviceMessageEventArgs { Message = "Connected" });
            if (everConnected)
            {
                Raise(ReconnectedMessage, new DeviceIPAndMessageEventArgs { SerialNumber = SerialNumber, theIP = _ipaddress, Message = "reconnect #" + TotalReconnectCount });
            }
            everConnected = true;
            doneWithSetup = true;
        }

        /// <summary>
        /// Sends what callers queued; each pass of the loop while connected, before the poll.
        /// </summary>
        protected virtual void RunQueued() { }

        /// <summary>
        /// What is queued when the link is down or the thread ends is not sent later.
        /// </summary>
        protected virtual void DropQueued() { }

        /// <summary>
        /// Reads the device's readings; once a second while connected.
        /// </summary>
        protected virtual void Poll() { }

        /// <summary>
        /// What a (re)connect reads before the device counts as set up: a poll.
        /// </summary>
        protected virtual void ReadSetup()
        {
            Poll();
        }

        protected virtual void OnConnectionLost() { }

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

        protected void RaiseDeviceError(string message)
        {
            Raise(DeviceError, new ExceptionEventArgs { Message = message });
        }

        /// <summary>
        /// Events go through the UI's context when there is one, else out on this thread.
        /// </summary>
        protected void Raise<T>(EventHandler<T> handler, T e)
        {
            EventSync.SyncEvent(UIContext, handler, this, e);
        }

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
