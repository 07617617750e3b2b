using System;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// Holds one process-wide set of switch-result flags; every caller shares the same static
    /// value, so a ClearFlags from one place wipes flags set by another.
    /// </summary>
    public static class SwitchTextFlagStuff
    {
        static uint Flags_SwitchResult = 0;

        ///<summary>Change the state of a flag inside of Flags_SwitchResult.</summary>
        /// <param name="srf">enumerated flag you want to change</param>
        /// <param name="FlagState">state to set the flag to; True = Set, False = Clear</param>
        public static void SetFlagState(SwitchResultFlags srf, Boolean FlagState)
        {
            Flags_SwitchResult = Flags_SwitchResult.SetBitState(srf, FlagState);
        }

        ///<summary>Clear Flags_SwitchResult of all flags; back to zero.</summary>
        public static void ClearFlags() { Flags_SwitchResult = 0; }

        ///<summary>get back the string result of all the flags inside Flags_SwitchResult.</summary>
        public static String FlagToString() { return swFlagsToString(Flags_SwitchResult); }

        ///<summary>Take a UInt32 value and return all the flags that are SET as a string.</summary>
        /// <param name="swFlags">UInt32 value that contains 0 or more Flags.  If you have one you want to look into.</param>
        public static String swFlagsToString(UInt32 swFlags)
        {
            String rv = "";
            // Disconnected takes over the whole text: when it is set, none of the other flags are
            // reported.
            if (swFlags.IsSet(SwitchResultFlags.Disconnected)) { rv += "Unit is Disconnected"; }
            else
            {
                // Local mode hides the blowers flag, so at most one of the two appears; the other
                // checks each add their own bracketed text independently.
                if (swFlags.IsSet(SwitchResultFlags.NeedRemoteMode)) { rv += "[In Local Mode] "; }
                else if (swFlags.IsSet(SwitchResultFlags.NeedBlowers)) { rv += "[Need Blowers] "; }
                if (swFlags.IsSet(SwitchResultFlags.GroupMaxViolation)) { rv += "[Group Max Violation] "; }
                if (swFlags.IsSet(SwitchResultFlags.NoTapSetting)) { rv += "[No Tap Selected] "; }
                if (swFlags.IsSet(SwitchResultFlags.TapOverVoltageDetected)) { rv += "[Voltage Too High For Tap (>9%)] "; }
                if (swFlags.IsSet(SwitchResultFlags.GroupTapMismatch)) { rv += "[Group Tap Mismatch] "; }
            }
            // Returns an empty string when no reported flag is set; each bracketed entry keeps a
            // trailing space.
            return rv;
        }

        /// <summary> nearly 'in-place' bit set routine...may be problems with the in-place assignment.</summary> 
        /// <param name='val'>value that holds the bit masks we are interested in</param>
        /// <param name='bm'>bit mask we are interested in</param>
        /// <param name='BitIsAOne'>mask that tells us whether the result should be a set to a 1 (if true) or 0 (if false)</param>
        public static uint SetBitState(this uint val, SwitchResultFlags bm, bool BitIsAOne)
        {
            uint rv = val;
            uint BitMask = (uint)bm; 
            // Setting the bit first and then toggling it off gives a clear that works whether or
            // not the bit was already set; a plain XOR would set a bit that was clear.
            uint opr = rv | BitMask;

            if (!BitIsAOne) { opr ^= BitMask; }
            rv = opr;
            return rv;
        }

        ///<summary> query value to see if the bitmask is set </summary>
        /// <param name='val'>value that holds the bit masks we are interested in</param>
        /// <param name='bm'>bit mask we are interested in</param>
        public static bool IsSet(this uint val, SwitchResultFlags bm)
        {
            // True if any bit of the mask is set, so a multi-bit mask counts as set when only part
            // of it is.
            return (val & (uint)bm) != 0;
        }
    }

}
