using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;

namespace LoadBankUI.Trending
{
	/// <summary>
	/// Reads and writes the binary trend log format: an 8 byte file header followed by records that
	/// each begin with a 4 byte entry date and a 1 byte entry type.
	/// </summary>
	public class BinaryTrending
	{
		public const string File_Extension = "BTL";

		#region Logging Errors messages

		/// <summary>
		/// Flags for callers to poll; no code in this class sets them.
		/// </summary>
		public static bool ProblemMakingLoadbankLogs;
		public static bool ProblemMakingGroupLogs;

		public static bool ProblemWithAnyLogging
		{
			get
			{
				return (ProblemMakingLoadbankLogs || ProblemMakingGroupLogs);
			}
		}

		#endregion Logging Errors messages

		#region Variables for testing

		/// <summary>
		/// Version of this Binary Trending library, tied to supported features
		/// </summary>
		public const uint BinaryTrendingLogFileVersion = 1;

		#endregion Variables for testing

		/// <summary>
		/// Builds a 9 byte LogInterval record: 4 byte entry date, 1 byte type, then the 4 byte
		/// interval in milliseconds.
		/// </summary>
		public static byte[] ToLogInterval(DateTime dt, uint LogIntervalMS)
		{
			return ToLogInterval(ByteManip.ConvertFromNET(dt)[0], LogIntervalMS);
		}

		public static byte[] ToLogInterval(uint uiEntryDate, uint LogIntervalMS)
		{
			byte bEntryType = (byte)EntryTypeEnum.LogInterval;
			List<byte> ary = new List<byte>();
			ary.AddRange(BitConverter.GetBytes(uiEntryDate));
			ary.Add(bEntryType);
			ary.AddRange(BitConverter.GetBytes(LogIntervalMS));
			return ary.ToArray();
		}

		/// <summary>
		/// Reuses the first 4 bytes of a serialized record as the date, so the interval record
		/// carries the same timestamp as the entry it precedes. Null or short input gives date 0.
		/// </summary>
		public static byte[] ConvertToLogInterval(byte[] recordData, uint LogIntervalMS)
		{//Essentially get the entry date, and then create a new entry
			uint uiEntryDate = recordData?.Length >= 4 ? BitConverter.ToUInt32(recordData, 0) : 0;
			return ToLogInterval(uiEntryDate, LogIntervalMS);
		}

		/// <summary>
		/// Any version up to and including the current one is accepted; a newer file version is
		/// rejected as unsupported.
		/// </summary>
		private static bool IsThiVersionSupported(uint FileVersion) { return FileVersion <= BinaryTrendingLogFileVersion; }

		#region Reading

		#region To CSV

