/*
 * Carries the state of one log conversion. It holds the inputs (source file, output directory,
 * requested date window, cancellation token), the results (deserialized file, field notes,
 * observed min/max dates, pass flags, failure exception) and progress text sent through an
 * IProgress. ConvertToRxLogs opens one BinaryWriter per log name in RxFiles and hands this object
 * to RxBL.FillInLogs to fill them. It then writes the field notes and two Event.lgd entries built
 * from dtMin and dtMax, and closes every writer. TheFile and diOutputDirectory must be set before
 * ConvertToRxLogs runs.
 */
using static LoadBankUI.Trending.BinaryTrending;
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace LoadBankUI.Trending
{
    public class ConversionTaskArgument
    {
        /// <summary>
        /// When left null, ExactProgress and AppendProgress update the text fields without
        /// reporting anywhere.
        /// </summary>
        public IProgress<ConversionTaskArgument> progress = null;
        public string strProgressConsole = "";
        public string strProgressDelta = "";
        /// <summary>
        /// Checked once in ConvertToRxLogs, right after FillInLogs; a default token never signals
        /// cancellation.
        /// </summary>
        public CancellationToken ct;
        //Input Items
        public FileInfo fiLoadbankBTL = null;
        public DirectoryInfo diOutputDirectory = null;
        /// <summary>
        /// Set by the catch in ConvertToRxLogs, including to an OperationCanceledException when the
        /// token fires.
        /// </summary>
        public Exception eeFailure = null;
        //Source File[2] Processed
        public bool ReadingSourceFilePassed = false;
        //Secondary File Processed[3]
        public bool CreatingSecondaryFilesPassed = false;
        public DateTime? dtRequestedMin = null;
        public DateTime? dtRequestedMax = null;
        /// <summary>
        /// Contains the deserialized file from Loadbank
        /// </summary>
        public FileClass TheFile = null;
        /// <summary>
        /// pretty filename into which CSV contents will be placed
        /// </summary>
        public string strOutputCSVFilename = "";
        /// <summary>
        /// String to separate data in CSV file
        /// Default= ", " but "," is possible
        /// </summary>
        public string CSVSeparator = ", ";
        /// <summary>
        /// Logfiles, keyed by filename
        /// </summary>
        public Dictionary<string, BinaryWriter> RxFiles = new Dictionary<string, BinaryWriter>();
        /// <summary>
        /// Usually, not always
        /// minDATE = readData.Min( d => d["timestamp"]);
        /// </summary>
        public DateTime dtMin = DateTime.MaxValue;
        /// <summary>
        /// Usually not always
        /// maxDATE = readData.Max(d => d["timestamp"]);
        /// </summary>
        public DateTime dtMax = DateTime.MinValue;
        /// <summary>
        /// All field notes encountered in the read file
        /// </summary>
        public List<FieldNoteEntry> FieldNotes = new List<FieldNoteEntry>();
        /// <summary>
        /// Set the EXACT progress string for the task
        /// </summary>
        /// <param name="strConsole">255 Characters or so?</param>
        /// <param name="strDelta">Change to go from old to new?</param>
        public void ExactProgress(string strConsole, string strDelta)
        {
            // A null argument keeps the current text, while an empty string clears it.
            if (strConsole != null)
            {
                strProgressConsole = strConsole;
            }
            if (strDelta != null)
            {
                strProgressDelta = strDelta;
            }
            if (this.progress != null)
            {
                // Passes this instance rather than a copy, so the receiver reads whatever the
                // fields hold when it looks at them.
                this.progress.Report(this);
            }
        }
        /// <summary>
        /// The console text grows by concatenation, but the delta text is replaced, not appended.
        /// </summary>
        public void AppendProgress(string strAppendConsole, string strDelta)
        {
            if (strAppendConsole != null)
            {
                strProgressConsole += strAppendConsole;
            }
            if (strDelta != null)
            {
                strProgressDelta = strDelta;
            }

            if (this.progress != null)
            {
                this.progress.Report(this);
            }
        }
        /// <summary>
        /// Both bounds are exclusive and a null bound is open. With dtRequestedMin at 10:00, a
        /// 10:00 timestamp fails and 10:00:01 passes.
        /// </summary>
        public bool DatePasses(DateTime dt)
        {
            bool b = true;
            if (dtRequestedMin != null && dt <= dtRequestedMin.Value)
            {
                b = false;
            }

            if (dtRequestedMax != null && dt >= dtRequestedMax.Value)
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// Creates the Rx log files in the output directory, fills them
        /// and closes them.
        /// </summary>
        /// <returns></returns>
        public bool ConvertToRxLogs()
        {
            ConversionTaskArgument args = this;
            // Read before the try block, so a null diOutputDirectory throws out of the method
            // instead of being stored in eeFailure.
            var strDirectory = args.diOutputDirectory.FullName;
            BinaryTrending.FileClass fc = args.TheFile;
            try
            {
                // CreateDirectory does nothing when the directory already exists.
                Directory.CreateDirectory(strDirectory);
                // If the directory still is not there, nothing is written, eeFailure stays unset
                // and the method returns false.
                if (Directory.Exists(strDirectory))
                {
                    string strSerial = "";
                    if (args.TheFile.aryLoadbankHeaderRecords.Count > 0)
                    {
                        // The serial comes from the first header record only; a null record or
                        // null serial yields an empty string.
                        strSerial = args.TheFile.aryLoadbankHeaderRecords[0]?.SerialNumber ?? "";
                    }

                    // Builds 27 names in all: Event, FieldNotes, 10 RMSV, 5 RMSC, 3 Freq and 7
                    // POWERC files.
                    List<string> RxFilenames = new List<string>();
                    RxFilenames.Add("Event.lgd");
                    RxFilenames.Add("FieldNotes.lgd");

                    for (int x = 1; x <= 10; x++)
                    {
                        RxFilenames.Add("RMSV" + x + ".lgd");
                    }
                    for (int x = 1; x <= 5; x++)
                    {
                        RxFilenames.Add("RMSC" + x + ".lgd");
                    }
                    for (int x = 1; x <= 3; x++)
                    {
                        RxFilenames.Add("Freq" + x + ".lgd");
                    }
                    for (int x = 1; x <= 7; x++)
                    {
                        RxFilenames.Add("POWERC" + x + ".lgd");
                    }

                    foreach (var v in RxFilenames)
                    {
                        // Dictionary.Add throws on a name already present, for example on a second
                        // call with the same object. The catch then disposes the writers that were
                        // already opened.
                        args.RxFiles.Add(v, RxBL.oFS(strDirectory, v, strSerial));
                    }

                    RxBL.FillInLogs(args);
                    // A cancellation here skips the remaining writes and lands in the catch, which
                    // disposes every writer.
                    args.ct.ThrowIfCancellationRequested();


                    //Write Serialization:
                    if (args.FieldNotes.Count > 0)
                    {
                        BinaryWriter bw = args.RxFiles["FieldNotes.lgd"];
                        // The closing note is added to the FieldNotes list itself, so the list
                        // keeps one extra entry after the call. Notes are written only when at
                        // least one was collected.
                        args.FieldNotes.Add(new NorvoRo.Loadbank.Extracted.FieldNoteEntry(DateTime.Now, -1, $"(Logs Converted)"));
                        foreach (var v in args.FieldNotes)
                        {
                            var arByte = v.ToBytes();
                            bw.BaseStream.Write(arByte, 0, arByte.Length);
                        }
                    }
                    // dtMin goes out with slot 0 and false, and dtMax with slot 1 and true.
                    uint uiPaySlot = 0;
                    args.RxFiles["Event.lgd"].Write(RxBL.bEVSS(args.dtMin, uiPaySlot++, false));
                    args.RxFiles["Event.lgd"].Write(RxBL.bEVSS(args.dtMax, uiPaySlot++, true));

                    // Each writer is flushed and closed here on success; after an exception the
                    // catch below closes them.
                    foreach (var strRxFilename in args.RxFiles.Keys)
                    {
                        BinaryWriter bw = args.RxFiles[strRxFilename];
                        bw.Flush();
                        bw.Close();
                        bw.Dispose();
                    }
                    // Reached only after every writer has closed without an exception.
                    args.CreatingSecondaryFilesPassed = true;

                }
            }
            catch (Exception ee)
            {
                args.eeFailure = ee;
                args.CreatingSecondaryFilesPassed = false;
                Console.WriteLine(DateTime.Now.ToString() + " ::: ConvertToRxLogs() => " + ee.ToString());
                foreach (var bwOpen in args.RxFiles.Values)
                {
                    try
                    {
                        // Each Dispose is wrapped on its own so one failing writer does not stop
                        // the rest from being released.
                        bwOpen?.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return args.CreatingSecondaryFilesPassed;
        }
    }
}
