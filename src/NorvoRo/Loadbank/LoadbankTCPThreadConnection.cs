using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// The link to one load bank. Its thread connects, reads what the unit is (model, config,
    /// stored tap/name block, sensor config), then polls its readings about once a second into the
    /// Last* properties, sends the queued load commands in order, and reconnects when the link
    /// drops. The Get/Set methods talk to the unit at once, on the caller's thread.
    /// </summary>
    public class LoadbankTCPThreadConnection : aTCPThread
    {
        #region DEFAULTS
        /// <summary>
        /// The TCP port a load bank answers on.
        /// </summary>
        public const ushort LOADBANK_PORT = 10001;
        private const double SECONDS_BETWEEN_POLLS = 1.0;
        private const double MINIMUM_RECONNECT_MS = 3000.0;
        /// <summary>
        /// A unit whose clock is further off than this has it set to the PC's.
        /// </summary>
        private const double RTC_MAX_DRIFT_SECONDS = 60.0;
        #endregion

        /// <summary>
        /// Commands a load bank answers (MsgSys16: the reply carries the command + 1).
        /// </summary>
        internal enum LBCMDS : ushort
        {
            GET_MODEL = 100,
            GET_PAYLOAD = 110,
            SET_IO = 120,
            SET_POWER = 122,
            PAGE_UNIT = 124,
            GET_TIME = 126,
            SET_TIME = 128,
            GET_CONFIG = 130,
            SET_CONFIG = 132,
            GET_ARBITRARY = 140,
            SET_ARBITRARY = 142,
            GET_SENSOR_CONFIG = 150,
            SET_SENSOR_CONFIG = 152,
            GET_SENSOR_VALUES = 154,
            SET_EXTENDED_OUTPUTS = 160,
        }

        /// <summary>
        /// A load command waiting for the thread: sent in order, then the thread waits DelayMS
        /// and signals SyncEvent.
        /// </summary>
        private class QueuedCommand
        {
            public LBCMDS CMD;
            public byte[] Data;
            public uint DelayMS;
            public CountdownEvent SyncEvent;
        }

        private readonly object lock_cmdLocker = new object();
        private readonly Queue<QueuedCommand> qCommands = new Queue<QueuedCommand>();
        private DateTime dtLastReconnectAttempt = DateTime.MinValue;
        private bool everConnected = false;
        private volatile bool PollingOn = true;
        private volatile bool Trigger_RefreshPeripheralConfig = false;
        private int iCommandsSetIO = 0;
        private int iCommandsSettingLoad = 0;
        private int nRoundTrips = 0;

        public LoadbankModelData LastModel { get; private set; } = new LoadbankModelData();
        public LoadbankPayloadData LastPayload { get; private set; } = new LoadbankPayloadData();
        public LoadbankConfig LastConfig { get; private set; } = new LoadbankConfig();
        public aHardwareConfig LastHardwareConfig { get; private set; }
        public LoadbankSensorConfig LastSensorConfig { get; private set; } = new LoadbankSensorConfig();
        public LoadbankSensorValues LastSensorValues { get; private set; } = new LoadbankSensorValues();
        public ArbitraryStorage LastArbitraryStorage { get; private set; } = new ArbitraryStorage();
        /// <summary>
        /// The user's enables, one per switch of the unit's hardware config (all on).
        /// </summary>
        public bool[] arySwitchEnables { get; private set; } = new bool[0];
        /// <summary>
        /// Set when the model data was (re)read; the poller table clears it once it shows it.
        /// </summary>
        public bool ModelDataIsDirty { get; set; } = false;
        public DateTime dtLastModelUpdated { get; private set; } = DateTime.MinValue;
        public TemperatureSetup SelectedTemperatureSetup { get; set; }

        public bool isBusy_SetIO { get { return iCommandsSetIO > 0; } }
        public bool isBusy_SettingLoad { get { return iCommandsSettingLoad > 0; } }
        public int MessagesWaiting { get { lock (qCommands) { return qCommands.Count; } } }
        public double MaxRoundTripMS { get; private set; } = 0;
        public double AvgRoundTripMS { get; private set; } = 0;
        public int TotalReconnectCount { get; private set; } = 0;
        public int FailedConnectionAttempts { get; private set; } = 0;
        /// <summary>
        /// Commands that got no proper reply.
        /// </summary>
        public int TriggerTimeoutCount { get; private set; } = 0;
        public DateTime LastPayloadResponse { get; private set; } = DateTime.MinValue;
        public DateTime LastReconnectTime { get; private set; } = DateTime.MinValue;

        public event EventHandler<LoadbankEventArgs> AsyncResult;
        public event EventHandler<ExceptionEventArgs> DeviceError;
        public event EventHandler<DeviceMessageEventArgs> DeviceMessage;
        public event EventHandler<DeviceIPAndMessageEventArgs> ReconnectedMessage;
        public event EventHandler<DeviceIPAndMessageEventArgs> TimeResetOnRTC;

        #region CONSTRUCTORS
        /// <summary>
        /// Starts the thread that connects to the load bank at ip; events are raised on context
        /// (the UI's) when one is given.
        /// </summary>
        public LoadbankTCPThreadConnection(SynchronizationContext context, IPAddress ip)
        {
            this.UIContext = context;
            this._ipaddress = ip;
            this._port = LOADBANK_PORT;
            this.LastHardwareConfig = aHardwareConfig.GetAConfigFromModelIndex(LastModel.iModel);
            StartThread(null);
        }
        #endregion

        protected override void ThreadWorker(object arg)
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
            DropQueuedCommands();
            DisconnectSocket();
        }

        /// <summary>
        /// One pass of the loop: while connected, the queued commands, a requested sensor config
        /// read and the poll that is due; else a reconnect every MINIMUM_RECONNECT_MS.
        /// </summary>
        private void WorkerPass()
        {
            if (this.SocketConnected)
            {
                RunQueuedCommands();
                if (Trigger_RefreshPeripheralConfig)
                {
                    Trigger_RefreshPeripheralConfig = false;
                    LoadbankSensorConfig lsc;
                    GetSensorConfig(out lsc);
                }
                if (PollingOn && (DateTime.Now - this.LastPollTime).TotalSeconds >= SECONDS_BETWEEN_POLLS)
                {
                    LastPollTime = DateTime.Now;
                    PollReadings();
                }
                if (!this.SocketConnected)
                {
                    ConsoleWriteLine(_ipaddress, "connection lost");
                    Raise(DeviceMessage, new DeviceMessageEventArgs { Message = "Connection lost" });
                    Raise(AsyncResult, new LoadbankEventArgs { EventType = LoadbankEventType.CloseConnection });
                }
            }
            else
            {
                DropQueuedCommands();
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
        /// Reads what the unit is, sets its clock when it has drifted, and tells of a reconnect.
        /// </summary>
        private void OnConnected()
        {
            LastReconnectTime = DateTime.Now;
            if (everConnected)
            {
                TotalReconnectCount++;
            }

            LoadbankModelData lmd;
            LoadbankConfig lc;
            ArbitraryStorage abs;
            LoadbankSensorConfig lsc;
            GetModelData(out lmd);
            GetLoadbankConfig(out lc);
            GetArbitraryStorage(out abs);
            GetSensorConfig(out lsc);
            CheckRTC();
            PollReadings();

            Raise(DeviceMessage, new DeviceMessageEventArgs { Message = "Connected" });
            if (everConnected)
            {
                Raise(ReconnectedMessage, new DeviceIPAndMessageEventArgs { SerialNumber = LastModel.SerialNumber, theIP = _ipaddress, Message = "reconnect #" + TotalReconnectCount });
            }
            everConnected = true;
            doneWithSetup = true;
        }

        private void CheckRTC()
        {
            byte[] data;
            if (Transact(this._sockASYNC, LBCMDS.GET_TIME, new byte[0], out data) == ResultStatus.OK && data.Length >= 4)
            {
                DateTime unitTime = ByteManip.ConvertToNET(BitConverter.ToUInt32(data, 0));
                if (Math.Abs((unitTime - DateTime.Now).TotalSeconds) > RTC_MAX_DRIFT_SECONDS)
                {
                    byte[] now = BitConverter.GetBytes(ByteManip.ConvertFromNET(DateTime.Now)[0]);
                    if (Transact(this._sockASYNC, LBCMDS.SET_TIME, now, out data) == ResultStatus.OK)
                    {
                        Raise(TimeResetOnRTC, new DeviceIPAndMessageEventArgs { SerialNumber = LastModel.SerialNumber, theIP = _ipaddress, Message = unitTime + " => " + DateTime.Now });
                    }
                }
            }
        }

        private void PollReadings()
        {
            LoadbankPayloadData lpd;
            Stopwatch sw = Stopwatch.StartNew();
            if (GetPayloadData(out lpd) == ResultStatus.OK)
            {
                double ms = sw.Elapsed.TotalMilliseconds;
                nRoundTrips++;
                MaxRoundTripMS = Math.Max(MaxRoundTripMS, ms);
                AvgRoundTripMS += (ms - AvgRoundTripMS) / nRoundTrips;
                LastPayloadResponse = DateTime.Now;

                LoadbankSensorValues lsv;
                if (Get(LBCMDS.GET_SENSOR_VALUES, LoadbankSensorValues.FromBytes, x => x.ValidParse, out lsv) == ResultStatus.OK)
                {
                    LastSensorValues = lsv;
                }
                Raise(AsyncResult, new LoadbankEventArgs { EventType = LoadbankEventType.UpdatedLBData });
            }
        }

        #region QUEUED COMMANDS
        /// <summary>
        /// Queues the IO word (switches, fans, remote mode...); the thread sends it, waits
        /// delayMS, then signals syncEvent. A unit that is not connected gets nothing, and
        /// syncEvent is signalled at once.
        /// </summary>
        public ResultStatus SetIOState(uint ioState, uint delayMS = 0, CountdownEvent syncEvent = null)
        {
            return Enqueue(LBCMDS.SET_IO, BitConverter.GetBytes(ioState), delayMS, syncEvent);
        }

        /// <summary>
        /// Queues the load for units that take their power as a setpoint, as SetIOState does.
        /// </summary>
        public void SetLoadPower(int watts, int vars, uint delayMS, CountdownEvent syncEvent)
        {
            Enqueue(LBCMDS.SET_POWER, BitConverter.GetBytes(watts).Concat(BitConverter.GetBytes(vars)).ToArray(), delayMS, syncEvent);
        }

        /// <summary>
        /// Queues the extended outputs word (the model-specific action features).
        /// </summary>
        public ResultStatus SetExtendedOutputs(uint extendedOutputs)
        {
            return Enqueue(LBCMDS.SET_EXTENDED_OUTPUTS, BitConverter.GetBytes(extendedOutputs), 0, null);
        }

        /// <summary>
        /// Queues a request for the unit to blink its light for the given seconds.
        /// </summary>
        public ResultStatus PageUnitQueued(uint seconds)
        {
            return Enqueue(LBCMDS.PAGE_UNIT, BitConverter.GetBytes(seconds), 0, null);
        }

        private ResultStatus Enqueue(LBCMDS cmd, byte[] data, uint delayMS, CountdownEvent syncEvent)
        {
            if (!this.SocketConnected)
            {
                syncEvent?.Signal();
                return ResultStatus.ERROR_EXCEPTION;
            }
            lock (qCommands)
            {
                CountBusy(cmd, 1);
                qCommands.Enqueue(new QueuedCommand { CMD = cmd, Data = data, DelayMS = delayMS, SyncEvent = syncEvent });
            }
            mARE.Set();
            return ResultStatus.OK;
        }

        private void RunQueuedCommands()
        {
            QueuedCommand qc;
            while ((qc = Dequeue()) != null)
            {
                byte[] reply;
                Transact(this._sockASYNC, qc.CMD, qc.Data, out reply);
                if (qc.DelayMS > 0)
                {
                    Thread.Sleep((int)qc.DelayMS);
                }
                CountBusy(qc.CMD, -1);
                qc.SyncEvent?.Signal();
            }
        }

        /// <summary>
        /// Commands left when the link dropped are not sent; their callers are released.
        /// </summary>
        private void DropQueuedCommands()
        {
            QueuedCommand qc;
            while ((qc = Dequeue()) != null)
            {
                CountBusy(qc.CMD, -1);
                qc.SyncEvent?.Signal();
            }
        }

        private QueuedCommand Dequeue()
        {
            lock (qCommands)
            {
                return qCommands.Count > 0 ? qCommands.Dequeue() : null;
            }
        }

        private void CountBusy(LBCMDS cmd, int change)
        {
            if (cmd == LBCMDS.SET_IO)
            {
                Interlocked.Add(ref iCommandsSetIO, change);
            }
            if (cmd == LBCMDS.SET_IO || cmd == LBCMDS.SET_POWER)
            {
                Interlocked.Add(ref iCommandsSettingLoad, change);
            }
        }
        #endregion

        #region DIRECT COMMANDS
        /// <summary>
        /// false holds the polling (while a config is written), true lets it go on.
        /// </summary>
        public void SetSocketStyle(bool PollingOn)
        {
            this.PollingOn = PollingOn;
        }

        /// <summary>
        /// Has the thread read the unit's sensor config again on its next pass.
        /// </summary>
        public void SetRequest_RefreshPeripheralConfig()
        {
            Trigger_RefreshPeripheralConfig = true;
            mARE.Set();
        }

        public ResultStatus GetPayloadData(out LoadbankPayloadData lpd)
        {
            ResultStatus rs = Get(LBCMDS.GET_PAYLOAD, LoadbankPayloadData.FromBytes, x => x.ValidParse, out lpd);
            if (rs == ResultStatus.OK)
            {
                LastPayload = lpd;
            }
            return rs;
        }

        public ResultStatus GetModelData(out LoadbankModelData lmd)
        {
            ResultStatus rs = Get(LBCMDS.GET_MODEL, LoadbankModelData.FromBytes, x => x.ValidParse, out lmd);
            if (rs == ResultStatus.OK)
            {
                LastModel = lmd;
                dtLastModelUpdated = DateTime.Now;
                ModelDataIsDirty = true;
                UpdateHardwareConfig();
            }
            return rs;
        }

        public ResultStatus GetLoadbankConfig(out LoadbankConfig lc)
        {
            ResultStatus rs = Get(LBCMDS.GET_CONFIG, LoadbankConfig.FromBytes, x => x.ValidParse, out lc);
            if (rs == ResultStatus.OK)
            {
                LastConfig = lc;
            }
            return rs;
        }

        public ResultStatus GetArbitraryStorage(out ArbitraryStorage abs)
        {
            ResultStatus rs = Get(LBCMDS.GET_ARBITRARY, ArbitraryStorage.FromBytes, x => x.ValidParse, out abs);
            if (rs == ResultStatus.OK)
            {
                LastArbitraryStorage = abs;
                UpdateHardwareConfig();
            }
            return rs;
        }

        private ResultStatus GetSensorConfig(out LoadbankSensorConfig lsc)
        {
            ResultStatus rs = Get(LBCMDS.GET_SENSOR_CONFIG, LoadbankSensorConfig.FromBytes, x => x.ValidParse, out lsc);
            if (rs == ResultStatus.OK)
            {
                LastSensorConfig = lsc;
            }
            return rs;
        }

        public ResultStatus SetLoadbankConfig(LoadbankConfig lc)
        {
            byte[] data;
            return Transact(this._sockASYNC, LBCMDS.SET_CONFIG, lc.ToBytes(), out data);
        }

        public ResultStatus SetArbitraryStorage(ArbitraryStorage abs)
        {
            byte[] data;
            return Transact(this._sockASYNC, LBCMDS.SET_ARBITRARY, abs.ToBytes(), out data);
        }

        public ResultStatus SetPeriphSensorConfig(Socket sock, LoadbankSensorConfig lsc)
        {
            byte[] data;
            return Transact(sock, LBCMDS.SET_SENSOR_CONFIG, lsc.ToBytes(), out data);
        }

        /// <summary>
        /// Asks the unit for one of its blocks, parsed by fromBytes into value; a reply that does
        /// not parse counts as too short a reply.
        /// </summary>
        private ResultStatus Get<T>(LBCMDS cmd, Func<byte[], T> fromBytes, Func<T, ValidParseEnum> validParse, out T value)
        {
            byte[] data;
            ResultStatus rs = Transact(this._sockASYNC, cmd, new byte[0], out data);
            value = fromBytes(data);
            if (rs == ResultStatus.OK && validParse(value) == ValidParseEnum.NONE)
            {
                rs = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
            }
            return rs;
        }

        /// <summary>
        /// One request and its reply, under the command lock so the thread's polls and the
        /// callers' commands never interleave. A bad reply clears the socket of stale bytes.
        /// </summary>
        private ResultStatus Transact(Socket sock, LBCMDS cmd, byte[] request, out byte[] data)
        {
            ResultStatus rs = ResultStatus.ERROR_EXCEPTION;
            data = new byte[0];
            if (sock != null && sock.Connected)
            {
                lock (lock_cmdLocker)
                {
                    byte[] response = MsgSys16.WriteReadMessage(sock, (ushort)cmd, request, 0);
                    if (MsgSys16.GetCommand(response) == (ushort)cmd + 1)
                    {
                        data = MsgSys16.GetData(response);
                        rs = ResultStatus.OK;
                    }
                    else
                    {
                        rs = ResultStatus.ERROR_INVALID_RETURN;
                        TriggerTimeoutCount++;
                        Communication.ClearSocket(sock);
                        Raise(DeviceError, new ExceptionEventArgs { Message = cmd + " got no reply" });
                    }
                }
            }
            return rs;
        }
        #endregion

        /// <summary>
        /// The model says what the unit is, its stored tap/name block what its switches hold; a
        /// change of either has the UI work out its groups' strategies again.
        /// </summary>
        private void UpdateHardwareConfig()
        {
            aHardwareConfig old = LastHardwareConfig;
            LastHardwareConfig = aHardwareConfig.GetAConfigFromModelIndex(LastModel.iModel, LastArbitraryStorage);
            arySwitchEnables = Enumerable.Repeat(true, LastHardwareConfig.GetTapPositionPowerValues(0).Length).ToArray();
            if (old.HWConfig != LastHardwareConfig.HWConfig || old.Name != LastHardwareConfig.Name)
            {
                Raise(AsyncResult, new LoadbankEventArgs { EventType = LoadbankEventType.ReEnumerateStrategy });
            }
        }

        /// <summary>
        /// Used by the scan: connects apart from any thread and asks the unit at ip for its model
        /// data. Anything that is not a load bank gives data whose ValidParse is NONE; a closed
        /// port answers at once with its socket error.
        /// </summary>
        public static LoadbankModelData IsolatedGetLoadbankModelData(IPAddress ip, out int SocketErrorCode, int ConnectTimeoutMS)
        {
            LoadbankModelData lmd = new LoadbankModelData();
            Socket tempsocket = Communication.CreateSocket(ConnectTimeoutMS, true);
            SocketErrorCode = Communication.TimeoutConnectWithErrorCode(tempsocket, ip, LOADBANK_PORT, ConnectTimeoutMS);
            if (tempsocket.Connected)
            {
                byte[] response = MsgSys16.WriteReadMessage(tempsocket, (ushort)LBCMDS.GET_MODEL, new byte[0], 0);
                if (MsgSys16.GetCommand(response) == (ushort)LBCMDS.GET_MODEL + 1)
                {
                    lmd = LoadbankModelData.FromBytes(MsgSys16.GetData(response));
                }
                DisconnectSocket(tempsocket, ip);
            }
            return lmd;
        }

        /// <summary>
        /// Events go through the UI's context when there is one, else out on this thread.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                if (UIContext != null)
                {
                    UIContext.Post(o => handler(this, e), null);
                }
                else
                {
                    handler(this, e);
                }
            }
        }
    }
}
