using System;
using System.Net.Sockets;
using System.Threading;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Request/response framing with a 16-bit command. A message is the command (2 bytes), the
    /// length of the data (4 bytes) and the data, all little-endian; a device answers command N
    /// with a message whose command is N + 1.
    /// </summary>
    public static class MsgSys16
    {
        public const int HEADER_SIZE = 6;

        /// <summary>
        /// Messages claiming more data than this are not read: the peer is not speaking this
        /// framing.
        /// </summary>
        public const int MAX_DATA_SIZE = 16 * 1024 * 1024;

        /// <summary>
        /// Sends one message and reads the reply, after waiting extraDelayMS for devices that need
        /// time (file writes). Returns the whole reply, header included, or an empty array when
        /// the send or the read fails; a peer that closed the link gets the socket closed, so
        /// Connected turns false.
        /// </summary>
        public static byte[] WriteReadMessage(Socket sock, ushort cmd, byte[] data, int extraDelayMS)
        {
            byte[] response = new byte[0];
            try
            {
                WriteMessage(sock, cmd, data);
                if (extraDelayMS > 0)
                {
                    Thread.Sleep(extraDelayMS);
                }
                response = ReadMessage(sock) ?? new byte[0];
            }
            catch (Exception)
            {
            }
            return response;
        }

        /// <summary>
        /// The command of a reply, 0 when the reply is too short to hold one.
        /// </summary>
        public static ushort GetCommand(byte[] response)
        {
            ushort cmd = 0;
            if (response != null && response.Length >= HEADER_SIZE)
            {
                cmd = BitConverter.ToUInt16(response, 0);
            }
            return cmd;
        }

        /// <summary>
        /// The data of a reply, empty when it has none.
        /// </summary>
        public static byte[] GetData(byte[] response)
        {
            byte[] data = new byte[0];
            if (response != null && response.Length > HEADER_SIZE)
            {
                data = new byte[response.Length - HEADER_SIZE];
                Array.Copy(response, HEADER_SIZE, data, 0, data.Length);
            }
            return data;
        }

        internal static void WriteMessage(Socket sock, ushort cmd, byte[] data)
        {
            byte[] msg = new byte[HEADER_SIZE + data.Length];
            BitConverter.GetBytes(cmd).CopyTo(msg, 0);
            BitConverter.GetBytes(data.Length).CopyTo(msg, 2);
            data.CopyTo(msg, HEADER_SIZE);
            sock.Send(msg);
        }

        /// <summary>
        /// Reads one whole message (header and data). Returns null, and closes the socket, when
        /// the peer closed the link or sent a header that is not of this framing.
        /// </summary>
        internal static byte[] ReadMessage(Socket sock)
        {
            byte[] msg = null;
            byte[] header = ReadExactly(sock, new byte[HEADER_SIZE], 0);
            if (header != null)
            {
                int length = BitConverter.ToInt32(header, 2);
                if (length >= 0 && length <= MAX_DATA_SIZE)
                {
                    msg = new byte[HEADER_SIZE + length];
                    header.CopyTo(msg, 0);
                    msg = ReadExactly(sock, msg, HEADER_SIZE);
                }
            }
            if (msg == null)
            {
                sock.Close();
            }
            return msg;
        }

        /// <summary>
        /// Fills buffer from offset on; null when the peer closed the link first.
        /// </summary>
        internal static byte[] ReadExactly(Socket sock, byte[] buffer, int offset)
        {
            while (offset < buffer.Length)
            {
                int n = sock.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
                if (n == 0)
                {
                    return null;
                }
                offset += n;
            }
            return buffer;
        }
    }
}
