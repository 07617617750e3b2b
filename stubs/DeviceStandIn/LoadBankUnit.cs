/*
 * Simulates a load bank over MsgSys16 rather than measuring one: each unit holds what it was last
 * sent, and every reading (volts, amps, watts, temperature) is computed from its IO word, its
 * stored tap block and the power it was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using CMD = NorvoRo.Loadbank.LoadbankTCPThreadConnection.LBCMDS;

namespace DeviceStandIn
{
    /// <summary>
    /// A load bank on LoadbankTCPThreadConnection.LOADBANK_PORT. Its identity (model, serial, MAC)
    /// comes from its place on the command line and its address; its config, stored tap/name
    /// block and sensor config are what it was last sent; its readings are worked out from the IO
    /// word and the load it was last sent, with the program's own hardware config maths.
    /// </summary>
    internal class LoadBankUnit : MsgSys16Device
    {
        /// <summary>
        /// The models the units get in turn: each takes its switches from its stored block.
        /// </summary>
        static readonly SupportedHWConfigs[] Models = { SupportedHWConfigs.Model1_2tap_105_2, SupportedHWConfigs.LC_LiquidCooled, SupportedHWConfigs.Model12_2tap_106_2, SupportedHWConfigs.Model17_2tap_24_2 };
        /// <summary>
        /// Switch steps (kW on the 480 V tap) of the first unit; later ones are bigger.
        /// </summary>
        static readonly double[] Steps480 = { 5, 10, 10, 25, 50, 50, 100, 100 };
        const double AMBIENT_F = 75.0;
        const double DEGREES_F_PER_KW = 0.1;

        [Option("loadbank")]
        static void AddLoadbank(string ip)
        {
            new LoadBankUnit(IPAddress.Parse(ip));
        }

        internal readonly LoadbankModelData Model;
        internal LoadbankConfig Config;
        internal byte[] StoredBlock;
        internal LoadbankSensorConfig SensorConfig;
        internal uint IO = 0, ExtendedOutputs = 0;
        internal int CmdWatts = 0, CmdVars = 0;
        DateTime ClockSetTo = new DateTime(2000, 1, 1);
        DateTime ClockSetAt = DateTime.Now;

        internal LoadBankUnit(IPAddress ip) : base(ip)
        {
            int n;
            lock (Program.Units)
            {
                n = Program.Units.Count;
                Program.Units.Add(this);
            }
            SupportedHWConfigs hw = Models[n % Models.Length];
            byte[] b = ip.GetAddressBytes();
            Model = new LoadbankModelData
            {
                SerialNumber = "SI" + b[2].ToString("D3") + b[3].ToString("D3"),
                Version = "3.0.2.13",
                iModel = (int)hw,
                _BoardGeneration = (uint)BoardRevision.lbRevTwo_1024,
                supportsSensorConfig = hw == SupportedHWConfigs.LC_LiquidCooled,
            };
            Model.SetMAC(new byte[] { 0x02, 0x00, b[0], b[1], b[2], b[3] });
            Config = new LoadbankConfig { ConfigVersion = 7, Model = (int)hw, RxSerialNumber = Model.SerialNumber, LogInterval = 60, AmpLimit = 600 };
            Config.SetMAC(Model.MAC);
            double[] steps = Steps480.Select(kw => kw * (n + 1)).ToArray();
            StoredBlock = TapAndNameStorage.FromDefinedDoubleTapKWSwitches("SI-" + steps.Sum() + "kW", 480, 60, steps, 240, 60, steps.Select(kw => kw / 4).ToArray(), ValueStorageFormatEnum.NonRes_W_Fmt).ToBytes();
            SensorConfig = LoadbankSensorConfig.GetPreBuiltSensorConfig(Model.supportsSensorConfig ? "LC20" : "");
            Listen(LoadbankTCPThreadConnection.LOADBANK_PORT);
        }

        protected override byte[] Answer(ushort cmd, byte[] data)
        {
            switch ((CMD)cmd)
            {
                case CMD.GET_MODEL:
                    return Model.ToBytes();
                case CMD.GET_PAYLOAD:
                    return Readings().ToBytes();
                case CMD.SET_IO:
                    IO = BitConverter.ToUInt32(data, 0);
                    return new byte[0];
                case CMD.SET_EXTENDED_OUTPUTS:
                    ExtendedOutputs = BitConverter.ToUInt32(data, 0);
                    return new byte[0];
                case CMD.SET_POWER:
                    CmdWatts = BitConverter.ToInt32(data, 0);
                    CmdVars = BitConverter.ToInt32(data, 4);
                    return new byte[0];
                case CMD.PAGE_UNIT:
                    // Paging only prints a line; nothing blinks.
                    Console.WriteLine(IP + " blinks for " + BitConverter.ToUInt32(data, 0) + " s");
                    return new byte[0];
                case CMD.GET_TIME:
                    // The clock is not a clock of its own: it is the last time set plus the host
                    // time that has passed since then, and before any SET_TIME it counts from the
                    // initial value of ClockSetTo.
                    return BitConverter.GetBytes(ByteManip.ConvertFromNET(ClockSetTo + (DateTime.Now - ClockSetAt))[0]);
                case CMD.SET_TIME:
                    ClockSetTo = ByteManip.ConvertToNET(BitConverter.ToUInt32(data, 0));
                    ClockSetAt = DateTime.Now;
                    return new byte[0];
                case CMD.GET_CONFIG:
                    return Config.ToBytes();
                case CMD.SET_CONFIG:
                    // The unit takes its model and MAC from its config.
                    Config = LoadbankConfig.FromBytes(data);
                    Model.iModel = Config.Model;
                    Model.SetMAC(ByteManip.HEXStringToByteArray(Config.MAC));
                    return new byte[0];
                case CMD.GET_ARBITRARY:
                    return StoredBlock;
                case CMD.SET_ARBITRARY:
                    StoredBlock = data;
                    return new byte[0];
                case CMD.GET_SENSOR_CONFIG:
                    return SensorConfig.ToBytes();
                case CMD.SET_SENSOR_CONFIG:
                    SensorConfig = LoadbankSensorConfig.FromBytes(data);
                    return new byte[0];
                case CMD.GET_SENSOR_VALUES:
                    LoadbankSensorValues lsv = new LoadbankSensorValues();
                    double temperatureF = Readings().TemperatureF;
                    for (int i = 0; i < lsv.Values.Length; i++)
                    {
                        // Every temperature-type sensor reports the same computed value, AMBIENT_F
                        // plus DEGREES_F_PER_KW per applied kW (100 kW reads 85 °F), and other
                        // sensors read 0.
                        lsv.Values[i] = SensorConfig.Sensors[i].pertype == SupportedSensorType.Temperature ? temperatureF : 0;
                    }
                    return lsv.ToBytes();
            }
            return null;
        }

        /// <summary>
        /// The load the unit applies: its switches whose IO bits are on at the tap the volt mode
        /// bit picks, or the power it was sent when it takes its load as a setpoint; none once
        /// its load was killed.
        /// </summary>
        internal PowerTriangle Applied()
        {
            aHardwareConfig hwc = aHardwareConfig.GetAConfigFromModelIndex(Model.iModel, ArbitraryStorage.FromBytes(StoredBlock));
            int tap = IO.IsSet(SoftIOBitMask.VoltMode) ? 1 : 0;
            PowerTriangle capacity = hwc.GetTapPositionCapacity(tap);
            double watts = 0, vars = 0;
            if (!IO.IsSet(SoftIOBitMask.KillLoad))
            {
                PowerTriangle fromIO = hwc.GetPowerValuesFromIO(tap, IO, capacity.SystemVolts, null);
                watts = Model.UseSetPowerWithSetIO ? CmdWatts : fromIO.W;
                vars = Model.UseSetPowerWithSetIO ? CmdVars : fromIO.VAR;
            }
            return PowerTriangle.CreateFromWAndVAR(capacity.SystemVolts, capacity.Frequency, watts, vars);
        }

        internal virtual LoadbankPayloadData Readings()
        {
            PowerTriangle pt = Applied();
            uint reported = IO | (uint)SoftIOBitMask.MasterPower;
            reported = reported.SetBitState(SoftIOBitMask.Fans, IO.IsSet(SoftIOBitMask.BlowersOn));
            reported = reported.SetBitState(SoftIOBitMask.RemoteMode, IO.IsSet(SoftIOBitMask.SystemInControl));
            return ThreePhase.Wired(new LoadbankPayloadData
            {
                VoltsAB = (float)pt.SystemVolts,
                VoltsBC = (float)pt.SystemVolts,
                VoltsCA = (float)pt.SystemVolts,
                CurrentA = (float)pt.SystemAmps,
                CurrentB = (float)pt.SystemAmps,
                CurrentC = (float)pt.SystemAmps,
                TotalWatts = (float)pt.W,
                TotalVAR = (float)pt.VAR,
                Frequency = (float)pt.Frequency,
                TemperatureF = AMBIENT_F + DEGREES_F_PER_KW * pt.KW,
                IO = reported,
                ExtendedOutputsBits = ExtendedOutputs,
                cmdwatts = CmdWatts,
                cmdvars = CmdVars,
                Sockets_Active = Clients,
                Sockets_Max = MAX_CLIENTS,
            }, pt);
        }
    }
}
