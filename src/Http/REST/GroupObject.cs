using NorvoRo.Loadbank.Models;
using System;
using System.Text;

namespace LoadBankUI.Http.REST
{
    /// <summary>
    /// Per-group totals and limits. Doubles start as NaN so a value that was never set can be told
    /// apart from a real zero.
    /// </summary>
    public class GroupObject
    {
        public string GroupName = "";
        public double VoltMode = Double.NaN;
        public double TapPositionFrequency = Double.NaN;
        public double RatedVoltage = Double.NaN;
        public double MaxKW = Double.NaN;
        public double MaxKVAR = Double.NaN;
        public double OffsetKW = Double.NaN;
        public double OffsetKVAR = Double.NaN;
        public double DesignMaxKW = Double.NaN;
        public double AppliedKW = Double.NaN;
        public double MeasuredKW = Double.NaN;
        public double AppliedKVAR = Double.NaN;
        public double MeasuredKVAR = Double.NaN;

        public bool Mode_1P = false;
        /// <summary>
        /// The amps are computed values rather than measurements.
        /// </summary>
        public double AppliedAmpsComputed = Double.NaN, MeasuredAmpsComputed = Double.NaN;

        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.AppendLine("{");
            // GroupName is inserted without escaping, so a quote in the name would make the JSON
            // invalid.
            sbJSON.AppendFormat("\"GroupName\":\"{0}\"", this.GroupName);
            sbJSON.AppendFormat(", \"VoltMode\":{0}", VoltMode.D2J());
            sbJSON.AppendFormat(", \"TapPositionFrequency\":{0}", TapPositionFrequency.D2J());
            sbJSON.AppendFormat(", \"RatedVoltage\":{0}", RatedVoltage.D2J());
            sbJSON.AppendFormat(", \"MaxKW\":{0}", MaxKW.D2J());
            sbJSON.AppendFormat(", \"MaxKVAR\":{0}", MaxKVAR.D2J());
            sbJSON.AppendFormat(", \"OffsetKW\":{0}", OffsetKW.D2J());
            sbJSON.AppendFormat(", \"OffsetKVAR\":{0}", OffsetKVAR.D2J());
            sbJSON.AppendFormat(", \"DesignMaxKW\":{0}", DesignMaxKW.D2J());
            sbJSON.AppendFormat(", \"AppliedKW\":{0}", AppliedKW.D2J());
            sbJSON.AppendFormat(", \"MeasuredKW\":{0}", MeasuredKW.D2J());
            sbJSON.AppendFormat(", \"AppliedKVAR\":{0}", AppliedKVAR.D2J());
            sbJSON.AppendFormat(", \"MeasuredKVAR\":{0}", MeasuredKVAR.D2J());
            // Quoted like PowerTriangleObject.Mode_1P, so it reaches clients as the string "True"
            // or "False".
            sbJSON.AppendFormat(", \"Mode_1P\":\"{0}\"", Mode_1P);
            // Three fixed decimals, e.g. 12.3456 becomes 12.346, giving clients extra precision
            // for their own calculations.
            sbJSON.AppendFormat(", \"AppliedAmpsComputed\":{0:0.000}", AppliedAmpsComputed.D2J()); //more precision to calc the other users
            sbJSON.AppendFormat(", \"MeasuredAmpsComputed\":{0:0.000}", MeasuredAmpsComputed.D2J()); //more precision to calc the other users
            sbJSON.AppendLine("}");
        }
    }
}
