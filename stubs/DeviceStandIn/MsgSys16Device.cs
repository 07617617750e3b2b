using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorvoRo.Loadbank.Extracted;

namespace DeviceStandIn
{
    /// <summary>
    /// A device that answers MsgSys16 messages on one TCP endpoint, a thread per client. Answer
    /// runs under the device's lock, so the clients see one state.
    /// </summary>
    internal abstract class MsgSys16Device
    {
        /// <summary>
        /// Clients the device serves at once; one more is closed at once.
        /// </summary>
        protected const int MAX_CLIENTS = 8;
        protected readonly object Lock = new object();
        public readonly IPAddress IP;
        /// <summary>
        /// Clients connected now.
        /// </summary>
        protected int Clients = 0;

        protected MsgSys16Device(IPAddress ip)
        {
            IP = ip;
        }

        protected void Listen(int port)
        {
            TcpListener listener = new TcpListener(IP, port);
            // A stand-in killed with clients connected leaves its port in TIME_WAIT: the next one may bind anyway.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Console.WriteLine("listening " + IP + ":" + port);
            new Thread(() => { while (true) { Socket client = listener.AcceptSocket(); new Thread(() => Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        }

        private void Serve(Socket client)
        {
            bool admitted = Interlocked.Increment(ref Clients) <= MAX_CLIENTS;
            try
            {
                byte[] msg;
                while (admitted && (msg = MsgSys16.ReadMessage(client)) != null)
                {
                    ushort cmd = MsgSys16.GetCommand(msg);
                    byte[] reply;
                    lock (Lock)
                    {
                        reply = Answer(cmd, MsgSys16.GetData(msg));
                    }
                    // A command the device does not know is echoed without data, which the
                    // program reads as an invalid return.
                    MsgSys16.WriteMessage(client, reply == null ? cmd : (ushort)(cmd + 1), reply ?? new byte[0]);
                }
            }
            catch (SocketException)
            {
            }
            client.Close();
            Interlocked.Decrement(ref Clients);
        }

        /// <summary>
        /// The data of the reply to cmd, or null when the device has no such command.
        /// </summary>
        protected abstract byte[] Answer(ushort cmd, byte[] data);
    }
}