		/// <summary>
		/// Streams the log record by record and writes one CSV per calendar day, named
		/// "yyyy-MM-dd_" plus the output name, for example 2024-03-05_out.csv. Returns false and
		/// stores the exception in cta on any failure.
		/// </summary>
		public static bool StreamBinaryFileToCSVStream(ConversionTaskArgument cta)
		{
			string filename = cta.fiLoadbankBTL.FullName;
			cta.TheFile = new FileClass()
			{
				strFilename = filename
			};
			bool no_error_found_so_far = true;
			int index_read = 0;
			uint uiEntryDate = 0;
			EntryTypeEnum entryType = EntryTypeEnum.Empty;
			StreamWriter sw = null;

			int PeekData = 0;
			int LastProgress = 0;

			try
			{
				cta.AppendProgress(null, "../|\\...");
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					DateTime swDATE = DateTime.MinValue;
					// The cast limits this path to files under 2 GB.
					int length = (int)fs.Length;
					if (length > 0)
					{
						byte[] data = new byte[CommonFileHeader.NeededBytes];
						CommonFileHeader fh = new CommonFileHeader();
						int _read = fs.Read(data, 0, data.Length);
						index_read += _read;
						int parse = fh.TryParse(data, 0);
						PeekData += parse;
						uint FileVersion = fh.FileVersion;
						bool isBTL = fh.isBTLFile();
						bool VersionIsSupported = IsThiVersionSupported(fh.FileVersion);
						// Non-short-circuit & evaluates all three checks; each has already been
						// computed, so the result is the same as with &&.
						bool HeaderOK = (parse > 0) & isBTL & VersionIsSupported;
						if (HeaderOK)
						{
							// Every record body is read into this buffer after the 5 byte prefix,
							// so no body plus prefix may exceed 256 bytes.
							const int peekSize_Max = 256;//This is to be set to the biggest data subunit peek size required.
							byte[] peekData = new byte[peekSize_Max];
							//Create a big block of records
							while ((index_read < length) && no_error_found_so_far)
							{
								cta.ct.ThrowIfCancellationRequested();
								// A short read of 1 to 4 bytes is not detected here, so the date
								// and type are taken partly from the previous record's bytes.
								int peeked = fs.Read(peekData, 0, 5);//read the first peek packet, which is the entry date and entry type (5 bytes)
								if (peeked <= 0)
								{
									break;//If this passes, then the rest of the code fails
								}
								index_read += peeked;
								uiEntryDate = BitConverter.ToUInt32(peekData, 0);
								entryType = (EntryTypeEnum)peekData[4];
								DateTime entryDate = ByteManip.ConvertToNET(uiEntryDate);
								//Check the Datestamp first
								bool dateOK = cta.DatePasses(entryDate);//get the date for this entry, which should always be the first 4 bytes of the structure
																		//and the 5th is the entry type
								if (dateOK && ((sw == null) || (entryDate.Date != swDATE.Date)))
								{
									string fn = String.Format("{0:yyyy-MM-dd}_{1}", entryDate, cta.strOutputCSVFilename);
									string fullOutFilename = Path.Combine(cta.diOutputDirectory.FullName, fn);
									sw = SwapSW(sw, fullOutFilename, cta.CSVSeparator);
									swDATE = entryDate;
								}
								// Clears the bytes after the prefix so a short body read does not
								// leave data from an earlier record in the first field.
								peekData[5] = 0;
								peekData[6] = 0;
								peekData[7] = 0;
								peekData[8] = 0;
								if (entryType == EntryTypeEnum.RegularLoadbank)
								{
									LoadbankRecord record_lb = new LoadbankRecord();
									// A loadbank record body is taken as 104 bytes, 109 in all
									// with the prefix.
									int _read2 = fs.Read(peekData, 5, 104);
									if (_read2 <= 0)
									{
										break;//Nothing more to read, abort look, else if = 0 then nothing else to do
									}
									index_read += _read2;
									int _parse = record_lb.TryParse(FileVersion, peekData, 0);
									if (_parse == 0)
									{
										no_error_found_so_far = false;
									}
									else
									{
										PeekData += _parse;
										if (dateOK)
										{//Format print to CSV
											// Only regular loadbank records reach the CSV; header,
											// interval and group records are parsed to advance the
											// stream and check it.
											record_lb.ToCSV(sw, cta.CSVSeparator, true);
										}
									}
								}
								else if (entryType == EntryTypeEnum.LBHeaderEntry)
								{
									LoadbankHeaderRecord record_lbh = new LoadbankHeaderRecord();
									int _read2 = fs.Read(peekData, 5, 62);
									if (_read2 <= 0)
									{
										break;//Nothing more to read, abort look, else if = 0 then nothing else to do
									}
									index_read += _read2;
									int _parse = record_lbh.TryParse(FileVersion, peekData, 0);
									if (_parse == 0)
									{
										no_error_found_so_far = false;
									}
									else
									{
										PeekData += _parse;
									}
								}
								else if (entryType == EntryTypeEnum.LogInterval)
								{
									LoadbankRecord record_lb = new LoadbankRecord();
									// The 4 bytes read are the interval value.
									int _read2 = fs.Read(peekData, 5, 4);
									if (_read2 <= 0)
									{
										break;//Nothing more to read, abort look, else if = 0 then nothing else to do
									}
									index_read += _read2;
									int _parse = record_lb.TryParse(FileVersion, peekData, 0);
									if (_parse == 0)
									{
										no_error_found_so_far = false;
									}
									else
									{
										PeekData += _parse;
									}
								}
								else if (entryType == EntryTypeEnum.RegularGroup)
								{
									GroupRecord record_g = new GroupRecord();
									int _read2 = fs.Read(peekData, 5, 64);
									if (_read2 <= 0)
									{
										break;//Nothing more to read, abort look, else if = 0 then nothing else to do
									}
									index_read += _read2;
									int _parse = record_g.TryParse(peekData, 0);
									if (_parse == 0)
									{
										no_error_found_so_far = false;
									}
									else
									{
										PeekData += _parse;
									}
								}
								else if (entryType == EntryTypeEnum.GroupHeaderEntry)
								{
									GroupHeaderRecord record_gh = new GroupHeaderRecord();
									int _read2 = fs.Read(peekData, 5, 4);
									// The group header stores its name length as a 4 byte signed
									// int right after the prefix. The check keeps the 9 byte
									// prefix plus the name inside the 256 byte buffer.
									int nameLength = BitConverter.ToInt32(peekData, 5);
									if (nameLength < 0 || nameLength > (peekData.Length - 9))
									{
										no_error_found_so_far = false;
										break;//Name length does not fit the record buffer, stop reading
									}
									int _read3 = fs.Read(peekData, 9, nameLength);
									if (_read2 <= 0 || _read3 <= 0)
									{
										break;//Nothing more to read, abort look, else if = 0 then nothing else to do
									}
									index_read += _read2 + _read3;
									int _parse = record_gh.TryParse(peekData, 0);
									if (_parse == 0)
									{
										no_error_found_so_far = false;
									}
									else
									{
										PeekData += _parse;
									}
								}
								// Progress is in tenths of a percent: 500 of 1000 bytes read gives
								// 500, shown as "50%".
								int _NewProgress = (int)(((double)index_read / (double)length) * 1000);
								// Reports only after more than 1% of progress since the last
								// report.
								if (_NewProgress > (LastProgress + 10))//Only report every 1%
								{
									cta.AppendProgress(null, (_NewProgress / 10d).ToString() + "%");
									LastProgress = _NewProgress;
								}
							}//END WHILE
							// Set to true even when the loop stopped on a parse error. A parse
							// failure only ends the loop early.
							cta.ReadingSourceFilePassed = true;
							cta.CreatingSecondaryFilesPassed = true;
							// Closes the last day's file, which is still open after the loop.
							CloberStream(sw);
						}
						else
						{
							throw new ArgumentException("File Header had unsupported/corrupt options");
						}
					}
					else
					{
						throw new FormatException("File is empty or otherwise could not be read");
					}
				}
				cta.AppendProgress(null, "...");
			}
			catch (Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: ReadBinaryFileToObject(" + filename + ") => " + e?.ToString());
				PeekData = 0;
				cta.eeFailure = e;
				cta.ReadingSourceFilePassed = false;
				cta.CreatingSecondaryFilesPassed = false;
				try
				{
					CloberStream(sw);
				}
				catch (Exception)
				{
				}
			}

