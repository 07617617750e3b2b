/*
 * Drives the program's HTTP server end to end over loopback. ListenersFixture sets the server port
 * and the startup flag before it starts the main window's listeners, and stops them once every
 * test in HttpTests has run. Each test sends its requests through the fixture's one shared
 * HttpClient. GetUntil polls because what a test feeds in shows up in a served body only some time
 * later. A second class checks how the REST objects write JSON, with unset values written as null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LoadBankUI.Http;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    /// <summary>The main window's listeners, started once for these tests with the HTTP server on a test port.</summary>
    public class ListenersFixture : IDisposable
    {
        public const ushort TestPort = 18001;
        /// <summary>
        /// Redirects are not followed, so a test can check the root's 302 and its Location header
        /// itself. The 10 s timeout means a server that never answers fails the test instead of
        /// stalling it.
        /// </summary>
        public readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + TestPort), Timeout = TimeSpan.FromSeconds(10) };

        public ListenersFixture()
        {
            // Both settings are in place before StartListeners, so the listeners start with the
            // HTTP server on the test port.
            SettingsHandler.HttpServer.ServerPort = TestPort;
            SettingsHandler.HttpServer.HTTPServerOnStartup = true;
            MainForm.StartListeners();
        }

        public void Dispose() { MainForm.StopListeners(); }

        /// <summary>Asks until the body holds what is looked for, or 5 s have passed.</summary>
        public string GetUntil(string path, string lookFor)
        {
            string body = "";
            // There are up to 50 tries, 100 ms apart, about 5 s in all. The sleep comes first, so
            // even a body that would match at once costs 100 ms. On timeout the last body is
            // returned, and the caller's Contains shows it.
            for (int i = 0; i < 50 && !body.Contains(lookFor); i++)
            {
                Thread.Sleep(100);
                body = Http.GetStringAsync(path).Result;
            }
            return body;
        }
    }

    /// <summary>
    /// xunit makes one ListenersFixture for all tests in this class, so the listeners start once
    /// and every test shares the same server and client.
    /// </summary>
    public class HttpTests : IClassFixture<ListenersFixture>
    {
        readonly ListenersFixture fx;
        public HttpTests(ListenersFixture fx) { this.fx = fx; }

        HttpResponseMessage Get(string path) { return fx.Http.GetAsync(path).Result; }

        [Fact]
        public void RootRedirectsToAPageThatShowsTheData()
        {
            var rsp = Get("/");
            // Found is 302; the page it points to must itself answer 200 and link to the data.
            Assert.Equal(HttpStatusCode.Found, rsp.StatusCode);
            var page = Get(rsp.Headers.Location.ToString());
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("/data.json", page.Content.ReadAsStringAsync().Result);
        }

        [Theory]
        [InlineData("/data.json?ALL&Type=Object", "\"ServerInfo\"")]
        [InlineData("/REST/Loadbanks/", "\"Loadbanks\"")]
        [InlineData("/REST/Groups/", "\"Groups\"")]
        [InlineData("/livechart.json", "\"LiveChart\"")]
        public void DataRoutesAreServed(string path, string lookFor)
        {
            var rsp = Get(path);
            Assert.Equal(HttpStatusCode.OK, rsp.StatusCode);
            Assert.Contains(lookFor, rsp.Content.ReadAsStringAsync().Result);
            Assert.True(TheHTTPServer.AmIRunning());
        }

        [Fact]
        public void DataJsonCarriesAConnectedUnitAndControlLocatesIt()
        {
            const string IP = "127.0.0.31";
            using (var f = new Form())
            using (var standIn = new StandIn("--loadbank", IP))
            {
                f.Show();   // the poller table is refreshed only while the program has a usable window
                // The unit at the StandIn's address is added as discovered and given a TCP poller.
                // The finally removes it by IP so later tests do not see it.
                var lttc = Nodes.LoadBanks.AddLoadBankToDiscovered(null, IPAddress.Parse(IP), Program.lttc_AsyncResult, null);
                Nodes.Poller.AddTCPPoller(lttc);
                try
                {
                    Assert.True(StandIn.WaitFor(() => lttc.doneWithSetup));
                    Nodes.ThingsThatHappenWithoutUI("test");
                    // Waits for the serial number the unit reported, since the poller's readings
                    // reach data.json only after a delay.
                    string json = fx.GetUntil("/data.json?ALL&Type=Object", lttc.LastModel.SerialNumber);
                    Assert.Contains("\"TotalWatts\"", json);

                    uint uIP = BitConverter.ToUInt32(IPAddress.Parse(IP).GetAddressBytes(), 0);
                    string rsp = fx.Http.GetStringAsync("/control.cgi?LocateUnit=" + uIP + "&Seconds=5").Result;
                    Assert.Contains("\"SerialNumber\":\"" + lttc.LastModel.SerialNumber + "\", \"Seconds\": 5", rsp);
                    // The StandIn prints the blink, which shows the request reached the unit and
                    // not just that the server answered.
                    Assert.True(StandIn.WaitFor(() => standIn.Printed(IP + " blinks for 5 s")));
                }
                finally { Nodes.LoadBanks.RemoveAllLoadBanksByIP(IPAddress.Parse(IP), true); }
            }
        }

        [Fact]
        public void UnknownPathIsNotFoundAndTheServerGoesOn()
        {
            Assert.Equal(HttpStatusCode.NotFound, Get("/no/such/thing").StatusCode);
            Assert.True(TheHTTPServer.AmIRunning());

            // Two asks on one kept-alive connection each get their own answer.
            using (var tcp = new TcpClient("127.0.0.1", ListenersFixture.TestPort))
            {
                var ns = tcp.GetStream();
                ns.ReadTimeout = 5000;
                // An HTTP/1.1 request without a Connection header keeps the connection open, so
                // the second write goes over the same socket.
                byte[] ask = Encoding.ASCII.GetBytes("GET /no/such/thing HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                for (int i = 0; i < 2; i++)
                {
                    ns.Write(ask, 0, ask.Length);
                    // The pause lets the whole answer arrive, so one Read gets it; only the status
                    // line is checked.
                    Thread.Sleep(300);
                    var buf = new byte[4096];
                    Assert.StartsWith("HTTP/1.1 404", Encoding.ASCII.GetString(buf, 0, ns.Read(buf, 0, buf.Length)));
                }
            }
        }

        [Fact]
        public void SendLocalLineIsServedAsSysLog()
        {
            // The receiver hands lines on only while the program has a usable window.
            using (var f = new Form())
            {
                f.Show();
                // The Guid makes the line unique, so a line from an earlier run cannot match.
                string line = "test line " + Guid.NewGuid();
                // Waits up to about 5 s for the receiver to start, so the line is sent only once
                // it is running.
                for (int i = 0; i < 50 && !SysLogger.AmIRunning(); i++) { Thread.Sleep(100); }
                SysLogger.SendLocal(line);
                Assert.Contains(line, fx.GetUntil("/syslog.txt", line));
            }
        }

        [Fact]
        public void ProbeBeaconIsServedAsTemperatureDevice()
        {
            using (new StandIn("--probe", "127.0.0.7:4242:77.5"))
            {
                string json = fx.GetUntil("/data.json?TEMPERATURE&Type=Object", "TD4242");
                Assert.Contains("\"ProbeID\": 4242, \"IPAddress\":\"127.0.0.7\", \"Temperature\": 77.50", json);
            }
        }
    }
}

namespace LoadBankUI.Tests
{
    public class RestObjectTests
    {
        [Fact]
        public void RestObjectsWriteNaNAsNull()
        {
            var sb = new System.Text.StringBuilder();
            // MaxKVAR is left unset and comes out as null. AppliedAmpsComputed is written with
            // three decimals, so 12.3456 becomes 12.346.
            new LoadBankUI.Http.REST.GroupObject { GroupName = "G1", MaxKW = 100, AppliedAmpsComputed = 12.3456 }.AppendJSON(sb);
            new LoadBankUI.Http.REST.SimplePowerObject { KW = 5 }.AppendJSON(sb);
            new LoadBankUI.Http.REST.PowerTriangleObject { Voltage = 480 }.AppendJSON(sb);
            string json = sb.ToString();
            Assert.Contains("\"GroupName\":\"G1\"", json);
            Assert.Contains("\"MaxKW\":100", json);
            Assert.Contains("\"MaxKVAR\":null", json);
            Assert.Contains("\"AppliedAmpsComputed\":12.346", json);
            Assert.Contains("[null, 5.0, null]", json);
            Assert.Contains("{\"Voltage\":480,\"Frequency\":null", json);
        }
    }
}
