using System.Collections.Generic;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// A group's remote temperature watch: the over-temperature limit, its band, how long a
    /// silent probe is trusted and which probes count (Nodes.Groups keeps it per group and hands
    /// it to the group's units).
    /// </summary>
    public class TemperatureSetup
    {
        public ValidParseEnum ValidParse { get; set; }
        public float OverTempDegreesF { get; set; }
        public float TemperatureBand { get; set; }
        public int MillisecondsBeforeProbeNoTalkTimeout { get; set; }
        public List<uint> aryProbeIDs { get; } = new List<uint>();
    }
}
