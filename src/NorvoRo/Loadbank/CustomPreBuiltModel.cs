using System.Linq;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// A model as the config dialog offers and selects it: the model number, the tap/name block
    /// that goes with it (null for none, IgnoreTheABS for any), the power meter and amp limit.
    /// </summary>
    public class CustomPreBuiltModel
    {
        public CustomPreBuiltModel(SupportedHWConfigs model, TapAndNameStorage abs, PowerMeterTypeEnum powerMeter = PowerMeterTypeEnum.NoPowerMeter_0, ushort ampLimit = 0)
        {
            Model = model;
            ABS = abs;
            PowerMeter = powerMeter;
            AmpLimit = ampLimit;
        }

        public SupportedHWConfigs Model { get; }
        public TapAndNameStorage ABS { get; }
        public PowerMeterTypeEnum PowerMeter { get; }
        public uint AmpLimit { get; set; }

        /// <summary>
        /// Same model and the same block (an IgnoreTheABS on either side matches any), and, when
        /// asked, the same meter and amp limit. A null side matches nothing.
        /// </summary>
        public static bool TestMatch(CustomPreBuiltModel a, CustomPreBuiltModel b, bool checkPowerMeter, bool checkMaxCurrentAmps)
        {
            if (a == null || b == null || a.Model != b.Model)
            {
                return false;
            }
            bool sameABS = a.ABS is IgnoreTheABS || b.ABS is IgnoreTheABS
                || (a.ABS == null ? b.ABS == null : b.ABS != null && a.ABS.ToBytes().SequenceEqual(b.ABS.ToBytes()));
            return sameABS
                && (!checkPowerMeter || a.PowerMeter == b.PowerMeter)
                && (!checkMaxCurrentAmps || a.AmpLimit == b.AmpLimit);
        }
    }
}
