namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Model numbers, as a unit reports them (LoadbankModelData.iModel) and is configured with
    /// (LoadbankConfig.Model). A number in a name is the model number (Nodes.cs tests 10001 and
    /// 10002); -1 stands for no model (the dialog's empty pick, a Sigma unit).
    /// </summary>
    public enum SupportedHWConfigs
    {
        Invalid = -1,
        Unknown_Invalid = Invalid,
        Unknown_0 = 0,
        Model1_2tap_105_2 = 1,
        Model2_2tap_105_2 = 2,
        Model12_2tap_106_2 = 12,
        Model15_DPS_Single_Tap = 15,
        Model17_2tap_24_2 = 17,
        Model21_2tap_24_1 = 21,
        // The code gives no number for these three: placeholders.
        DPSPattern1Mv2 = 100,
        LC_LiquidCooled = 101,
        AFC_Pro1 = 102,
        SVG_FanUnit_10000 = 10000,
        SVG_DimCabinet_10001 = 10001,
        DriveSpeedController_10002 = 10002,
    }

    /// <summary>
    /// The layout of a stored tap/name block (byte 4 of the block). Each layout has two names: the
    /// dialog builds a block under its "_TapPositionAndNameStorage" name (CreateStorageFromUI) and
    /// shows it under its layout name (FillInFromTapNameAndStorage), single-tap beside single-tap.
    /// The _U24 layouts store each switch value in 3 bytes instead of 2; the kVAR ones store VAR.
    /// </summary>
    public enum ArbitraryStorageTypeEnum : byte
    {
        NoVoltage_SingleTap = 1,
        SingleKW_TapPositionAndNameStorage = NoVoltage_SingleTap,
        VoltageAndFreq_DualTaps = 2,
        DoubleKW_TapPositionAndNameStorage = VoltageAndFreq_DualTaps,
        VoltageFreqAndType_DualTaps = 3,
        Resolution_DoubleKW_TapPositionAndNameStorage = VoltageFreqAndType_DualTaps,
        DPSPattern_SingleWithFreq = 4,
        SingleWKW_TapPositionAndNameStorage = DPSPattern_SingleWithFreq,
        DPSPattern_SingleWithFreq_U24 = 5,
        SingleWKVAR_TapPositionAndNameStorage = DPSPattern_SingleWithFreq_U24,
        DPSPattern_Seperate = 6,
        DoubleWKW_TapPositionAndNameStorage = DPSPattern_Seperate,
        DPSPattern_Seperate_U24 = 7,
        DoubleWKVAR_TapPositionAndNameStorage = DPSPattern_Seperate_U24,
        VoltageAndFreq_DualTaps_U24 = 8,
        ResolutionW_DoubleKW_TapPositionAndNameStorage = VoltageAndFreq_DualTaps_U24,
    }

    /// <summary>
    /// How a block's switch values are scaled: NonRes in tenths of a kW (the dialog caps a switch
    /// at 65535 / 10 kW), Res in the finest whole watts that hold the largest switch.
    /// </summary>
    public enum ValueStorageFormatEnum
    {
        NonRes_W_Fmt = 0,
        Res_W_Fmt = 1,
    }

    /// <summary>The power meter a unit reads (LoadbankConfig.MeterChoice).</summary>
    public enum PowerMeterTypeEnum
    {
        NoPowerMeter_0 = 0,
    }

    /// <summary>Baud rate of a unit's serial port A (LoadbankConfig.UARTBaud); 0 is the default.</summary>
    public enum UARTBaudRateEnum
    {
        Baud9600 = 0,
        Baud19200 = 1,
        Baud38400 = 2,
        Baud57600 = 3,
        Baud115200 = 4,
    }

    /// <summary>Stop bits of a unit's serial port A (LoadbankConfig.UARTStopBits); 0 is the default.</summary>
    public enum UARTStopBitsEnum
    {
        One = 0,
        Two = 1,
    }

    /// <summary>What a sensor slot measures (LoadbankSensorConfigItem.pertype); None is an empty slot.</summary>
    public enum SupportedSensorType
    {
        None = 0,
        Temperature = 1,
    }
}
