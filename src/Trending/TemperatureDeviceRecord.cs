/*
 * Holds one temperature log entry with the same 4-byte timestamp and one-byte type header as
 * GroupRecord. ToBytes appends the interval for LogInterval entries (9 bytes), or the probe ID and
 * reading for RegularReading entries (13 bytes), and nothing for other types.
 */
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;

namespace LoadBankUI.Trending
{
    public class TemperatureDeviceRecord : BaseLoadbankStruct
    {
        public uint uiEntryDate = 0;
        public byte EntryType = 0;
        public uint LogIntervalMS = 2000;
        public uint ProbeID = 0;
        /// <summary>
        /// NaN marks a record with no reading, and Clear restores it.
        /// </summary>
        public float TemperatureValueF = Single.NaN;

        public DateTime EntryDate
        {
            get
            {
                return ByteManip.ConvertToNET(uiEntryDate, 0);
            }

            set
            {
                uiEntryDate = ByteManip.ConvertFromNET(value)[0];
            }
        }

        /// <summary>
        /// Unlike GroupRecord.Clear, this also resets the entry type to 0.
        /// </summary>
        public void Clear()
        {
            TemperatureDeviceRecord obj = this;
            obj.uiEntryDate = 0;
            obj.EntryType = 0;
            obj.LogIntervalMS = 2000;
            ProbeID = 0;
            TemperatureValueF = Single.NaN;
        }
        public byte[] ToBytes()
        {
            List<byte> tr = new List<byte>();
            tr.AddRange(BitConverter.GetBytes(uiEntryDate));
            tr.Add(EntryType);
            if (EntryType == (byte)EntryTypeEnum.LogInterval)
            {
                tr.AddRange(BitConverter.GetBytes(LogIntervalMS));
            }
            else if (EntryType == (byte)EntryTypeEnum.RegularReading)
            {
                tr.AddRange(BitConverter.GetBytes(ProbeID));
                tr.AddRange(BitConverter.GetBytes(TemperatureValueF));
            }
            return tr.ToArray();
        }

        public override string ToString()
        {
            // Casting the stored byte lets ToString print the enum name, or the bare number for
            // undefined values.
            return String.Format("{0} [{1}] ", EntryDate, (EntryTypeEnum)EntryType);
        }
    }
}
