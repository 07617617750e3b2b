namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// A recorder's answer to a capture request: its status (0 = done), the event it logged the
    /// capture under and that event's time stamp (seconds, as ByteManip.ConvertToNET takes them).
    /// </summary>
    public struct WaveformResultType
    {
        public uint Retstat;
        public uint EventID;
        public uint TimeStamp;
    }
}
