/*
 * Drives the load-bank connection code against StandIn processes on loopback addresses. It covers
 * a subnet scan that finds, polls and loads two units and later reconnects one, a cluster file
 * whose saved unit is reconnected, and probes where no unit answers. xUnit makes a new instance
 * per test, so the shown form and disabled auto-save last for one test. Dispose undoes them after
 * closing every connection and emptying the poller table. PollerRow refreshes the table before
 * each lookup.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LoadBankUI.Utility;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using Xunit;

namespace LoadBankUI.Tests
{
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// The program scans and updates its tables only while it has a form open (Program.OKUSA).
        /// </summary>
        private readonly Form owner = new Form();
        /// <summary>
        /// A scan saves the cluster file; these tests leave it unwritten.
        /// </summary>
        private readonly bool autoSave = SettingsHandler.Nodes.AutoSaveConfigurationOnChange;

        public ConnectionTests()
        {
            owner.Show();
            SettingsHandler.Nodes.AutoSaveConfigurationOnChange = false;
        }

        public void Dispose()
        {
            // Connections are closed first: any left open would still be listed by
            // GetActiveLoadBanks, and the scan test asserts it returns exactly its two units.
            Nodes.LoadBanks.CloseOutEveryone();
            Nodes.Poller.GetPollerDataTable().Rows.Clear();
            SettingsHandler.Nodes.AutoSaveConfigurationOnChange = autoSave;
            owner.Dispose();
        }

        internal static DataRow PollerRow(aTCPThread unit)
        {
            Nodes.Poller.UpdatePollerDataTable("test", false);
            // Rows match by reference on Obj; Single fails the test if the unit has no row or more
            // than one.
            return Nodes.Poller.GetPollerDataTable().Rows.Cast<DataRow>().Single(r => r["Obj"] == unit);
        }

        [Fact]
        public void ScannedUnitsArePolledTakeTheirLoadAndShowDisconnectedOnceStopped()
        {
            LoadbankTCPThreadConnection lttc;
            using (new StandIn("--loadbank", "127.0.0.2", "--loadbank", "127.0.0.3"))
            {
                FindDevices.ScanForDevices(new LoadBankUI.Utility.NetworkAndIP(null, IPAddress.Parse("127.0.0.1"), IPAddress.Parse("255.255.255.248")), null);

                LoadbankTCPThreadConnection[] units = Nodes.LoadBanks.GetActiveLoadBanks().OrderBy(u => u.IPAddressString).ToArray();
                Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, units.Select(u => u.IPAddressString));
                // The row is read only after a full payload has parsed for both units, so serial,
                // model and volts are filled in.
                Assert.True(StandIn.WaitFor(() => units.All(u => u.LastPayload.ValidParse == ValidParseEnum.Full)));
                lttc = units[0];
                DataRow row = PollerRow(lttc);
                Assert.Equal("SI000002", row["Serial#"]);
                Assert.Equal("SI-350kW", row["Model"]);
                Assert.Equal(480.0, (double)row["Avg Vrms"], 1);
                Assert.Equal(0.0, (double)row["Avg KW"], 1);

                // Remote control with the blowers on and switches 1 (5 kW) and 4 (25 kW) in.
                uint io = 0;
                io = io.SetBitState(SoftIOBitMask.SystemInControl, true).SetBitState(SoftIOBitMask.BlowersOn, true)
                       .SetBitState(SoftIOBitMask.Switch1, true).SetBitState(SoftIOBitMask.Switch4, true);
                CountdownEvent sent = new CountdownEvent(1);
                Assert.Equal(ResultStatus.OK, lttc.SetIOState(io, 0, sent));
                Assert.True(sent.Wait(3000));
                // 5 kW + 25 kW = 30 kW; the reading is a double, so it is compared within 0.01.
                Assert.True(StandIn.WaitFor(() => Math.Abs(lttc.LastPayload.KW - 30.0) < 0.01));
                row = PollerRow(lttc);
                Assert.Equal(30.0, (double)row["Avg KW"], 1);
                Assert.True(lttc.LastPayload.IO.IsSet(SoftIOBitMask.Fans));
            }

            // Leaving the using block disposes the StandIn, so the socket is expected to drop.
            Assert.True(StandIn.WaitFor(() => !lttc.SocketConnected));
            Assert.StartsWith("!!!", (string)PollerRow(lttc)["IPAddress"]);
            Assert.True(double.IsNaN((double)PollerRow(lttc)["Avg KW"]));

            using (new StandIn("--loadbank", "127.0.0.2"))
            {
                Assert.True(StandIn.WaitFor(() => lttc.SocketConnected && lttc.LastPayloadResponse > lttc.LastReconnectTime));
                Assert.Equal(1, lttc.TotalReconnectCount);
            }
        }

        [Fact]
        public void SavedUnitsOfTheClusterFileAreReconnectedAtStart()
        {
            string cluster = Path.GetTempFileName();
            DataSet ds = new DataSet("MasterSettings");
            DataTable saved = ds.Tables.Add("SavedIP");
            saved.Columns.Add("IPAddress");
            saved.Columns.Add("MAC");
            saved.Columns.Add("WhatAmI");
            saved.Rows.Add("127.0.0.4", "02007F000004", "iLB");
            // The file is a DataSet named MasterSettings with its schema, holding one SavedIP row
            // for the unit at 127.0.0.4.
            ds.WriteXml(cluster, XmlWriteMode.WriteSchema);

            bool wasSet = SettingsHandler.Connection.ReconnectToLoadbanksOnStartup;
            SettingsHandler.Connection.ReconnectToLoadbanksOnStartup = true;
            try
            {
                using (new StandIn("--loadbank", "127.0.0.4"))
                {
                    Nodes.LoadClusterFromFile(cluster, false, false, false);
                    // The setting is turned on before this call and restored in finally, so later
                    // tests see its previous value.
                    Nodes.ReconnectSavedLoadbanks();

                    LoadbankTCPThreadConnection lttc = (LoadbankTCPThreadConnection)Nodes.LoadBanks.GetConnectionByIP(IPAddress.Parse("127.0.0.4"));
                    Assert.True(StandIn.WaitFor(() => lttc.LastModel.ValidParse == ValidParseEnum.Full));
                    Assert.Equal("02007F000004", PollerRow(lttc)["MAC"]);
                }
            }
            finally
            {
                SettingsHandler.Connection.ReconnectToLoadbanksOnStartup = wasSet;
                File.Delete(cluster);
            }
        }

        [Fact]
        public void ProbeOfAClosedPortOrOfAnotherServiceFindsNoUnitAtOnce()
        {
            Stopwatch sw = Stopwatch.StartNew();
            LoadbankModelData lmd = LoadbankTCPThreadConnection.IsolatedGetLoadbankModelData(IPAddress.Parse("127.0.0.6"), out int err, 3000);
            Assert.Equal(ValidParseEnum.NONE, lmd.ValidParse);
            Assert.Equal((int)SocketError.ConnectionRefused, err);
            Assert.True(sw.ElapsedMilliseconds < 1000);

            // A web server on the port answers with text whose "length" is not of the framing.
            TcpListener other = new TcpListener(IPAddress.Parse("127.0.0.7"), LoadbankTCPThreadConnection.LOADBANK_PORT);
            other.Start();
            other.BeginAcceptSocket(ar => other.EndAcceptSocket(ar).Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\n\r\n")), null);
            sw.Restart();
            lmd = LoadbankTCPThreadConnection.IsolatedGetLoadbankModelData(IPAddress.Parse("127.0.0.7"), out err, 3000);
            other.Stop();
            Assert.Equal(ValidParseEnum.NONE, lmd.ValidParse);
            // Error 0 means the connection itself succeeded; the reply just does not parse as a
            // unit's model data.
            Assert.Equal(0, err);
            Assert.True(sw.ElapsedMilliseconds < 1000);
        }
    }
}
