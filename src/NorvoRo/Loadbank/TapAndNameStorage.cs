using System;
using System.Collections.Generic;
using System.Linq;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// A unit's taps (volts, Hz and one value per switch) and model name, as its stored block
    /// holds them. The factories take the switches in kW (or kVAR) as the dialog's boxes give
    /// them; TheTaps holds watts and VAR.
    /// </summary>
    public class TapAndNameStorage : ArbitraryStorage
    {
        #region Block layout
        // Little-endian, in a BlockSize block:
        //    0  uint32  Marker
        //    4  byte    layout (ArbitraryStorageTypeEnum)
        //    5  byte    tap count
        //    6  byte    switches per tap
        //    7  16 B    model name
        //   23  double  watts (VAR for the kVAR layouts) per stored count
        //   31  per tap: double volts, double Hz, then per switch a 2-byte count (3 for _U24)
        //   then uint32 checksum, the sum of every byte before it; the rest of the block is 0.
        internal const uint Marker = 0x534E4154;
        internal const int TypeIndex = 4;
        private const int NameIndex = 7;
        private const int NameLength = 16;
        private const int ResolutionIndex = 23;
        private const int TapsIndex = 31;
        /// <summary>Tenths of a kW: the dialog caps a switch at 65535 / 10 kW.</summary>
        private const double NonResWattsPerCount = 100;
        #endregion

        protected TapAndNameStorage(ArbitraryStorageTypeEnum type, string name)
        {
            StorageType = type;
            LoadbankModelName = name;
        }

        public string LoadbankModelName { get; set; }
        public ArbitraryStorageTypeEnum StorageType { get; }
        public override ArbitraryStorageTypeEnum StoredInBytesType { get { return StorageType; } }
        public List<TapDefinitionDouble> TheTaps { get; } = new List<TapDefinitionDouble>();
        public int SwitchesPerTap { get; private set; }
        /// <summary>True for a block built here, or read with its marker and checksum right.</summary>
        public bool MarkerAndChecksumGood { get; private set; } = true;

        public bool storeKVAR
        {
            get
            {
                return StorageType == ArbitraryStorageTypeEnum.SingleWKVAR_TapPositionAndNameStorage
                    || StorageType == ArbitraryStorageTypeEnum.DoubleWKVAR_TapPositionAndNameStorage;
            }
        }
        public bool storeKW { get { return !storeKVAR; } }

        private double WattsPerCount = NonResWattsPerCount;

        private int BytesPerValue
        {
            get
            {
                return (StorageType == ArbitraryStorageTypeEnum.DPSPattern_SingleWithFreq_U24
                    || StorageType == ArbitraryStorageTypeEnum.DPSPattern_Seperate_U24
                    || StorageType == ArbitraryStorageTypeEnum.VoltageAndFreq_DualTaps_U24) ? 3 : 2;
            }
        }

        #region Factories
        // hw names the model a block is made for; the block does not record it, the unit's config
        // carries the model.
        public static TapAndNameStorage Create_SingleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0)
        {
            return Create(ArbitraryStorageTypeEnum.SingleWKW_TapPositionAndNameStorage, modelName, ValueStorageFormatEnum.NonRes_W_Fmt, double.NaN, new[] { v0 }, new[] { f0 }, new[] { steps0 });
        }
        public static TapAndNameStorage Create_SingleKVARTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0)
        {
            return Create(ArbitraryStorageTypeEnum.SingleWKVAR_TapPositionAndNameStorage, modelName, ValueStorageFormatEnum.NonRes_W_Fmt, double.NaN, new[] { v0 }, new[] { f0 }, new[] { steps0 });
        }
        public static TapAndNameStorage Create_DoubleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1)
        {
            return Create(ArbitraryStorageTypeEnum.DoubleWKW_TapPositionAndNameStorage, modelName, ValueStorageFormatEnum.NonRes_W_Fmt, double.NaN, new[] { v0, v1 }, new[] { f0, f1 }, new[] { steps0, steps1 });
        }
        public static TapAndNameStorage Create_DoubleKVARTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1)
        {
            return Create(ArbitraryStorageTypeEnum.DoubleWKVAR_TapPositionAndNameStorage, modelName, ValueStorageFormatEnum.NonRes_W_Fmt, double.NaN, new[] { v0, v1 }, new[] { f0, f1 }, new[] { steps0, steps1 });
        }
        /// <summary>res is the watts per stored count; NaN picks the finest that holds the largest switch.</summary>
        public static TapAndNameStorage Create_ResolutionDoubleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double res, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1)
        {
            return Create(ArbitraryStorageTypeEnum.ResolutionW_DoubleKW_TapPositionAndNameStorage, modelName, ValueStorageFormatEnum.Res_W_Fmt, res, new[] { v0, v1 }, new[] { f0, f1 }, new[] { steps0, steps1 });
        }
        public static TapAndNameStorage FromSingleTapKWSwitches(string modelName, double v0, double f0, double[] steps0, ValueStorageFormatEnum fmt)
        {
            return Create(ArbitraryStorageTypeEnum.SingleKW_TapPositionAndNameStorage, modelName, fmt, double.NaN, new[] { v0 }, new[] { f0 }, new[] { steps0 });
        }
        public static TapAndNameStorage FromDefinedDoubleTapKWSwitches(string modelName, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1, ValueStorageFormatEnum fmt)
        {
            ArbitraryStorageTypeEnum type = (fmt == ValueStorageFormatEnum.Res_W_Fmt) ? ArbitraryStorageTypeEnum.Resolution_DoubleKW_TapPositionAndNameStorage : ArbitraryStorageTypeEnum.DoubleKW_TapPositionAndNameStorage;
            return Create(type, modelName, fmt, double.NaN, new[] { v0, v1 }, new[] { f0, f1 }, new[] { steps0, steps1 });
        }

        /// <summary>One tap per entry of volts, with its Hz and its switches in kW (kVAR).</summary>
        private static TapAndNameStorage Create(ArbitraryStorageTypeEnum type, string modelName, ValueStorageFormatEnum fmt, double res, double[] volts, double[] hz, double[][] switches)
        {
            TapAndNameStorage tns = new TapAndNameStorage(type, modelName);
            for (int t = 0; t < volts.Length; t++)
            {
                double[] steps = switches[t];
                TapDefinitionDouble tap = new TapDefinitionDouble(volts[t], hz[t]);
                foreach (double k in steps)
                {
                    tap.Values.Add(tns.storeKVAR ? new SwitchPowerPairDouble(0, k * 1000) : new SwitchPowerPairDouble(k * 1000, 0));
                }
                tns.TheTaps.Add(tap);
                tns.SwitchesPerTap = Math.Max(tns.SwitchesPerTap, steps.Length);
            }
            if (fmt == ValueStorageFormatEnum.Res_W_Fmt)
            {
                double largest = tns.TheTaps.SelectMany(tap => tap.Values).Select(v => v.W_Value + v.VAR_Value).Where(v => !double.IsNaN(v)).DefaultIfEmpty(0).Max();
                tns.WattsPerCount = double.IsNaN(res) ? Math.Max(1, Math.Ceiling(largest / tns.MaxCount)) : res;
            }
            return tns;
        }
        #endregion

        #region Bytes
        private uint MaxCount { get { return (1u << (8 * BytesPerValue)) - 1; } }

        private static uint Checksum(byte[] data, int length)
        {
            uint sum = 0;
            for (int i = 0; i < length; i++)
            {
                sum += data[i];
            }
            return sum;
        }

        /// <summary>The block as the unit stores it (layout above). Unset or NaN switches store 0.</summary>
        public override byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(Marker));
            b.Add((byte)StorageType);
            b.Add((byte)TheTaps.Count);
            b.Add((byte)SwitchesPerTap);
            b.AddRange(ByteManip.StringToFixedSizeByteArray(LoadbankModelName ?? "", NameLength));
            b.AddRange(BitConverter.GetBytes(WattsPerCount));
            foreach (TapDefinitionDouble tap in TheTaps)
            {
                b.AddRange(BitConverter.GetBytes(tap.Voltage));
                b.AddRange(BitConverter.GetBytes(tap.Frequency));
                for (int i = 0; i < SwitchesPerTap; i++)
                {
                    double value = (i < tap.Values.Count) ? (storeKVAR ? tap.Values[i].VAR_Value : tap.Values[i].W_Value) : 0;
                    uint count = (value > 0) ? (uint)Math.Min(MaxCount, Math.Round(value / WattsPerCount)) : 0;
                    b.AddRange(BitConverter.GetBytes(count).Take(BytesPerValue));
                }
            }
            byte[] block = new byte[BlockSize];
            b.CopyTo(block);
            BitConverter.GetBytes(Checksum(block, b.Count)).CopyTo(block, b.Count);
            return block;
        }

        /// <summary>
        /// Reads a stored block; null for none. A block whose counts do not fit (a wiped one) gives
        /// no taps; MarkerAndChecksumGood tells whether the block is one this class wrote.
        /// </summary>
        public static TapAndNameStorage FromArbitraryStorage(ArbitraryStorage abs)
        {
            TapAndNameStorage tns = null;
            if (abs != null)
            {
                byte[] data = abs.ToBytes();
                tns = new TapAndNameStorage((ArbitraryStorageTypeEnum)data[TypeIndex], ByteManip.ByteArrayToChoppedString(data, NameIndex, NameLength));
                int taps = data[5], switches = data[6], size = tns.BytesPerValue;
                int end = TapsIndex + taps * (16 + switches * size);
                tns.MarkerAndChecksumGood = false;
                if (end + 4 <= data.Length)
                {
                    tns.SwitchesPerTap = switches;
                    tns.WattsPerCount = BitConverter.ToDouble(data, ResolutionIndex);
                    for (int t = 0, idx = TapsIndex; t < taps; t++)
                    {
                        TapDefinitionDouble tap = new TapDefinitionDouble(BitConverter.ToDouble(data, idx), BitConverter.ToDouble(data, idx + 8));
                        idx += 16;
                        for (int i = 0; i < switches; i++, idx += size)
                        {
                            double value = (BitConverter.ToUInt32(data, idx) & tns.MaxCount) * tns.WattsPerCount;
                            tap.Values.Add(tns.storeKVAR ? new SwitchPowerPairDouble(0, value) : new SwitchPowerPairDouble(value, 0));
                        }
                        tns.TheTaps.Add(tap);
                    }
                    tns.MarkerAndChecksumGood = BitConverter.ToUInt32(data, 0) == Marker && BitConverter.ToUInt32(data, end) == Checksum(data, end);
                }
            }
            return tns;
        }
        #endregion
    }

    /// <summary>A block that holds a model name and no taps.</summary>
    public class JustNameStorage : TapAndNameStorage
    {
        public JustNameStorage(string name) : base(0, name) { }
    }

    /// <summary>Stands for "any block" where CustomPreBuiltModel.TestMatch compares models.</summary>
    public class IgnoreTheABS : TapAndNameStorage
    {
        public IgnoreTheABS() : base(0, "") { }
        public IgnoreTheABS(string name) : base(0, name) { }
    }

    /// <summary>One tap: its volts and Hz and one value pair per switch.</summary>
    public class TapDefinitionDouble
    {
        public TapDefinitionDouble(double voltage, double frequency)
        {
            Voltage = voltage;
            Frequency = frequency;
        }

        public double Voltage { get; }
        public double Frequency { get; }
        /// <summary>Voltage, under the name the dialog shows it by.</summary>
        public double dVoltage { get { return Voltage; } }
        /// <summary>Frequency, under the name the dialog shows it by.</summary>
        public double dFrequency { get { return Frequency; } }
        public List<SwitchPowerPairDouble> Values { get; } = new List<SwitchPowerPairDouble>();

        /// <summary>Switch index as { kW, kVAR }; a switch the tap does not hold gives zeros.</summary>
        public double[] GetKValue(int index)
        {
            SwitchPowerPairDouble v = (index < Values.Count) ? Values[index] : new SwitchPowerPairDouble(0, 0);
            return new double[] { v.W_Value / 1000, v.VAR_Value / 1000 };
        }
    }

    /// <summary>One switch of a tap, in watts and VAR.</summary>
    public class SwitchPowerPairDouble
    {
        public SwitchPowerPairDouble(double w, double var)
        {
            W_Value = w;
            VAR_Value = var;
        }

        public double W_Value { get; }
        public double VAR_Value { get; }
    }
}
