/*
 * Holds one group log entry: a 4-byte encoded timestamp, a one-byte entry type, and a payload
 * chosen by that type. A RegularGroup entry carries sixteen values, two uints and fourteen reals,
 * kept as doubles in memory but written as 4-byte singles; a LogInterval entry carries only the
 * interval in milliseconds, and other types carry nothing after the type byte. FromObjects fills a
 * record from a GroupObject, ToBytes writes the layout and TryParse reads the same layout back.
 */
using System;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using System.Collections.Generic;
using static LoadBankUI.Nodes.Groups;

namespace LoadBankUI.Trending
{
    public class GroupRecord : BaseLoadbankStruct //:  EVLOG (Not quite)
    {
        /// <summary>
        /// 4 timestamp bytes + 1 type byte + 16 four-byte values = 69, the length of a RegularGroup
        /// entry. LogInterval entries are 9 bytes and other types 5.
        /// </summary>
        public const uint RecordSize = 69;
        public uint uiEntryDate = 0;
        public EntryTypeEnum EntryType = EntryTypeEnum.Empty;
        public DateTime EntryDate
        {
            get
            {
                return ByteManip.ConvertToNET(uiEntryDate, 0);
            }
            set
            {
                // Only the first element of the array returned by ConvertFromNET is kept as the
                // stored timestamp.
                uiEntryDate = ByteManip.ConvertFromNET(value)[0];
            }
        }

        //Regular group readings (64 bytes)
        public uint ActiveUnits = 0;
        public double VoltMode = 0;
        public double TapPositionFrequency = 0;
        public double RatedVoltage = default(double);
        /// <summary>
        /// NaN rather than zero marks MaxKW, MaxKVAR and DesignMaxKW as unset, and Clear restores
        /// NaN for all three.
        /// </summary>
        public double MaxKW = Double.NaN;
        public double MaxKVAR = Double.NaN;
        public double OffsetKW = default(double);
        public double OffsetKVAR = default(double);
        public double DesignMaxKW = Double.NaN;

        public double AppliedKW = default(double);
        public double MeasuredKW = default(double);
        public double AppliedKVAR = default(double);
        public double MeasuredKVAR = default(double);
        public uint UseSinglePhaseMode = default(uint);
        public double AppliedAmpsComputed = default(double);
        public double MeasuredAmpsComputed = default(double);

        /// <summary>
        /// Resets every field except EntryType, which keeps its previous value.
        /// </summary>
        public void Clear()
        {
            GroupRecord obj = this;
            obj.uiEntryDate = 0;
            obj.ActiveUnits = 0;
            obj.VoltMode = 0;
            obj.TapPositionFrequency = 0;
            obj.RatedVoltage = 0;
            obj.MaxKW = Double.NaN;
            obj.MaxKVAR = Double.NaN;
            obj.OffsetKW = 0;
            obj.OffsetKVAR = 0;
            obj.DesignMaxKW = Double.NaN;

            obj.AppliedKW = 0;
            obj.MeasuredKW = 0;
            obj.AppliedKVAR = 0;
            obj.MeasuredKVAR = 0;
            obj.UseSinglePhaseMode = 0;
            obj.AppliedAmpsComputed = 0;
            obj.MeasuredAmpsComputed = 0;
            obj.LogIntervalMS = 2000;
        }

        //4 Byte uint: LogIntervalMS,
        public uint LogIntervalMS = 2000;

        /// <summary>
        /// *OBSOLETE*
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIDX"></param>
        /// <returns></returns>
        public int TryParse(byte[] data, int startIDX)
        {
            // Only the 5-byte header length is checked up front; payload reads beyond the array
            // end throw from BitConverter.
            int min = 5;
            int tr = startIDX;

            GroupRecord obj = this;
            // Clearing first means a rejected buffer leaves a blank record with NaN maxima rather
            // than stale readings.
            obj.Clear();

            if (data.Length >= startIDX + min)
            {
                // BitConverter uses the machine's byte order, matching what ToBytes writes on the
                // same machine.
                obj.uiEntryDate = BitConverter.ToUInt32(data, tr);
                tr += 4;

                // The cast accepts any byte value; an unrecognized type reads no payload.
                obj.EntryType = (EntryTypeEnum)data[tr];
                tr += 1;

                if (obj.EntryType == EntryTypeEnum.RegularGroup)
                {
                    obj.ActiveUnits = BitConverter.ToUInt32(data, tr);
                    tr += 4;

                    // Each stored single is widened to double, so the in-memory value is exactly
                    // what was written.
                    obj.VoltMode = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.TapPositionFrequency = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.RatedVoltage = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.MaxKW = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.MaxKVAR = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.OffsetKW = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.OffsetKVAR = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.DesignMaxKW = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.AppliedKW = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.MeasuredKW = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.AppliedKVAR = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.MeasuredKVAR = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.UseSinglePhaseMode = BitConverter.ToUInt32(data, tr);
                    tr += 4;

                    obj.AppliedAmpsComputed = BitConverter.ToSingle(data, tr);
                    tr += 4;

                    obj.MeasuredAmpsComputed = BitConverter.ToSingle(data, tr);
                    tr += 4;

                }
                else if (obj.EntryType == EntryTypeEnum.LogInterval)
                {
                    obj.LogIntervalMS = BitConverter.ToUInt32(data, tr);
                    tr += 4;
                }
            }

            // Returns bytes consumed: 69 for RegularGroup, 9 for LogInterval, 5 for any other
            // type, and 0 when fewer than 5 bytes remain.
            return tr - startIDX;
        }

