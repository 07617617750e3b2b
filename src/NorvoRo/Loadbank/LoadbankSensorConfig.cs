using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// The sensors a unit reads, one item per slot. Test is a fixed pattern the program writes
    /// and the unit keeps; TestMatches tells that the unit holds a config the program wrote.
    /// </summary>
    public class LoadbankSensorConfig
    {
        #region Layout
        // Little-endian, 12 + 16 x 25 = 412 bytes:
        //    0  int32 Version   4  uint32 Test   8  int32 Status
        //   12  per slot: byte pertype, int32 sensortype, int32 safety,
        //       float RangeLow, float RangeHigh, float AlarmLow, float AlarmHigh
        public const int SensorCount = 16;
        public const int Size = 12 + SensorCount * LoadbankSensorConfigItem.Size;
        #endregion

        /// <summary>The pattern dlgLoadBankConfig writes into Test.</summary>
        public const uint TestPattern = 0x98765432;

        public ValidParseEnum ValidParse { get; internal set; }
        public int Version { get; set; }
        public uint Test { get; set; }
        public int Status { get; internal set; }
        public LoadbankSensorConfigItem[] Sensors { get; } = Enumerable.Range(0, SensorCount).Select(i => new LoadbankSensorConfigItem()).ToArray();
        public bool TestMatches { get { return Test == TestPattern; } }

        #region Prebuilt sets
        // The sets the dialog loads by name. The code names them (LC20, LC10) but not what they
        // hold: the one temperature sensor and its range in each are placeholders.
        private static readonly Dictionary<string, string[]> PreBuiltNames = new Dictionary<string, string[]>
        {
            { "LC20", new string[] { "Temperature" } },
            { "LC10", new string[] { "Temperature" } },
        };

        /// <summary>The named set; a name with no set gives an empty config.</summary>
        public static LoadbankSensorConfig GetPreBuiltSensorConfig(string name)
        {
            LoadbankSensorConfig lsc = new LoadbankSensorConfig();
            string[] names = GetSensorConfigNames(name);
            for (int i = 0; i < names.Length; i++)
            {
                lsc.Sensors[i] = new LoadbankSensorConfigItem(SupportedSensorType.Temperature, 0, 0, 0, 250, 0, 250);
            }
            return lsc;
        }

        /// <summary>The slot names of a set (a model name with no set gives none).</summary>
        public static string[] GetSensorConfigNames(string modelName)
        {
            string[] names;
            return PreBuiltNames.TryGetValue(modelName ?? "", out names) ? names : new string[0];
        }
        #endregion

        /// <summary>Same sensors, slot by slot, as the unit would store them (null only matches null).</summary>
        public static bool isSame(LoadbankSensorConfig a, LoadbankSensorConfig b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            return a.Sensors.SelectMany(s => s.ToBytes()).SequenceEqual(b.Sensors.SelectMany(s => s.ToBytes()));
        }

        public byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(Version));
            b.AddRange(BitConverter.GetBytes(Test));
            b.AddRange(BitConverter.GetBytes(Status));
            foreach (LoadbankSensorConfigItem s in Sensors)
            {
                b.AddRange(s.ToBytes());
            }
            return b.ToArray();
        }

        /// <summary>Fewer than Size bytes leave ValidParse at NONE.</summary>
        public static LoadbankSensorConfig FromBytes(byte[] data)
        {
            LoadbankSensorConfig lsc = new LoadbankSensorConfig();
            if (data != null && data.Length >= Size)
            {
                lsc.Version = BitConverter.ToInt32(data, 0);
                lsc.Test = BitConverter.ToUInt32(data, 4);
                lsc.Status = BitConverter.ToInt32(data, 8);
                for (int i = 0; i < SensorCount; i++)
                {
                    int idx = 12 + i * LoadbankSensorConfigItem.Size;
                    lsc.Sensors[i] = new LoadbankSensorConfigItem((SupportedSensorType)data[idx], BitConverter.ToInt32(data, idx + 1), BitConverter.ToInt32(data, idx + 5),
                        BitConverter.ToSingle(data, idx + 9), BitConverter.ToSingle(data, idx + 13), BitConverter.ToSingle(data, idx + 17), BitConverter.ToSingle(data, idx + 21));
                }
                lsc.ValidParse = ValidParseEnum.Valid;
            }
            return lsc;
        }
    }

    /// <summary>One sensor slot: what it measures, its configuration and safety codes, its range and alarm limits.</summary>
    public class LoadbankSensorConfigItem
    {
        internal const int Size = 25;

        /// <summary>An empty slot.</summary>
        public LoadbankSensorConfigItem() { }

        public LoadbankSensorConfigItem(SupportedSensorType pertype, int sensortype, int safety, double rangeLow, double rangeHigh, double alarmLow, double alarmHigh)
        {
            this.pertype = pertype;
            this.sensortype = sensortype;
            this.safety = safety;
            RangeLow = rangeLow;
            RangeHigh = rangeHigh;
            AlarmLow = alarmLow;
            AlarmHigh = alarmHigh;
        }

        public SupportedSensorType pertype { get; }
        public int sensortype { get; }
        public int safety { get; }
        public double RangeLow { get; }
        public double RangeHigh { get; }
        public double AlarmLow { get; set; }
        public double AlarmHigh { get; set; }

        public LoadbankSensorConfigItem Clone()
        {
            return (LoadbankSensorConfigItem)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2}) Range [{3:0.0} - {4:0.0}] Alarm [{5:0.0} - {6:0.0}]", pertype, sensortype, safety, RangeLow, RangeHigh, AlarmLow, AlarmHigh);
        }

        internal byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            b.Add((byte)pertype);
            b.AddRange(BitConverter.GetBytes(sensortype));
            b.AddRange(BitConverter.GetBytes(safety));
            foreach (double d in new double[] { RangeLow, RangeHigh, AlarmLow, AlarmHigh })
            {
                b.AddRange(BitConverter.GetBytes((float)d));
            }
            return b.ToArray();
        }
    }

    /// <summary>The latest values of a unit's sensors, one per slot.</summary>
    public class LoadbankSensorValues
    {
        #region Layout
        // Little-endian, 4 + 16 x 4 = 68 bytes: int32 Status, then one float per slot.
        public const int Size = 4 + LoadbankSensorConfig.SensorCount * 4;
        #endregion

        public ValidParseEnum ValidParse { get; internal set; }
        public int Status { get; internal set; }
        public double[] Values { get; } = new double[LoadbankSensorConfig.SensorCount];

        public byte[] ToBytes()
        {
            List<byte> b = new List<byte>(BitConverter.GetBytes(Status));
            foreach (double d in Values)
            {
                b.AddRange(BitConverter.GetBytes((float)d));
            }
            return b.ToArray();
        }

        /// <summary>Fewer than Size bytes leave ValidParse at NONE.</summary>
        public static LoadbankSensorValues FromBytes(byte[] data)
        {
            LoadbankSensorValues lsv = new LoadbankSensorValues();
            if (data != null && data.Length >= Size)
            {
                lsv.Status = BitConverter.ToInt32(data, 0);
                for (int i = 0; i < lsv.Values.Length; i++)
                {
                    lsv.Values[i] = BitConverter.ToSingle(data, 4 + 4 * i);
                }
                lsv.ValidParse = ValidParseEnum.Valid;
            }
            return lsv;
        }
    }
}
