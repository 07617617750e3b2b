namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Whether a structure was read whole. NONE (0) is "not parsed" (FindDevices.cs tests against
    /// 0); every other name the callers use means the one parsed state.
    /// </summary>
    public enum ValidParseEnum
    {
        NONE = 0,
        Full = 1,
        FullParse = Full,
        Valid = Full,
        VALID = Full,
        Good = Full,
        Parsed = Full,
        ParsedHaveFullModel = Full,
        Yes = Full,
    }

    /// <summary>
    /// The board generation a unit reports (LoadbankModelData._BoardGeneration).
    /// </summary>
    public enum BoardRevision : uint
    {
        lbModel32 = 0,
        lbModel17 = 1,
        lbRevTwo_1024 = 2,
        lbRevThree_1024 = 3,
        lbRxEmuU08050912_Ver111 = 4,
    }

    /// <summary>
    /// Where a hardware config takes a value from. The tap sources that let the tap kept by the
    /// program win over the reported one share one value, as do the switch-value sources kept in
    /// the unit's arbitrary storage and edited on the UI.
    /// </summary>
    public enum ValueComesFrom
    {
        None = 0,
        /// <summary>Tap read from the payload's IO (SoftIOBitMask.TapBitMask).</summary>
        HardWarePayload = 1,
        /// <summary>Tap chosen on the UI and kept by the program (and the unit's NVRAM).</summary>
        UISaved = 2,
        NVRAM = UISaved,
        UCCA = UISaved,
        HasUICTrl = UISaved,
        /// <summary>Switch values typed on the UI and kept in the unit's arbitrary storage: a generic
        /// unit, whose configs differ by those values (Nodes.CxsAndPollerTable.cs compares them so).</summary>
        Arbitrary = 3,
        LastArbitraryStorage = Arbitrary,
        UserUI = Arbitrary,
        GenericUnit = Arbitrary,
    }

    /// <summary>
    /// The type byte that follows the 4-byte date of every trend log record.
    /// </summary>
    public enum EntryTypeEnum : byte
    {
        Empty = 0,
        LBHeaderEntry = 1,
        RegularLoadbank = 2,
        LogInterval = 3,
        GroupHeaderEntry = 4,
        RegularGroup = 5,
        RegularReading = 6,
    }

    public enum LoadbankEventType
    {
        UpdatedLBData,
        CloseConnection,
        ReEnumerateStrategy,
    }

    /// <summary>
    /// The IO word that sets the ohm meter unit to a line pair (ColdTest.cs sends (uint)position);
    /// each pair is one of its switch outputs.
    /// </summary>
    public enum ThreePhaseTestPosition : uint
    {
        PositionOff = 0,
        PositionAB = (uint)SoftIOBitMask.Switch1,
        PositionBC = (uint)SoftIOBitMask.Switch2,
        PositionCA = (uint)SoftIOBitMask.Switch3,
    }

    /// <summary>
    /// SwellStateType.State of a Cx monitor.
    /// </summary>
    public enum SwellStates
    {
        Empty = 0,
        Recording = 1,
    }
}
