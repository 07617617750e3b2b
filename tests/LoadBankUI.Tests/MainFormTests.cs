using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LoadBankUI.Tests
{
    public class MainFormTests
    {
        /// <summary>Opens the main window as Main does, with the servers left off.</summary>
        internal static MainForm OpenMainForm()
        {
            // xunit's own context would take the program's events off the UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            SettingsHandler.ModbusServer.TCPServerOnStartup = false;
            SettingsHandler.HttpServer.HTTPServerOnStartup = false;
            Program.myBranding = new RxCustomerBrand("Owner.resource");
            MainForm f = new MainForm();
            Program.frmMainForm = f;
            f.Show();
            Application.DoEvents();
            return f;
        }

        [Fact]
        public void MainWindowOpensOnConnectAndItsButtonsSwitchThePages()
        {
            using (MainForm f = OpenMainForm())
            {
                Assert.IsType<WindowsFormsSynchronizationContext>(Program.UIContext);
                Form fConnect = (Form)f.pbConnect.Tag, fGroups = (Form)f.pbGroups.Tag;
                Assert.True(f.pbConnect.Selected && fConnect.Enabled);
                Assert.False(fGroups.Enabled);

                Program.SelectUIPage_Groups();
                Assert.True(f.pbGroups.Selected && fGroups.Enabled);
                Assert.False(f.pbConnect.Selected || fConnect.Enabled);

                Program.SelectUIPage_Loadbanks();
                Assert.True(Program.frmLoadbanks_WantsPayloads);
                f.Close();
            }
        }
    }
}
