using System;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Bits of a load bank's IO word, as it reports it in its payload and as SetIOState sends it.
    /// Below the load steps sit exactly four values, and the sixteen steps follow one bit each, so
    /// step i of a tap is the value at position i + 4 of Enum.GetValues (Nodes.Groups.GroupObject.cs) and the bit
    /// 2^(i + 4) (UITheme.cs). Names that stand for the same output share its value above the
    /// steps, where repeats in Enum.GetValues shift no step.
    /// </summary>
    [Flags]
    public enum SoftIOBitMask : uint
    {
        BlowersOn = 0x00000001,
        KillLoad = 0x00000002,
        ResumeLoad = 0x00000004,
        OutputDisconnected = 0x00000008,

        Switch1 = 0x00000010,
        Switch2 = 0x00000020,
        Switch3 = 0x00000040,
        Switch4 = 0x00000080,
        Switch5 = 0x00000100,
        Switch6 = 0x00000200,
        Switch7 = 0x00000400,
        Switch8 = 0x00000800,
        Switch9 = 0x00001000,
        Switch10 = 0x00002000,
        Switch11 = 0x00004000,
        Switch12 = 0x00008000,
        Switch13 = 0x00010000,
        Switch14 = 0x00020000,
        Switch15 = 0x00040000,
        Switch16 = 0x00080000,

        /// <summary>The output wired to the alarm, in the step that would follow the sixteenth.</summary>
        ALARM_SWITCH = 0x00100000,

        /// <summary>The PC holds the unit; the three-phase jig calls it OUT5, the group turn-down SoftIO0.</summary>
        SystemInControl = 0x00200000,
        SoftIO0 = SystemInControl,
        OUT5 = SystemInControl,

        /// <summary>The 240 V tap is selected: the jig's OUT2, SoftIO1, and the hardware tap bit.</summary>
        VoltMode = 0x00400000,
        SoftIO1 = VoltMode,
        OUT2 = VoltMode,
        TapBitMask = VoltMode,

        CallFor3PhaseTest = 0x00800000,
        Control3Phase = 0x01000000,

        // Reported by the unit.
        RemoteMode = 0x02000000,
        Fans = 0x04000000,
        MasterPower = 0x08000000,

        allValues = 0xFFFFFFFF,
    }

    /// <summary>
    /// Bits of a load bank's alarm word; UITheme.cs tests all 32 one by one.
    /// </summary>
    [Flags]
    public enum SoftAlarmBitMask : uint
    {
        Temperature = 0x00000001,
    }

    /// <summary>
    /// Why a requested load could not be applied as asked (SwitchTextFlagStuff.cs).
    /// </summary>
    [Flags]
    public enum SwitchResultFlags : uint
    {
        Disconnected = 0x01,
        NeedRemoteMode = 0x02,
        NeedBlowers = 0x04,
        GroupMaxViolation = 0x08,
        NoTapSetting = 0x10,
        TapOverVoltageDetected = 0x20,
        GroupTapMismatch = 0x40,
    }

    public static class BitMaskExtensions
    {
        /// <summary>
        /// True if any bit of the mask is set, so IsSet(allValues) asks whether any bit is set.
        /// </summary>
        public static bool IsSet(this uint val, SoftIOBitMask bm)
        {
            return (val & (uint)bm) != 0;
        }

        public static bool IsSet(this uint val, SoftAlarmBitMask bm)
        {
            return (val & (uint)bm) != 0;
        }

        /// <summary>
        /// Returns val with every bit of the mask set (BitIsAOne) or cleared; the other bits stay.
        /// </summary>
        public static uint SetBitState(this uint val, SoftIOBitMask bm, bool BitIsAOne)
        {
            return BitIsAOne ? (val | (uint)bm) : (val & ~(uint)bm);
        }
    }
}
