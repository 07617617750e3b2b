using System;
using NorvoRo.Loadbank.Extracted;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// The block of bytes a unit keeps for the program; it holds the unit's taps, switch values
    /// and model name (TapAndNameStorage reads and writes it).
    /// </summary>
    public class ArbitraryStorage
    {
        /// <summary>Bytes in a unit's block.</summary>
        public const int BlockSize = 256;

        protected byte[] Data = new byte[BlockSize];

        /// <summary>NONE until the block is read from bytes.</summary>
        public ValidParseEnum ValidParse { get; internal set; }

        /// <summary>The layout byte the block carries (0xFF once wiped).</summary>
        public virtual ArbitraryStorageTypeEnum StoredInBytesType
        {
            get { return (ArbitraryStorageTypeEnum)Data[TapAndNameStorage.TypeIndex]; }
        }

        public void WipeData(byte fill)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = fill;
            }
        }

        /// <summary>Layout: the BlockSize bytes as the unit stores them.</summary>
        public virtual byte[] ToBytes()
        {
            return (byte[])Data.Clone();
        }

        /// <summary>Takes the first BlockSize bytes; fewer leave ValidParse at NONE.</summary>
        public static ArbitraryStorage FromBytes(byte[] data)
        {
            ArbitraryStorage abs = new ArbitraryStorage();
            if (data != null && data.Length >= BlockSize)
            {
                Array.Copy(data, abs.Data, BlockSize);
                abs.ValidParse = ValidParseEnum.Valid;
            }
            return abs;
        }
    }
}
