using System;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// The readings a recorder shows on its display. On the wire: stat (4 bytes), then six
    /// voltages and three currents as 4-byte floats. The voltages are A-N, B-N, A-B, B-C, C-N,
    /// C-A, so 0, 1 and 4 are the phase-to-neutral ones; the currents are phases A, B and C.
    /// </summary>
    public class DispValsType
    {
        public const int VOLTS_COUNT = 6;
        public const int CURR_COUNT = 3;
        public const int BYTE_SIZE = 4 + 4 * (VOLTS_COUNT + CURR_COUNT);

        /// <summary>
        /// 0 = the readings are good; any other value (-1 until a reply is parsed) = look
        /// closer.
        /// </summary>
        public int stat = -1;
        public double[] volts = new double[VOLTS_COUNT];
        public double[] curr = new double[CURR_COUNT];

        public bool ParseByteData(byte[] data, int index = 0)
        {
            bool ok = data != null && data.Length - index >= BYTE_SIZE;
            if (ok)
            {
                stat = BitConverter.ToInt32(data, index);
                index += 4;
                for (int i = 0; i < VOLTS_COUNT; i++, index += 4)
                {
                    volts[i] = BitConverter.ToSingle(data, index);
                }
                for (int i = 0; i < CURR_COUNT; i++, index += 4)
                {
                    curr[i] = BitConverter.ToSingle(data, index);
                }
            }
            return ok;
        }

        internal byte[] ToBytes()
        {
            byte[] data = new byte[BYTE_SIZE];
            BitConverter.GetBytes(stat).CopyTo(data, 0);
            for (int i = 0; i < VOLTS_COUNT; i++)
            {
                BitConverter.GetBytes((float)volts[i]).CopyTo(data, 4 + 4 * i);
            }
            for (int i = 0; i < CURR_COUNT; i++)
            {
                BitConverter.GetBytes((float)curr[i]).CopyTo(data, 4 + 4 * (VOLTS_COUNT + i));
            }
            return data;
        }
    }
}
