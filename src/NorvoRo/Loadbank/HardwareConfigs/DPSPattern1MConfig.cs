namespace NorvoRo.Loadbank.HardwareConfigs
{
    /// <summary>The two-tap DPS pattern model: its unit stores 8 switch values per tap; the IO word tells the tap.</summary>
    public class DPSPattern1MConfig : aHardwareConfig
    {
        /// <summary>Tap A switches the config dialog lets the user set: all 8 of the layout.</summary>
        public const int ModelUnLockedSwitchesA = 8;

        public DPSPattern1MConfig(ArbitraryStorage stored)
            : base(SupportedHWConfigs.DPSPattern1Mv2, TapAndNameStorage.Create_DoubleKWTapAndNameStorage(GetModelNameFromSupportedHWConfigs(SupportedHWConfigs.DPSPattern1Mv2), SupportedHWConfigs.DPSPattern1Mv2,
                  480, Frequencies.AC60, new double[ModelUnLockedSwitchesA], 240, Frequencies.AC60, new double[ModelUnLockedSwitchesA]), ValueComesFrom.Arbitrary, ValueComesFrom.HardWarePayload, stored)
        {
        }
    }
}
