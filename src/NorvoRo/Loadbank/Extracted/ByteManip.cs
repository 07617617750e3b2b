using System;
using System.Linq;
using System.Text;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Conversions between the byte layouts units and log files use and .NET values.
    /// </summary>
    public static class ByteManip
    {
        /// <summary>
        /// Time zero of the seconds a unit and the trend logs count. The clock time is kept as it
        /// stands, with no time zone applied, so a date converted and back reads the same.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Seconds and nanoseconds since 1970-01-01 to a DateTime, to the 100 ns tick.
        /// </summary>
        public static DateTime ConvertToNET(uint seconds, uint nanoseconds = 0)
        {
            return Epoch.AddTicks(seconds * TimeSpan.TicksPerSecond + nanoseconds / 100);
        }

        /// <summary>
        /// A DateTime to { seconds, nanoseconds } since 1970-01-01; [0] is what the records store.
        /// </summary>
        public static uint[] ConvertFromNET(DateTime dt)
        {
            long ticks = dt.Ticks - Epoch.Ticks;
            return new uint[] { (uint)(ticks / TimeSpan.TicksPerSecond), (uint)(ticks % TimeSpan.TicksPerSecond * 100) };
        }

        /// <summary>
        /// The ASCII text of data[index .. index + length), cut at the first NUL.
        /// </summary>
        public static string ByteArrayToChoppedString(byte[] data, int index, int length)
        {
            string s = Encoding.ASCII.GetString(data, index, length);
            int nul = s.IndexOf('\0');
            return nul < 0 ? s : s.Substring(0, nul);
        }

        /// <summary>
        /// ASCII bytes of s in exactly size bytes: cut when longer, NUL padded when shorter. With
        /// bNullTerminate the last byte is always NUL, as a device's C string field needs.
        /// </summary>
        public static byte[] StringToFixedSizeByteArray(string s, int size, bool bNullTerminate = false)
        {
            byte[] ret = new byte[size];
            byte[] text = Encoding.ASCII.GetBytes(s ?? "");
            Array.Copy(text, ret, Math.Min(text.Length, bNullTerminate ? size - 1 : size));
            return ret;
        }

        /// <summary>
        /// "00:1A:2B:3C:4D:5E" or "001A2B3C4D5E" to its bytes; characters that are not hex digits
        /// (separators) are skipped.
        /// </summary>
        public static byte[] HEXStringToByteArray(string hex)
        {
            string digits = new string((hex ?? "").Where(Uri.IsHexDigit).ToArray());
            byte[] ret = new byte[digits.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
            }
            return ret;
        }
    }
}
