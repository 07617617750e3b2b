/*
 * Holds one group's ratings and applied and measured power figures, and writes them as a single
 * JSON object into a StringBuilder the caller supplies. Numeric fields start as NaN and pass
 * through Nodes.D2J on output. AppendJSON writes no separator before or after the object, so
 * commas between objects are up to the caller.
 */
using System;
using System.Text;

namespace LoadBankUI.Http.REST
{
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

        /// <summary>
        /// Mode_1P is written as the quoted string "True" or "False", not as a JSON boolean.
        /// </summary>
        public bool Mode_1P = false;
        public double AppliedAmpsComputed = Double.NaN, MeasuredAmpsComputed = Double.NaN;

        /// <summary>
        /// Each field after GroupName is written with a leading ", ", so a new field must keep that
        /// prefix. The output ends with a newline after the closing brace.
        /// </summary>
        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.AppendLine("{");
            // GroupName is escaped, so a quote or backslash in the name keeps the JSON
            // valid.
            sbJSON.AppendFormat("\"GroupName\":\"{0}\"", System.Web.HttpUtility.JavaScriptStringEncode(this.GroupName));
            sbJSON.AppendFormat(", \"VoltMode\":{0}", Nodes.D2J(VoltMode));
            sbJSON.AppendFormat(", \"TapPositionFrequency\":{0}", Nodes.D2J(TapPositionFrequency));
            sbJSON.AppendFormat(", \"RatedVoltage\":{0}", Nodes.D2J(RatedVoltage));
            sbJSON.AppendFormat(", \"MaxKW\":{0}", Nodes.D2J(MaxKW));
            sbJSON.AppendFormat(", \"MaxKVAR\":{0}", Nodes.D2J(MaxKVAR));
            sbJSON.AppendFormat(", \"OffsetKW\":{0}", Nodes.D2J(OffsetKW));
            sbJSON.AppendFormat(", \"OffsetKVAR\":{0}", Nodes.D2J(OffsetKVAR));
            sbJSON.AppendFormat(", \"DesignMaxKW\":{0}", Nodes.D2J(DesignMaxKW));
            sbJSON.AppendFormat(", \"AppliedKW\":{0}", Nodes.D2J(AppliedKW));
            sbJSON.AppendFormat(", \"MeasuredKW\":{0}", Nodes.D2J(MeasuredKW));
            sbJSON.AppendFormat(", \"AppliedKVAR\":{0}", Nodes.D2J(AppliedKVAR));
            sbJSON.AppendFormat(", \"MeasuredKVAR\":{0}", Nodes.D2J(MeasuredKVAR));
            sbJSON.AppendFormat(", \"Mode_1P\":\"{0}\"", Mode_1P);
            // The 0.000 format only takes effect if D2J returns a formattable number; otherwise
            // its result is inserted as it is.
            sbJSON.AppendFormat(", \"AppliedAmpsComputed\":{0:0.000}", Nodes.D2J(AppliedAmpsComputed)); //more precision to calc the other users
            sbJSON.AppendFormat(", \"MeasuredAmpsComputed\":{0:0.000}", Nodes.D2J(MeasuredAmpsComputed)); //more precision to calc the other users
            sbJSON.AppendLine("}");
        }
    }
}
