using System;
using System.Net;
using System.Net.Sockets;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// Socket helpers shared by the device connections.
    /// </summary>
    public static class Communication
    {
        /// <summary>
        /// Send and receive timeout used when the caller asks for the default.
        /// </summary>
        public const int DEFAULT_TIMEOUT_MS = 2000;

        /// <summary>
        /// Creates a TCP socket whose sends and receives give up after TimeoutMS (a value below
        /// one gives DEFAULT_TIMEOUT_MS), so a device that stops answering cannot hang a caller.
        /// </summary>
        public static Socket CreateSocket(int TimeoutMS, bool NoDelay)
        {
            if (TimeoutMS < 1)
            {
                TimeoutMS = DEFAULT_TIMEOUT_MS;
            }
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.SendTimeout = TimeoutMS;
            sock.ReceiveTimeout = TimeoutMS;
            sock.NoDelay = NoDelay;
            return sock;
        }

        /// <summary>
        /// Connects, waiting at most TimeoutMS. Returns 0 when connected, else the socket error
        /// code: a closed port answers at once with ConnectionRefused, a silent address gives
        /// TimedOut once the wait runs out (the socket is then closed).
        /// </summary>
        public static int TimeoutConnectWithErrorCode(Socket sock, IPAddress ip, int port, int TimeoutMS)
        {
            int ErrorCode = 0;
            try
            {
                IAsyncResult ar = sock.BeginConnect(ip, port, null, null);
                if (ar.AsyncWaitHandle.WaitOne(TimeoutMS))
                {
                    sock.EndConnect(ar);
                }
                else
                {
                    ErrorCode = (int)SocketError.TimedOut;
                    sock.Close();
                }
            }
            catch (SocketException se)
            {
                ErrorCode = se.ErrorCode;
            }
            catch (Exception)
            {
                ErrorCode = (int)SocketError.SocketError;
            }
            return ErrorCode;
        }

        /// <summary>
        /// Reads and drops whatever bytes are waiting, so a late reply is not taken as the answer
        /// to the next command.
        /// </summary>
        public static void ClearSocket(Socket sock)
        {
            try
            {
                byte[] junk = new byte[1024];
                while (sock != null && sock.Connected && sock.Available > 0)
                {
                    sock.Receive(junk, Math.Min(junk.Length, sock.Available), SocketFlags.None);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