			return cta.ReadingSourceFilePassed;
		}
		private static void CloberStream(StreamWriter sw)
		{
			if (sw != null)
			{
				sw.Flush();//sync to disk
				sw.Close();
				sw.Dispose();
			}
		}
		/// <summary>
		/// Opens a new CSV file and writes the column header. FileMode.Create overwrites an
		/// existing file for that day.
		/// </summary>
		private static StreamWriter SwapSW(StreamWriter prevSW, string strFullOutFilename, string separator = ", ")
		{//Close down previous stream if not already done
			CloberStream(prevSW);
			//Create the new stream
			StreamWriter newSW = new StreamWriter(new FileStream(
				strFullOutFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.None));
			//Write out the header entries
			newSW.Write("EntryDate{0}EntryType{0}", separator);
			newSW.Write("SystemVolts{0}SystemFrequency{0}UseSinglePhaseMode{0}", separator);
			newSW.Write("CapacityDerated_SystemVolts{0}CapacityDerated_Frequency{0}", separator);
			newSW.Write("CapacityDerated_KW{0}CapacityDerated_KVAR{0}CapacityDerated_Amps{0}", separator);
			newSW.Write("Applied_KW{0}Applied_KVAR{0}Applied_Amps{0}", separator);
			newSW.Write("VoltsAB{0}VoltsBC{0}VoltsCA{0}", separator);
			newSW.Write("CurrentA{0}CurrentB{0}CurrentC{0}", separator);
			newSW.Write("KW{0}KVAR{0}KVA{0}", separator);
			newSW.Write("Frequency{0}", separator);
			newSW.Write("IO{0}Alarms{0}", separator);
			newSW.Write("ExtendedOutputs{0}ExtendedInputs{0}", separator);
			newSW.Write("OnBoardTemp{0}", separator);
			newSW.Write("LogIntervalMS{0}", separator);
			newSW.WriteLine();
			newSW.Flush();//Make sure this is nipped to disk
			return newSW;
		}

