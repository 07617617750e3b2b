namespace NorvoRo.Loadbank.HardwareConfigs
{
    /// <summary>The single-tap DPS model: its unit stores 16 switch values for its one tap.</summary>
    public class DPSPatternSingleTapConfig : aHardwareConfig
    {
        /// <summary>Tap A switches the config dialog lets the user set: all 16 of the layout.</summary>
        public const int ModelUnLockedSwitchesA = 16;

        public DPSPatternSingleTapConfig(ArbitraryStorage stored)
            : base(SupportedHWConfigs.Model15_DPS_Single_Tap, TapAndNameStorage.Create_SingleKWTapAndNameStorage(GetModelNameFromSupportedHWConfigs(SupportedHWConfigs.Model15_DPS_Single_Tap), SupportedHWConfigs.Model15_DPS_Single_Tap,
                  480, Frequencies.AC60, new double[ModelUnLockedSwitchesA]), ValueComesFrom.Arbitrary, ValueComesFrom.None, stored)
        {
        }
    }
}
