using System;
using System.Net;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// The last beacon heard from one temperature probe: its ID, the address it came from, the
    /// temperature it reported (°F) and when it was heard.
    /// </summary>
    public class THBeacon
    {
        public uint ProbeID { get; set; }
        public IPAddress IP { get; set; }
        public double Temperature { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
