namespace NorvoRo.Loadbank.HardwareConfigs
{
    /// <summary>A model without load switches: an unknown model number, a fan unit, dim cabinet or drive speed controller.</summary>
    public class NoSwitchesConfig : aHardwareConfig
    {
        public NoSwitchesConfig(SupportedHWConfigs hw)
            : base(hw, new JustNameStorage(GetModelNameFromSupportedHWConfigs(hw)), ValueComesFrom.None, ValueComesFrom.None, null)
        {
        }
    }
}