		#endregion To CSV

		/// <summary>
		/// Loads the whole file into memory and parses it into the lists in cta.TheFile. Returns
		/// false and stores the exception in cta on failure.
		/// </summary>
		public static bool ReadBinaryFileToObject(ConversionTaskArgument cta)
		{
			string filename = cta.fiLoadbankBTL.FullName;
			cta.TheFile = new FileClass()
			{
				strFilename = filename
			};
			FileClass bt = cta.TheFile;
			byte[] binryData = new byte[] { };
			int BytesRead = 0;
			uint uiEntryDate = 0;
			EntryTypeEnum entryType = EntryTypeEnum.Empty;
			bool no_error_found_so_far = true;
			int PeekData = 0;
			int LastProgress = 0;

			try
			{
				cta.AppendProgress(null, "../|\\...");
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					int length = (int)fs.Length;
					if (length > 0)
					{
						binryData = new byte[length];
						while (BytesRead < length)
						{
							cta.ct.ThrowIfCancellationRequested();
							// Reads in a loop because FileStream.Read can return fewer bytes than
							// requested.
							int nb = fs.Read(binryData, BytesRead, binryData.Length - BytesRead);
							if (nb == 0)
							{
								break;
							}

							BytesRead += nb;
						}
					}
				}
				cta.AppendProgress(null, "...");

				if (BytesRead > 0)
				{
					int index_read = 0;
					int parse = bt.cfHeader.TryParse(binryData, index_read);
					uint FileVersion = bt.cfHeader.FileVersion;
					bool isBTL = bt.cfHeader.isBTLFile();
					bool VersionIsSupported = IsThiVersionSupported(bt.cfHeader.FileVersion);
					bool HeaderOK = (parse > 0) & isBTL & VersionIsSupported;
					if (HeaderOK)
					{
						index_read += parse;

						PeekData = index_read;

						//Create a big block of records
						//Tiania2 format can have variable sized entries
						while (no_error_found_so_far && (PeekData <= (BytesRead - 5)))
						{
							cta.ct.ThrowIfCancellationRequested();
							uiEntryDate = BitConverter.ToUInt32(binryData, PeekData);
							entryType = (EntryTypeEnum)binryData[PeekData + 4];
							if (entryType == EntryTypeEnum.RegularLoadbank)
							{
								LoadbankRecord record_lb = new LoadbankRecord();
								int lenTrendingRecord = record_lb.TryParse(FileVersion, binryData, PeekData);
								if (lenTrendingRecord == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									PeekData += lenTrendingRecord;
									bt.aryLoadbankRecords.Add(record_lb);
								}
							}
							else if (entryType == EntryTypeEnum.LBHeaderEntry)
							{
								LoadbankHeaderRecord record_lbh = new LoadbankHeaderRecord();
								int lenTrendingRecord = record_lbh.TryParse(FileVersion, binryData, PeekData);
								if (lenTrendingRecord == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									PeekData += lenTrendingRecord;
									bt.aryLoadbankHeaderRecords.Add(record_lbh);
								}
							}
							else if (entryType == EntryTypeEnum.LogInterval)
							{
								//This is a constructed structure from an original LoadbankRecord+GroupRecord, so parse them seperately
								LoadbankRecord record_lb = new LoadbankRecord();
								GroupRecord record_g = new GroupRecord();
								int l_parse_lb = record_lb.TryParse(FileVersion, binryData, PeekData);
								// A LogInterval entry is offered to both parsers. It is accepted
								// only if both consume the same length; otherwise reading stops.
								int l_parse_g = record_g.TryParse(binryData, PeekData);
								if (l_parse_lb == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									bt.aryLoadbankRecords.Add(record_lb);
								}
								if (l_parse_g == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									bt.aryGroupRecords.Add(record_g);
								}
								bool ParseOK = (l_parse_lb == l_parse_g);
								if (ParseOK)
								{
									PeekData += l_parse_g;
								}
								else
								{
									Console.WriteLine(DateTime.Now.ToString() + " ::: Parse LogInterval not equal " + l_parse_lb.ToString() + " != " + l_parse_g.ToString());
									no_error_found_so_far = false;
								}
							}
							else if (entryType == EntryTypeEnum.RegularGroup)
							{
								GroupRecord record_g = new GroupRecord();
								int lenTrendingRecord = record_g.TryParse(binryData, PeekData);
								if (lenTrendingRecord == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									PeekData += lenTrendingRecord;
									bt.aryGroupRecords.Add(record_g);
								}
							}
							else if (entryType == EntryTypeEnum.GroupHeaderEntry)
							{
								GroupHeaderRecord record_gh = new GroupHeaderRecord();
								int lenTrendingRecord = record_gh.TryParse(binryData, PeekData);
								if (lenTrendingRecord == 0)
								{
									//ERROR bad data! abort not enough data
									no_error_found_so_far = false;
								}
								else
								{
									PeekData += lenTrendingRecord;
									bt.aryGroupHeaderRecords.Add(record_gh);
								}
							}
							else
							{
								//Unknown entry type: its length is unknown, so reading stops here
								no_error_found_so_far = false;
							}

							int _NewProgress = (int)(((double)PeekData / (double)BytesRead) * 1000);
							if (_NewProgress > (LastProgress + 10))//Only report every 1%
							{
								cta.AppendProgress(null, (_NewProgress / 10d).ToString() + "%");
								LastProgress = _NewProgress;
							}
						}//END WHILE
						cta.ReadingSourceFilePassed = true;
					}
					else
					{
						throw new ArgumentException("File Header had unsupported/corrupt options");
					}
				}
				else
				{
					throw new FormatException("File is empty or otherwise could not be read");
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: ReadBinaryFileToObject(" + filename + ") => " + e?.ToString());
				PeekData = 0;
				cta.eeFailure = e;
				cta.ReadingSourceFilePassed = false;
			}

			return cta.ReadingSourceFilePassed;
		}

