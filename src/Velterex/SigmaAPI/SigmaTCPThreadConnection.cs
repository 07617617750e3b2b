using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.Modbus;
using Modbus = NorvoRo.Modbus.Modbus;

namespace Velterex.SigmaAPI
{
    /// <summary>
    /// The link to one Sigma gateway, a controller that drives its load banks as one, over Modbus
    /// TCP. Its thread connects, polls the gateway's registers about once a second into the Last*
    /// properties, writes the queued commands (load, load rejection, operating tap) in order, and
    /// reconnects when the link drops. It sits in the connection lists beside the load banks.
    /// </summary>
    public class SigmaTCPThreadConnection : aTCPThread
    {
        #region DEFAULTS
        /// <summary>
        /// The gateway's Modbus TCP port.
        /// </summary>
        public const int MODBUS_PORT = 502;
        private const byte UNIT_ADDRESS = 1;
        /// <summary>
        /// Steps of each kind ProduceWattSteps gives at most: the group load selection has a
        /// switch bit for sixteen.
        /// </summary>
        private const int MAX_STEPS_PER_KIND = 8;
        #endregion

        #region REGISTER MAP
        // Holding registers, polled from 0 up to REG_SET_LOAD in one read. A 32-bit value takes two
        // registers, the most significant first; text takes TEXT_BYTES of ASCII, NUL padded.
        //    0 serial number      8 firmware version      16 MAC (6 bytes)
        //   19 load bank count   20 float nominal volts  22 float nominal Hz (SetOperatingTAP)
        //   24 model of the primary load bank
        //   32 floats: volts AB, BC, CA, amps A, B, C, W, VAR, Hz, available W, VARl, VARc,
        //      smallest step W, VARl, VARc, applied W, VAR (SigmaReadings)
        //   66 uint32 alarms     68 uint32 status (SigmaStatusFlags)
        //   70 floats kW, inductive kVAR, capacitive kVAR: the load to apply (TriggerSetLoad)
        //   76 a 1 written rejects the load (TriggerRejectLoad)
        internal const ushort REG_SERIAL = 0, REG_VERSION = 8, REG_MAC = 16, REG_LOADBANK_COUNT = 19, REG_NOMINAL = 20,
            REG_PRIMARY_MODEL = 24, REG_READINGS = 32, REG_ALARMS = 66, REG_STATUS = 68, REG_SET_LOAD = 70, REG_REJECT_LOAD = 76;
        internal const int TEXT_BYTES = 16;
        #endregion

        private readonly Queue<KeyValuePair<ushort, byte[]>> qWrites = new Queue<KeyValuePair<ushort, byte[]>>();
        private ushort transactionID = 0;

        public SigmaReadings LastPayload { get; private set; } = new SigmaReadings();
        public SigmaSetup LastSetup { get; private set; } = new SigmaSetup();
        public SigmaVersion LastVersion { get; private set; } = new SigmaVersion();
        /// <summary>
        /// Null while the gateway drives no load bank.
        /// </summary>
        public SigmaPrimaryLB LastPrimaryLB { get; private set; }
        /// <summary>
        /// The name the poller table gives the gateway (its primary load bank's model and size).
        /// </summary>
        public string ModelName { get; set; } = "";
        public override string SerialNumber { get { return LastVersion.SerialNumber; } }
        public string Version { get { return LastVersion.Version; } }
        public string MAC { get { return LastVersion.MAC; } }

        #region CONSTRUCTORS
        /// <summary>
        /// Starts the thread that connects to the gateway at ip and port; events are raised on
        /// context (the UI's) when one is given.
        /// </summary>
        public SigmaTCPThreadConnection(SynchronizationContext context, IPAddress ip, int port)
        {
            this.UIContext = context;
            this._ipaddress = ip;
            this._port = (ushort)port;
            StartThread(null);
        }
        #endregion

        /// <summary>
        /// Commands left when the link dropped are not sent later.
        /// </summary>
        protected override void DropQueued()
        {
            lock (qWrites)
            {
                qWrites.Clear();
            }
        }

