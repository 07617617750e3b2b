/*
 * Turns a list of meter log entries into a set of tab-separated text logs held in StringBuilders,
 * and saves any one of them to disk behind a short header. MeterLogsToRxLogs creates one builder
 * per log name and passes the dictionary to FillInLogs. FillInLogs walks the entries in order and
 * appends one dated min/max/avg row per entry to each fixed-name log. Entries flagged as interval
 * markers add a LogInterval line to every builder instead of a row. Event.log then gets Start and
 * Stop lines at the oldest and newest timestamps that DateRangeIsOK finds, and WriteLogFile puts
 * CreateTextHeader's lines in front of a builder's text and writes the file.
 */
using NorvoRo.Loadbank;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LoadBankUI.Utility
{
    public static class MeterLogUtilities
    {
        /// <summary>
        /// When true, MeterLogsToRxLogs also creates six THDV and three THDI builders; while it is
        /// false, only the event, RMS, frequency and power logs exist.
        /// </summary>
        private static bool THDIncludedInCreation = false;

        /// <summary>
        /// Three-letter month, two-digit day and year, then 24-hour time; the month abbreviation
        /// follows the current culture.
        /// </summary>
        public const string strRxDateFormat = "MMM dd, yy HH:mm:ss";
        /// <summary>
        /// All-zero min/max/avg used for channels an entry has no value for, so those logs still
        /// get one row per entry in the same column layout.
        /// </summary>
        public static readonly MMAVal mmaZERO = new MMAVal() { min = 0.0f, max = 0.0f, avg = 0.0f };

        /// <summary>
        /// Writes the formatted timestamp and a tab, and returns the same builder so value columns
        /// can be chained after it.
        /// </summary>
        public static StringBuilder AppendRxDate(this StringBuilder sb, DateTime dt)
        {
            return sb.AppendFormat("{0}\t", dt.ToString(strRxDateFormat));
        }

        /// <summary>
        /// Appends min, max and avg in that order, each divided by Divisor and followed by a tab;
        /// DoABS writes absolute values, e.g. min -0.9, max 0.8, avg -0.5 give 0.9, 0.8, 0.5. The
        /// division is float, so a Divisor of zero writes Infinity or NaN rather than throwing.
        /// </summary>
        public static StringBuilder AppendMMAVal(this StringBuilder sb, MMAVal m, float Divisor = 1.0f, bool DoABS = false)
        {
            if (DoABS == true)
                return sb.AppendFormat("{0}\t{1}\t{2}\t", Math.Abs(m.min / Divisor), Math.Abs(m.max / Divisor), Math.Abs(m.avg / Divisor));
            return sb.AppendFormat("{0}\t{1}\t{2}\t", (m.min / Divisor), (m.max / Divisor), (m.avg / Divisor));
        }

        /// <summary>
        /// StreamWriter counterpart of AppendRxDate that writes the same text and returns the
        /// writer for chaining.
        /// </summary>
        public static StreamWriter WriteRxDate(this StreamWriter sw, DateTime dt)
        {
            sw.Write(string.Format("{0}\t", dt.ToString(strRxDateFormat)));
            return sw;
        }

        /// <summary>
        /// StreamWriter counterpart of AppendMMAVal, producing the same three tab-terminated
        /// columns with the same Divisor and DoABS handling.
        /// </summary>
        public static StreamWriter WriteMMAVal(this StreamWriter sw, MMAVal m, float Divisor = 1.0f,bool DoABS=false)
        {
            if (DoABS == true)
            {
                sw.Write(string.Format("{0}\t{1}\t{2}\t",
                    Math.Abs(m.min / Divisor),
                    Math.Abs(m.max / Divisor),
                    Math.Abs(m.avg / Divisor)));
            }
            else
            {
                sw.Write(string.Format("{0}\t{1}\t{2}\t",
                    (m.min / Divisor),
                    (m.max / Divisor),
                    (m.avg / Divisor)));
            }

            return sw;
        }

        /// <summary>
        /// Skips entries flagged isLogInterval, tracks the earliest and latest timestamps, and
        /// returns false at the first timestamp not strictly later than the one before it, so a
        /// duplicate counts as out of order: 10:00, 10:01, 10:01 fails at the third. After such a
        /// stop, the out values cover only the entries up to and including that one. With no data
        /// entries, dtOldest stays DateTime.MaxValue and dtNewest DateTime.MinValue.
        /// </summary>
        private static bool DateRangeIsOK(List<MeterLogEntry> meterlogs, out DateTime dtOldest, out DateTime dtNewest)
        {
            bool OK = true;
            DateTime dtOld = DateTime.MaxValue;
            DateTime dtNew = DateTime.MinValue;
            // Starting at MinValue lets any first timestamp later than MinValue pass the ordering
            // check.
            DateTime dtPrior = DateTime.MinValue;
            for (int i = 0; i < meterlogs.Count; i++)
            {
                MeterLogEntry m = meterlogs[i];
                if (m.isLogInterval)
                    continue;
                if (m.Timestamp < dtOld)
                    dtOld = m.Timestamp;
                if (m.Timestamp > dtNew)
                    dtNew = m.Timestamp;
                if (m.Timestamp <= dtPrior)
                {
                    OK = false;
                    break;
                }
                dtPrior = m.Timestamp;
            }
            dtOldest = dtOld;
            dtNewest = dtNew;
            return OK;
        }

        /// <summary>
        /// Builds five lines, each starting with two commas: filename, serial number, site ID, then
        /// the fixed version "1.0" and model "Cx".
        /// </summary>
        public static string CreateTextHeader(string strFilename, string strSerialNumber, string strSiteID)
        {
            string strVersion = "1.0";
            string strModel = "Cx";
            StringBuilder sb = new StringBuilder("");
            sb.AppendFormat(",,Filename: {0}", strFilename).AppendLine();
            sb.AppendFormat(",,EPA ID: {0}", strSerialNumber).AppendLine();
            sb.AppendFormat(",,SITE ID: {0}", strSiteID).AppendLine();
            sb.AppendFormat(",,Version: {0}", strVersion).AppendLine();
            sb.AppendFormat(",,Model: {0}", strModel).AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Adds the same ",,LogInterval: n" line to every builder given, so all logs record an
        /// interval change at the same point in their rows.
        /// </summary>
        public static void AppendLogInterval(int LogIntervalSecs, StringBuilder[] aryFiles)
        {
            foreach (var sb in aryFiles)
                sb.AppendFormat(",,LogInterval: {0}", LogIntervalSecs).AppendLine();
        }

        //fill in dummies for theoretical support...
        private static void ___FillInTHD(List<MeterLogEntry> meterlogs, int ExpectedLogEntrySecs,
            StringBuilder thdVA,
            StringBuilder thdVB,
            StringBuilder thdVC,
            StringBuilder thdIA,
            StringBuilder thdIB,
            StringBuilder thdIC
            )
        {
            // Groups the six builders so that each interval line reaches all of them.
            var aryFiles = new StringBuilder[] { thdVA, thdVB, thdVC, thdIA, thdIB, thdIC };
            AppendLogInterval(ExpectedLogEntrySecs, aryFiles);
            // Seven tab-separated columns: the date, the phase's average RMS value, two zeros, the
            // phase's THD average, and two more zeros.
            string strFormat = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}";
            foreach (var m in meterlogs)
            {
                
                // isLogInterval is tested first, so an entry with both flags uses
                // OptionalLogIntervalSecs; neither kind of marker writes a data row.
                if (m.isLogInterval)
                {
                    AppendLogInterval(m.OptionalLogIntervalSecs, aryFiles);
                    continue;
                }
                //also maybe used... 2022.06.25
                else if (m.isLogInterval2)
                {
                    AppendLogInterval(m.OptionalLogIntervalSecs2, aryFiles);
                    continue;
                }

                string strDate = m.Timestamp.ToString(strRxDateFormat);
                thdVA.AppendFormat(strFormat, strDate, m.voltsAB.avg, 0.0, 0.0, m.thdVA.avg, 0.0, 0.0).AppendLine();
                thdVB.AppendFormat(strFormat, strDate, m.voltsBC.avg, 0.0, 0.0, m.thdVB.avg, 0.0, 0.0).AppendLine();
                thdVC.AppendFormat(strFormat, strDate, m.voltsCA.avg, 0.0, 0.0, m.thdVC.avg, 0.0, 0.0).AppendLine();

                thdIA.AppendFormat(strFormat, strDate, m.ampsA.avg, 0.0, 0.0, m.thdIA.avg, 0.0, 0.0).AppendLine();
                thdIB.AppendFormat(strFormat, strDate, m.ampsB.avg, 0.0, 0.0, m.thdIB.avg, 0.0, 0.0).AppendLine();
                thdIC.AppendFormat(strFormat, strDate, m.ampsC.avg, 0.0, 0.0, m.thdIC.avg, 0.0, 0.0).AppendLine();
            }
        }

        /// <summary>
        /// Writes the expected interval to every builder, then for each entry either an interval
        /// line or one row per fixed-name log. It looks logs up by literal key, so each of those
        /// keys must already be in the dictionary or a KeyNotFoundException is thrown;
        /// MeterLogsToRxLogs adds them all before calling.
        /// </summary>
        private static void FillInLogs(List<MeterLogEntry> meterlogs,int ExpectedLogEntrySecs,
            Dictionary<string, StringBuilder> aryJustTrending)
        {
            // The array holds the same builder instances as the dictionary, so interval lines also
            // reach Event.log and any THD logs, even though they get no data rows here.
            StringBuilder[] aryDerived = aryJustTrending.Values.ToArray();
            AppendLogInterval(ExpectedLogEntrySecs, aryDerived);

            foreach (var m in meterlogs)
            {
                // A marker entry writes only the LogInterval line; isLogInterval wins over
                // isLogInterval2 when both are set.
                if (m.isLogInterval)
                {
                    AppendLogInterval(m.OptionalLogIntervalSecs, aryDerived);
                    continue;
                }
                else if (m.isLogInterval2) //also maybe used... 2022.06.25
                {
                    AppendLogInterval(m.OptionalLogIntervalSecs2, aryDerived);
                    continue;
                }
                // Only voltage logs 1, 2 and 5 carry measured values (voltsAB, voltsCA, voltsBC);
                // the other seven get zero rows, so every RMSV log has the same row count.
                AppendMMAVal(aryJustTrending["RMSV1.log"].AppendRxDate(m.Timestamp), m.voltsAB).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV2.log"].AppendRxDate(m.Timestamp), m.voltsCA).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV3.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV4.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV5.log"].AppendRxDate(m.Timestamp), m.voltsBC).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV6.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV7.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV8.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV9.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["RMSV10.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();

                // Current rows carry a fourth value column, a literal 0, after min/max/avg.
                AppendMMAVal(aryJustTrending["RMSC1.log"].AppendRxDate(m.Timestamp), m.ampsA).Append("0\t").AppendLine();
                AppendMMAVal(aryJustTrending["RMSC2.log"].AppendRxDate(m.Timestamp), m.ampsB).Append("0\t").AppendLine();
                AppendMMAVal(aryJustTrending["RMSC3.log"].AppendRxDate(m.Timestamp), m.ampsC).Append("0\t").AppendLine();
                AppendMMAVal(aryJustTrending["RMSC4.log"].AppendRxDate(m.Timestamp), mmaZERO).Append("0\t").AppendLine();
                AppendMMAVal(aryJustTrending["RMSC5.log"].AppendRxDate(m.Timestamp), mmaZERO).Append("0\t").AppendLine();

                // Only Freq1 carries the measured frequency; Freq2 and Freq3 get zero rows.
                AppendMMAVal(aryJustTrending["Freq1.log"].AppendRxDate(m.Timestamp), m.freq).AppendLine();
                AppendMMAVal(aryJustTrending["Freq2.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();
                AppendMMAVal(aryJustTrending["Freq3.log"].AppendRxDate(m.Timestamp), mmaZERO).AppendLine();

                // Stays at zero and fills the fourth column group of the POWERC2, 3, 5, 6 and 7
                // rows.
                MMAVal mmaDerivedEnergyInterval = mmaZERO;

                // POWERC1 and POWERC4 get the same values: VA, watts and VAR, then the absolute
                // power factor, which makes twelve value columns after the date.
                aryJustTrending["POWERC1.log"]
                        .AppendRxDate(m.Timestamp)
                        .AppendMMAVal(m.totalVA)
                        .AppendMMAVal(m.totalWatts)
                        .AppendMMAVal(m.totalVAR)
                        .AppendMMAVal(m.pf, 1.0f, true)
                        .AppendLine();
                // Dividing the zero groups by 3 still writes 0, so these rows are all zeros in the
                // same twelve-column layout as POWERC1.
                aryJustTrending["POWERC2.log"]
                        .AppendRxDate(m.Timestamp)
                        .AppendMMAVal(mmaZERO, 3.0f)
                        .AppendMMAVal(mmaZERO, 3.0f)
                        .AppendMMAVal(mmaZERO, 3.0f)
                        .AppendMMAVal(mmaDerivedEnergyInterval, 1.0f, true)
                        .AppendLine();
                aryJustTrending["POWERC3.log"]
                    .AppendRxDate(m.Timestamp)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaDerivedEnergyInterval, 1.0f, true)
                    .AppendLine();
                aryJustTrending["POWERC4.log"]
                    .AppendRxDate(m.Timestamp)
                    .AppendMMAVal(m.totalVA)
                    .AppendMMAVal(m.totalWatts)
                    .AppendMMAVal(m.totalVAR)
                    .AppendMMAVal(m.pf, 1.0f, true)
                    .AppendLine();
                aryJustTrending["POWERC5.log"]
                    .AppendRxDate(m.Timestamp)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaDerivedEnergyInterval, 1.0f, true)
                    .AppendLine();
                aryJustTrending["POWERC6.log"]
                    .AppendRxDate(m.Timestamp)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaDerivedEnergyInterval, 1.0f, true)
                    .AppendLine();
                aryJustTrending["POWERC7.log"]
                    .AppendRxDate(m.Timestamp)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaZERO, 3.0f)
                    .AppendMMAVal(mmaDerivedEnergyInterval, 1.0f, true)
                    .AppendLine();
            }

        }


        /// <summary>
        /// Returns a dictionary keyed by log filename (e.g. "RMSV1.log"), with Event.log, RMSV1-10,
        /// RMSC1-5, Freq1-3 and POWERC1-7, plus the THD logs when THDIncludedInCreation is set.
        /// Each builder holds only rows; WriteLogFile adds the header.
        /// </summary>
        public static Dictionary<string, StringBuilder> MeterLogsToRxLogs(List<MeterLogEntry> meterlogs, int ExpectedLogInterval)
        {
            Dictionary<string, System.Text.StringBuilder> JustTrending = new Dictionary<string, StringBuilder>();
            DateTime dtOldest, dtNewest;
            // Also yields the oldest and newest data timestamps used for the Start and Stop lines
            // below.
            bool OK = DateRangeIsOK(meterlogs, out dtOldest, out dtNewest);
            OK = true;  //just a test                  
            if (OK == true)
            {
                JustTrending.Add("Event.log", new StringBuilder(""));
                // Upper bounds are exclusive, so these loops name RMSV1-10, RMSC1-5, POWERC1-7,
                // THDV1-6 and THDI1-3.
                for (int i = 1; i < 11; i++)
                    JustTrending.Add("RMSV" + i.ToString() + ".log", new StringBuilder(""));

                for (int i = 1; i < 6; i++)
                    JustTrending.Add("RMSC" + i.ToString() + ".log", new StringBuilder(""));
                JustTrending.Add("Freq1.log", new StringBuilder(""));
                JustTrending.Add("Freq2.log", new StringBuilder(""));
                JustTrending.Add("Freq3.log", new StringBuilder(""));

                for (int i = 1; i < 8; i++)
                    JustTrending.Add("POWERC" + i.ToString() + ".log", new StringBuilder(""));

                if (THDIncludedInCreation == true)
                {
                    for (int i = 1; i < 7; i++)
                        JustTrending.Add("THDV" + i.ToString() + ".log", new StringBuilder(""));
                    for (int i = 1; i < 4; i++)
                        JustTrending.Add("THDI" + i.ToString() + ".log", new StringBuilder(""));
                }
                // Must run after every key has been added, because FillInLogs indexes each log by
                // name.
                FillInLogs(meterlogs, ExpectedLogInterval, JustTrending);

                // These lines follow the LogInterval lines FillInLogs already wrote to Event.log:
                // Start with code 0 at the oldest timestamp, Stop with code 1 at the newest. With
                // no data entries, the timestamps are DateTime.MaxValue and MinValue.
                JustTrending["Event.log"].AppendLine(",,NewPeakDur: 1");
                JustTrending["Event.log"].AppendFormat("{0}\t{1}\t{2}", dtOldest.ToString(strRxDateFormat), 0, "Start").AppendLine();
                JustTrending["Event.log"].AppendFormat("{0}\t{1}\t{2}", dtNewest.ToString(strRxDateFormat), 1, "Stop").AppendLine();
            }
            return JustTrending;
        }

        /// <summary>
        /// Returns false, writing nothing, if the directory is missing or the write throws.
        /// Otherwise it writes the header followed by the contents, replacing any existing file of
        /// that name, and returns true. The same string fills both the serial-number and site-ID
        /// header lines.
        /// </summary>
        public static bool WriteLogFile(string strSiteDirectory, string strFilename, string strSerialAndSite, StringBuilder sbContents)
        {
            bool bRet = false;
            if (Directory.Exists(strSiteDirectory) == true)
            {
                string strContents = CreateTextHeader(strFilename, strSerialAndSite, strSerialAndSite);
                try
                {
                    string strFileToCreate = Path.Combine(strSiteDirectory, strFilename);
                    string strWhole = strContents;
                    strWhole += sbContents.ToString();
                    File.WriteAllText(strFileToCreate, strWhole);
                    bRet = true;
                }
                catch (Exception ex)
                {
                    bool breakpointOnly = (ex.Message == "");
                }


            }
            return bRet;
        }
    }
}
