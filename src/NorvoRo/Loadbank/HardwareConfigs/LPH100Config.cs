namespace NorvoRo.Loadbank.HardwareConfigs
{
    /// <summary>
    /// The LPH100's defaults, which Nodes.Groups counts beside the connected units. The code gives
    /// neither its model number nor its switches, so it stands as an unconfigured unit without
    /// switches.
    /// </summary>
    public class LPH100Config : NoSwitchesConfig
    {
        public LPH100Config() : base(SupportedHWConfigs.Unknown_0)
        {
            Name = "LPH100";
        }
    }
}
