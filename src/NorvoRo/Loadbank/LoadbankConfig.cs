using System;
using System.Collections.Generic;
using System.Linq;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// The settings a unit keeps: its model, serial numbers, MAC, log interval, master/slave mode,
    /// meter, coil timings, amp limit and serial port. ConfigVersion is the unit's config revision
    /// (the dialog enables the settings of later revisions by it).
    /// </summary>
    public class LoadbankConfig
    {
        #region Layout
        // Little-endian, 65 bytes:
        //    0  int32   ConfigVersion     4  int32   Model           8  6 B  MAC
        //   14  16 B    RxSerialNumber   30  uint16  LogInterval    32  byte SlaveMode
        //   33  16 B    SlaveSerialNumber                           49  byte MeterChoice
        //   50  uint16  Zone1_ON_MS      52  uint16  Zone1_OFF_MS
        //   54  uint16  Zone2_ON_MS      56  uint16  Zone2_OFF_MS   58  byte Zone1_CoilCount
        //   59  uint16  AmpLimit         61  uint16  UARTBaud       63  uint16 UARTStopBits
        public const int Size = 65;
        #endregion

        private byte[] MACBytes = new byte[6];

        public ValidParseEnum ValidParse { get; internal set; }
        public int ConfigVersion { get; internal set; }
        public int Model { get; set; }
        public string RxSerialNumber { get; set; } = "";
        public ushort LogInterval { get; set; }
        public byte SlaveMode { get; set; }
        public string SlaveSerialNumber { get; set; } = "";
        public byte MeterChoice { get; set; }
        public ushort Zone1_ON_MS { get; set; }
        public ushort Zone1_OFF_MS { get; set; }
        public ushort Zone2_ON_MS { get; set; }
        public ushort Zone2_OFF_MS { get; set; }
        public byte Zone1_CoilCount { get; set; }
        public ushort AmpLimit { get; set; }
        public ushort UARTBaud { get; set; }
        public ushort UARTStopBits { get; set; }

        /// <summary>12 hex digits, e.g. 0123456789AB.</summary>
        public string MAC { get { return BitConverter.ToString(MACBytes).Replace("-", ""); } }

        /// <summary>Takes a MAC written as 12 hex digits; any other text is refused and changes nothing.</summary>
        public bool SetMAC(string mac)
        {
            bool ok = mac != null && mac.Length == 12 && mac.All(Uri.IsHexDigit);
            if (ok)
            {
                MACBytes = ByteManip.HEXStringToByteArray(mac);
            }
            return ok;
        }

        public byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(ConfigVersion));
            b.AddRange(BitConverter.GetBytes(Model));
            b.AddRange(MACBytes);
            b.AddRange(ByteManip.StringToFixedSizeByteArray(RxSerialNumber, 16));
            b.AddRange(BitConverter.GetBytes(LogInterval));
            b.Add(SlaveMode);
            b.AddRange(ByteManip.StringToFixedSizeByteArray(SlaveSerialNumber, 16));
            b.Add(MeterChoice);
            b.AddRange(BitConverter.GetBytes(Zone1_ON_MS));
            b.AddRange(BitConverter.GetBytes(Zone1_OFF_MS));
            b.AddRange(BitConverter.GetBytes(Zone2_ON_MS));
            b.AddRange(BitConverter.GetBytes(Zone2_OFF_MS));
            b.Add(Zone1_CoilCount);
            b.AddRange(BitConverter.GetBytes(AmpLimit));
            b.AddRange(BitConverter.GetBytes(UARTBaud));
            b.AddRange(BitConverter.GetBytes(UARTStopBits));
            return b.ToArray();
        }

        /// <summary>Fewer than Size bytes leave ValidParse at NONE.</summary>
        public static LoadbankConfig FromBytes(byte[] data)
        {
            LoadbankConfig lc = new LoadbankConfig();
            if (data != null && data.Length >= Size)
            {
                lc.ConfigVersion = BitConverter.ToInt32(data, 0);
                lc.Model = BitConverter.ToInt32(data, 4);
                Array.Copy(data, 8, lc.MACBytes, 0, 6);
                lc.RxSerialNumber = ByteManip.ByteArrayToChoppedString(data, 14, 16);
                lc.LogInterval = BitConverter.ToUInt16(data, 30);
                lc.SlaveMode = data[32];
                lc.SlaveSerialNumber = ByteManip.ByteArrayToChoppedString(data, 33, 16);
                lc.MeterChoice = data[49];
                lc.Zone1_ON_MS = BitConverter.ToUInt16(data, 50);
                lc.Zone1_OFF_MS = BitConverter.ToUInt16(data, 52);
                lc.Zone2_ON_MS = BitConverter.ToUInt16(data, 54);
                lc.Zone2_OFF_MS = BitConverter.ToUInt16(data, 56);
                lc.Zone1_CoilCount = data[58];
                lc.AmpLimit = BitConverter.ToUInt16(data, 59);
                lc.UARTBaud = BitConverter.ToUInt16(data, 61);
                lc.UARTStopBits = BitConverter.ToUInt16(data, 63);
                lc.ValidParse = ValidParseEnum.Valid;
            }
            return lc;
        }
    }
}
