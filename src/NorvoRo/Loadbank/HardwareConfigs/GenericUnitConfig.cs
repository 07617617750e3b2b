namespace NorvoRo.Loadbank.HardwareConfigs
{
    /// <summary>
    /// A two-tap model whose switch values its unit stores (8 per tap, in tenths of a kW); the
    /// unit's IO word tells which tap is in.
    /// </summary>
    public class GenericUnitConfig : aHardwareConfig
    {
        public GenericUnitConfig(SupportedHWConfigs hw, ArbitraryStorage stored)
            : base(hw, TapAndNameStorage.FromDefinedDoubleTapKWSwitches(GetModelNameFromSupportedHWConfigs(hw), 480, Frequencies.AC60, new double[8], 240, Frequencies.AC60, new double[8], ValueStorageFormatEnum.NonRes_W_Fmt),
                  ValueComesFrom.Arbitrary, ValueComesFrom.HardWarePayload, stored)
        {
        }
    }
}
