/*
 * Defines the binary record types of a trending log, each turning its public fields into bytes
 * with ToBytes and back with TryParse. Each layout begins with a 4-byte date value and a 1-byte
 * entry type. Where TryParse reads data, it returns the number of bytes it consumed, so a caller
 * can walk a buffer by adding that count to the start index. LoadbankRecord values come from
 * parsing or from FromObjects, which snapshots a live connection, and can be written out as bytes,
 * CSV or a summary string. RxAL holds private helpers that build tab-separated text log lines.
 */
using Velterex.SigmaAPI;
using static LoadBankUI.Nodes;
using static LoadBankUI.Nodes.Groups;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LoadBankUI.Trending
{
	/// <summary>
	/// One measurement or log-interval entry; its byte length depends on EntryType (109, 9 or 5
	/// bytes).
	/// </summary>
	public class LoadbankRecord : BaseLoadbankStruct
	{
		#region  Contants / Properties
		/// <summary>
		/// The date (4), the type (1) and 26 four-byte fields: 5 + 26 * 4 = 109.
		/// </summary>
		public const uint RecordSize = 109;
		/// <summary>
		/// The date is held only as the raw uint; each access converts through ByteManip, and the
		/// setter keeps the first element of the array ConvertFromNET returns.
		/// </summary>
		public DateTime EntryDate
		{
			get
			{
				return ByteManip.ConvertToNET(uiEntryDate);
			}
			set
			{
				uiEntryDate = ByteManip.ConvertFromNET(value)[0];
			}
		}
		#endregion

		/// <summary>
		/// Raw 4-byte date value exactly as stored in the file.
		/// </summary>
		public uint uiEntryDate = 0;
		public EntryTypeEnum EntryType = EntryTypeEnum.Empty;
		/// <summary>
		/// The measurement fields are doubles in memory but are written and read as 4-byte floats,
		/// so a round trip keeps only float precision: 0.1 comes back as about 0.100000001.
		/// </summary>
		public double SystemVolts = 0;
		public double SystemFrequency = 0;
		/// <summary>
		/// Stored as 1 or 0; FromObjects sets 1 when the group uses single-phase mode.
		/// </summary>
		public uint UseSinglePhaseMode = 0;
		public double CapacityDerated_SystemVolts = 0;
		public double CapacityDerated_Frequency = 0;
		public double CapacityDerated_KW = 0;
		public double CapacityDerated_KVAR = 0;
		public double CapacityDerated_Amps = 0;
		public double Applied_KW = 0;
		public double Applied_KVAR = 0;
		public double Applied_Amps = 0;
		public double VoltsAB = 0;
		public double VoltsBC = 0;
		public double VoltsCA = 0;
		public double CurrentA = 0;
		public double CurrentB = 0;
		public double CurrentC = 0;
		public double KW = 0;
		public double KVAR = 0;
		public double KVA = 0;
		public double Frequency = 0;
		/// <summary>
		/// IO, Alarms and the extended fields are raw 32-bit bit sets, copied without scaling.
		/// </summary>
		public uint IO = 0;
		public uint Alarms = 0;
		public uint ExtendedOutputs = 0;
		public uint ExtendedInputs = 0;
		public double OnBoardTemp = 0;
		/// <summary>
		/// Serialized only for LogInterval entries; every other entry type keeps this default of
		/// 2000.
		/// </summary>
		public uint LogIntervalMS = 2000;

		#region Clear
		/// <summary>
		/// Restores every field to its declaration default, including LogIntervalMS back to 2000.
		/// </summary>
		public void Clear()
		{
			uiEntryDate = 0;
			EntryType = EntryTypeEnum.Empty;
			SystemVolts = 0;
			SystemFrequency = 0;
			UseSinglePhaseMode = 0;
			CapacityDerated_SystemVolts = 0;
			CapacityDerated_Frequency = 0;
			CapacityDerated_KW = 0;
			CapacityDerated_KVAR = 0;
			CapacityDerated_Amps = 0;
			Applied_KW = 0;
			Applied_KVAR = 0;
			Applied_Amps = 0;
			VoltsAB = 0;
			VoltsBC = 0;
			VoltsCA = 0;
			CurrentA = 0;
			CurrentB = 0;
			CurrentC = 0;
			KW = 0;
			KVAR = 0;
			KVA = 0;
			Frequency = 0;
			IO = 0;
			Alarms = 0;
			ExtendedOutputs = 0;
			ExtendedInputs = 0;
			OnBoardTemp = 0;
			LogIntervalMS = 2000;
		}
		#endregion

		#region FileLog - TryParse() / ToBytes()
		/// <summary>
		/// Returns the bytes consumed: 109 for RegularLoadbank, 9 for LogInterval, 5 for any other
		/// type and 0 when fewer than 5 bytes remain or a RegularLoadbank entry is incomplete.
		/// </summary>
		public int TryParse(uint FileVersion, byte[] data, int startIDX)
		{
			int tokenStackSize = 5; // [4] Datetime value in uint format 
									//  [1] EntryType value
			int originalStartPosition = startIDX;
			int iCurrentPosition = startIDX;

			// Reset first, so an entry whose payload is not read (a non-regular type or a failed
			// parse) never keeps values from an earlier parse.
			Clear();

			// This length test covers only the 5-byte prefix. A RegularLoadbank entry's full
			// length is checked before its payload is read.
			if (data.Length >= (startIDX + tokenStackSize))
			{
				// Prefix layout: date value at offset 0, entry type byte at offset 4.
				uiEntryDate = BitConverter.ToUInt32(data, iCurrentPosition);
				iCurrentPosition += 4;
				EntryType = (EntryTypeEnum)data[iCurrentPosition];
				iCurrentPosition += 1;

				// The payload must be read in exactly the order ToBytes writes it; reordering a
				// field would shift every value after it.
				if (EntryType == EntryTypeEnum.RegularLoadbank)
				{
					// Tested against startIDX, not the current position, because RecordSize
					// already includes the 5-byte prefix.
					if (data.Length < startIDX + RecordSize)
					{
						Clear();
						return 0;
					}
					SystemVolts = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					SystemFrequency = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					UseSinglePhaseMode = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					CapacityDerated_SystemVolts = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CapacityDerated_Frequency = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CapacityDerated_KW = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CapacityDerated_KVAR = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CapacityDerated_Amps = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					Applied_KW = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					Applied_KVAR = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					Applied_Amps = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					VoltsAB = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					VoltsBC = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					VoltsCA = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CurrentA = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CurrentB = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					CurrentC = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					KW = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					KVAR = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					KVA = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					Frequency = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
					IO = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					Alarms = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					ExtendedOutputs = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					ExtendedInputs = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					OnBoardTemp = BitConverter.ToSingle(data, iCurrentPosition); iCurrentPosition += 4;
				}
				else if (EntryType == EntryTypeEnum.LogInterval)
				{
					// A LogInterval entry carries one 4-byte interval, giving 9 bytes in all; any
					// other non-regular type ends after the 5-byte prefix.
					LogIntervalMS = BitConverter.ToUInt32(data, iCurrentPosition); iCurrentPosition += 4;
					// Prints each parsed interval entry to the console.
					Console.WriteLine(EntryDate.ToString() + " " + EntryType.ToString() + " = " + LogIntervalMS.ToString());
				}
			}
			// For a regular entry this is 5 + 104 = 109; when fewer than 5 bytes remain the
			// position never moved, so 0 is returned.
			return iCurrentPosition - originalStartPosition; // Return "how many bytes are processed"
		}
		/// <summary>
		/// Writes the same layout TryParse reads: 109 bytes for RegularLoadbank, 9 for LogInterval
		/// and 5 for anything else.
		/// </summary>
		public byte[] ToBytes(uint FileVersion)
		{
			List<byte> bytes = new List<byte>();

			bytes.AddRange(BitConverter.GetBytes(uiEntryDate));
			bytes.Add((byte)EntryType);
			if (EntryType == EntryTypeEnum.RegularLoadbank)
			{
				// Each double is cast to float, so the value written is only as precise as a
				// float.
				bytes.AddRange(BitConverter.GetBytes((float)SystemVolts));
				bytes.AddRange(BitConverter.GetBytes((float)SystemFrequency));
				bytes.AddRange(BitConverter.GetBytes(UseSinglePhaseMode));
				bytes.AddRange(BitConverter.GetBytes((float)CapacityDerated_SystemVolts));
				bytes.AddRange(BitConverter.GetBytes((float)CapacityDerated_Frequency));
				bytes.AddRange(BitConverter.GetBytes((float)CapacityDerated_KW));
				bytes.AddRange(BitConverter.GetBytes((float)CapacityDerated_KVAR));
				bytes.AddRange(BitConverter.GetBytes((float)CapacityDerated_Amps));
				bytes.AddRange(BitConverter.GetBytes((float)Applied_KW));
				bytes.AddRange(BitConverter.GetBytes((float)Applied_KVAR));
				bytes.AddRange(BitConverter.GetBytes((float)Applied_Amps));
				bytes.AddRange(BitConverter.GetBytes((float)VoltsAB));
				bytes.AddRange(BitConverter.GetBytes((float)VoltsBC));
				bytes.AddRange(BitConverter.GetBytes((float)VoltsCA));
				bytes.AddRange(BitConverter.GetBytes((float)CurrentA));
				bytes.AddRange(BitConverter.GetBytes((float)CurrentB));
				bytes.AddRange(BitConverter.GetBytes((float)CurrentC));
				bytes.AddRange(BitConverter.GetBytes((float)KW));
				bytes.AddRange(BitConverter.GetBytes((float)KVAR));
				bytes.AddRange(BitConverter.GetBytes((float)KVA));
				bytes.AddRange(BitConverter.GetBytes((float)Frequency));
				bytes.AddRange(BitConverter.GetBytes(IO));
				bytes.AddRange(BitConverter.GetBytes(Alarms));
				bytes.AddRange(BitConverter.GetBytes(ExtendedOutputs));
				bytes.AddRange(BitConverter.GetBytes(ExtendedInputs));
				bytes.AddRange(BitConverter.GetBytes((float)OnBoardTemp));
			}
			else if (EntryType == EntryTypeEnum.LogInterval)
				bytes.AddRange(BitConverter.GetBytes(LogIntervalMS));

			return bytes.ToArray();
		}
		#endregion

		#region Useful Shortcuts
		/// <summary>
		/// Builds a 9-byte LogInterval entry; EntryDate goes through the property, so the date is
		/// converted to its stored uint form.
		/// </summary>
		public static LoadbankRecord CreateLogInterval(DateTime dt, uint LogIntervalMS)
		{
			LoadbankRecord retVal = new LoadbankRecord()
			{
				EntryDate = dt,
				EntryType = EntryTypeEnum.LogInterval,
				LogIntervalMS = LogIntervalMS
			};

			return retVal;
		}
		/// <summary>
		/// Fills obj as a RegularLoadbank entry from a Sigma connection's last readings plus the
		/// capacity figures that connection produces.
		/// </summary>
		public static void FromObjects(
			LoadbankRecord obj,
			DateTime dtEntry,
			SigmaTCPThreadConnection stc,
			GroupObject theGO,
			LoadbankDetails.DetailObject oLBDetails,
			uint WhatVersion = 1)
		{
			// Cleared first; every field is then set below except LogIntervalMS, which stays at
			// its default.
			obj.Clear();

			SigmaReadings _sr = stc.LastPayload;
			PowerTriangle _PT = stc.ProduceOperatingCapacity();
			// A real group's rated voltage is used for derating and applied power; otherwise the
			// capacity triangle's own system voltage is used.
			double g_SystemVolts = theGO.isRealGroup ? theGO.RatedVoltage : _PT.SystemVolts;
			PowerTriangle _PTDerated = _PT.DerateValues(g_SystemVolts);
			PowerTriangle _PTApplied = stc.ProduceApplied(g_SystemVolts);

			obj.EntryDate = dtEntry;
			obj.EntryType = EntryTypeEnum.RegularLoadbank;

			obj.SystemVolts = _PT.SystemVolts;
			obj.SystemFrequency = _PT.Frequency;
			obj.UseSinglePhaseMode = (uint)(theGO.UseSinglePhaseMode ? 1 : 0);

			obj.CapacityDerated_SystemVolts = _PTDerated.SystemVolts;
			obj.CapacityDerated_Frequency = _PTDerated.Frequency;
			obj.CapacityDerated_KW = _PTDerated.KW;
			obj.CapacityDerated_KVAR = _PTDerated.KVAR;
			obj.CapacityDerated_Amps = _PTDerated.SystemAmps;
			obj.Applied_KW = _PTApplied.KW;
			obj.Applied_KVAR = _PTApplied.KVAR;
			obj.Applied_Amps = _PTApplied.SystemAmps;
			// In single-phase mode the three-phase KW, KVAR and Amps just assigned are replaced by
			// the single-phase values; volts and frequency are kept.
			if (obj.UseSinglePhaseMode == 1)
			{
				obj.CapacityDerated_KW = _PTDerated.SinglePhaseForKW;
				obj.CapacityDerated_KVAR = _PTDerated.SinglePhaseForKVAR;
				obj.CapacityDerated_Amps = _PTDerated.SinglePhaseForAmps;
				obj.Applied_KW = _PTApplied.SinglePhaseForKW;
				obj.Applied_KVAR = _PTApplied.SinglePhaseForKVAR;
				obj.Applied_Amps = _PTApplied.SinglePhaseForAmps;
			}

			obj.VoltsAB = _sr.VoltsAB;
			obj.VoltsBC = _sr.VoltsBC;
			obj.VoltsCA = _sr.VoltsCA;
			obj.CurrentA = _sr.CurrentA;
			obj.CurrentB = _sr.CurrentB;
			obj.CurrentC = _sr.CurrentC;
			obj.KW = _sr.KW;
			obj.KVAR = _sr.KVAR;
			obj.KVA = _sr.KVA;
			obj.Frequency = _sr.Frequency;

			// This source supplies no IO, extended bits or board temperature, so they are stored
			// as zero and OnBoardTemp as NaN; NaN survives the float round trip.
			obj.IO = 0;
			obj.Alarms = _sr.Alarms;
			obj.ExtendedOutputs = 0;
			obj.ExtendedInputs = 0;
			obj.OnBoardTemp = double.NaN;
		}
		/// <summary>
		/// Same record as the Sigma overload, but capacity and applied power come from the hardware
		/// configuration at the tap position, and IO, extended bits and temperature come from the
		/// payload.
		/// </summary>
		public static void FromObjects(
			LoadbankRecord obj,
			DateTime dtEntry,
			LoadbankTCPThreadConnection ltc,
			GroupObject theGO,
			LoadbankDetails.DetailObject oLBDetails,
			uint WhatVersion = 1)
		{
			obj.Clear();

			LoadbankPayloadData _sr = ltc.LastPayload;
			aHardwareConfig _chc = ltc.LastHardwareConfig;

			bool[] _Switches = ltc.arySwitchEnables;

			// The tap position normally comes from the details object, but when the hardware
			// config says it is set by a UI control, the UI-stored position wins whenever the two
			// differ.
			int _iTapPosition = oLBDetails.TapPositionOrVM;
			int _iStoredTapPosition = oLBDetails.UIStoredTapPosition;
			if ((_chc.TapPositionComesFrom == ValueComesFrom.HasUICTrl)
				&& (_iTapPosition != _iStoredTapPosition)
				)
				_iTapPosition = _iStoredTapPosition;

			// Capacity must be computed before the voltage choice below, because a group that is
			// not real takes its system voltage from this triangle.
			PowerTriangle _PT = _chc.GetTapPositionCapacity(_iTapPosition, _Switches);
			double g_SystemVolts = theGO.isRealGroup ? theGO.RatedVoltage : _PT.SystemVolts;

			PowerTriangle _PTDerated = _PT.DerateValues(g_SystemVolts);
			// Applied power is derived from the payload's IO bits at the chosen tap position and
			// voltage, with the same switch enables used for capacity.
			PowerTriangle _PTApplied = _chc.GetPowerValuesFromIO(_iTapPosition, _sr.IO, g_SystemVolts, _Switches);

			obj.EntryDate = dtEntry;
			obj.EntryType = EntryTypeEnum.RegularLoadbank;

			obj.SystemVolts = _PT.SystemVolts;
			obj.SystemFrequency = _PT.Frequency;
			obj.UseSinglePhaseMode = (uint)(theGO.UseSinglePhaseMode ? 1 : 0);

			obj.CapacityDerated_SystemVolts = _PTDerated.SystemVolts;
			obj.CapacityDerated_Frequency = _PTDerated.Frequency;
			obj.CapacityDerated_KW = _PTDerated.KW;
			obj.CapacityDerated_KVAR = _PTDerated.KVAR;
			obj.CapacityDerated_Amps = _PTDerated.SystemAmps;
			obj.Applied_KW = _PTApplied.KW;
			obj.Applied_KVAR = _PTApplied.KVAR;
			obj.Applied_Amps = _PTApplied.SystemAmps;
			if (obj.UseSinglePhaseMode == 1)
			{
				obj.CapacityDerated_KW = _PTDerated.SinglePhaseForKW;
				obj.CapacityDerated_KVAR = _PTDerated.SinglePhaseForKVAR;
				obj.CapacityDerated_Amps = _PTDerated.SinglePhaseForAmps;
				obj.Applied_KW = _PTApplied.SinglePhaseForKW;
				obj.Applied_KVAR = _PTApplied.SinglePhaseForKVAR;
				obj.Applied_Amps = _PTApplied.SinglePhaseForAmps;
			}



			obj.VoltsAB = _sr.VoltsAB;
			obj.VoltsBC = _sr.VoltsBC;
			obj.VoltsCA = _sr.VoltsCA;
			obj.CurrentA = _sr.CurrentA;
			obj.CurrentB = _sr.CurrentB;
			obj.CurrentC = _sr.CurrentC;
			obj.KW = _sr.KW;
			obj.KVAR = _sr.KVAR;
			obj.KVA = _sr.KVA;
			obj.Frequency = _sr.Frequency;

			obj.IO = _sr.IO;
			obj.Alarms = _sr.Alarms;
			obj.ExtendedOutputs = _sr.ExtendedOutputsBits;
			obj.ExtendedInputs = _sr.ExtendedInputsBits;
			obj.OnBoardTemp = _sr.TemperatureF;
		}

		#endregion

		#region 
		/// <summary>
		/// Renders the value as 32 binary digits with leading zeros, e.g. 5 becomes 29 zeros
		/// followed by 101.
		/// </summary>
		public static string ToBinStr(uint ui) { return Convert.ToString(ui, 2).PadLeft(32, '0'); }
		/// <summary>
		/// A negative int prints as its 32-bit two's-complement pattern, e.g. -1 gives 32 ones.
		/// </summary>
		public static string ToBinStr(int i) { return Convert.ToString(i, 2).PadLeft(32, '0'); }
		/// <summary>
		/// Writes all columns for any entry type, so a LogInterval row carries zeroed measurements;
		/// each value is followed by the separator, so a row ends with one. Nothing happens when sw
		/// is null.
		/// </summary>
		public void ToCSV(StreamWriter sw, string separator, bool AppendLineAndFlush)
		{
			LoadbankRecord obj = this;
			if (sw != null)
			{
				// Placeholder 0 is the separator throughout; the date and type form the first two
				// columns.
				sw.Write("{1:yyyy-MM-dd HH:mm:ss}{0}{2}{0}",
				  separator,
				  obj.EntryDate,
				  obj.EntryType);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.SystemVolts,
				  obj.SystemFrequency,
				  obj.UseSinglePhaseMode);
				sw.Write("{1}{0}{2}{0}",
				  separator,
				  obj.CapacityDerated_SystemVolts,
				  obj.CapacityDerated_Frequency);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.CapacityDerated_KW,
				  obj.CapacityDerated_KVAR,
				  obj.CapacityDerated_Amps);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.Applied_KW,
				  obj.Applied_KVAR,
				  obj.Applied_Amps);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.VoltsAB,
				  obj.VoltsBC,
				  obj.VoltsCA);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.CurrentA,
				  obj.CurrentB,
				  obj.CurrentC);
				sw.Write("{1}{0}{2}{0}{3}{0}",
				  separator,
				  obj.KW,
				  obj.KVAR,
				  obj.KVA);
				sw.Write(obj.Frequency.ToString() + separator);
				// IO and Alarms are passed as the binary strings from ToBinStr.
				sw.Write("0x{1:X8}{0}0x{2:X8}{0}",
				  separator,
				  ToBinStr(obj.IO),
				  ToBinStr(obj.Alarms));
				sw.Write("{1}{0}{2}{0}",
				  separator,
				  obj.ExtendedOutputs,
				  obj.ExtendedInputs);
				sw.Write(obj.OnBoardTemp.ToString() + separator);
				// LogIntervalMS is the last column; with AppendLineAndFlush false the caller can
				// keep writing columns on the same line before ending it.
				sw.Write(obj.LogIntervalMS.ToString() + separator);

				if (AppendLineAndFlush)
				{
					sw.WriteLine();
					sw.Flush();
				}
			}
		}
		#endregion
		#region ToString (Override)
		/// <summary>
		/// Gives the date and type in brackets, plus system volts and frequency to three decimals
		/// for regular entries, e.g. "[RegularLoadbank]  480.000V @ 60.000 Hz"; the double space
		/// comes from both format strings.
		/// </summary>
		public override string ToString()
		{
			string retVal = string.Format("{0} [{1}] ", EntryDate, EntryType);
			if (EntryType == EntryTypeEnum.RegularLoadbank)
			{
				retVal += string.Format(" {0:0.000}V @ {1:0.000} Hz", SystemVolts, SystemFrequency);
			}
			return retVal;
		}
		#endregion
	}
	/// <summary>
	/// Event entry; only its write path has a byte layout.
	/// </summary>
	public class EventRecord : BaseLoadbankStruct
	{
		#region  Contants / Properties
		public DateTime EntryDate
		{
			get
			{
				return ByteManip.ConvertToNET(uiEntryDate);
			}
			set
			{
				uiEntryDate = ByteManip.ConvertFromNET(value)[0];
			}
		}
		#endregion

		public uint uiEntryDate = 0;
		public EntryTypeEnum EntryType = EntryTypeEnum.Empty;
		public uint WhatKindaEvent = 0;
		public uint LogInterval = 0;

		#region FileLog - TryParse() / ToBytes()
		public int TryParse(uint FileVersion, byte[] data, int startidx)
		{
			int ReturnValue = 0;

			return ReturnValue;
		}
		/// <summary>
		/// Version 1 writes 6 bytes: date, type and one event byte; any other version yields an
		/// empty array.
		/// </summary>
		public byte[] ToBytes(uint WhatVersion)
		{
			List<byte> bytes = new List<byte>();

			if (WhatVersion == 1)
			{
				bytes.AddRange(BitConverter.GetBytes(uiEntryDate));   // 0 - 3
				bytes.Add((byte)EntryType);                           // 4
				// The cast keeps only the low byte, so a value of 300 is written as 44.
				bytes.Add((byte)WhatKindaEvent);                      // 5
			}

			return bytes.ToArray();
		}
		#endregion
	}	
	/// <summary>
	/// Fixed-size header entry describing the load bank board: serial number, MAC, version text,
	/// model and board generation.
	/// </summary>
	public class LoadbankHeaderRecord : BaseLoadbankStruct
	{
		#region Constants & Properties
		/// <summary>
		/// 4 date + 1 type + 16 serial + 6 MAC + 32 version + 4 model + 4 generation = 67.
		/// </summary>
		public const int RecordSize = 67;
		public DateTime EntryDate
		{
			get
			{
				return ByteManip.ConvertToNET(uiEntryDate);
			}
			set
			{
				uiEntryDate = ByteManip.ConvertFromNET(value)[0];
			}
		}
		/// <summary>
		/// Reinterprets the stored uint as a BoardRevision value without any range check.
		/// </summary>
		public BoardRevision TheBoardGeneration	
		{
			get { return (BoardRevision)uiBoardGeneration; }
		}
		#endregion
		public uint uiEntryDate = 0;              // (4)
		public EntryTypeEnum EntryType = EntryTypeEnum.Empty; // (1)
		public string SerialNumber = "";   // (16)
		/// <summary>
		/// ToBytes writes this array as-is, so the record is 67 bytes only when MAC holds exactly 6
		/// bytes.
		/// </summary>
		public byte[] MAC = new byte[6];          //  (6)
		public string Version = "";        // (32)
		public int iModel = 0;             //  (4) 
		public uint uiBoardGeneration = 0;        //  (4)

		public LoadbankHeaderRecord() { }
		public LoadbankHeaderRecord(LoadbankModelData lmd)
		{
			FillVia(lmd);
		}
		/// <summary>
		/// Always stamps the current time and the header type; the model fields and ValidParse are
		/// set only when lmd is not null.
		/// </summary>
		public void FillVia(LoadbankModelData lmd)
		{
			EntryDate = DateTime.Now;
			EntryType = EntryTypeEnum.LBHeaderEntry;
			if (lmd != null)
			{
				SerialNumber = lmd.SerialNumber;
				MAC = (lmd.GetMAC());
				Version = lmd.Version;
				iModel = lmd.iModel;
				uiBoardGeneration = lmd._BoardGeneration;
				ValidParse = ValidParseEnum.Good;
			}
		}
		#region FileLog - TryParse() / ToBytes()
		/// <summary>
		/// Parses only file version 1 and returns 67 on success; it returns 0 when data is short,
		/// the type is not LBHeaderEntry, or the version differs.
		/// </summary>
		public int TryParse(uint FileVersion, byte[] data, int startidx)
		{
			int ReturnValue = 0;
			if (FileVersion == 1)
			{
				int idx = startidx;
				// The prefix is read whenever 5 bytes are available, so on a failed parse the date
				// and type may already be overwritten; nothing is reset here.
				if (data.Length >= (startidx + (4 + 1)))
				{
					uiEntryDate = BitConverter.ToUInt32(data, idx);
					idx += 4;
					EntryType = (EntryTypeEnum)data[idx];
					idx += 1;
				}

				// Data shorter than 5 bytes also fails this test, since 67 is larger, so EntryType
				// is never checked before it has been read or left at its prior value.
				if ((data.Length >= (startidx + RecordSize))
					&& (EntryType == EntryTypeEnum.LBHeaderEntry))
				{
					SerialNumber = ByteManip.ByteArrayToChoppedString(data, idx, 16);
					idx += 16;

					// Copies into the existing MAC array rather than replacing it.
					for (int i = 0; i < 6; i++)
					{
						MAC[i] = data[idx + i];
					}
					idx += 6;

					Version = ByteManip.ByteArrayToChoppedString(data, idx, 32);
					idx += 32;

					iModel = BitConverter.ToInt32(data, idx);
					idx += 4;

					uiBoardGeneration = BitConverter.ToUInt32(data, idx);
					idx += 4;

					// Always 67 here, matching RecordSize.
					ReturnValue = idx - startidx; // Return "how many bytes are processed"
					ValidParse = ValidParseEnum.Good;
				}
			}

			return ReturnValue;
		}
		/// <summary>
		/// Writes the fields in the layout TryParse expects for version 1; any other version yields
		/// an empty array.
		/// </summary>
		public byte[] ToBytes(uint FileVersion = 1)
		{
			List<byte> bytes = new List<byte>();

			if (FileVersion == 1)
			{
				bytes.AddRange(BitConverter.GetBytes(uiEntryDate));
				bytes.Add((byte)EntryType);
				bytes.AddRange(ByteManip.StringToFixedSizeByteArray(SerialNumber, 16));
				bytes.AddRange(MAC);
				bytes.AddRange(ByteManip.StringToFixedSizeByteArray(Version, 32));
				bytes.AddRange(BitConverter.GetBytes(iModel));
				bytes.AddRange(BitConverter.GetBytes(uiBoardGeneration));
			}

			return bytes.ToArray();
		}
		#endregion
	}
	/// <summary>
	/// Variable-length entry naming a group: date, type, then a length-prefixed name.
	/// </summary>
	public class GroupHeaderRecord : BaseLoadbankStruct
	{
		#region  Contants / Properties
		public DateTime EntryDate
		{
			get
			{
				return ByteManip.ConvertToNET(uiEntryDate);
			}
			set
			{
				uiEntryDate = ByteManip.ConvertFromNET(value)[0];
			}
		}
		#endregion

		public uint uiEntryDate = 0;             
		public EntryTypeEnum EntryType = EntryTypeEnum.Empty;
		public string strGroupName = "";

		public GroupHeaderRecord() { }
		public GroupHeaderRecord(string GroupName)
		{
			FillVia(GroupName);
		}
		/// <summary>
		/// Stamps the current time and the group-header type along with the name.
		/// </summary>
		public void FillVia(string GroupName)
		{
			EntryDate = DateTime.Now;
			EntryType = EntryTypeEnum.GroupHeaderEntry;
			strGroupName = GroupName;
		}
		#region FileLog - TryParse() / ToBytes()
		/// <summary>
		/// Returns 9 + name length on success and 0 when the buffer is too short; the entry type is
		/// read but not checked.
		/// </summary>
		public int TryParse(byte[] data, int startidx)
		{
			int ReturnValue = 0;
			// The date (4), the type (1) and the 4-byte string length must all fit before anything
			// is read.
			int minNeed = 4 + 1 + 4;
			if ((data.Length >= (startidx + minNeed)))
			{
				int idx = startidx;
				uiEntryDate = BitConverter.ToUInt32(data, idx);
				idx += 4;
				EntryType = (EntryTypeEnum)data[idx];
				idx += 1;
				// Length of the ASCII name that follows, in bytes.
				int iSLen = BitConverter.ToInt32(data, idx);
				idx += 4;

				// The name is read only when all of its bytes are present; otherwise 0 is
				// returned, though the prefix fields were already assigned.
				if (data.Length >= (idx + iSLen))
				{
					// ASCII decoding turns any byte above 127 into '?'.
					strGroupName = Encoding.ASCII.GetString(data, idx, iSLen);
					idx += iSLen;
					// E.g. the name "Main" gives 4 + 1 + 4 + 4 = 13 bytes.
					ReturnValue = 4 + 1 + 4 + iSLen; // Return "how many bytes are processed"
					ValidParse = ValidParseEnum.Good;
				}
			}

			return ReturnValue;
		}
		public byte[] ToBytes()
		{
			List<byte> bytes = new List<byte>();

			bytes.AddRange(BitConverter.GetBytes(uiEntryDate));
			bytes.Add((byte)EntryType);
			// TryParse reads a 4-byte length followed by ASCII bytes, so what InsertString appends
			// must have that form for the entry to read back.
			BinaryTrending.InsertString(bytes, strGroupName);

			return bytes.ToArray();
		}
		#endregion
	}

	/// <summary>
	/// Builds tab-separated text lines, each starting with a date formatted as "MMM dd, yy
	/// HH:mm:ss".
	/// </summary>
	public static class RxAL
	{
		#region  LogEntryStrings

		#region
		/// <summary>
		/// Writes the date and then the same value in three columns, each with two to three
		/// decimals and a trailing tab: 12.3456 becomes 12.346 and 5 becomes 5.00.
		/// </summary>
		private static string LE(DateTime dt, double val)
		{
			return string.Format("{0}\t{1:0.00#}\t{1:0.00#}\t{1:0.00#}\t",
				dt.ToString("MMM dd, yy HH:mm:ss"),
				val);
		}
		#endregion
		#region
		/// <summary>
		/// Like LE, but a fourth column holds val2.
		/// </summary>
		private static string LEC(DateTime dt, double val, double val2)
		{
			return string.Format("{0}\t{1:0.00#}\t{1:0.00#}\t{1:0.00#}\t{2:0.00#}\t",
				dt.ToString("MMM dd, yy HH:mm:ss"),
				val, val2);
		}
		#endregion
		#region
		/// <summary>
		/// Writes KVA, KW and KVAR, each times 1000 and repeated in three columns, then the power
		/// factor three times.
		/// </summary>
		private static string LEPOW(DateTime dt, double KVA, double KW, double KVAR)
		{
			// E.g. KW 1.6 over KVA 2 gives 0.80; a zero KVA gives NaN or infinity, and Math.Abs
			// keeps NaN as NaN.
			double PF = KW / KVA;
			return string.Format("{0}\t{1:0.00#}\t{1:0.00#}\t{1:0.00#}\t{2:0.00#}\t{2:0.00#}\t{2:0.00#}\t{3:0.00#}\t{3:0.00#}\t{3:0.00#}\t{4:0.00#}\t{4:0.00#}\t{4:0.00#}\t",
				dt.ToString("MMM dd, yy HH:mm:ss"),
				KVA * 1000.0, KW * 1000.0, KVAR * 1000.0, Math.Abs(PF));
		}
		#endregion
		#region
		/// <summary>
		/// Date, event id and note separated by tabs, with no trailing tab.
		/// </summary>
		private static string FN(DateTime dt, int? EvendID, string strNote)
		{
			string rv = "{0}\t{1}\t{2}";
			string strDate = dt.ToString("MMM dd, yy HH:mm:ss");
			// A null id leaves an empty column, so the row keeps its three columns.
			string strEID = EvendID?.ToString() ?? "";

			return string.Format(rv, strDate, strEID, strNote);
		}
		#endregion
		#region
		/// <summary>
		/// Writes and flushes one line in every writer, giving the interval in whole seconds.
		/// </summary>
		private static void LI(uint LogIntervalMS, StreamWriter[] aryFiles)
		{
			foreach (StreamWriter sw in aryFiles)
			{
				// Integer division drops the remainder: 2500 ms is written as 2.
				sw.WriteLine(string.Format(",,LogInterval: {0}", LogIntervalMS / 1000));
				sw.Flush();
			}
		}
		#endregion

		#endregion 
	}
}
