using System;
using System.Collections.Generic;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// What a unit says it is: serial number, MAC, firmware version, model number, board and the
    /// features it reports.
    /// </summary>
    public class LoadbankModelData
    {
        #region Layout
        // Little-endian, 63 bytes (the first 62 as in a trend log's LoadbankHeaderRecord):
        //    0  16 B    SerialNumber
        //   16   6 B    MAC
        //   22  32 B    Version
        //   54  int32   iModel
        //   58  uint32  _BoardGeneration
        //   62  byte    features: 1 UseSetPowerWithSetIO, 2 supportsCANBusPortConfig,
        //               4 supportsSensorConfig, 8 isOhmsMeter
        public const int Size = 63;
        #endregion

        private byte[] MACBytes = new byte[6];

        public ValidParseEnum ValidParse { get; set; }
        public string SerialNumber { get; set; } = "";
        public string Version { get; set; } = "";
        public int iModel { get; set; }
        public uint _BoardGeneration { get; set; }

        /// <summary>The unit wants its IO word sent again with each load command.</summary>
        public bool UseSetPowerWithSetIO { get; internal set; }
        public bool supportsCANBusPortConfig { get; internal set; }
        public bool supportsSensorConfig { get; internal set; }
        /// <summary>An ohm-meter switcher (the cold test's meter), not a load bank.</summary>
        public bool isOhmsMeter { get; internal set; }

        public BoardRevision TheBoardGeneration { get { return (BoardRevision)_BoardGeneration; } }
        public string BoardGenerationString { get { return TheBoardGeneration.ToString(); } }
        /// <summary>The gateway board (Program.cs packages gateway firmware for lbRevThree_1024).</summary>
        public bool isGateway { get { return TheBoardGeneration == BoardRevision.lbRevThree_1024; } }
        public bool isEmulator { get { return TheBoardGeneration == BoardRevision.lbRxEmuU08050912_Ver111; } }

        /// <summary>12 hex digits, e.g. 0123456789AB.</summary>
        public string MAC { get { return BitConverter.ToString(MACBytes).Replace("-", ""); } }
        /// <summary>01:23:45:67:89:AB</summary>
        public string MACColons { get { return BitConverter.ToString(MACBytes).Replace("-", ":"); } }

        public byte[] GetMAC()
        {
            return (byte[])MACBytes.Clone();
        }

        /// <summary>Takes the 6 bytes at index.</summary>
        public void SetMAC(byte[] mac, int index = 0)
        {
            Array.Copy(mac, index, MACBytes, 0, MACBytes.Length);
        }

        public byte[] ToBytes()
        {
            List<byte> b = new List<byte>();
            b.AddRange(ByteManip.StringToFixedSizeByteArray(SerialNumber, 16));
            b.AddRange(MACBytes);
            b.AddRange(ByteManip.StringToFixedSizeByteArray(Version, 32));
            b.AddRange(BitConverter.GetBytes(iModel));
            b.AddRange(BitConverter.GetBytes(_BoardGeneration));
            b.Add((byte)((UseSetPowerWithSetIO ? 1 : 0) | (supportsCANBusPortConfig ? 2 : 0) | (supportsSensorConfig ? 4 : 0) | (isOhmsMeter ? 8 : 0)));
            return b.ToArray();
        }

        /// <summary>Fewer than Size bytes leave ValidParse at NONE.</summary>
        public static LoadbankModelData FromBytes(byte[] data)
        {
            LoadbankModelData lmd = new LoadbankModelData();
            if (data != null && data.Length >= Size)
            {
                lmd.SerialNumber = ByteManip.ByteArrayToChoppedString(data, 0, 16);
                lmd.SetMAC(data, 16);
                lmd.Version = ByteManip.ByteArrayToChoppedString(data, 22, 32);
                lmd.iModel = BitConverter.ToInt32(data, 54);
                lmd._BoardGeneration = BitConverter.ToUInt32(data, 58);
                byte features = data[62];
                lmd.UseSetPowerWithSetIO = (features & 1) != 0;
                lmd.supportsCANBusPortConfig = (features & 2) != 0;
                lmd.supportsSensorConfig = (features & 4) != 0;
                lmd.isOhmsMeter = (features & 8) != 0;
                lmd.ValidParse = ValidParseEnum.Valid;
            }
            return lmd;
        }
    }
}
