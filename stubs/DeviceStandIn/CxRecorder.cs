/*
 * Answers Cx recorder commands from memory: built by the "cx" option for an IP, it listens on
 * CxHandler.RX_SOFTWARE_PORT, and Answer turns each command code into reply bytes, or null for a
 * code it does not handle. Sample state, swell timing (elapsed time counted at 60 cycles a
 * second), an event counter, field notes and written log files live only in its fields. Files are
 * keyed by their 50-byte directory plus 20-byte name. Free space is 8 GiB less the file and note
 * bytes. Display values come from Program's bus volts and currents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;
using CMD = NorvoRo.SimpleCx.CxCommands.CxCMDS;

namespace DeviceStandIn
{
    /// <summary>
    /// A Cx power-quality recorder on CxHandler.RX_SOFTWARE_PORT: sample state, swell capture,
    /// snapshots, field notes and log files are its own state; its display shows the bus voltage
    /// and the currents the load banks of this stand-in draw.
    /// </summary>
    internal sealed class CxRecorder : MsgSys16Device
    {
        const ulong TOTAL_SPACE = 8UL << 30;
        const int PAGE_SIZE = 4096;
        const double CYCLES_PER_SECOND = 60.0;

        [Option("cx")]
        static void AddCx(string ip)
        {
            new CxRecorder(IPAddress.Parse(ip));
        }

        short SampleState = (short)MonitorSampleState.Stopped;
        bool SwellRecording = false;
        DateTime SwellStart;
        int SwellDurationCycles;
        uint LastEventID = 0;
        List<FieldNoteCommandType> Notes = new List<FieldNoteCommandType>();
        int LastNoteID = 0;
        DateTime NotesModified = DateTime.Now;
        readonly string LogsDirectory = CxCommands.strNANDLogsDirectory + DateTime.Now.ToString("yyyyMMdd") + "/";
        Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        CxRecorder(IPAddress ip) : base(ip)
        {
            Listen(CxHandler.RX_SOFTWARE_PORT);
        }

        protected override byte[] Answer(ushort cmd, byte[] data)
        {
            switch ((CMD)cmd)
            {
                case CMD.GET_SYSTYPE:
                    return BitConverter.GetBytes((int)CxCommands.SystemType.Blackfin);
                case CMD.GET_TIME:
                    uint[] now = ByteManip.ConvertFromNET(DateTime.Now);
                    return Join((int)now[0], (int)now[0], (int)now[1], (int)now[1]);
                case CMD.SET_SAMPLE_STATE:
                    SampleState = BitConverter.ToInt16(data, 0);
                    return new byte[0];
                case CMD.GET_SAMPLE_STATE:
                    return BitConverter.GetBytes(SampleState);
                case CMD.SET_SWELL_STATE:
                    SwellRecording = BitConverter.ToInt32(data, 0) != 0;
                    SwellStart = DateTime.Now;
                    SwellDurationCycles = BitConverter.ToInt32(data, 4);
                    return NewEvent();
                case CMD.GET_SWELL_STATE:
                    int elapsed = SwellRecording ? (int)((DateTime.Now - SwellStart).TotalSeconds * CYCLES_PER_SECOND) : 0;
                    if (elapsed >= SwellDurationCycles)
                    {
                        SwellRecording = false;
                        elapsed = 0;
                    }
                    return Join(SwellRecording ? (int)SwellStates.Recording : (int)SwellStates.Empty, elapsed);
                case CMD.TAKE_SNAPSHOT:
                    return NewEvent();
                case CMD.GET_LOGSFREE2:
                    ulong used = (ulong)(Files.Values.Sum(f => f.Length) + Notes.Count * FieldNoteCommandType.BYTE_SIZE);
                    return BitConverter.GetBytes(TOTAL_SPACE - used).Concat(BitConverter.GetBytes(TOTAL_SPACE)).ToArray();
                case CMD.GET_DISPLAY_VALUES:
                    return DisplayValues().ToBytes();
                case CMD.SET_FIELD_NOTE:
                    FieldNoteCommandType fn = new FieldNoteCommandType();
                    fn.ParseByteData(data);
                    fn.FieldNoteID = ++LastNoteID;
                    Notes.Add(fn);
                    NotesModified = DateTime.Now;
                    return BitConverter.GetBytes(fn.FieldNoteID);
                case CMD.GET_FIELD_NOTE:
                    int index = BitConverter.ToInt32(data, 0);
                    return (index >= 0 && index < Notes.Count ? Notes[index] : new FieldNoteCommandType()).ToBytes();
                case CMD.DELETE_FIELD_NOTE:
                    int removed = Notes.RemoveAll(n => n.FieldNoteID == BitConverter.ToInt32(data, 0));
                    NotesModified = DateTime.Now;
                    return BitConverter.GetBytes(removed > 0 ? 0 : -1);
                case CMD.GET_FIELD_NOTE_STATUS:
                    return BitConverter.GetBytes(ByteManip.ConvertFromNET(NotesModified)[0]);
                case CMD.GET_CURRLOGDIR:
                    return ByteManip.StringToFixedSizeByteArray(LogsDirectory, LogsDirectory.Length + 1, true);
                case CMD.GET_FILE_SIZE:
                    return Join(File(data)?.Length ?? -1, 0, 0, 0);
                case CMD.GET_HEADERINFO:
                    return (File(data) ?? new byte[0]).Take(80).ToArray();
                case CMD.GET_LOGFILE_EXT:
                    byte[] file = File(data);
                    int from = (int)BitConverter.ToUInt32(data, 72);
                    return BitConverter.GetBytes(file?.Length ?? -1).Concat((file ?? new byte[0]).Skip(from).Take(PAGE_SIZE)).ToArray();
                case CMD.WRITE_LOGFILE:
                    Files[FileKey(data)] = data.Skip(70).ToArray();
                    return BitConverter.GetBytes(0);
            }
            return null;
        }

        /// <summary>
        /// A snapshot or a swell start is logged as a new event, stamped now.
        /// </summary>
        byte[] NewEvent()
        {
            return Join(0, (int)++LastEventID, (int)ByteManip.ConvertFromNET(DateTime.Now)[0]);
        }

        DispValsType DisplayValues()
        {
            DispValsType dv = new DispValsType();
            dv.stat = 0;
            double ln = Program.BusVolts / Math.Sqrt(3.0);
            dv.volts = new double[] { ln, ln, Program.BusVolts, Program.BusVolts, ln, Program.BusVolts };
            dv.curr = Program.BusCurrents();
            return dv;
        }

        /// <summary>
        /// Requests name a file by a 50-byte directory and a 20-byte name.
        /// </summary>
        static string FileKey(byte[] data)
        {
            return ByteManip.ByteArrayToChoppedString(data, 0, 50) + ByteManip.ByteArrayToChoppedString(data, 50, 20);
        }

        byte[] File(byte[] data)
        {
            byte[] file;
            return Files.TryGetValue(FileKey(data), out file) ? file : null;
        }

        static byte[] Join(params int[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }
    }
}
