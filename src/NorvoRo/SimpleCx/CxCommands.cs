/*
 * Wraps request/reply commands to a device reached over a connected Socket, with one static method
 * per command. Each method packs a small payload with BitConverter and ByteManip and hands it,
 * with a CxCMDS number, to MsgSys16.WriteReadMessage. It then splits the reply with
 * MsgSys16.GetCommand and GetData. A reply is accepted only when its command number is the request
 * number plus one, and then only if its data is long enough for the fields read at fixed offsets.
 * Results come back through out parameters, and a ResultStatus tells which stage failed. No state
 * is kept between calls, so the caller owns the socket and the order of calls, such as paging
 * through field notes by index.
 */
using NorvoRo.Loadbank.Extracted;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace NorvoRo.SimpleCx
{
    /// <summary>
    /// Most command methods share one shape. They return ERROR_EXCEPTION and leave their out values
    /// at defaults when the socket is null or not connected. They return ERROR_INVALID_RETURN when
    /// the reply command is not the request plus one, and ERROR_INSUFFICIENT_BLOCKSIZE when the
    /// reply data is shorter than the fields they read.
    /// </summary>
    public static class CxCommands
    {

        /// <summary>
        /// Upper bound on the chunk UploadFile will send; a longer chunk is refused before anything
        /// goes out.
        /// </summary>
        public const int MAX_BLOCKSIZE = 1024 * 60; // 61,440

        public const string strNANDLogsDirectory = "/mnt/NAND/logs/";

        /// <summary>
        /// Command numbers sent as the 16-bit command of each request. Every value here is even,
        /// and the methods accept a reply only when it carries the number plus one, so GET_TIME
        /// 1010 must be answered by 1011.
        /// </summary>
        internal enum CxCMDS : ushort
        {
            GET_TIME = 1010,
            GET_LOGFILE_EXT = 1116,
            GET_CURRLOGDIR = 1118,
            GET_FILE_SIZE = 1124,
            WRITE_LOGFILE = 1130,
            GET_HEADERINFO = 1132,
            GET_LOGSFREE2 = 1152,
            UPLOAD_FILE = 1158,
            DOWNLOAD_FILE = 1160,
            SET_FIELD_NOTE = 1180,
            GET_FIELD_NOTE = 1182,
            DELETE_FIELD_NOTE = 1184,
            GET_FIELD_NOTE_STATUS = 1186,

            SET_SAMPLE_STATE = 2102,
            GET_SAMPLE_STATE = 2104,

            GET_DISPLAY_VALUES = 2242,

            GET_SYSTYPE = 2252,

            TAKE_SNAPSHOT = 2260,

            GET_SWELL_STATE = 2306,
            SET_SWELL_STATE = 2308,


        }

        /// <summary>
        /// GetDateTime gives you the derived DateTime values from loadbank
        /// </summary>
        /// <returns>Array of 3 DateTimes, GPS, cDAQ and PC Now</returns>
        public static ResultStatus GetDateTime(Socket _sockSYNC, out DateTime[] DateTimes)
        {
            // Stays ERROR_EXCEPTION when the socket is null or disconnected; DateTimes then holds
            // three default DateTime values.
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;

            DateTimes = new DateTime[3];

            // Only a non-null socket that reports Connected is used; otherwise nothing is sent.
            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                // No payload: the request is the command number with an empty data array.
                ushort CMD = (ushort)CxCMDS.GET_TIME;


                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                // Command and data are both split out before the command is checked, but the data
                // is only read once the command matches.
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // Reply is four unsigned 32-bit values in host byte order: GPS seconds at 0,
                    // cDAQ seconds at 4, GPS nanoseconds at 8 and cDAQ nanoseconds at 12. The two
                    // parts of one clock are not adjacent, so each pair is picked by offset.
                    if (retData.Length >= 16)
                    {
                        uint iGPSSeconds = BitConverter.ToUInt32(retData, 0);
                        uint iCDaqSeconds = BitConverter.ToUInt32(retData, 4);
                        uint iGPSNanoseconds = BitConverter.ToUInt32(retData, 8);
                        uint iCDaqNanoseconds = BitConverter.ToUInt32(retData, 12);

                        DateTimes[0] = ByteManip.ConvertToNET(iGPSSeconds, iGPSNanoseconds);
                        DateTimes[1] = ByteManip.ConvertToNET(iCDaqSeconds, iCDaqNanoseconds);
                        // The third entry is the local PC clock read after the reply arrives, so
                        // it lines up with the device clocks only to within the round-trip delay.
                        DateTimes[2] = DateTime.Now;

                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Codes that GetSystemType reports as an int. Unknown is -1, the same value GetSystemType
        /// leaves in its out parameter when it fails; no member has the value 2.
        /// </summary>
        public enum SystemType : int
        {
            Invalid = -10,
            Unknown = -1,
            EPA1500 = 0,
            Blackfin = 1,
            G6 = 3,
        }

        public static string SystemTypeToString(SystemType sysType)
        {
            return SystemTypeToString((int)sysType);
        }

        /// <summary>
        /// Maps an int code to a display label. Blackfin is shown as "Cx", while Unknown, Invalid
        /// and any unlisted code such as 2 fall through to "???".
        /// </summary>
        public static string SystemTypeToString(int sysType)
        {
            string ret = "???";

            if (sysType == (int)SystemType.EPA1500)
                ret = "EPA1500";
            else if (sysType == (int)SystemType.Blackfin)
                ret = "Cx";
            else if (sysType == (int)SystemType.G6)
                ret = "G6";

            return ret;
        }

        /// <summary>
        /// GetCurrentLogDirectory gets current log directory path
        /// </summary>
        /// <returns>string</returns>
        public static ResultStatus GetCurrentLogsDirectory(Socket _sockSYNC, out string strLogsDir)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // strLogsDir stays null on any failure, so callers must check the status before using
            // it.
            strLogsDir = null;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_CURRLOGDIR;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // At least two bytes are required, and the whole data block, not a
                    // fixed-length field, is turned into the path string.
                    if (retData.Length >= 2)
                    {
                        strLogsDir = ByteManip.ByteArrayToChoppedString(retData, 0, retData.Length);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Asks for the size of one file. The 70-byte request is the directory in a 50-byte field
        /// followed by the file name in a 20-byte field, the same prefix that GetHeaderInfo,
        /// GetLogFile and SetLogFile send.
        /// </summary>
        public static ResultStatus GetFileSize(Socket _sockSYNC, string strLogsDir, string strFilename, out int iFileSize)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // -1 means no size was read; it is left when the socket is down or the reply is
            // rejected.
            iFileSize = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {

                List<byte> newblock = new List<byte>();

                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strLogsDir, 50, true));
                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strFilename, 20, true));

                ushort CMD = (ushort)CxCMDS.GET_FILE_SIZE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // The reply must hold at least 16 bytes, though only the first four, a signed
                    // 32-bit size, are read.
                    if (retData.Length >= 16)
                    {
                        iFileSize = BitConverter.ToInt32(retData, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Fetches a file's header as raw bytes, using the same 70-byte directory-plus-name request
        /// as GetFileSize.
        /// </summary>
        public static ResultStatus GetHeaderInfo(Socket _sockSYNC, string strLogsDir, string strFilename, out byte[] bHeader)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            bHeader = new byte[0];

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();

                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strLogsDir, 50, true));
                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strFilename, 20, true));

                ushort CMD = (ushort)CxCMDS.GET_HEADERINFO;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // At least 80 bytes are required, but the whole reply is copied, so bHeader
                    // may be longer than 80. On failure it stays an empty array rather than null.
                    if (retData.Length >= 80)
                    {
                        bHeader = new byte[retData.Length];
                        Array.Copy(retData, bHeader, retData.Length);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Asks for free and total storage space with a 4-byte selector payload.
        /// </summary>
        public static ResultStatus GetLogsFree(Socket _sockSYNC, out StorageSizeType StorageSizes)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            StorageSizes = new StorageSizeType();

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();

                int iSelector = 0; // always filesystem
                newblock.AddRange(BitConverter.GetBytes(iSelector));

                ushort CMD = (ushort)CxCMDS.GET_LOGSFREE2;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // Reply is two unsigned 64-bit values, free space at offset 0 and total space
                    // at offset 8, so 16 bytes are needed.
                    if (retData.Length >= 16)
                    {
                        StorageSizes.SpaceFree = BitConverter.ToUInt64(retData, 0);
                        StorageSizes.TotalSpace = BitConverter.ToUInt64(retData, 8);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// Reads one block of a log file. The 76-byte request is the 70-byte directory and name,
        /// two zero bytes, then FileIDX as an unsigned 32-bit value at offset 72. The caller
        /// chooses FileIDX on each call; nothing here loops over blocks.
        /// </summary>
        public static ResultStatus GetLogFile(Socket _sockSYNC, string strLogsDir, string strFilename, uint FileIDX, out byte[] FileBytes)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            FileBytes = new byte[0];

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();

                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strLogsDir, 50, true));
                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strFilename, 20, true));
                newblock.Add(0);
                newblock.Add(0);
                newblock.AddRange(BitConverter.GetBytes(FileIDX));

                // WriteReadMessage gets 10 as its last argument here, where most commands pass 0.
                ushort CMD = (ushort)CxCMDS.GET_LOGFILE_EXT;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 10);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // The reply starts with a signed 32-bit value. When it is zero or more,
                    // everything after those four bytes becomes FileBytes, so a 1,004-byte reply
                    // yields 1,000 bytes. The length comes from the reply size, not from the
                    // leading value.
                    if (retData.Length >= 4)
                    {
                        int retFileSize = BitConverter.ToInt32(retData, 0);
                        // A negative leading value leaves ret at ERROR_EXCEPTION and FileBytes
                        // empty, although the reply itself matched.
                        if (retFileSize >= 0)
                        {
                            FileBytes = new byte[retData.Length - 4];
                            Array.Copy(retData, 4, FileBytes, 0, FileBytes.Length);
                            ret = ResultStatus.SUCCESS;
                        }
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes FileBytes to a log file in one message: the 70-byte directory and name followed
        /// by all of FileBytes, with no size limit applied here.
        /// </summary>
        public static ResultStatus SetLogFile(Socket _sockSYNC, string strLogsDir, string strFilename, byte[] FileBytes)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();

                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strLogsDir, 50, true));
                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strFilename, 20, true));
                newblock.AddRange(FileBytes);

                // WriteReadMessage gets 100 as its last argument for this command.
                ushort CMD = (ushort)CxCMDS.WRITE_LOGFILE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 100);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // The device answers with a signed 32-bit status. Only 0 gives SUCCESS, and
                    // any other value leaves ERROR_EXCEPTION, so the caller does not see the
                    // device's code.
                    if (retData.Length >= 4)
                    {
                        int iRetStatus = BitConverter.ToInt32(retData, 0);
                        if (iRetStatus == 0)
                        {
                            ret = ResultStatus.SUCCESS;
                        }
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /* Upload / Download file */

        private static ResultStatus UploadFile(Socket _sockSYNC, string strExactLocationFilename, byte[] FileBytesChunk, out int retStat)
        {
            // Sends one chunk to an exact device path. The request is a 32-bit 1, the path in a
            // 128-byte field, then the chunk, so a full 61,440-byte chunk makes a 61,572-byte
            // message.
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;

            retStat = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                // A chunk over MAX_BLOCKSIZE is rejected without sending, leaving ERROR_EXCEPTION
                // and retStat at -1.
                if (FileBytesChunk.Length <= MAX_BLOCKSIZE)
                {


                    // The leading 4-byte field is always sent as 1.
                    int dummy = 1;
                    List<byte> newblock = new List<byte>();
                    newblock.AddRange(BitConverter.GetBytes(dummy));
                    newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strExactLocationFilename, 128, true));
                    newblock.AddRange(FileBytesChunk);

                    ushort CMD = (ushort)CxCMDS.UPLOAD_FILE;

                    // Just send it to the device
                    byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                    ushort retCMD = MsgSys16.GetCommand(response);
                    byte[] retData = MsgSys16.GetData(response);

                    if (retCMD == (CMD + 1))
                    {
                        // SUCCESS only means the reply was well formed; the device's 32-bit status
                        // goes to retStat for the caller to judge, unlike SetLogFile, which
                        // requires 0.
                        if (retData.Length >= 4)
                        {
                            retStat = BitConverter.ToInt32(retData, 0);
                            ret = ResultStatus.SUCCESS;
                        }
                        else
                        {
                            ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                        }
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INVALID_RETURN;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads a file from an exact device path by index. The 132-byte request is FileIDX as a
        /// signed 32-bit value followed by the path in a 128-byte field.
        /// </summary>
        private static ResultStatus DownloadFile(Socket _sockSYNC, int FileIDX, string strExactLocationFilename, out byte[] FileBytes)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            FileBytes = new byte[0];

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();
                newblock.AddRange(BitConverter.GetBytes(FileIDX));
                newblock.AddRange(ByteManip.StringToFixedSizeByteArray(strExactLocationFilename, 128, true));

                ushort CMD = (ushort)CxCMDS.DOWNLOAD_FILE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (retData.Length >= 4)
                    {
                        int retFileSize = BitConverter.ToInt32(retData, 0);
                        // As in GetLogFile, a negative leading value leaves ERROR_EXCEPTION and an
                        // empty FileBytes; otherwise every byte after the first four is returned.
                        if (retFileSize >= 0)
                        {
                            FileBytes = new byte[retData.Length - 4];
                            Array.Copy(retData, 4, FileBytes, 0, FileBytes.Length);
                            ret = ResultStatus.SUCCESS;
                        }
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Sends the sample state as a 2-byte short, the same width GetSampleState reads back.
        /// </summary>
        public static ResultStatus SetSampleState(Socket _sockSYNC, short iSampleState)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                List<byte> newblock = new List<byte>();
                newblock.AddRange(BitConverter.GetBytes(iSampleState));

                ushort CMD = (ushort)CxCMDS.SET_SAMPLE_STATE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                // The reply data is never read; a matching reply command alone gives SUCCESS.
                if (retCMD == (CMD + 1))
                {
                    ret = ResultStatus.SUCCESS;
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        public static ResultStatus GetSampleState(Socket _sockSYNC, out MonitorSampleState SampleState)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // Invalid is what a caller sees when the socket is down or the reply is rejected.
            SampleState = MonitorSampleState.Invalid;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_SAMPLE_STATE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // The reply is the same short that SetSampleState sends.
                    if (retData.Length >= 2)
                    {
                        SampleState = (MonitorSampleState)BitConverter.ToInt16(retData, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// Reads the system type as a signed 32-bit int; SystemTypeToString turns it into a label.
        /// The -1 default equals SystemType.Unknown.
        /// </summary>
        public static ResultStatus GetSystemType(Socket _sockSYNC, out int mSysType)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            mSysType = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_SYSTYPE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (retData.Length >= 4)
                    {
                        mSysType = BitConverter.ToInt32(retData, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// GetSwellState gives you the state and elapsed time of the simulation
        /// </summary>
        /// <returns>Struct of state & elapsedtime</returns>
        public static ResultStatus GetSwellState(Socket _sockSYNC, out SwellStateType SwellState)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // The struct out parameter is filled field by field. State -1 with ElapsedTime 0 is
            // what a caller sees after any failure.
            SwellState.ElapsedTime = 0;
            SwellState.State = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_SWELL_STATE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // Eight bytes are needed: State at offset 0 and ElapsedTime at offset 4, both
                    // signed 32-bit.
                    if (retData.Length >= 8)
                    {
                        SwellState.State = BitConverter.ToInt32(retData, 0);
                        SwellState.ElapsedTime = BitConverter.ToInt32(retData, 4);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// SetSwellState gives you the result status and latest/current event id & timestamp
        /// </summary>
        /// <returns>Struct of Retstat, EventID and TimeStamp</returns>
        public static ResultStatus SetSwellState(Socket _sockSYNC, int State, int DurationCycles, out WaveformResultType SwellStateResult)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // When no valid reply is read, Retstat stays uint.MaxValue and EventID and TimeStamp
            // stay 0, so a failed call does not show a device status of 0.
            SwellStateResult.Retstat = uint.MaxValue;
            SwellStateResult.EventID = 0;
            SwellStateResult.TimeStamp = 0;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                // Request is 8 bytes: State, then DurationCycles, each a signed 32-bit value.
                List<byte> newblock = new List<byte>();
                newblock.AddRange(BitConverter.GetBytes(State));
                newblock.AddRange(BitConverter.GetBytes(DurationCycles));

                ushort CMD = (ushort)CxCMDS.SET_SWELL_STATE;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // Reply is three unsigned 32-bit values, status, event ID and timestamp, at
                    // offsets 0, 4 and 8, the layout TakeSnapshot also reads. SUCCESS means only
                    // that they were read; the device status stays in Retstat.
                    if (retData.Length >= 12)
                    {
                        SwellStateResult.Retstat = BitConverter.ToUInt32(retData, 0);
                        SwellStateResult.EventID = BitConverter.ToUInt32(retData, 4);
                        SwellStateResult.TimeStamp = BitConverter.ToUInt32(retData, 8);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// Asks the device for a snapshot in the given mode, sent as a 4-byte unsigned value. It
        /// reads back the same status, event ID and timestamp triple as SetSwellState.
        /// </summary>
        public static ResultStatus TakeSnapshot(Socket _sockSYNC, SnapshotMode mode, out WaveformResultType wrt)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            wrt = new WaveformResultType();

            if (_sockSYNC != null && _sockSYNC.Connected)
            {


                List<byte> newblock = new List<byte>();
                newblock.AddRange(BitConverter.GetBytes((uint)mode));

                ushort CMD = (ushort)CxCMDS.TAKE_SNAPSHOT;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock.ToArray(), 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (retData.Length >= 12)
                    {
                        wrt.Retstat = BitConverter.ToUInt32(retData, 0);
                        wrt.EventID = BitConverter.ToUInt32(retData, 4);
                        wrt.TimeStamp = BitConverter.ToUInt32(retData, 8);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }



        /// <summary>
        /// Reads the current display values. Decoding and length checks are left to
        /// DispValsType.ParseByteData, and a false result from it is reported as
        /// ERROR_INSUFFICIENT_BLOCKSIZE.
        /// </summary>
        public static ResultStatus GetDisplayValues(Socket _sockSYNC, out DispValsType DisplayVals)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            DisplayVals = new DispValsType();

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_DISPLAY_VALUES;

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, new byte[0], 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (DisplayVals.ParseByteData(retData, 0))
                    {
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }


        /// <summary>
        /// Collects field notes by asking for index 0, 1, 2 and so on, until a request fails or a
        /// note comes back with FieldNoteID -1. That end marker is not added, so three notes cost
        /// four round trips. Errors are not reported: a failure partway returns the notes read so
        /// far, and a failure at index 0, such as a disconnected socket, returns an empty list.
        /// </summary>
        public static List<FieldNoteCommandType> GetAllFieldNotes(Socket _sockSYNC)
        {
            List<FieldNoteCommandType> retList = new List<FieldNoteCommandType>();

            int ii = 0;
            FieldNoteCommandType fn;
            ResultStatus ret = GetFieldNote(_sockSYNC, ii, out fn);

            // The loop never revisits an index and has no upper bound other than the device
            // returning -1 or an error.
            while ((ret == ResultStatus.SUCCESS) && (fn.FieldNoteID != -1))
            {
                retList.Add(fn);

                ii++;
                ret = GetFieldNote(_sockSYNC, ii, out fn);
            }

            return retList;

        }

        /// <summary>
        /// Fetches the note at one zero-based index, sent as a 4-byte signed int.
        /// FieldNoteCommandType.ParseByteData decodes the reply, and its false result becomes
        /// ERROR_INSUFFICIENT_BLOCKSIZE.
        /// </summary>
        public static ResultStatus GetFieldNote(Socket _sockSYNC, int SpecificIndex, out FieldNoteCommandType fn)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            fn = new FieldNoteCommandType();

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_FIELD_NOTE;

                byte[] newblock = BitConverter.GetBytes(SpecificIndex);


                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock, 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (fn.ParseByteData(retData, 0))
                    {
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;

        }


        /// <summary>
        /// Sends a whole note serialized by fn.ToBytes and reads back a signed 32-bit note ID from
        /// the first four reply bytes; ResultFieldNoteID stays -1 on failure.
        /// </summary>
        public static ResultStatus SetFieldNote(Socket _sockSYNC, FieldNoteCommandType fn, out int ResultFieldNoteID)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            ResultFieldNoteID = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.SET_FIELD_NOTE;

                byte[] newblock = fn.ToBytes();

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock, 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (retData.Length >= 4)
                    {
                        ResultFieldNoteID = BitConverter.ToInt32(retData, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        /// <summary>
        /// Only fn.FieldNoteID is sent, as 4 bytes, and the rest of the note is ignored. Result
        /// holds the device's 32-bit answer, and SUCCESS means only that it was read.
        /// </summary>
        public static ResultStatus DeleteFieldNote(Socket _sockSYNC, FieldNoteCommandType fn, out int Result)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            Result = -1;

            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.DELETE_FIELD_NOTE;

                byte[] newblock = BitConverter.GetBytes(fn.FieldNoteID);

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock, 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    if (retData.Length >= 4)
                    {
                        Result = BitConverter.ToInt32(retData, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }

        public static ResultStatus GetFieldNoteModifiedTime(Socket _sockSYNC, out DateTime dtModified)
        {
            ResultStatus ret = ResultStatus.ERROR_EXCEPTION;
            // The fallback DateTime built here is what a caller gets on any failure.
            dtModified = new DateTime(1970, 1, 1);
            if (_sockSYNC != null && _sockSYNC.Connected)
            {
                ushort CMD = (ushort)CxCMDS.GET_FIELD_NOTE_STATUS;


                byte[] newblock = new byte[0];

                // Just send it to the device
                byte[] response = MsgSys16.WriteReadMessage(_sockSYNC, CMD, newblock, 0);
                ushort retCMD = MsgSys16.GetCommand(response);
                byte[] retData = MsgSys16.GetData(response);

                if (retCMD == (CMD + 1))
                {
                    // The reply's first four bytes are unsigned seconds, converted by
                    // ByteManip.ConvertToNET with the nanosecond part fixed at 0.
                    if (retData.Length >= 4)
                    {
                        uint seconds = BitConverter.ToUInt32(retData, 0);
                        dtModified = ByteManip.ConvertToNET(seconds, 0);
                        ret = ResultStatus.SUCCESS;
                    }
                    else
                    {
                        ret = ResultStatus.ERROR_INSUFFICIENT_BLOCKSIZE;
                    }
                }
                else
                {
                    ret = ResultStatus.ERROR_INVALID_RETURN;
                }
            }

            return ret;
        }




    }
}
