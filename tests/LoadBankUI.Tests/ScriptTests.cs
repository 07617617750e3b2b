using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LoadBankUI.Scripting;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;
using Velterex.SigmaAPI;
using Xunit;

namespace LoadBankUI.Tests
{
    public class ScriptTests
    {
        /// <summary>A script as the script page lays it out: steps of two seconds each, and what each asks of its groups.</summary>
        private static ScriptRunArguments Script(DataTable cxs, params object[][] steps)
        {
            ScriptRunArguments sra = new ScriptRunArguments { CxStuff = cxs, Cx_IsDoingSteadyStateSnapshot = true, StepList = new DataTable(), StepContents = new DataTable() };
            sra.StepList.Columns.Add("StepID", typeof(int));
            sra.StepList.Columns.Add("Step", typeof(string));
            sra.StepList.Columns.Add("Duration", typeof(uint));
            sra.StepList.Columns.Add("StepKW", typeof(double));
            sra.StepList.Columns.Add("StepKVAR", typeof(double));
            sra.StepContents.Columns.Add("StepID", typeof(int));
            sra.StepContents.Columns.Add("GroupName", typeof(string));
            sra.StepContents.Columns.Add("KW", typeof(double));
            sra.StepContents.Columns.Add("KVAR", typeof(double));
            for (int i = 0; i < steps.Length; i++)
            {
                sra.StepList.Rows.Add(i + 1, steps[i][0], 2u, steps[i][2], 0.0);
                sra.StepContents.Rows.Add(i + 1, steps[i][1], steps[i][2], 0.0);
            }
            return sra;
        }

        /// <summary>The field notes the recorder holds, read on a socket of the test's own.</summary>
        private static string[] RecorderNotes(string ip)
        {
            using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                sock.Connect(IPAddress.Parse(ip), CxHandler.RX_SOFTWARE_PORT);
                return CxCommands.GetAllFieldNotes(sock).Select(fn => fn.Note).ToArray();
            }
        }

        /// <summary>Joins a unit as a scan of the Connect page does, once it has read what the unit is.</summary>
        internal static LoadbankTCPThreadConnection Connect(string ip)
        {
            LoadbankTCPThreadConnection lttc = Nodes.LoadBanks.AddLoadBankToDiscovered(null, IPAddress.Parse(ip), null, null);
            Assert.True(StandIn.WaitFor(() => lttc.doneWithSetup));
            return lttc;
        }

        /// <summary>
        /// Drops the units and their poller rows from the program first, so the stand-in is not
        /// the one to close their links.
        /// </summary>
        internal static void Disconnect(params LoadbankTCPThreadConnection[] units)
        {
            lock (Nodes.Poller.lock_dtPoller)
            {
                DataTable dtPoller = Nodes.Poller.GetPollerDataTable();
                foreach (DataRow dr in dtPoller.Select().Where(r => units.Contains(r["Obj"]))) dtPoller.Rows.Remove(dr);
            }
            foreach (LoadbankTCPThreadConnection lttc in units) Nodes.LoadBanks.RemoveAllLoadBanksByObject(lttc, true);
        }

        /// <summary>
        /// Joins the load banks, in remote mode with blowers on, and the Sigma gateway, and puts
        /// them in the group and in the poller.
        /// </summary>
        private static aTCPThread[] ConnectGroup(string groupName, string sigmaIP, params string[] ips)
        {
            LoadbankTCPThreadConnection[] units = ips.Select(Connect).ToArray();
            foreach (LoadbankTCPThreadConnection lttc in units)
            {
                Nodes.LoadBanks.SetRemoteMode(lttc, true);
                Assert.True(StandIn.WaitFor(() => lttc.LastPayload.IO.IsSet(SoftIOBitMask.RemoteMode)));
                Nodes.LoadBanks.SetBlowers(lttc, true);
                Assert.True(StandIn.WaitFor(() => lttc.LastPayload.IO.IsSet(SoftIOBitMask.Fans)));
            }
            SigmaTCPThreadConnection sigma = Nodes.LoadBanks.AddSigmaToDiscovered(null, IPAddress.Parse(sigmaIP));
            Assert.True(StandIn.WaitFor(() => sigma.LastPayload.ValidParse == ValidParseEnum.Full));
            GroupsTests.SetGroups((groupName, 0, false, units.Select(u => u.LastModel.MAC).Concat(new[] { sigma.MAC }).ToArray()));
            foreach (LoadbankTCPThreadConnection lttc in units) Assert.True(Nodes.Poller.AddTCPPoller(lttc));
            Assert.True(Nodes.Poller.AddTCPPoller(sigma));
            return units.Concat(new aTCPThread[] { sigma }).ToArray();
        }