		#endregion Reading

		#region Writing / Updating

		#region Single Loadbank Records

		/// <summary>
		/// Appends one loadbank record to the file named by the serial number. On a new or empty
		/// file it first writes the file header, a header record and a LogInterval record. An empty
		/// serial number writes nothing, and exceptions are only logged.
		/// </summary>
		public static void Pushup_Loadbank(LoadbankModelData lmd_ForHeader, LoadbankRecord record, uint LogIntervalMS, bool AlsoDoTheLHR)
		{
			string strLoadbankSN = lmd_ForHeader.SerialNumber;
			if (!String.IsNullOrEmpty(strLoadbankSN))
			{
				string strLogPath = Nodes.GetTrendingDirectory_Loadbanks();
				string strFilename = Nodes.Groups.CoerceValidFileName(strLoadbankSN + "." + File_Extension);
				string strFullFilename = Path.Combine(strLogPath, strFilename);
				// Sampled before the read below; the Position check at open covers a file created
				// or emptied in between.
				bool IsNewFile = !File.Exists(strFullFilename);
				bool NewLHR = AlsoDoTheLHR;
				bool NewRecord = false;

				try
				{
					//try to detect the proper version by reading from the latest file (or create a new version)
					uint Actual_FileVersion = 1;
					if (File.Exists(strFullFilename))
					{
						using (FileStream fs_read = new FileStream(strFullFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							if (fs_read.Length >= CommonFileHeader.NeededBytes)
							{
								byte[] data = new byte[CommonFileHeader.NeededBytes];
								// A single Read may return fewer bytes than requested; the length
								// check above does not guarantee a full header.
								fs_read.Read(data, 0, data.Length);//Already checked length
								CommonFileHeader fh = new CommonFileHeader();
								int parse = fh.TryParse(data, 0);
								if (parse > 0 && fh.isBTLFile())
								{
									Actual_FileVersion = fh.FileVersion;
								}
							}
							fs_read.Close();
							fs_read.Dispose();
						}
					}

					//Continue appending new entries
					byte[] entryData = record.ToBytes(Actual_FileVersion);
					// FileMode.Append places Position at the end, so Position 0 means the file is
					// empty.
					using (FileStream fs_append = new FileStream(strFullFilename, FileMode.Append, FileAccess.Write, FileShare.Read))
					{
						bool NewFile = fs_append.Position == 0;
						if (IsNewFile || NewFile)
						{
							// New files are always stamped version 1, which matches the default
							// Actual_FileVersion.
							CommonFileHeader hdr = new CommonFileHeader(1);//Is this file 1 version supported at this time
							byte[] hdrData = hdr.ToBytes();
							fs_append.Write(hdrData, 0, hdrData.Length);
							NewRecord = true;
							NewLHR = true;
						}
						if (NewLHR)
						{
							LoadbankHeaderRecord lbh = new LoadbankHeaderRecord(lmd_ForHeader);
							byte[] lbh_data = lbh.ToBytes(Actual_FileVersion);
							fs_append.Write(lbh_data, 0, lbh_data.Length);
						}

						if (NewRecord)
						{
							//Append the LogInterval BEFORE the new entry (give the converter, when reading this binary dataformat,
							//a change to read first)
							byte[] le_data = ConvertToLogInterval(entryData, LogIntervalMS);
							fs_append.Write(le_data, 0, le_data.Length);
						}
						if (entryData != null)
						{
							fs_append.Write(entryData, 0, entryData.Length);
						}
						fs_append.Flush();//Write results to disk
						fs_append.Close();
						fs_append.Dispose();
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: Pushup_Loadbank() => " + e?.ToString());
				}
			}
			else
			{
				//Hard to write to anything but the HQ or SN dir here, and the user can prevent both from occurring. So do nothing.
			}
		}

		#endregion Single Loadbank Records

		#region Group Logging

		/// <summary>
		/// Group variant of Pushup_Loadbank. Returns the caught exception, or null on success or
		/// when the name is empty.
		/// </summary>
		public static Exception Pushup_Group(string strGroupName, GroupRecord record, uint LogIntervalMS)
		{
			Exception e = null;
			if (!String.IsNullOrEmpty(strGroupName))
			{
				string strLogPath = Nodes.GetTrendingDirectory_Groups();
				string strFilename = Nodes.Groups.CoerceValidFileName(strGroupName + "." + File_Extension);
				string strFullFilename = Path.Combine(strLogPath, strFilename);
				bool IsNewFile = !File.Exists(strFullFilename);
				// The group header is written only to a new or empty file; the loadbank variant
				// can also force it with AlsoDoTheLHR.
				bool NewGHR = false;
				bool NewRecord = false;

				try
				{
					//try to detect the proper version by reading from the latest file (or create a new version)
					uint Actual_FileVersion = 1;
					if (File.Exists(strFullFilename))
					{
						using (FileStream fs_read = new FileStream(strFullFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							if (fs_read.Length >= CommonFileHeader.NeededBytes)
							{
								byte[] data = new byte[CommonFileHeader.NeededBytes];
								fs_read.Read(data, 0, data.Length);//Already checked length
								CommonFileHeader fh = new CommonFileHeader();
								int parse = fh.TryParse(data, 0);
								if (parse > 0 && fh.isBTLFile())
								{
									Actual_FileVersion = fh.FileVersion;
								}
							}
							fs_read.Close();
							fs_read.Dispose();
						}
					}

					//Continue appending new entries
					byte[] entryData = record.ToBytes(Actual_FileVersion);
					using (FileStream fs_append = new FileStream(strFullFilename, FileMode.Append, FileAccess.Write, FileShare.Read))
					{
						bool NewFile = fs_append.Position == 0;
						if (IsNewFile || NewFile)
						{
							CommonFileHeader hdr = new CommonFileHeader(1);//Is this file 1 version supported at this time
							byte[] hdrData = hdr.ToBytes();
							fs_append.Write(hdrData, 0, hdrData.Length);
							NewRecord = true;
							NewGHR = true;
						}
						if (NewGHR)
						{
							GroupHeaderRecord ghr = new GroupHeaderRecord(strGroupName);
							byte[] ghr_data = ghr.ToBytes();
							fs_append.Write(ghr_data, 0, ghr_data.Length);
						}

						if (NewRecord)
						{
							//Append the LogInterval BEFORE the new entry (give the converter, when reading this binary dataformat,
							//a change to read first)
							byte[] le_data = ConvertToLogInterval(entryData, LogIntervalMS);
							fs_append.Write(le_data, 0, le_data.Length);
						}
						if (entryData != null)
						{
							fs_append.Write(entryData, 0, entryData.Length);
						}
						fs_append.Flush();//Write results to disk
						fs_append.Close();
						fs_append.Dispose();
					}
				}
				catch (Exception e1)
				{
					e = e1;
					Console.WriteLine(DateTime.Now.ToString() + " ::: Pushup_Group() => " + e?.ToString());
				}
			}
			else
			{
				//Hard to write to anything but the HQ or SN dir here, and the user can prevent both from occurring. So do nothing.
			}
			return e;
		}


		#endregion Group Logging

		#region Utility Methods

		/// <summary>
		/// Returns the bytes of a version 1 file header followed by a group header record, as
		/// written at the start of a new group log.
		/// </summary>
		public static byte[] GetFullHeader(string strGroupName)
		{
			List<byte> ary = new List<byte>();
			CommonFileHeader fh = new CommonFileHeader(1);
			GroupHeaderRecord ghr = new GroupHeaderRecord(strGroupName);
			ary.AddRange(fh.ToBytes());
			ary.AddRange(ghr.ToBytes());
			return ary.ToArray();
		}
		public static byte[] GetFullHeader(LoadbankModelData lmd)
		{
			List<byte> ary = new List<byte>();
			CommonFileHeader fh = new CommonFileHeader(1);
			LoadbankHeaderRecord lbh_hdr = new LoadbankHeaderRecord(lmd);
			ary.AddRange(fh.ToBytes());
			ary.AddRange(lbh_hdr.ToBytes(1));
			return ary.ToArray();
		}

		/// <summary>
		/// Writes a 4 byte length and then ASCII bytes. An empty or null string writes nothing at
		/// all, not even a zero length. Non-ASCII characters become '?'.
		/// </summary>
		public static void InsertString(List<byte> ary, string str)
		{
			uint length = (uint)(str?.Length ?? 0);
			if ((length > 0) && (ary != null))
			{
				ary.AddRange(BitConverter.GetBytes(length));
				ary.AddRange(Encoding.ASCII.GetBytes(str));
			}
		}

		#endregion Utility Methods

		#endregion Writing / Updating

		#region FIXED Common Libraries

		//Entry Date (4 bytes)
		//Entry Type (1 byte)
		/// <summary>
		/// Record with a timestamp and a type. Useful and necessary attributes for any header
		/// </summary>
		public abstract class aBaseRecord : BaseLoadbankStruct
		{
			/// <summary>
			/// Size in bytes of the date plus type prefix that starts every record.
			/// </summary>
			public const uint baseRecordSize = 5;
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
			public uint uiEntryDate = 0;
			public EntryTypeEnum EntryType = EntryTypeEnum.Empty;
		}

		/// <summary>
		/// Reference, if needed, to the header that goes on every file. So every request
		/// </summary>
		public class CommonFileHeader : BaseLoadbankStruct
		{
			public static byte[] RealFileMarker
			{
				get
				{
					return Encoding.ASCII.GetBytes("BTL" + "\0");
				}
			}

			public const int NeededBytes = (4 + 4);
			/// <summary>
			/// The default marker never matches RealFileMarker, so a header that was never parsed
			/// fails isBTLFile.
			/// </summary>
			public byte[] _FileMarker = new byte[] { 0x30, 0x30, 0x30, 0x00 };
			public UInt32 FileVersion = 1;

			#region Constructors
			public CommonFileHeader() : base()
			{
				;//Blank constructor
			}
			public CommonFileHeader(uint TheFileVersion) : base()
			{
				this.FileVersion = TheFileVersion;
				this._FileMarker = RealFileMarker;
			}
			#endregion Constructors

			/// <summary>
			/// Compares the 4 marker bytes as one uint.
			/// </summary>
			public bool isBTLFile()
			{
				uint realMarker = BitConverter.ToUInt32(RealFileMarker, 0);
				uint thisMarker = BitConverter.ToUInt32(this._FileMarker, 0);
				return (realMarker == thisMarker);
			}

			public virtual int TryParse(byte[] data, int startIDX)
			{
				int index_read = 0;
				// Returns 0, leaving fields unchanged, when fewer than 8 bytes remain at startIDX.
				if (data.Length >= (startIDX + NeededBytes))//We have enough data to do something
				{
					int i = 0;//Start just at the byte location specified
					this._FileMarker[0] = data[startIDX + i];
					this._FileMarker[1] = data[startIDX + i + 1];
					this._FileMarker[2] = data[startIDX + i + 2];
					this._FileMarker[3] = data[startIDX + i + 3];
					i += 4;
					this.FileVersion = BitConverter.ToUInt32(data, startIDX + i);
					i += 4;
					index_read = i;//Next data to read
					this.ValidParse = ValidParseEnum.Parsed;
				}

				return index_read;
			}

			public virtual byte[] ToBytes()
			{
				List<byte> ary = new List<byte>();

				ary.AddRange(this._FileMarker);//4
				ary.AddRange(BitConverter.GetBytes(this.FileVersion));//4

				return ary.ToArray();
			}
		}

		#endregion FIXED Common Libraries

		#region Thanks for being in my class, don't get me wrong

		public class TemperatureFileHeader : BaseLoadbankStruct
		{
			public uint DeviceID = 0;

		}


		/// <summary>
		/// Something to release the file contents into
		/// </summary>
		public class FileClass
		{
			public string strFilename = "";

			/// <summary>
			/// The header class, helper binary translator master code to
			/// identify important information on this file for the purposes of upgrading, updating, or changing
			/// what is found here.
			/// </summary>
			public CommonFileHeader cfHeader = new CommonFileHeader();
			public List<LoadbankHeaderRecord> aryLoadbankHeaderRecords = new List<LoadbankHeaderRecord>();
			public List<GroupHeaderRecord> aryGroupHeaderRecords = new List<GroupHeaderRecord>();
			public List<GroupRecord> aryGroupRecords = new List<GroupRecord>();
			public List<LoadbankRecord> aryLoadbankRecords = new List<LoadbankRecord>();
			public List<TemperatureDeviceRecord> aryTemperatureDeviceRecords = new List<TemperatureDeviceRecord>();
		}

		#endregion Thanks for being in my class, don't get me wrong
	}
}
