/*
 * Captures a snapshot of server build, time and version information and writes it as JSON. The
 * constructor fills it from the current local time, and Populate can refill it from any given
 * time. AppendJSON writes each value on its own line, with numbers bare and the other values in
 * quotes.
 */
using System;
using System.Text;

namespace LoadBankUI.Http.REST
{
    public class ServerInfo
    {
        public string BuildCode = "";
        public string DataTimestampHuman = "";
        public ulong DataTimestamp = 0;
        public int TZOffset = 0;
        public UInt32 Uptime = 0;
        public string vUI = "";
        public string ModbusAssignedID = "";
        public string vLoadbank_K64 = "";
        public string vLoadbank_RT1024 = "";
        public string vGateway_RT1024 = "";

        public ServerInfo()
        {
            Populate(DateTime.Now);
        }
        public void Populate(DateTime dtNow)
        {
            // Milliseconds since TheHTTPServer.dtEPOCH, truncated to a whole number by the ulong
            // cast.
            ulong Now = (ulong)dtNow.Subtract(TheHTTPServer.dtEPOCH).TotalMilliseconds;

            TimeZone tz = TimeZone.CurrentTimeZone;
            // The offset is taken for dtNow itself, so daylight saving at that moment is counted;
            // a zone five hours behind UTC gives a TZOffset of -18000.
            TimeSpan utcOffset = tz.GetUtcOffset(dtNow);

            DateTime buildT = Program.LinkerTimeStamp;
            // The "o" format gives the round-trip ISO 8601 form, including fractional seconds.
            BuildCode = buildT.ToString("o");

            DataTimestampHuman = dtNow.ToString("yyyy-MM-dd HH:mm:ss");
            DataTimestamp = Now;
            TZOffset = (int)utcOffset.TotalSeconds;
            // Whole seconds since Program.StartupTime: a start at 10:00:00 and a dtNow of
            // 10:01:30.9 give 90.
            Uptime = (uint)(dtNow - Program.StartupTime).TotalSeconds;
            vUI = Program.vUI.ToString();
            // TrimEnd removes trailing whitespace from the assigned ID.
            ModbusAssignedID = SettingsHandler.ModbusServer.User_AssignedID.TrimEnd();
            vLoadbank_K64 = Program.vLoadbank_K64.ToString();
            vLoadbank_RT1024 = Program.vLoadbank_RT1024.ToString();
            vGateway_RT1024 = Program.vGateway_RT1024.ToString();
        }

        public void AppendJSON(StringBuilder sbJSON)
        {
            sbJSON.AppendLine("{");
            sbJSON.AppendFormat("\"BuildCode\":\"{0}\"", BuildCode).AppendLine();
            sbJSON.AppendFormat(",\"DataTimestampHuman\":\"{0}\"", DataTimestampHuman).AppendLine();
            sbJSON.AppendFormat(",\"DataTimestamp\":{0}", DataTimestamp).AppendLine();
            sbJSON.AppendFormat(",\"TZOffset\":{0}", TZOffset).AppendLine();
            sbJSON.AppendFormat(",\"Uptime\":{0}", Uptime).AppendLine();
            sbJSON.AppendFormat(",\"vUI\":\"{0}\"", vUI).AppendLine();
            sbJSON.AppendFormat(",\"ModbusAssignedID\":\"{0}\"", ModbusAssignedID).AppendLine();
            sbJSON.AppendFormat(",\"vLoadbank_K64\":\"{0}\"", vLoadbank_K64).AppendLine();
            sbJSON.AppendFormat(",\"vLoadbank_RT1024\":\"{0}\"", vLoadbank_RT1024).AppendLine();
            sbJSON.AppendFormat(",\"vGateway_RT1024\":\"{0}\"", vGateway_RT1024).AppendLine();
            sbJSON.AppendLine("}");

        }

    }
}
