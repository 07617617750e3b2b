using System;
using NorvoRo.Loadbank.Extracted;
using Modbus = NorvoRo.Modbus.Modbus;
using STTC = Velterex.SigmaAPI.SigmaTCPThreadConnection;

namespace Velterex.SigmaAPI
{
    /// <summary>
    /// How a Sigma gateway is set up: how many load banks it drives and the tap (line-to-line
    /// volts and frequency) they operate on.
    /// </summary>
    public class SigmaSetup
    {
        public int LoadbankCount { get; private set; }
        public double NominalVolts { get; private set; } = double.NaN;
        public double NominalFrequency { get; private set; } = double.NaN;

        internal static SigmaSetup FromRegisters(byte[] regs)
        {
            return new SigmaSetup
            {
                LoadbankCount = Modbus.ToUI16(regs, 2 * STTC.REG_LOADBANK_COUNT),
                NominalVolts = Modbus.ToSingle(regs, 2 * STTC.REG_NOMINAL),
                NominalFrequency = Modbus.ToSingle(regs, 2 * STTC.REG_NOMINAL + 4),
            };
        }
    }

    /// <summary>
    /// What a Sigma gateway says it is: serial number, firmware version and MAC (12 hex digits).
    /// </summary>
    public class SigmaVersion
    {
        public string SerialNumber { get; private set; } = "";
        public string Version { get; private set; } = "";
        public string MAC { get; private set; } = "000000000000";

        internal static SigmaVersion FromRegisters(byte[] regs)
        {
            return new SigmaVersion
            {
                SerialNumber = ByteManip.ByteArrayToChoppedString(regs, 2 * STTC.REG_SERIAL, STTC.TEXT_BYTES),
                Version = ByteManip.ByteArrayToChoppedString(regs, 2 * STTC.REG_VERSION, STTC.TEXT_BYTES),
                MAC = BitConverter.ToString(regs, 2 * STTC.REG_MAC, 6).Replace("-", ""),
            };
        }
    }

    /// <summary>
    /// The first of the load banks a Sigma gateway drives (the poller names the gateway after it).
    /// </summary>
    public class SigmaPrimaryLB
    {
        public string Model { get; private set; }

        internal static SigmaPrimaryLB FromRegisters(byte[] regs)
        {
            return new SigmaPrimaryLB { Model = ByteManip.ByteArrayToChoppedString(regs, 2 * STTC.REG_PRIMARY_MODEL, STTC.TEXT_BYTES) };
        }
    }
}
