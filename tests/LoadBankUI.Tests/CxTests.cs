/*
 * Checks a recorder served by a StandIn at 127.0.0.5. The recorder is probed as a Blackfin system,
 * added to the Cx listing, and moved through the Stopped, Ready and Capturing states shown in its
 * row. A field note written through its handler is read back over a second socket. After the
 * StandIn is disposed, the row must show Disconnected, and every Cx connection is closed.
 */
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;
using Xunit;

namespace LoadBankUI.Tests
{
    public class CxTests
    {
        const string CX_IP = "127.0.0.5";

        /// <summary>
        /// The listing is refreshed first, so each WaitFor poll sees the current state.
        /// </summary>
        private static string Status(DataRow row)
        {
            Nodes.Cxs.Cx_Update();
            return (string)row["Status"];
        }

        [Fact]
        public void AttachedRecorderIsListedWithItsStatesAndKeepsItsFieldNotes()
        {
            DataRow row;
            using (new StandIn("--cx", CX_IP))
            {
                Assert.Equal(CxCommands.SystemType.Blackfin, CxHandler.IsolatedGetSystemType(IPAddress.Parse(CX_IP), out int err));

                Nodes.Cxs.AddCx(CX_IP);
                row = Nodes.Cxs.dtListing.Rows.Cast<DataRow>().Single(r => r["Cx IP"].ToString() == CX_IP);
                CxHandler cx = (CxHandler)row["Obj"];
                Nodes.Cxs.Cx_Update();
                Assert.Equal("Stopped", row["Status"]);
                Assert.Equal("277/277/277", row["Vrms"]);
                Assert.InRange((double)row["FreeSpace"], 99.0, 100.0);

                cx.SetLoggingState(MonitorSampleState.Run);
                Assert.True(StandIn.WaitFor(() => Status(row) == "Ready"));
                cx.SetSwellState(1, 600);
                Assert.True(StandIn.WaitFor(() => Status(row) == "Capturing"));
                cx.SetSwellState(0, 0);
                Assert.True(StandIn.WaitFor(() => Status(row) == "Ready"));

                FieldNoteCommandType written = new FieldNoteCommandType(ByteManip.ConvertFromNET(System.DateTime.Now)[0], 7, "[Step 1] => 50KW for 60s");
                Assert.True(cx.WriteFieldNote(written));
                // A separate socket to the same port reads the notes back, so the check does not
                // depend on the handler's own connection.
                Socket other = Communication.CreateSocket(-1, false);
                Assert.Equal(0, Communication.TimeoutConnectWithErrorCode(other, IPAddress.Parse(CX_IP), CxHandler.RX_SOFTWARE_PORT, 1000));
                FieldNoteCommandType read = CxCommands.GetAllFieldNotes(other).Single();
                other.Close();
                Assert.Equal(written.FieldNoteID, read.FieldNoteID);
                Assert.Equal(written.Note, read.Note);
                Assert.Equal(written.NoteDate, read.NoteDate);
            }
            Assert.True(StandIn.WaitFor(() => Status(row) == "Disconnected"));
            Nodes.Cxs.Cx_CloseEveryone();
        }
    }
}
