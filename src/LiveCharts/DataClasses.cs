/*
 * Plain data types for live charting of load bank readings. ChannelDesc names one charted channel
 * by kind, unique ID and column, and LiveChartEntry holds one timestamped sample of applied and
 * measured electrical values. In a sample, float.NaN marks a reading that was not supplied.
 */
using System;

namespace LoadBankUI.LiveCharts
{
    /// <summary>
    /// Marked for .NET serialization; the public fields are the serialized state.
    /// </summary>
    [Serializable]
    public class ChannelDesc {
        public string WhatType = "";
        public string ChannelName = "";
        public string UniqueID = "";
        public string ColumnName = "";

        public ChannelDesc() { }
        public ChannelDesc(string WhatType, string ColumnName, string UniqueID, string ChannelName) {
            this.WhatType = WhatType;
            this.ColumnName = ColumnName;
            this.UniqueID = UniqueID;
            this.ChannelName = ChannelName;
        }
        public override string ToString() {
            // Example: WhatType "GROUP", UniqueID "B1", ColumnName "KW" gives "[GROUP] 'B1'.KW".
            return string.Format("[{0}] '{1}'.{2}", WhatType, UniqueID, ColumnName);
        }
        /// <summary>
        /// Takes the column first, unlike the constructor; G("KW", "B1") yields UniqueID "B1" and
        /// ChannelName "B1_KW".
        /// </summary>
        public static ChannelDesc G(string theColumn, string strName) {
            var r = new ChannelDesc();
            r.WhatType = "GROUP";
            r.ColumnName = theColumn;
            r.UniqueID = strName;
            r.ChannelName = strName + "_" + theColumn;

            return r;
        }
    }

    public class LiveChartEntry {

        public string ID = "";
        /// <summary>
        /// DateTime.MinValue stands for a sample with no timestamp yet.
        /// </summary>
        public DateTime Timestamp = DateTime.MinValue;

        /// <summary>
        /// NaN never compares equal, not even to itself, so test these fields with float.IsNaN.
        /// </summary>
        public float AppliedPF = float.NaN;
        public float MeasuredPF = float.NaN;

        public float AppliedKVA = float.NaN;
        public float MeasuredKVA = float.NaN;

        public float AppliedKW = float.NaN;
        public float MeasuredKW = float.NaN;

        public float AppliedKVAR = float.NaN;
        public float MeasuredKVAR = float.NaN;

        public float AppliedAvgAmps = float.NaN;
        public float MeasuredAvgAmps = float.NaN;
        public float MeasuredL1Amps = float.NaN;
        public float MeasuredL2Amps = float.NaN;
        public float MeasuredL3Amps = float.NaN;

        public float MeasuredAvgVolts = float.NaN;
        public float MeasuredL1L2Volts = float.NaN;
        public float MeasuredL2L3Volts = float.NaN;
        public float MeasuredL3L1Volts = float.NaN;

        public float MeasuredFrequency = float.NaN;

        public float GroupOffsetKW = float.NaN;
        public float GroupOffsetKVAR = float.NaN;
    }
}
