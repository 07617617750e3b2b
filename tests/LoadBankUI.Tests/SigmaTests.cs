/*
 * Checks that a Sigma gateway served by a StandIn process is found by the device scan, then
 * polled, loaded and cut off like a load bank, and that the gateway probe gives up quickly on a
 * refused port or a non-Modbus reply. The constructor forces the gateway scan setting on. Dispose
 * restores the value captured when the instance was built and then disposes the ConnectionTests
 * surroundings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LoadBankUI.Utility;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using Velterex.SigmaAPI;
using Xunit;

namespace LoadBankUI.Tests
{
    /// <summary>
    /// A Sigma gateway of the device stand-in (500 kW and 375 kVAR in steps of 5), as the Connect
    /// page's scan finds it with SettingsHandler.Connection.AlsoScanForSigmaGateways on.
    /// </summary>
    public class SigmaTests : IDisposable
    {
        const string IP = "127.0.0.18";
        /// <summary>
        /// The scan's surroundings as ConnectionTests sets them: a form open, no cluster file
        /// written, every connection closed out after.
        /// </summary>
        private readonly ConnectionTests scan = new ConnectionTests();
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the setting as it was
        /// before the constructor forces it on.
        /// </summary>
        private readonly bool alsoSigmas = SettingsHandler.Connection.AlsoScanForSigmaGateways;

        public SigmaTests()
        {
            SettingsHandler.Connection.AlsoScanForSigmaGateways = true;
        }

        public void Dispose()
        {
            SettingsHandler.Connection.AlsoScanForSigmaGateways = alsoSigmas;
            scan.Dispose();
        }

        [Fact]
        public void ScannedGatewayIsPolledTakesAGroupLoadAndItsTapAndRejectsTheLoadOnESTOP()
        {
            // It is declared outside the first using so that the checks after that StandIn is
            // killed, and the reconnect under the second one, test this same connection object.
            SigmaTCPThreadConnection sttc;
            using (new StandIn("--sigma", IP))
            {
                // The network and mask give an eight-address block that holds IP. The
                // Assert.Single right after relies on the scan having registered the gateway by
                // the time it returns.
                FindDevices.ScanForDevices(new NetworkAndIP(null, IPAddress.Parse("127.0.0.17"), IPAddress.Parse("255.255.255.248")), null);

                sttc = Assert.Single(Nodes.LoadBanks.GetActiveSigmaLoadBanks());
                Assert.Equal(IP, sttc.IPAddressString);
                // The first poll may not have come back yet, so the row is read only after a fully
                // parsed payload.
                Assert.True(StandIn.WaitFor(() => sttc.LastPayload.ValidParse == ValidParseEnum.Full));
                DataRow row = ConnectionTests.PollerRow(sttc);
                Assert.Equal("SG000018", row["Serial#"]);
                Assert.Equal("SLB500_625KVA", row["Model"]);
                Assert.Equal("480", row["Mode"]);
                // 752 agrees with 625 kVA (the root of 500² + 375²) divided by √3 × 480 V, about
                // 751.7 A, rounded.
                Assert.Equal("500/752 (375KVAR)", row["Capacity (KW/A)"]);
                Assert.Equal(0.0, (double)row["Avg KW"], 1);
                Assert.True(Nodes.isLoggableUnit(sttc, false));
                StringBuilder json = new StringBuilder();
                Nodes.Poller.PollerDataToJSON(json);
                Assert.Contains("\"ConnectionType\":\"SigmaG\"", json.ToString());

                // Its steps make any multiple of 5 up to the capacity: 185+80+40+20+10 kW, 60+5 kVAR.
                List<Nodes.Groups.LBPairing> pairs = new List<Nodes.Groups.LBPairing>();
                // With one unit, pairs gets the single pairing used below. The exact totals
                // asserted next hold because 335 and 65 are multiples of 5 within capacity.
                Nodes.Groups.SelectionResult sr = Nodes.Groups.CollectThingsForGroupLoadCondensed(pairs, Nodes.Groups.GetGroupInfoFromLoadbank(sttc), new List<aTCPThread> { sttc },
                    new Nodes.Groups.GroupCollectionOptions(Nodes.LoadSharingAlgorithm.Balanced, 335, 65));
                Assert.Equal(335.0, sr.Making.KW, 3);
                Assert.Equal(65.0, sr.Making.KVAR, 3);
                sttc.TriggerSetLoad(pairs[0].ToMakeKW, pairs[0].ToMakeKVAR, 0);
                Assert.True(StandIn.WaitFor(() => Math.Abs(sttc.LastPayload.KW - 335.0) < 0.01));
                row = ConnectionTests.PollerRow(sttc);
                Assert.Equal(335.0, (double)row["Avg KW"], 1);
                Assert.Equal(65.0, (double)row["Avg KVAR"], 1);
                Assert.Equal(335.0, (double)row["Applied(KW)"], 1);

                Nodes.Poller.RunESTOPOnEveryone();
                Assert.True(StandIn.WaitFor(() => sttc.LastPayload.AppliedWatts == 0 && sttc.LastPayload.KW == 0));

                // The 240 V tap: 50 kW there draws four times as much from the 480 V bus.
                Nodes.LoadBanks.SetVoltMode(sttc, 240);
                // The load is set only once the new mode is confirmed, so the 50 kW lands on the
                // 240 V tap.
                Assert.True(StandIn.WaitFor(() => sttc.LastSetup.NominalVolts == 240));
                sttc.TriggerSetLoad(50, 0, 0);
                Assert.True(StandIn.WaitFor(() => Math.Abs(sttc.LastPayload.KW - 200.0) < 0.01));
                row = ConnectionTests.PollerRow(sttc);
                Assert.Equal("240", row["Mode"]);
                // Applied(KW) shows the 50 kW requested, while LastPayload.KW, checked above,
                // shows the 200 kW drawn from the bus.
                Assert.Equal(50.0, (double)row["Applied(KW)"], 1);
            }

            Assert.True(StandIn.WaitFor(() => !sttc.SocketConnected));
            // A disconnected unit's row is marked by this prefix and a NaN average instead of its
            // last values.
            Assert.StartsWith("!!!", (string)ConnectionTests.PollerRow(sttc)["IPAddress"]);
            Assert.True(double.IsNaN((double)ConnectionTests.PollerRow(sttc)["Avg KW"]));

            using (new StandIn("--sigma", IP))
            {
                // No new scan is made, so the old connection object must reconnect by itself. The
                // later payload time proves that data arrived after the reconnect.
                Assert.True(StandIn.WaitFor(() => sttc.SocketConnected && sttc.LastPayloadResponse > sttc.LastReconnectTime));
                Assert.Equal(1, sttc.TotalReconnectCount);
            }
        }

        [Fact]
        public void ProbeOfAClosedPortOrOfAnotherServiceFindsNoGatewayAtOnce()
        {
            Stopwatch sw = Stopwatch.StartNew();
            SigmaTCPThreadConnection.SigmaGatewayTestPayload closed = new SigmaTCPThreadConnection.SigmaGatewayTestPayload { ip = IPAddress.Parse("127.0.0.19"), ConnectTimeoutMS = 3000 };
            SigmaTCPThreadConnection.IsolatedTestForSigmaGateway(closed);
            Assert.False(closed.IsASigmaGateway);
            Assert.Equal((int)SocketError.ConnectionRefused, closed.SocketErrorCode);

            // A web server on the port answers with text that is no Modbus frame, and stays open.
            TcpListener other = new TcpListener(IPAddress.Parse("127.0.0.20"), SigmaTCPThreadConnection.MODBUS_PORT);
            other.Start();
            // This accepts one connection and sends text without closing it, so the probe has to
            // reject the reply by its content, not because the peer hung up.
            other.BeginAcceptSocket(ar => other.EndAcceptSocket(ar).Send(Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\n\r\n")), null);
            SigmaTCPThreadConnection.SigmaGatewayTestPayload web = new SigmaTCPThreadConnection.SigmaGatewayTestPayload { ip = IPAddress.Parse("127.0.0.20"), ConnectTimeoutMS = 3000 };
            SigmaTCPThreadConnection.IsolatedTestForSigmaGateway(web);
            other.Stop();
            Assert.False(web.IsASigmaGateway);
            Assert.Equal(0, web.SocketErrorCode);
            // Both probes together finished in under a second, far below either 3000 ms connect
            // timeout.
            Assert.True(sw.ElapsedMilliseconds < 1000);
        }
    }
}
