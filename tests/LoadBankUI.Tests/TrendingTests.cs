/*
 * Checks the trending path end to end. Binary trend logs are built by hand (file header,
 * log-interval entry, records), read back with BinaryTrending, split into daily CSV files and
 * converted to binary and text Rx logs. Other tests check that reading stops at an unknown or
 * cut-off entry, and that MeterLogFilter lists ISO weeks. The last test has the Nodes timer calls
 * write unit and group logs from two StandIn banks. Each test's files go into a folder under HOME
 * made by NewFolder. ArgsFor points the conversion at a log and gives it a separate output folder
 * and a token that cancels after five seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LoadBankUI.Trending;
using LoadBankUI.Utility;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class TrendingTests
    {
        /// <summary>
        /// Only the time and kW vary between readings. The fixed voltage, temperature and Switch2
        /// bit are what the read-back asserts compare against.
        /// </summary>
        private static LoadbankRecord Reading(DateTime when, double kw)
        {
            return new LoadbankRecord
            {
                EntryDate = when,
                EntryType = EntryTypeEnum.RegularLoadbank,
                SystemVolts = 480,
                SystemFrequency = 60,
                Applied_KW = kw,
                VoltsAB = 479.5,
                CurrentA = 60.1,
                KW = kw,
                IO = (uint)(SoftIOBitMask.SystemInControl | SoftIOBitMask.Switch2),
                OnBoardTemp = 88.5,
            };
        }

        /// <summary>
        /// A unit's trend log as Pushup_Loadbank lays it out: file header, log interval (2 s), then
        /// a 50 kW reading at t0 and a 12.5 kW one secondsLater; read back.
        /// </summary>
        static ConversionTaskArgument TrendLog(string name, DateTime t0, int secondsLater)
        {
            LoadbankRecord first = Reading(t0, 50);
            List<byte> file = new List<byte>(new BinaryTrending.CommonFileHeader(1).ToBytes());
            // The log-interval entry is built from the first record's bytes with 2000 ms. Read
            // back, it becomes the first list item, carrying LogIntervalMS 2000.
            file.AddRange(BinaryTrending.ConvertToLogInterval(first.ToBytes(1), 2000));
            file.AddRange(first.ToBytes(1));
            file.AddRange(Reading(t0.AddSeconds(secondsLater), 12.5).ToBytes(1));
            // The folder and the file share the name, so ArgsFor's output folder becomes "out-"
            // plus that name.
            string btl = Path.Combine(NewFolder(name), name + "." + BinaryTrending.File_Extension);
            File.WriteAllBytes(btl, file.ToArray());
            ConversionTaskArgument cta = ArgsFor(btl);
            // Reading fills cta.TheFile, which the tests then inspect and convert.
            Assert.True(BinaryTrending.ReadBinaryFileToObject(cta));
            return cta;
        }

        [Fact]
        public void BinaryTrendLogReadsBackAndSplitsIntoDailyCsv()
        {
            // This is two seconds before midnight. With secondsLater 4, the second reading falls
            // two seconds after midnight, on the next day.
            DateTime day1 = new DateTime(2024, 3, 5, 23, 59, 58);
            ConversionTaskArgument cta = TrendLog("SN1", day1, 4);
            List<LoadbankRecord> read = cta.TheFile.aryLoadbankRecords;
            // The log-interval entry sits in the same list as the readings, ahead of them.
            Assert.Equal("LogInterval RegularLoadbank RegularLoadbank", string.Join(" ", read.Select(r => r.EntryType)));
            Assert.Equal(2000u, read[0].LogIntervalMS);
            Assert.Equal(day1, read[1].EntryDate);
            Assert.Equal(day1.AddSeconds(4), read[2].EntryDate);
            Assert.Equal(12.5, read[2].KW);
            Assert.Equal(479.5, read[1].VoltsAB);
            Assert.Equal(88.5, read[1].OnBoardTemp);
            Assert.True(read[1].IO.IsSet(SoftIOBitMask.Switch2));

            // One CSV a day: the reading after midnight opens the next day's file.
            Assert.True(BinaryTrending.StreamBinaryFileToCSVStream(cta));
            // The CSV names are the day followed by "_" and strOutputCSVFilename.
            string[] day1Csv = File.ReadAllLines(Path.Combine(cta.diOutputDirectory.FullName, "2024-03-05_out.csv"));
            string[] day2Csv = File.ReadAllLines(Path.Combine(cta.diOutputDirectory.FullName, "2024-03-06_out.csv"));
            Assert.Equal(2, day1Csv.Length);
            Assert.StartsWith("2024-03-05 23:59:58, RegularLoadbank, 480, 60,", day1Csv[1]);
            Assert.StartsWith("2024-03-06 00:00:02, RegularLoadbank,", day2Csv[1]);
        }

        [Fact]
        public void MeterLogFilterListsEachIsoWeekOnce()
        {
            // Wednesday to the Wednesday after: ISO weeks 1 and 2 of 2024, each once.
            MeterLogFilter filter = new MeterLogFilter(new System.Windows.Forms.SelectionRange(new DateTime(2024, 1, 3), new DateTime(2024, 1, 10)), false);
            // The eight days cross from one ISO week into the next. Days of the same week
            // collapse, so each week is listed once.
            Assert.Equal(new[] { 1, 2 }, filter.aryDates.Select(p => p.WeekNumber));
            Assert.All(filter.aryDates, p => Assert.Equal(2024, p.Year));
        }

        /// <summary>A new folder for one test's files (under the test host's HOME).</summary>
        static string NewFolder(string name)
        {
            // CreateDirectory returns an existing folder as it is, so a rerun reuses it and
            // overwrites files of the same name.
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name)).FullName;
        }

        static ConversionTaskArgument ArgsFor(string btl)
        {
            return new ConversionTaskArgument
            {
                fiLoadbankBTL = new FileInfo(btl),
                diOutputDirectory = new DirectoryInfo(NewFolder("out-" + Path.GetFileNameWithoutExtension(btl))),
                strOutputCSVFilename = "out.csv",
                ct = new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token
            };
        }

        [Fact]
        public void ReadingStopsAtAnUnknownEntryOrACutOffRecord()
        {
            var lr = new LoadbankRecord { uiEntryDate = 1000, EntryType = EntryTypeEnum.RegularLoadbank, KW = 12.5 };
            var bytes = new List<byte>(new BinaryTrending.CommonFileHeader(1).ToBytes());
            bytes.AddRange(lr.ToBytes(1));
            bytes.AddRange(new byte[] { 0xE8, 0x03, 0, 0, 0xEE });   // an entry of no known type
            bytes.AddRange(lr.ToBytes(1));
            string btl = Path.Combine(NewFolder("unknown-type"), "unknown-type.BTL");
            File.WriteAllBytes(btl, bytes.ToArray());

            var cta = ArgsFor(btl);
            // Reading still reports success. The record after the unknown entry is dropped, so
            // only the first one remains.
            Assert.True(BinaryTrending.ReadBinaryFileToObject(cta));
            Assert.Equal(12.5, Assert.Single(cta.TheFile.aryLoadbankRecords).KW);

            // A last record cut short, as by an interrupted write: the records before it are read.
            bytes.RemoveRange(bytes.Count - lr.ToBytes(1).Length - 5, 5);
            bytes.RemoveRange(bytes.Count - 10, 10);
            File.WriteAllBytes(btl, bytes.ToArray());
            cta = ArgsFor(btl);
            Assert.True(BinaryTrending.ReadBinaryFileToObject(cta));
            // The partial record is dropped without failing the read.
            Assert.Equal(12.5, Assert.Single(cta.TheFile.aryLoadbankRecords).KW);
        }

        [Fact]
        public void ConvertedTrendLogBecomesBinaryRxLogs()
        {
            DateTime t0 = new DateTime(2024, 3, 5, 10, 0, 0);
            var cta = TrendLog("rx", t0, 2);
            Assert.True(cta.ConvertToRxLogs());
            // ConvertToRxLogs writes 27 binary logs for this trend log; the text path in the next
            // test writes 26.
            Assert.Equal(27, cta.diOutputDirectory.GetFiles("*.lgd").Length);
            using (var br = new BinaryReader(File.OpenRead(Path.Combine(cta.diOutputDirectory.FullName, "RMSV1.lgd"))))
            {
                // The strings are length-prefixed, as BinaryReader.ReadString expects: first the
                // log's own file name, then an empty one because no header record was written.
                Assert.Equal("RMSV1.lgd", br.ReadString());
                Assert.Equal("", br.ReadString());   // no unit header record in this log
                // Next come the 9-byte log-interval entry built from t0 and 2000 ms, then the
                // first reading's time, type and three singles. All three singles equal the
                // reading's VoltsAB.
                Assert.Equal(BinaryTrending.ToLogInterval(t0, 2000), br.ReadBytes(9));
                Assert.Equal(NorvoRo.Loadbank.Extracted.ByteManip.ConvertFromNET(t0)[0], br.ReadUInt32());
                Assert.Equal((byte)EntryTypeEnum.RegularReading, br.ReadByte());
                Assert.Equal(new[] { 479.5f, 479.5f, 479.5f }, new[] { br.ReadSingle(), br.ReadSingle(), br.ReadSingle() });
            }
            byte[] events = File.ReadAllBytes(Path.Combine(cta.diOutputDirectory.FullName, "Event.lgd"));
            // The last 18 bytes of the event log are two entries: one at t0 and one two seconds
            // later, when the second reading came.
            Assert.Equal(RxBL.bEVSS(t0, 0, false).Concat(RxBL.bEVSS(t0.AddSeconds(2), 1, true)), events.Skip(events.Length - 18));
        }

        [Fact]
        public void MeterLogsBecomeTextRxLogs()
        {
            DateTime t0 = new DateTime(2022, 6, 25, 14, 3, 7);
            var entries = new List<MeterLogEntry>
            {
                new MeterLogEntry { Timestamp = t0, voltsAB = new MMAVal { min = 479, max = 481, avg = 480 }, pf = new MMAVal { min = -0.5f, max = -0.5f, avg = -0.5f } },
                new MeterLogEntry { isLogInterval = true, OptionalLogIntervalSecs = 5 },
                new MeterLogEntry { Timestamp = t0.AddSeconds(5) },
            };
            string dir = NewFolder("meterlogs");
            // The 2 is the interval written ahead of the first reading, the ",,LogInterval: 2"
            // line asserted below. The interval entry switches it to 5.
            foreach (var log in MeterLogUtilities.MeterLogsToRxLogs(entries, 2))
            {
                Assert.True(MeterLogUtilities.WriteLogFile(dir, log.Key, "SN1", log.Value));
            }
            // One text log is written for each key returned, 26 in all here.
            Assert.Equal(26, Directory.GetFiles(dir, "*.log").Length);
            string d0 = t0.ToString(MeterLogUtilities.strRxDateFormat);
            string[] rmsv1 = File.ReadAllLines(Path.Combine(dir, "RMSV1.log"));
            Assert.Equal(new[] { ",,Filename: RMSV1.log", ",,EPA ID: SN1" }, rmsv1.Take(2));
            Assert.Equal(new[] { ",,LogInterval: 2", d0 + "\t479\t481\t480\t", ",,LogInterval: 5" }, rmsv1.Skip(5).Take(3));
            // The power factor of -0.5 is written without its sign.
            Assert.EndsWith("0.5\t0.5\t0.5\t", File.ReadAllLines(Path.Combine(dir, "POWERC1.log"))[6]);
            string[] events = File.ReadAllLines(Path.Combine(dir, "Event.log"));
            Assert.Equal(d0 + "\t0\tStart", events[events.Length - 2]);
        }

        [Fact]
        public void TimerCallsWriteUnitAndGroupTrendLogsThatConvert()
        {
            string[] ips = { "127.0.0.41", "127.0.0.42" };
            using (var f = new System.Windows.Forms.Form())
            using (new StandIn("--loadbank", ips[0], "--loadbank", ips[1]))
            {
                f.Show();   // the poller table is refreshed only while the program has a usable window
                var units = ips.Select(ScriptTests.Connect).ToArray();
                try
                {
                    foreach (var u in units) Nodes.Poller.AddTCPPoller(u);
                    // The group's 100 is the MaxKW checked in each group reading at the end of the
                    // test.
                    GroupsTests.SetGroups(("Trend", 100, false, units.Select(u => u.LastModel.MAC).ToArray()));
                    SettingsHandler.Nodes.EnableTrendingLogs = true;
                    SettingsHandler.Nodes.TrendingLogInterval = 1000;

                    // Three log intervals of the main window's timers (the writer counts 500 ms a call).
                    for (int i = 0; i < 6; i++)
                    {
                        // Each pass runs the main window's timer work in order: the unattended
                        // tasks, sampling, then writing. Six passes 500 ms apart make three 1000
                        // ms intervals, hence three readings per log.
                        Nodes.ThingsThatHappenWithoutUI("test");
                        Nodes.CollectTrendingRecords();
                        Nodes.HandleWritingTrendingLogs();
                        Thread.Sleep(500);
                    }
                    // An interval in which nothing was sampled writes no reading.
                    Nodes.HandleWritingTrendingLogs();
                    Nodes.HandleWritingTrendingLogs();

                    var unit = units[0];
                    var cta = ArgsFor(Path.Combine(Nodes.GetTrendingDirectory_Loadbanks(), unit.LastModel.SerialNumber + "." + BinaryTrending.File_Extension));
                    Assert.True(BinaryTrending.ReadBinaryFileToObject(cta));
                    Assert.Equal(unit.LastModel.SerialNumber, cta.TheFile.aryLoadbankHeaderRecords[0].SerialNumber);
                    var readings = cta.TheFile.aryLoadbankRecords.Where(r => r.EntryType == EntryTypeEnum.RegularLoadbank).ToList();
                    Assert.Equal(3, readings.Count);
                    // The StandIn reports steady values, so every reading matches the last
                    // payload's voltage, and OnBoardTemp matches TemperatureF.
                    Assert.All(readings, r => Assert.Equal(unit.LastPayload.VoltsAB, r.VoltsAB, 3));
                    Assert.All(readings, r => Assert.Equal(unit.LastPayload.TemperatureF, r.OnBoardTemp, 3));

                    Assert.True(BinaryTrending.StreamBinaryFileToCSVStream(cta));
                    // The readings are stamped as they are taken, so the CSV is named after the
                    // current day.
                    Assert.True(File.Exists(Path.Combine(cta.diOutputDirectory.FullName, DateTime.Now.ToString("yyyy-MM-dd") + "_out.csv")));

                    // The group's log is named after the group.
                    var gcta = ArgsFor(Path.Combine(Nodes.GetTrendingDirectory_Groups(), "Trend." + BinaryTrending.File_Extension));
                    Assert.True(BinaryTrending.ReadBinaryFileToObject(gcta));
                    Assert.Equal("Trend", gcta.TheFile.aryGroupHeaderRecords[0].strGroupName);
                    var groupReadings = gcta.TheFile.aryGroupRecords.Where(r => r.EntryType == EntryTypeEnum.RegularGroup).ToList();
                    Assert.Equal(3, groupReadings.Count);
                    Assert.All(groupReadings, r => { Assert.Equal(2u, r.ActiveUnits); Assert.Equal(60.0, r.TapPositionFrequency); Assert.Equal(100.0, r.MaxKW); });
                }
                finally
                {
                    // Trending is switched off again so that later tests' polls write no logs.
                    SettingsHandler.Nodes.EnableTrendingLogs = false;
                    ScriptTests.Disconnect(units);
                }
            }
        }
    }
}
