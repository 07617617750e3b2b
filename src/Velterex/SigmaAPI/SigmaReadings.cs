using System;
using NorvoRo.Loadbank;
using Modbus = NorvoRo.Modbus.Modbus;

namespace Velterex.SigmaAPI
{
    /// <summary>
    /// The status word of a Sigma gateway.
    /// </summary>
    [Flags]
    public enum SigmaStatusFlags : uint
    {
        /// <summary>The load banks are switched to the gateway's control.</summary>
        ManualLocal = 0x01,
        MasterPower = 0x02,
    }

    /// <summary>
    /// One poll of a Sigma gateway: line-to-line volts, phase amps, totals and frequency as
    /// measured, the capacity and the smallest steps its load banks offer, the load it applies,
    /// its alarm word and its status. Power is in W and VAR throughout.
    /// </summary>
    public class SigmaReadings
    {
        public ValidParseEnum ValidParse { get; private set; }

        public double VoltsAB { get; private set; }
        public double VoltsBC { get; private set; }
        public double VoltsCA { get; private set; }
        public double CurrentA { get; private set; }
        public double CurrentB { get; private set; }
        public double CurrentC { get; private set; }
        public double TotalWatts { get; private set; }
        public double TotalVAR { get; private set; }
        public double Frequency { get; private set; }
        /// <summary>Capacity at the operating tap: watts, inductive and capacitive VAR.</summary>
        public double AvailableWatts { get; private set; }
        public double AvailableVARl { get; private set; }
        public double AvailableVARc { get; private set; }
        /// <summary>The smallest step of each kind the load banks can add.</summary>
        public double MinimumStepWatts { get; private set; }
        public double MinimumStepVARl { get; private set; }
        public double MinimumStepVARc { get; private set; }
        /// <summary>The load applied at the operating tap; capacitive VAR are negative.</summary>
        public double AppliedWatts { get; private set; }
        public double AppliedVAR { get; private set; }
        public uint Alarms { get; private set; }
        public SigmaStatusFlags Status { get; private set; }

        public double TotalVA { get { return Math.Sqrt(TotalWatts * TotalWatts + TotalVAR * TotalVAR); } }
        /// <summary>W / VA; NaN with no load.</summary>
        public double TotalPowerFactor { get { return TotalWatts / TotalVA; } }
        public double KW { get { return TotalWatts / 1000.0; } }
        public double KVAR { get { return TotalVAR / 1000.0; } }
        public double KVA { get { return TotalVA / 1000.0; } }
        public double AverageVoltage { get { return (VoltsAB + VoltsBC + VoltsCA) / 3.0; } }
        public double AverageCurrent { get { return (CurrentA + CurrentB + CurrentC) / 3.0; } }
        /// <summary>The inductive step, the one a VAR request is made of.</summary>
        public double MinimumStepVAR { get { return MinimumStepVARl; } }
        public string AlarmsBinary { get { return Convert.ToString(Alarms, 2).PadLeft(32, '0'); } }

        public bool StatusCheck(SigmaStatusFlags flag)
        {
            return (Status & flag) == flag;
        }

        /// <summary>
        /// The readings as a load bank's payload: the gateway has no IO, sensors or temperature;
        /// the applied load stands as the commanded one.
        /// </summary>
        public LoadbankPayloadData To_iLBPayload()
        {
            return new LoadbankPayloadData
            {
                ValidParse = ValidParse,
                VoltsAB = (float)VoltsAB,
                VoltsBC = (float)VoltsBC,
                VoltsCA = (float)VoltsCA,
                CurrentA = (float)CurrentA,
                CurrentB = (float)CurrentB,
                CurrentC = (float)CurrentC,
                TotalWatts = (float)TotalWatts,
                TotalVAR = (float)TotalVAR,
                Frequency = (float)Frequency,
                TemperatureF = double.NaN,
                Alarms = Alarms,
                cmdwatts = (int)AppliedWatts,
                cmdvars = (int)AppliedVAR,
            };
        }

        /// <summary>
        /// From the gateway's registers (SigmaTCPThreadConnection's map, read from register 0).
        /// </summary>
        internal static SigmaReadings FromRegisters(byte[] regs)
        {
            double F(int n) { return Modbus.ToSingle(regs, 2 * SigmaTCPThreadConnection.REG_READINGS + 4 * n); }
            return new SigmaReadings
            {
                ValidParse = ValidParseEnum.Full,
                VoltsAB = F(0),
                VoltsBC = F(1),
                VoltsCA = F(2),
                CurrentA = F(3),
                CurrentB = F(4),
                CurrentC = F(5),
                TotalWatts = F(6),
                TotalVAR = F(7),
                Frequency = F(8),
                AvailableWatts = F(9),
                AvailableVARl = F(10),
                AvailableVARc = F(11),
                MinimumStepWatts = F(12),
                MinimumStepVARl = F(13),
                MinimumStepVARc = F(14),
                AppliedWatts = F(15),
                AppliedVAR = F(16),
                Alarms = Modbus.ToU32(regs, 2 * SigmaTCPThreadConnection.REG_ALARMS),
                Status = (SigmaStatusFlags)Modbus.ToU32(regs, 2 * SigmaTCPThreadConnection.REG_STATUS),
            };
        }
    }
}