        protected override void Poll()
        {
            byte[] regs = ReadRegisters(this._sockASYNC, ++transactionID, 0, REG_SET_LOAD);
            if (regs == null)
            {
                RaiseDeviceError("poll got no reply");
                return;
            }
            LastVersion = SigmaVersion.FromRegisters(regs);
            LastSetup = SigmaSetup.FromRegisters(regs);
            LastPrimaryLB = LastSetup.LoadbankCount > 0 ? SigmaPrimaryLB.FromRegisters(regs) : null;
            LastPayload = SigmaReadings.FromRegisters(regs);
            LastPayloadResponse = DateTime.Now;
        }

        #region QUEUED COMMANDS
        /// <summary>
        /// Queues the load to apply at the operating tap: kW, inductive kVAR and capacitive kVAR.
        /// </summary>
        public void TriggerSetLoad(double kw, double kvar, double kvarCap)
        {
            Enqueue(REG_SET_LOAD, Floats(kw, kvar, kvarCap));
        }

        /// <summary>
        /// Queues the rejection of the whole load (the ESTOP).
        /// </summary>
        public void TriggerRejectLoad()
        {
            Enqueue(REG_REJECT_LOAD, Modbus.U16ToBytes(1));
        }

        /// <summary>
        /// Queues the tap the load banks are to operate on: line-to-line volts and frequency.
        /// </summary>
        public void SetOperatingTAP(double volts, double frequency)
        {
            Enqueue(REG_NOMINAL, Floats(volts, frequency));
        }

        private static byte[] Floats(params double[] values)
        {
            return values.SelectMany(v => Modbus.SingleToBytes((float)v)).ToArray();
        }

        /// <summary>
        /// A gateway that is not connected gets nothing.
        /// </summary>
        private void Enqueue(ushort address, byte[] data)
        {
            if (this.SocketConnected)
            {
                lock (qWrites)
                {
                    qWrites.Enqueue(new KeyValuePair<ushort, byte[]>(address, data));
                }
                mARE.Set();
            }
        }

        /// <summary>
        /// Writes what is queued, in order; the registers are read back on the same pass.
        /// </summary>
        protected override void RunQueued()
        {
            while (true)
            {
                KeyValuePair<ushort, byte[]> w;
                lock (qWrites)
                {
                    if (qWrites.Count == 0)
                    {
                        return;
                    }
                    w = qWrites.Dequeue();
                }
                if (!WriteRegisters(this._sockASYNC, ++transactionID, w.Key, w.Value))
                {
                    RaiseDeviceError("write of register " + w.Key + " got no reply");
                }
                LastPollTime = DateTime.MinValue;
            }
        }
        #endregion

        #region POWER
        /// <summary>
        /// The load banks' capacity at the operating tap: the available watts, and the inductive
        /// less the capacitive VAR.
        /// </summary>
        public PowerTriangle ProduceOperatingCapacity()
        {
            SigmaReadings sr = LastPayload;
            return AtOperatingTap(sr.AvailableWatts, sr.AvailableVARl - sr.AvailableVARc);
        }

        /// <summary>
        /// The load the gateway applies, as it draws at systemVolts.
        /// </summary>
        public PowerTriangle ProduceApplied(double systemVolts)
        {
            SigmaReadings sr = LastPayload;
            return AtOperatingTap(sr.AppliedWatts, sr.AppliedVAR).DerateValues(systemVolts);
        }

        /// <summary>
        /// The steps the group load selection picks from (Nodes.Groups.GroupObject.cs), at the operating tap: the
        /// smallest step, doubled while the capacity lasts, then what is left as one step; first
        /// the watts, then the inductive VAR. Any multiple of the smallest step up to the
        /// capacity is then a pick of them, unless MAX_STEPS_PER_KIND cut the doubling short.
        /// </summary>
        public PowerTriangle[] ProduceWattSteps()
        {
            SigmaReadings sr = LastPayload;
            List<PowerTriangle> steps = new List<PowerTriangle>();
            AddSteps(steps, sr.AvailableWatts, sr.MinimumStepWatts, w => AtOperatingTap(w, 0));
            AddSteps(steps, sr.AvailableVARl, sr.MinimumStepVARl, var => AtOperatingTap(0, var));
            return steps.ToArray();
        }

