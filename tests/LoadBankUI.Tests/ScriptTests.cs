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
        /// <summary>A script as the script page lays it out: steps of a second each, and what each asks of its groups.</summary>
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
                sra.StepList.Rows.Add(i + 1, steps[i][0], 1u, steps[i][2], 0.0);
                if (steps[i][1] != null) sra.StepContents.Rows.Add(i + 1, steps[i][1], steps[i][2], 0.0);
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

        [Fact]
        public void ScriptStepsMarkTheRecorder()
        {
            using (new StandIn("--cx", "127.0.0.25"))
            {
                Nodes.Cxs.AddCx("127.0.0.25");
                CxHandler cx = (CxHandler)Nodes.Cxs.dtListing.Rows[0]["Obj"];
                ScriptRunArguments sra = Script(Nodes.Cxs.dtListing, new object[] { "Half", null, 20.0 }, new object[] { "Full", null, 40.0 });
                Task run = new Task(Runner.ScriptRunner, sra);
                Task stop = run.ContinueWith(t => Runner.Cx_PerformScriptStop(sra, t));
                run.Start();
                Assert.True(stop.Wait(10000));
                Assert.Null(run.Exception);

                Assert.Equal(MonitorSampleState.Run, cx.GetLoggingState());
                Assert.Equal((int)SwellStates.Empty, cx.GetSwellState().State);
                Assert.Equal(new[] { "[Half] => 20KW for 1s", "STEADY: [Half] => 20KW for 1s", "[Full] => 40KW for 1s", "STEADY: [Full] => 40KW for 1s" },
                    RecorderNotes("127.0.0.25"));
                Nodes.Cxs.Cx_CloseEveryone();
            }
        }

        [Fact]
        public void LeftOverNotesAreWrittenTogetherAndAFailureIsReported()
        {
            using (new StandIn("--cx", "127.0.0.26"))
            {
                AutoResetEvent setUp = new AutoResetEvent(false);
                CxHandler cx = new CxHandler(null, "127.0.0.26", CxHandler.RX_SOFTWARE_PORT, setUp);
                Assert.True(setUp.WaitOne(5000));
                List<FieldNoteCommandType> notes = new List<FieldNoteCommandType> { new FieldNoteCommandType(0, -1, "one"), new FieldNoteCommandType(0, -1, "two") };
                Assert.True(cx.WriteNewFieldNotes(notes));
                Assert.Equal(new[] { 1, 2 }, notes.Select(n => n.FieldNoteID));
                Assert.Equal(new[] { "one", "two" }, RecorderNotes("127.0.0.26"));

                // Stopped, the handler has no link left to write on.
                cx.StopThread();
                Assert.False(cx.WriteNewFieldNotes(new List<FieldNoteCommandType> { new FieldNoteCommandType(0, -1, "three") }));
            }
        }
    }
}
