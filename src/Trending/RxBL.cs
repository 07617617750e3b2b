using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LoadBankUI.Trending
{
	/// <summary>
	/// Writes the binary Rx logs (*.lgd) a converted trend log becomes: the binary twin of RxAL's
	/// text rows. Each file starts with its name and the unit's serial number (BinaryWriter
	/// strings); each row is the 4-byte entry date and 1-byte entry type of the trend log, then
	/// floats: RegularReading rows carry min, max, avg of each value, LogInterval rows the interval
	/// in ms. Event.lgd holds bEVSS entries, FieldNotes.lgd FieldNoteEntry bytes.
	/// </summary>
	public static class RxBL
	{
		#region Files
		/// <summary>
		/// Creates (or overwrites) the file and writes its header.
		/// </summary>
		public static BinaryWriter oFS(string directory, string filename, string serial)
		{
			BinaryWriter bw = new BinaryWriter(new FileStream(Path.Combine(directory, filename), FileMode.Create, FileAccess.Write, FileShare.Read));
			bw.Write(filename);
			bw.Write(serial);
			return bw;
		}
		#endregion

		#region Entries
		/// <summary>
		/// Event Start (slot 0) / Stop: the date, the event's slot and 0 for a start or 1 for a stop.
		/// </summary>
		public static byte[] bEVSS(DateTime dt, uint paySlot, bool isStop)
		{
			List<byte> bytes = new List<byte>();
			bytes.AddRange(BitConverter.GetBytes(ByteManip.ConvertFromNET(dt)[0]));
			bytes.AddRange(BitConverter.GetBytes(paySlot));
			bytes.Add((byte)(isStop ? 1 : 0));
			return bytes.ToArray();
		}

		/// <summary>
		/// A RegularReading row: each value given three times, as min, max and avg.
		/// </summary>
		private static byte[] bRR(uint uiEntryDate, params double[] values)
		{
			List<byte> bytes = new List<byte>();
			bytes.AddRange(BitConverter.GetBytes(uiEntryDate));
			bytes.Add((byte)EntryTypeEnum.RegularReading);
			foreach (double v in values)
			{
				for (int mma = 0; mma < 3; mma++) { bytes.AddRange(BitConverter.GetBytes((float)v)); }
			}
			return bytes.ToArray();
		}
		#endregion

		/// <summary>
		/// Writes a row to every trending file for each loadbank reading of args.TheFile that passes
		/// the requested dates, and the log interval markers, and widens args.dtMin/dtMax to the
		/// readings written. The channels are those of MeterLogUtilities.FillInLogs: RMSV1 = AB,
		/// RMSV2 = CA, RMSV5 = BC, RMSC1-3 = A, B, C (with a zero column), Freq1, POWERC1 and
		/// POWERC4 = VA, W, VAR, |PF| (as RxAL.LEPOW), every other channel zero.
		/// </summary>
		public static void FillInLogs(ConversionTaskArgument args)
		{
			Dictionary<string, BinaryWriter> rx = args.RxFiles;
			BinaryWriter[] aryTrending = rx.Where(kv => kv.Key != "Event.lgd" && kv.Key != "FieldNotes.lgd").Select(kv => kv.Value).ToArray();
			foreach (LoadbankRecord lr in args.TheFile.aryLoadbankRecords)
			{
				args.ct.ThrowIfCancellationRequested();
				DateTime dt = lr.EntryDate;
				if (!args.DatePasses(dt))
				{
					continue;
				}
				uint d = lr.uiEntryDate;
				if (lr.EntryType == EntryTypeEnum.LogInterval)
				{
					byte[] li = BinaryTrending.ToLogInterval(d, lr.LogIntervalMS);
					foreach (BinaryWriter bw in aryTrending) { bw.Write(li); }
				}
				else if (lr.EntryType == EntryTypeEnum.RegularLoadbank)
				{
					if (dt < args.dtMin) { args.dtMin = dt; }
					if (dt > args.dtMax) { args.dtMax = dt; }

					double[] volts = { lr.VoltsAB, lr.VoltsCA, 0, 0, lr.VoltsBC, 0, 0, 0, 0, 0 };
					for (int x = 1; x <= 10; x++) { rx["RMSV" + x + ".lgd"].Write(bRR(d, volts[x - 1])); }
					double[] amps = { lr.CurrentA, lr.CurrentB, lr.CurrentC, 0, 0 };
					for (int x = 1; x <= 5; x++) { rx["RMSC" + x + ".lgd"].Write(bRR(d, amps[x - 1], 0)); }
					double[] freq = { lr.Frequency, 0, 0 };
					for (int x = 1; x <= 3; x++) { rx["Freq" + x + ".lgd"].Write(bRR(d, freq[x - 1])); }
					for (int x = 1; x <= 7; x++)
					{
						bool bMeasured = (x == 1 || x == 4);
						rx["POWERC" + x + ".lgd"].Write(bMeasured
							? bRR(d, lr.KVA * 1000.0, lr.KW * 1000.0, lr.KVAR * 1000.0, Math.Abs(lr.KW / lr.KVA))
							: bRR(d, 0, 0, 0, 0));
					}
				}
			}
		}
	}
}