        private static void AddSteps(List<PowerTriangle> steps, double capacity, double smallest, Func<double, PowerTriangle> step)
        {
            if (smallest > 0)
            {
                for (int n = 1; n < MAX_STEPS_PER_KIND && capacity >= smallest; n++, smallest *= 2)
                {
                    steps.Add(step(smallest));
                    capacity -= smallest;
                }
                if (capacity > 0)
                {
                    steps.Add(step(capacity));
                }
            }
        }

        private PowerTriangle AtOperatingTap(double watts, double vars)
        {
            SigmaSetup ss = LastSetup;
            return PowerTriangle.CreateFromWAndVAR(ss.NominalVolts, ss.NominalFrequency, watts, vars);
        }
        #endregion

        #region MODBUS
        private static byte[] ReadRegisters(Socket sock, ushort tid, ushort address, ushort count)
        {
            ReadHoldingRequestPDU pdu = new ReadHoldingRequestPDU { CMD = FunctionCode.READ_HOLDING_REGISTERS, Address = address, RegisterCount = count };
            byte[] reply = Transact(sock, ModbusTCP.CreateReadHoldingRequest(tid, UNIT_ADDRESS, pdu));
            // The function code, the byte count, the registers.
            return (reply != null && reply.Length == 2 + 2 * count) ? reply.Skip(2).ToArray() : null;
        }

        private static bool WriteRegisters(Socket sock, ushort tid, ushort address, byte[] data)
        {
            WriteMultipleRequestPDU pdu = new WriteMultipleRequestPDU { CMD = FunctionCode.PRESET_MULTIPLE_REGISTERS, Address = address, Count = (ushort)(data.Length / 2), ByteCount = (byte)data.Length, Bytes = data.ToList() };
            return Transact(sock, ModbusTCP.CreateWriteMultipleRequest(tid, UNIT_ADDRESS, pdu)) != null;
        }

        /// <summary>
        /// Sends one request and returns the PDU of its reply; null when the gateway answers with
        /// an exception or not at all. A link that fails is closed, so the thread reconnects.
        /// </summary>
        private static byte[] Transact(Socket sock, ModbusTCP request)
        {
            try
            {
                sock.Send(request.ToBytes());
                byte[] frame = MsgSys16.ReadExactly(sock, new byte[ModbusTCP.MinSize], 0);
                // A protocol other than Modbus (0) is not waited for.
                if (frame != null && Modbus.ToUI16(frame, 2) == 0)
                {
                    // The length counts the unit byte, already read, and the PDU.
                    frame = MsgSys16.ReadExactly(sock, frame.Concat(new byte[Modbus.ToUI16(frame, 4) - 1]).ToArray(), ModbusTCP.MinSize);
                }
                if (frame == null || Modbus.ToUI16(frame, 2) != 0)
                {
                    sock.Close();
                    return null;
                }
                ModbusTCP reply = new ModbusTCP();
                bool answered = reply.ParseBytes(frame) && reply.TransactionID == request.TransactionID && reply.Message.Length > 0 && reply.Message[0] == request.Message[0];
                return answered ? reply.Message : null;
            }
            catch (Exception)
            {
                sock.Close();
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Used by the scan: connects apart from any thread to the Modbus port of payload.ip and
        /// reads the gateway's registers. A device that answers them is taken for a gateway; a
        /// closed port answers at once with its socket error.
        /// </summary>
        public static void IsolatedTestForSigmaGateway(SigmaGatewayTestPayload payload)
        {
            Socket tempsocket = Communication.CreateSocket(payload.ConnectTimeoutMS, true);
            payload.SocketErrorCode = Communication.TimeoutConnectWithErrorCode(tempsocket, payload.ip, MODBUS_PORT, payload.ConnectTimeoutMS);
            if (tempsocket.Connected)
            {
                payload.IsASigmaGateway = ReadRegisters(tempsocket, 1, 0, REG_SET_LOAD) != null;
            }
            DisconnectSocket(tempsocket, payload.ip);
        }

        /// <summary>
        /// What the scan hands IsolatedTestForSigmaGateway, and what it gets back.
        /// </summary>
        public class SigmaGatewayTestPayload
        {
            public IPAddress ip = IPAddress.None;
            public int ConnectTimeoutMS = CONNECT_TIMEOUT_MS;
            public int SocketErrorCode = 0;
            public bool IsASigmaGateway = false;
        }
    }
}
