using System;

namespace LoadBankUI.SubForms
{
    public static class Extensions_frmLoadbanks
    {
        /// <summary>A nice compact way to test for bitmask flag</summary>
        public static bool IsSet(this UInt32 val, NorvoRo.Loadbank.SwitchResultFlags bm) => ((val & (UInt32)bm) != 0);
        /// <summary>A nice compact way to set a single bit value</summary>
        public static UInt32 SetBitState(this UInt32 val, NorvoRo.Loadbank.SwitchResultFlags bm, bool BitIsAOne)
        {
            UInt32 retVal = val;
            var bitmask = (UInt32)bm;
            var merged = retVal | bitmask;
            if (!BitIsAOne)
            {
                merged = merged ^ bitmask;
            }
            retVal = merged;
            return retVal;
        }
    }
}
