/*
 * Exercises the program's Modbus TCP server from a raw client. The constructor picks a free
 * loopback port, stores it in the settings, starts the server and connects; Dispose closes the
 * client before stopping the server. Ask wraps a PDU in an MBAP header with a rising transaction
 * id, checks the echoed id and unit, and returns the reply PDU, using Read to gather exactly the
 * byte count it needs. The tests cover the identity registers under function codes 3 and 4, a
 * request split over two writes, a connected unit's register block, exception replies, and a write
 * that lands in the settings and reads back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    /// <summary>
    /// The Modbus server as the main window starts it, asked by a Modbus TCP client written here
    /// with raw frames, on 127.0.0.1 and a free port.
    /// </summary>
    public class ModbusTests : IDisposable
    {
        private readonly TcpClient client = new TcpClient();
        /// <summary>
        /// Incremented before each frame, so the first request carries id 1; only the low 16 bits
        /// go on the wire.
        /// </summary>
        private int transaction = 0;

        public ModbusTests()
        {
            // A listener on port 0 gets a free port from the OS; the number is kept and the probe
            // stopped, which releases the port for the Modbus server to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            SettingsHandler.ModbusServer.ServerPort = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            SettingsHandler.ModbusServer.TCPServerOnStartup = true;
            probe.Stop();

            // No window here (nor one left by another test): requests are answered on the server's own thread.
            Program.frmMainForm = null;
            Program.UIContext = null;
            MainForm.StartModbusServer();
            // With a 5 s receive timeout, a missing reply makes Read throw and fail the test
            // instead of blocking.
            client.ReceiveTimeout = 5000;
            client.Connect(IPAddress.Loopback, SettingsHandler.ModbusServer.ServerPort);
        }

        public void Dispose()
        {
            client.Close();
            MainForm.StopModbusServer();
        }

        /// <summary>Sends the PDU under an MBAP header (unit 1) and returns the PDU of the answer.</summary>
        private byte[] Ask(params byte[] pdu)
        {
            transaction++;
            // MBAP header: bytes 0-1 hold the transaction id big-endian, 2-3 the protocol id left
            // at 0, 4-5 the length of unit byte plus PDU, and 6 the unit id. A 5-byte read PDU
            // gives length 6 and a 12-byte frame. Byte 4 stays 0, so the PDU must be under 255
            // bytes.
            byte[] frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(transaction >> 8);
            frame[1] = (byte)transaction;
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = 1;
            pdu.CopyTo(frame, 7);

            NetworkStream ns = client.GetStream();
            ns.Write(frame, 0, frame.Length);
            byte[] header = Read(ns, 7);
            // The reply must echo the transaction id and carry protocol id 0.
            Assert.Equal(new byte[] { frame[0], frame[1], 0, 0 }, new byte[] { header[0], header[1], header[2], header[3] });
            Assert.Equal(1, header[6]);
            // The header length counts the unit byte already read, hence minus one. For example, a
            // 12-register read answers with length 27, leaving 26 PDU bytes: the function, byte
            // count 24, and 24 data bytes.
            return Read(ns, header[4] * 256 + header[5] - 1);
        }

        private static byte[] Read(NetworkStream ns, int count)
        {
            byte[] buf = new byte[count];
            for (int got = 0; got < count; )
            {
                int n = ns.Read(buf, got, count - got);
                // A read of 0 bytes means the peer closed the connection; without the throw, the
                // loop would spin forever.
                if (n == 0) throw new EndOfStreamException();
                got += n;
            }
            return buf;
        }

        private static byte[] ReadRequest(byte function, int address, int count)
        {
            // Address and count are sent big-endian; function 4 at address 200 for 22 registers
            // gives {4, 0, 200, 0, 22}.
            return new byte[] { function, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count };
        }

        [Fact]
        public void BasicInfoRegistersHoldTheIdAndMapVersion()
        {
            foreach (byte function in new byte[] { 3, 4 })
            {
                byte[] reply = Ask(ReadRequest(function, 0, 12));

                Assert.Equal(function, reply[0]);
                // 24 is the byte count for 12 registers. The ID text starts at reply byte 2, and
                // the map version is register 7, at reply bytes 2 + 7 × 2 = 16 and 17.
                Assert.Equal(24, reply[1]);
                Assert.Equal("RXMS", Encoding.ASCII.GetString(reply, 2, 4));
                Assert.Equal(Program.MODBUS_MAP_VERSION, reply[16] * 256 + reply[17]);
            }
        }

        [Fact]
        public void RequestArrivingInTwoSegmentsIsReadWhole()
        {
            // The header and function code come first, the address and count a moment later.
            byte[] frame = { 0, 99, 0, 0, 0, 6, 1, 3, 0, 0, 0, 12 };
            NetworkStream ns = client.GetStream();
            // NoDelay stops Nagle's algorithm from holding back the first 8 bytes to merge them
            // with the rest, and the 300 ms pause makes them arrive as a separate segment.
            client.NoDelay = true;
            ns.Write(frame, 0, 8);
            System.Threading.Thread.Sleep(300);
            ns.Write(frame, 8, 4);

            byte[] header = Read(ns, 7);
            // Transaction id 99 sits in frame byte 1, so the reply must echo it there.
            Assert.Equal(99, header[1]);
            byte[] reply = Read(ns, header[4] * 256 + header[5] - 1);
            Assert.Equal("RXMS", Encoding.ASCII.GetString(reply, 2, 4));
        }

        [Fact]
        public void ConnectedUnitShowsItsVoltsAndWatts()
        {
            const string IP = "127.0.0.20";
            using (new StandIn("--loadbank", IP))
            {
                LoadbankTCPThreadConnection lttc = Nodes.LoadBanks.AddLoadBankToDiscovered(null, IPAddress.Parse(IP), Program.lttc_AsyncResult, null);
                try
                {
                    Assert.True(StandIn.WaitFor(() => lttc.doneWithSetup));
                    // Switch1 gives the unit a load, so TotalWatts turns nonzero before the
                    // registers are read.
                    lttc.SetIOState((uint)SoftIOBitMask.Switch1);
                    Assert.True(StandIn.WaitFor(() => lttc.LastPayload.TotalWatts > 0));

                    // One 22-register block per unit from register 200; the unit's address is its ID.
                    byte[] unit = null;
                    // The unit's slot is found by search: at most 14 blocks are read, the last at
                    // register 486, and a match is the block whose first two registers spell the
                    // unit's IPv4 address.
                    for (int slot = 0; unit == null && slot < 14; slot++)
                    {
                        byte[] reply = Ask(ReadRequest(4, 200 + slot * 22, 22));
                        if (new IPAddress(new byte[] { reply[2], reply[3], reply[4], reply[5] }).ToString() == IP) unit = reply;
                    }
                    Assert.NotNull(unit);
                    // The 2 skips the function and byte count. Average voltage is at block byte 24
                    // (register 12) and total watts at byte 36 (register 18).
                    Assert.Equal((float)lttc.LastPayload.AverageVoltage, Float(unit, 2 + 24));
                    Assert.Equal(lttc.LastPayload.TotalWatts, Float(unit, 2 + 36));
                }
                finally
                {
                    Nodes.LoadBanks.RemoveAllLoadBanksByIP(IPAddress.Parse(IP), true);
                }
            }
        }

        /// <summary>A float as two registers, most significant first.</summary>
        private static float Float(byte[] b, int i)
        {
            // The bytes are reversed because the registers arrive big-endian while BitConverter
            // reads little-endian on such machines; 0x44 0x16 0 0 becomes 600.0.
            return BitConverter.ToSingle(new byte[] { b[i + 3], b[i + 2], b[i + 1], b[i] }, 0);
        }

        [Fact]
        public void UnservedRequestsGetExceptionResponses()
        {
            Assert.Equal(new byte[] { 0x83, 0x02 }, Ask(ReadRequest(3, 600, 2)));   // past the register bank
            Assert.Equal(new byte[] { 0x81, 0x01 }, Ask(ReadRequest(1, 0, 8)));     // coils are not served
        }

        [Fact]
        public void WrittenSetupReachesTheSettingsAndReadsBack()
        {
            float saved = SettingsHandler.ModbusServer.User_RatedVoltage;
            try
            {
                // RatedVoltage is the float at bytes 16-19 of the SetupMap (register 50): 600.0 = 0x44160000
                byte[] reply = Ask(16, 0, 58, 0, 2, 4, 0x44, 0x16, 0, 0);

                // A write-multiple reply echoes the function, start address and register count.
                Assert.Equal(new byte[] { 16, 0, 58, 0, 2 }, reply);
                Assert.Equal(600f, SettingsHandler.ModbusServer.User_RatedVoltage);
                // Reading the same two holding registers returns the written bytes behind a byte
                // count of 4.
                Assert.Equal(new byte[] { 3, 4, 0x44, 0x16, 0, 0 }, Ask(ReadRequest(3, 58, 2)));
            }
            finally
            {
                // Restored in finally so that later tests see the earlier rated voltage.
                SettingsHandler.ModbusServer.User_RatedVoltage = saved;
            }
        }
    }
}
