/*
 * Opens the real main window in the test process and drives it as a user would. OpenMainForm
 * installs a WinForms synchronization context, turns the Modbus and HTTP servers off, sets the
 * branding and shows the window before any check runs. The tests then switch pages through
 * Program's calls, answer the admin password box through DialogTests.WhenShown, and add a unit at
 * a StandIn address. While they wait on grid cells, they pump messages with Application.DoEvents.
 * xunit calls Dispose after each test, which clears Program's window and context and closes out
 * all units and poller rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NorvoRo.Dialogs;
using Xunit;

namespace LoadBankUI.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>The other tests' units run without the closed window's context, pages and units.</summary>
        public void Dispose()
        {
            Program.frmMainForm = null;
            Program.UIContext = null;
            ClearUnits();
        }

        private static void ClearUnits()
        {
            Nodes.LoadBanks.CloseOutEveryone();
            // The rows are cleared while holding lock_dtPoller, the lock object Nodes.Poller
            // exposes for its table.
            lock (Nodes.Poller.lock_dtPoller) { Nodes.Poller.GetPollerDataTable().Rows.Clear(); }
        }

        /// <summary>Opens the main window as Main does, with the servers left off.</summary>
        internal static MainForm OpenMainForm()
        {
            // xunit's own context would take the program's events off the UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Both flags are set before MainForm is built, so the window starts without servers;
            // HttpTests starts its own.
            SettingsHandler.ModbusServer.TCPServerOnStartup = false;
            SettingsHandler.HttpServer.HTTPServerOnStartup = false;
            Program.myBranding = new RxCustomerBrand("Owner.resource");
            MainForm f = new MainForm();
            Program.frmMainForm = f;
            f.Show();
            // Handles the messages queued by Show, so the window and its pages are set up before a
            // test looks at them.
            Application.DoEvents();
            return f;
        }

        [Fact]
        public void MainWindowOpensOnConnectAndItsButtonsSwitchThePages()
        {
            using (MainForm f = OpenMainForm())
            {
                Assert.IsType<WindowsFormsSynchronizationContext>(Program.UIContext);
                // Each page button keeps its page form in Tag, and only the selected page's form
                // is enabled.
                Form fConnect = (Form)f.pbConnect.Tag, fGroups = (Form)f.pbGroups.Tag;
                Assert.True(f.pbConnect.Selected && fConnect.Enabled);
                Assert.False(fGroups.Enabled);

                Program.SelectUIPage_Groups();
                Assert.True(f.pbGroups.Selected && fGroups.Enabled);
                Assert.False(f.pbConnect.Selected || fConnect.Enabled);

                Program.SelectUIPage_Loadbanks();
                Assert.True(Program.frmLoadbanks_WantsPayloads);

                // The admin button unlocks only with the password, and a second click locks again.
                const string Password = "<ADMIN_PASSWORD>";
                PictureButton pbAdmin = DialogTests.Find<PictureButton>(f, "pbAdmin");
                // There are three clicks. A wrong word leaves the window locked, and the password
                // unlocks it. For null no box is answered, and the click locks again, so
                // isUnlocked is false.
                foreach (string typed in new[] { "password", Password, null })
                {
                    // The handler is registered before the click because the click shows the
                    // InputBox modally and returns only after the box closes.
                    if (typed != null) { DialogTests.WhenShown<InputBox>(ib => { DialogTests.Find<TextBox>(ib, "tbResponse").Text = typed; DialogTests.Find<Button>(ib, "btOK").PerformClick(); }); }
                    Program.MasterButtons_Click(pbAdmin, pbAdmin);
                    Assert.Equal(typed == Password, Program.isUnlocked);
                }
                // The program holds no plain copy of the password.
                Assert.DoesNotContain(BitConverter.ToString(Encoding.Unicode.GetBytes(Password)), BitConverter.ToString(File.ReadAllBytes(typeof(Program).Assembly.Location)));
                f.Close();
            }
        }
    
        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                // This is a depth-first search that returns the first match in control order,
                // checking a control before its children.
                T found = (c as T != null && match((T)c)) ? (T)c : Find(c, match);
                if (found != null) { return found; }
            }
            return null;
        }

        private static void Click(Control parent, string text) { Find<Button>(parent, b => b.Text == text).PerformClick(); }

        /// <summary>Waits, with the window's timers running, until the grid's one row shows the value.</summary>
        private static bool GridShows(DataGridView dgv, string column, Func<double, bool> match)
        {
            // Only a grid with exactly one row counts, so a unit left over from another test makes
            // the wait fail.
            return StandIn.WaitFor(() => { Application.DoEvents(); return dgv.Rows.Count == 1 && match((double)dgv.Rows[0].Cells[column].Value); });
        }

        [Fact]
        public void ManualAddedUnitShowsLiveReadingsTakesLoadStepsAndESTOPDropsTheLoad()
        {
            const string IP = "127.0.31.21";
            // Clears units first so the grid can hold only this test's unit.
            ClearUnits();
            using (new StandIn("--loadbank", IP))
            using (MainForm f = OpenMainForm())
            {
                Form fConnect = (Form)f.pbConnect.Tag, fLoadbanks = (Form)f.pbLoadBanks.Tag;
                // The first TextBox on the Connect page takes the address.
                Find<TextBox>(fConnect, t => true).Text = IP;
                Click(fConnect, "Manual Add");
                Assert.Equal(IP, SettingsHandler.Connection.LastManualAddIP.ToString());

                Program.SelectUIPage_Loadbanks();
                DataGridView dgv = Find<DataGridView>(fLoadbanks, d => true);
                // A voltage above zero shows the poller's live readings have reached the grid.
                Assert.True(GridShows(dgv, "Avg Vrms", v => v > 0));

                Click(fLoadbanks, "Remote");
                Assert.True(StandIn.WaitFor(() => { Application.DoEvents(); return Find<Label>(fLoadbanks, l => l.Text == "Remote") != null; }));
                Click(fLoadbanks, "Blowers On");
                Assert.True(StandIn.WaitFor(() => { Application.DoEvents(); return Find<Label>(fLoadbanks, l => l.Text == "Blowers On") != null; }));
                // The first visible button whose text ends in kW is a load step; pressing it
                // should raise the measured kW.
                Find<Button>(fLoadbanks, b => b.Visible && b.Text.EndsWith("kW")).PerformClick();
                Assert.True(GridShows(dgv, "Avg KW", kw => kw > 0));

                Click(f, "ESTOP");
                // ESTOP must bring both the measured and the applied kW back to zero.
                Assert.True(GridShows(dgv, "Avg KW", kw => kw == 0));
                Assert.Equal(0.0, (double)dgv.Rows[0].Cells["Applied(KW)"].Value);
                f.Close();
            }
        }
    }
}
