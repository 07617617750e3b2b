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

        /// <summary>Joins the units as the Connect page does, in remote mode with blowers on, and puts them in the group.</summary>
        internal static LoadbankTCPThreadConnection[] ConnectGroup(string groupName, params string[] ips)
        {
            DataTable[] t = Nodes.Groups.GetSaveData();
            foreach (DataTable dt in t) dt.Rows.Clear();
            DataRow dr = t[0].NewRow(); dr["GroupName"] = groupName; t[0].Rows.Add(dr);
            LoadbankTCPThreadConnection[] units = ips.Select(ip => Nodes.LoadBanks.AddLoadBankToDiscovered(null, IPAddress.Parse(ip), null, null)).ToArray();
            foreach (LoadbankTCPThreadConnection lttc in units)
            {
                Assert.True(StandIn.WaitFor(() => lttc.doneWithSetup));
                dr = t[1].NewRow(); dr["GroupName"] = groupName; dr["LoadbankMAC"] = lttc.LastModel.MAC; t[1].Rows.Add(dr);
                Nodes.LoadBanks.SetRemoteMode(lttc, true);
                Assert.True(StandIn.WaitFor(() => lttc.LastPayload.IO.IsSet(SoftIOBitMask.RemoteMode)));
                Nodes.LoadBanks.SetBlowers(lttc, true);
                Assert.True(StandIn.WaitFor(() => lttc.LastPayload.IO.IsSet(SoftIOBitMask.Fans)));
            }
            Nodes.Groups.SetDataFromSave(t[0], t[1], t[2], t[3], false);
            foreach (LoadbankTCPThreadConnection lttc in units) Assert.True(Nodes.Poller.AddTCPPoller(lttc));
            return units;
        }

        [Fact]
        public void ScriptStepsLoadTheGroupsUnitsAndMarkTheRecorder()
        {
            using (new StandIn("--loadbank", "127.0.14.21", "--loadbank", "127.0.14.22", "--cx", "127.0.14.25"))
            {
                LoadbankTCPThreadConnection[] units = ConnectGroup("Scripted", "127.0.14.21", "127.0.14.22");
                Nodes.Cxs.AddCx("127.0.14.25");
                DataRow cxRow = Nodes.Cxs.dtListing.Rows.Cast<DataRow>().Single(r => r["Cx IP"].ToString() == "127.0.14.25");
                CxHandler cx = (CxHandler)cxRow["Obj"];

                // Each unit's kW as a step starts (the last step's load, held two seconds), then at the end.
                List<double[]> seen = new List<double[]>();
                ScriptRunArguments sra = Script(Nodes.Cxs.dtListing, new object[] { "Half", "Scripted", 60.0 }, new object[] { "Full", "Scripted", 150.0 });
                sra.UITS = TaskScheduler.Default;
                sra.ProgressEvent = o => seen.Add(units.Select(u => u.LastPayload.KW).ToArray());
                Task run = new Task(Runner.ScriptRunner, sra);
                Task stop = run.ContinueWith(t => Runner.Cx_PerformScriptStop(sra, t));
                run.Start();
                Assert.True(stop.Wait(20000));
                Assert.Null(run.Exception);
                Thread.Sleep(1500);
                seen.Add(units.Select(u => u.LastPayload.KW).ToArray());

                // The switches the group's units hold make what each step asks, as near as they can.
                Assert.Equal(new[] { 0.0, 0.0 }, seen[0]);
                Assert.Equal(new[] { 5.0, 50.0 }, seen[1]);
                Assert.Equal(new[] { 0.0, 150.0 }, seen[2]);
                Assert.Equal(150, Program.ptLastScriptStep.KW, 6);
                Assert.All(units, u => Assert.True(u.LastPayload.IO.IsSet(SoftIOBitMask.RemoteMode) && u.LastPayload.IO.IsSet(SoftIOBitMask.Fans)));

                Assert.Equal(MonitorSampleState.Run, cx.GetLoggingState());
                Assert.Equal((int)SwellStates.Empty, cx.GetSwellState().State);
                Assert.Equal(new[] { "[Half] => 60KW for 2s [Scripted => 60KW]", "STEADY: [Half] => 60KW for 2s [Scripted => 60KW]", "[Full] => 150KW for 2s [Scripted => 150KW]", "STEADY: [Full] => 150KW for 2s [Scripted => 150KW]" },
                    RecorderNotes("127.0.14.25"));
                Nodes.Cxs.RemoveEntry(cxRow);
                foreach (LoadbankTCPThreadConnection u in units) Nodes.LoadBanks.RemoveAllLoadBanksByObject(u, true);
            }
        }

        [Fact]
        public void LeftOverNotesAreWrittenTogetherAndAFailureIsReported()
        {
            using (new StandIn("--cx", "127.0.14.26"))
            {
                AutoResetEvent setUp = new AutoResetEvent(false);
                CxHandler cx = new CxHandler(null, "127.0.14.26", CxHandler.RX_SOFTWARE_PORT, setUp);
                Assert.True(setUp.WaitOne(5000));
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
