using System;
using System.Collections.Generic;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// One reading of a unit: line-to-line volts, phase amps, totals, frequency, temperature, its
    /// IO and alarm words, the extended output/input bits and the load it was last commanded.
    /// </summary>
    public class LoadbankPayloadData
    {
        #region Layout
        // Little-endian, 73 bytes:
        //    0  float VoltsAB   4  float VoltsBC    8  float VoltsCA
        //   12  float CurrentA 16  float CurrentB  20  float CurrentC
        //   24  float TotalWatts  28  float TotalVAR  32  float Frequency  36  float TemperatureF
        //   40  uint32 IO  44  uint32 Alarms  48  uint32 ExtendedOutputsBits  52  uint32 ExtendedInputsBits
        //   56  int32 cmdwatts  60  int32 cmdvars  64  int32 Sockets_Active  68  int32 Sockets_Max
        //   72  byte supportsExtendedInputs
        public const int Size = 73;
        #endregion

        public ValidParseEnum ValidParse { get; internal set; }

        public float VoltsAB { get; internal set; }
        public float VoltsBC { get; internal set; }
        public float VoltsCA { get; internal set; }
        public float CurrentA { get; internal set; }
        public float CurrentB { get; internal set; }
        public float CurrentC { get; internal set; }
        public float TotalWatts { get; internal set; }
        public float TotalVAR { get; internal set; }
        public float Frequency { get; internal set; }
        public double TemperatureF { get; internal set; }
        public uint IO { get; internal set; }
        public uint Alarms { get; internal set; }
        public uint ExtendedOutputsBits { get; internal set; }
        public uint ExtendedInputsBits { get; internal set; }
        public bool supportsExtendedInputs { get; internal set; }
        /// <summary>The watts and VAR the unit was last told to apply.</summary>
        public int cmdwatts { get; internal set; }
        public int cmdvars { get; internal set; }
        public int Sockets_Active { get; internal set; }
        public int Sockets_Max { get; internal set; }

        public float TotalVA { get { return (float)Math.Sqrt(TotalWatts * TotalWatts + TotalVAR * TotalVAR); } }
        /// <summary>W / VA; NaN with no load.</summary>
        public float TotalPowerFactor { get { return TotalWatts / TotalVA; } }
        public double KW { get { return TotalWatts / 1000.0; } }
        public double KVAR { get { return TotalVAR / 1000.0; } }
        public double KVA { get { return TotalVA / 1000.0; } }
        public double AverageVoltage { get { return (VoltsAB + VoltsBC + VoltsCA) / 3.0; } }
        public double AverageCurrent { get { return (CurrentA + CurrentB + CurrentC) / 3.0; } }
        /// <summary>Some switch's bit is on in IO.</summary>
        public bool hasLoadStepsEnabled { get { return (IO & aHardwareConfig.AllSwitchBits) != 0; } }
        public string IOBinary { get { return Convert.ToString(IO, 2).PadLeft(32, '0'); } }
        public string AlarmsBinary { get { return Convert.ToString(Alarms, 2).PadLeft(32, '0'); } }

        /// <summary>The reading as a triangle at its average line-to-line volts.</summary>
        public PowerTriangle ToPowerTriangle()
        {
            return PowerTriangle.CreateFromWAndVAR(AverageVoltage, Frequency, TotalWatts, TotalVAR);
        }

        public byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            foreach (float f in new float[] { VoltsAB, VoltsBC, VoltsCA, CurrentA, CurrentB, CurrentC, TotalWatts, TotalVAR, Frequency, (float)TemperatureF })
            {
                b.AddRange(BitConverter.GetBytes(f));
            }
            foreach (uint u in new uint[] { IO, Alarms, ExtendedOutputsBits, ExtendedInputsBits })
            {
                b.AddRange(BitConverter.GetBytes(u));
            }
            foreach (int i in new int[] { cmdwatts, cmdvars, Sockets_Active, Sockets_Max })
            {
                b.AddRange(BitConverter.GetBytes(i));
            }
            b.Add((byte)(supportsExtendedInputs ? 1 : 0));
            return b.ToArray();
        }

        /// <summary>Fewer than Size bytes leave ValidParse at NONE.</summary>
        public static LoadbankPayloadData FromBytes(byte[] data)
        {
            LoadbankPayloadData lpd = new LoadbankPayloadData();
            if (data != null && data.Length >= Size)
            {
                lpd.VoltsAB = BitConverter.ToSingle(data, 0);
                lpd.VoltsBC = BitConverter.ToSingle(data, 4);
                lpd.VoltsCA = BitConverter.ToSingle(data, 8);
                lpd.CurrentA = BitConverter.ToSingle(data, 12);
                lpd.CurrentB = BitConverter.ToSingle(data, 16);
                lpd.CurrentC = BitConverter.ToSingle(data, 20);
                lpd.TotalWatts = BitConverter.ToSingle(data, 24);
                lpd.TotalVAR = BitConverter.ToSingle(data, 28);
                lpd.Frequency = BitConverter.ToSingle(data, 32);
                lpd.TemperatureF = BitConverter.ToSingle(data, 36);
                lpd.IO = BitConverter.ToUInt32(data, 40);
                lpd.Alarms = BitConverter.ToUInt32(data, 44);
                lpd.ExtendedOutputsBits = BitConverter.ToUInt32(data, 48);
                lpd.ExtendedInputsBits = BitConverter.ToUInt32(data, 52);
                lpd.cmdwatts = BitConverter.ToInt32(data, 56);
                lpd.cmdvars = BitConverter.ToInt32(data, 60);
                lpd.Sockets_Active = BitConverter.ToInt32(data, 64);
                lpd.Sockets_Max = BitConverter.ToInt32(data, 68);
                lpd.supportsExtendedInputs = data[72] != 0;
                lpd.ValidParse = ValidParseEnum.Valid;
            }
            return lpd;
        }
    }
}