        /// <summary>
        /// A null obj makes the call do nothing. Otherwise theGO must be non-null, and the entry
        /// type is always set to RegularGroup.
        /// </summary>
        public static void FromObjects(GroupRecord obj, DateTime dtEntry, uint ActiveUnits, GroupObject theGO, uint WhatVersion = 1)
        {
            if (obj != null)
            {
                obj.Clear();
                obj.EntryDate = dtEntry;
                obj.EntryType = EntryTypeEnum.RegularGroup;
                obj.ActiveUnits = ActiveUnits;
                obj.VoltMode = theGO.VoltMode;
                obj.TapPositionFrequency = theGO.TapPositionFrequency;
                obj.RatedVoltage = theGO.RatedVoltage;
                obj.MaxKW = theGO.MaxKW;
                obj.MaxKVAR = theGO.MaxKVAR;
                obj.OffsetKW = theGO.OffsetKW;
                obj.OffsetKVAR = theGO.OffsetKVAR;
                obj.DesignMaxKW = theGO.DesignMaxKW;

                obj.AppliedKW = theGO.AppliedKW;
                obj.MeasuredKW = theGO.MeasuredKW;
                obj.AppliedKVAR = theGO.AppliedKVAR;
                obj.MeasuredKVAR = theGO.MeasuredKVAR;
                // The boolean is stored as 1 or 0 to fit the 4-byte uint slot.
                obj.UseSinglePhaseMode = (theGO.UseSinglePhaseMode ? (uint)1 : (uint)0);
                obj.AppliedAmpsComputed = theGO.AppliedAmpsComputed;
                obj.MeasuredAmpsComputed = theGO.MeasuredAmpsComputed;
            }
        }
        /// <summary>
        /// Doubles are narrowed to Single, so precision beyond a float is lost. For example, 0.1
        /// reads back as 0.100000001490116 after a TryParse round trip.
        /// </summary>
        public byte[] ToBytes(uint FileVersion)
        {
            List<byte> tr = new List<byte>();

            GroupRecord obj = this;

            tr.AddRange(BitConverter.GetBytes(obj.uiEntryDate));

            tr.Add((byte)obj.EntryType);

            // Types other than RegularGroup and LogInterval yield only the 5 header bytes.
            switch (obj.EntryType)
            {
                case EntryTypeEnum.RegularGroup:
                    tr.AddRange(BitConverter.GetBytes(obj.ActiveUnits));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.VoltMode));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.TapPositionFrequency));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.RatedVoltage));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.MaxKW));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.MaxKVAR));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.OffsetKW));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.OffsetKVAR));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.DesignMaxKW));

                    tr.AddRange(BitConverter.GetBytes((Single)obj.AppliedKW));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.MeasuredKW));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.AppliedKVAR));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.MeasuredKVAR));
                    tr.AddRange(BitConverter.GetBytes(obj.UseSinglePhaseMode));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.AppliedAmpsComputed));
                    tr.AddRange(BitConverter.GetBytes((Single)obj.MeasuredAmpsComputed));
                    break;
                case EntryTypeEnum.LogInterval:
                    tr.AddRange(BitConverter.GetBytes(obj.LogIntervalMS));
                    break;
            }

            return tr.ToArray();
        }

        public override string ToString()
        {
            return String.Format("{0} [{1}] ", EntryDate, EntryType);
        }

        /// <summary>
        /// Produces a record that ToBytes writes as 9 bytes: timestamp, type byte and the 4-byte
        /// interval.
        /// </summary>
        public static GroupRecord CreateLogInterval(DateTime dt, uint LogIntervalMS)
        {
            GroupRecord tr = new GroupRecord()
            {
                EntryDate = dt,
                EntryType = EntryTypeEnum.LogInterval,
                LogIntervalMS = LogIntervalMS
            };

            return tr;
        }
    }
}