        private static double KW(aTCPThread unit)
        {
            return (unit as LoadbankTCPThreadConnection)?.LastPayload.KW ?? ((SigmaTCPThreadConnection)unit).LastPayload.KW;
        }

        [Fact]
        public void ScriptStepsLoadTheGroupsUnitsAndMarkTheRecorder()
        {
            using (new StandIn("--loadbank", "127.0.14.21", "--loadbank", "127.0.14.22", "--sigma", "127.0.14.23", "--cx", "127.0.14.25"))
            {
                aTCPThread[] units = ConnectGroup("Scripted", "127.0.14.23", "127.0.14.21", "127.0.14.22");
                Nodes.Cxs.AddCx("127.0.14.25");
                DataRow cxRow = Nodes.Cxs.dtListing.Rows.Cast<DataRow>().Single(r => r["Cx IP"].ToString() == "127.0.14.25");
                CxHandler cx = (CxHandler)cxRow["Obj"];
                Assert.True(StandIn.WaitFor(() => cx.SocketConnected));
                // The script page's Cx list: this recorder alone.
                DataTable cxs = Nodes.Cxs.dtListing.Clone();
                cxs.ImportRow(cxRow);

                ScriptRunArguments sra = Script(cxs, new object[] { "Full", "Scripted", 1000.0 }, new object[] { "Part", "Scripted", 300.0 });
                Task run = new Task(Runner.ScriptRunner, sra);
                Task stop = run.ContinueWith(t => Runner.Cx_PerformScriptStop(sra, t));
                // Each unit's kW, each time it changes, until a while after the end.
                List<double>[] loads = units.Select(u => new List<double> { KW(u) }).ToArray();
                Action sample = () => { for (int i = 0; i < units.Length; i++) if (KW(units[i]) != loads[i].Last()) loads[i].Add(KW(units[i])); };
                run.Start();
                for (int n = 0; n < 200 && !stop.Wait(100); n++) sample();
                Assert.True(stop.IsCompleted);
                Assert.Null(run.Exception);
                Thread.Sleep(1500);
                sample();

                // The group's units make what each step asks: the second load bank (700 kW of
                // switches) up to its 600 A limit, then the gateway (500 kW), then the first.
                Assert.Equal(new[] { 0.0, 10.0, 0.0 }, loads[0]);
                Assert.Equal(new[] { 0.0, 490.0, 300.0 }, loads[1]);
                Assert.Equal(new[] { 0.0, 500.0, 0.0 }, loads[2]);
                Assert.Equal(300, Program.ptLastScriptStep.KW, 6);
                Assert.All(units.Take(2).Cast<LoadbankTCPThreadConnection>(), u => Assert.True(u.LastPayload.IO.IsSet(SoftIOBitMask.RemoteMode) && u.LastPayload.IO.IsSet(SoftIOBitMask.Fans)));

                Assert.Equal(MonitorSampleState.Run, cx.GetLoggingState());
                Assert.Equal((int)SwellStates.Empty, cx.GetSwellState().State);
                Assert.Equal(new[] { "[Full] => 1000KW for 2s [Scripted => 1000KW]", "STEADY: [Full] => 1000KW for 2s [Scripted => 1000KW]", "[Part] => 300KW for 2s [Scripted => 300KW]", "STEADY: [Part] => 300KW for 2s [Scripted => 300KW]" },
                    RecorderNotes("127.0.14.25"));
                Nodes.Cxs.RemoveEntry(cxRow);
                Disconnect(units.Take(2).Cast<LoadbankTCPThreadConnection>().ToArray());
                Nodes.LoadBanks.RemoveAllLoadBanksByObject((SigmaTCPThreadConnection)units[2], true);
            }
        }

        [Fact]
        public void LeftOverNotesAreWrittenTogetherAndAFailureIsReported()
        {
            using (new StandIn("--cx", "127.0.14.26"))
            {
                CxHandler cx = new CxHandler(null, IPAddress.Parse("127.0.14.26"));
                Assert.True(StandIn.WaitFor(() => cx.SocketConnected));
                List<FieldNoteCommandType> notes = new List<FieldNoteCommandType> { new FieldNoteCommandType(0, -1, "one"), new FieldNoteCommandType(0, -1, "two") };
                Assert.True(cx.WriteNewFieldNotes(notes));
                Assert.Equal(new[] { 1, 2 }, notes.Select(n => n.FieldNoteID));
                Assert.Equal(new[] { "one", "two" }, RecorderNotes("127.0.14.26"));

                // Stopped, the handler has no link left to write on.
                cx.StopThread();
                Assert.False(cx.WriteNewFieldNotes(new List<FieldNoteCommandType> { new FieldNoteCommandType(0, -1, "three") }));
            }
        }
    }
}
