using System;

namespace NorvoRo.Loadbank
{
    public static class Frequencies
    {
        public const double AC60 = 60.0;
    }

    /// <summary>
    /// Values as text with an SI prefix and their unit, e.g. 12500 W as "12.5 kW".
    /// </summary>
    public static class UNITS
    {
        private static readonly string[] Prefixes = { "p", "n", "µ", "m", "", "k", "M", "G", "T" };
        private const int NoPrefix = 4;

        /// <summary>
        /// value, given in 1000^digits of unitLabel (0: the unit itself, 1: kilo, ...), with the
        /// prefix that leaves 1 to 999 before it and at most decimals decimals; useDemarcation puts
        /// a space between the number and the unit. 0 and NaN take no prefix.
        /// </summary>
        public static string DoubleToSIUnit(double value, int digits = 0, string unitLabel = "", int decimals = 2, bool useDemarcation = false)
        {
            int prefix = NoPrefix;
            if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
            {
                prefix += digits;
                while (Math.Abs(value) >= 1000 && prefix < Prefixes.Length - 1) { value /= 1000; prefix++; }
                while (Math.Abs(value) < 1 && prefix > 0) { value *= 1000; prefix--; }
            }
            string number = value.ToString("0." + new string('#', decimals));
            return number + (useDemarcation ? " " : "") + Prefixes[prefix] + unitLabel;
        }

        /// <summary>
        /// A tap's voltage and frequency, e.g. "480V@60Hz", or "125V DC" at frequency 0.
        /// </summary>
        public static string TapToString(double volts, double frequency)
        {
            return DoubleToSIUnit(volts, 0, "V", 0) + ((frequency == 0) ? " DC" : "@" + DoubleToSIUnit(frequency, 0, "Hz", 0));
        }

        /// <summary>
        /// e.g. "[52.2 kVA] => 50 kW / 15 kVAR".
        /// </summary>
        public static string PowerTriangleToString(PowerTriangle pt)
        {
            return string.Format("[{0}] => {1} / {2}",
                DoubleToSIUnit(pt.VA, 0, "VA", 2, true),
                DoubleToSIUnit(pt.W, 0, "W", 2, true),
                DoubleToSIUnit(pt.VAR, 0, "VAR", 2, true));
        }
    }
}
