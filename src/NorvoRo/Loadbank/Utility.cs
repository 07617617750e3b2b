using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace NorvoRo.Loadbank
{
    public static class Utility
    {
        private const int IterationMS = 10;

        /// <summary>
        /// Waits delayMS in short steps, pumping the message loop between them so a window on this
        /// thread stays alive. Returns true when the whole delay ran, false when are was set
        /// (the wait cancelled) first.
        /// </summary>
        public static bool ItterativeDelay(AutoResetEvent are, int delayMS)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(delayMS);
            for (TimeSpan left = dtEnd - DateTime.Now; left > TimeSpan.Zero; left = dtEnd - DateTime.Now)
            {
                if (are.WaitOne(Math.Min(IterationMS, (int)Math.Ceiling(left.TotalMilliseconds))))
                {
                    return false;
                }
                Application.DoEvents();
            }
            return true;
        }

        /// <summary>
        /// The link time a PE file (.exe/.dll) carries in its COFF header, as local time;
        /// DateTime.MinValue when the file is not there.
        /// </summary>
        public static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            DateTime dt = DateTime.MinValue;
            if (File.Exists(filePath))
            {
                using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                {
                    // The DOS header keeps the offset of "PE\0\0" at 0x3C; the COFF header
                    // follows it, with TimeDateStamp (seconds since 1970 UTC) 4 bytes in.
                    br.BaseStream.Position = 0x3C;
                    br.BaseStream.Position = br.ReadInt32() + 8;
                    dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(br.ReadUInt32()).ToLocalTime();
                }
            }
            return dt;
        }

        /// <summary>
        /// When this library (NorvoRo.Loadbank, built into the program) was linked.
        /// </summary>
        public static DateTime NorvoRoLoadbankTimestamp
        {
            get { return RetrieveLinkerTimestamp(typeof(Utility).Assembly.Location); }
        }
    }
}
