/*
 * Runs dlgLoadBankConfig on a live connection to the second of two load banks served by a StandIn.
 * It first checks that the dialog shows that unit's serial number, MAC, model and first sensor. It
 * then edits the serial number, log interval and a sensor's high alarm through the dialog's own
 * prompts and presses OK. Each WhenShown handler is registered before the tap or click that opens
 * its prompt. Once the dialog has closed, the values are read back from the unit itself, and the
 * connection is dropped in finally even if an assertion fails.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NorvoRo.Dialogs;
using NorvoRo.Loadbank;
using Xunit;
using static LoadBankUI.Tests.DialogTests;

namespace LoadBankUI.Tests
{
    /// <summary>
    /// dlgLoadBankConfig as the Loadbanks page opens it, for a unit of the device stand-in that
    /// the program has connected to.
    /// </summary>
    public class LoadBankConfigTests
    {
        // The stand-in's second unit is its liquid-cooled one, the model with sensors.
        const string IP_FIRST = "127.0.0.8", IP = "127.0.0.9";

        [Fact]
        public void ConfigDialogShowsTheUnitAndSavesEditsToIt()
        {
            Program.myBranding = new RxCustomerBrand("Owner.resource");
            // Two units are served so that the tested one is not the only unit. Disconnect runs
            // inside this using block, so the program drops the link before the StandIn is
            // disposed.
            using (new StandIn("--loadbank", IP_FIRST, "--loadbank", IP))
            {
                // Connect returns only after the unit's setup is done, so LastModel and LastConfig
                // are filled by the time they are read below.
                LoadbankTCPThreadConnection lttc = ScriptTests.Connect(IP);
                try
                {
                    string serial = lttc.LastModel.SerialNumber;
                    string saved = null;
                    using (dlgLoadBankConfig dlg = new dlgLoadBankConfig { LoadBank = lttc })
                    {
                        DialogResult dr = Drive(dlg, () =>
                        {
                            // The unit's config, its model picked in the tree, its sensors.
                            Assert.Equal(serial, Find<TextBox>(dlg, "tbRxSerialNumber").Text);
                            Assert.Equal(lttc.LastConfig.MAC, Find<TextBox>(dlg, "tbMACAddress").Text);
                            Assert.Equal(nameof(SupportedHWConfigs.LC_LiquidCooled), Find<TreeView>(dlg, "tvModelListing").SelectedNode.Text);
                            TreeView tvSensors = Find<TreeView>(dlg, "tvSensors");
                            // The node text is expected to begin with a two-digit index and the
                            // sensor kind; only the first child of the first root node is checked.
                            Assert.StartsWith("01]  [Temperature]", tvSensors.Nodes[0].Nodes[0].Text);

                            // Taps open the prompts; their keys type the new values.
                            WhenShown<InputBox>(ib => { Keys(ib, "Clr", "N", "E", "W", "1"); Find<Button>(ib, "btOK").PerformClick(); });
                            Tap(dlg, "tbRxSerialNumber");
                            // This prompt is closed by its Enter key rather than an OK button; Clr
                            // empties the old value before 120 is typed.
                            WhenShown<NumericInputBox>(nib => { Keys(nib, "Clr", "1", "2", "0", "Enter"); });
                            Tap(dlg, "tbLogIntervalSeconds");
                            TabControl tabs = Find<TabControl>(dlg, "colorTabControl1");
                            // The sensors tab is shown and the first sensor node selected before
                            // the edit button is clicked.
                            tabs.SelectedTab = tabs.TabPages["tabSensors"];
                            tvSensors.SelectedNode = tvSensors.Nodes[0].Nodes[0];
                            WhenShown<Dialogs.dlgSensorConfigItem>(sd => { Tap(sd, "tbAlarmHigh"); Keys(sd, "Clr", "9", "0"); Find<Button>(sd, "btOK").PerformClick(); });
                            Find<Button>(dlg, "btSensorsEditConfigItem").PerformClick();
                            Assert.True(Find<Label>(dlg, "lblSensorsDifferenceState").Visible);

                            // The confirmation text is captured before the box is dismissed, and
                            // it is checked only after the dialog has returned.
                            WhenShown<MsgBox>(mb => { saved = Find<Label>(mb, "lblPrompt").Text; Find<Button>(mb, "btOK").PerformClick(); });
                            Find<Button>(dlg, "btOK").PerformClick();
                        });
                        Assert.Equal(DialogResult.OK, dr);
                    }
                    Assert.Contains("Configs have been sent down", saved);

                    // Read back from the unit.
                    LoadbankConfig back;
                    // NEW1 and 120 are checked in the config read from the unit rather than in the
                    // dialog, which shows that they were sent.
                    Assert.Equal(NorvoRo.Loadbank.Extracted.ResultStatus.OK, lttc.GetLoadbankConfig(out back));
                    Assert.Equal("NEW1", back.RxSerialNumber);
                    Assert.Equal(120, back.LogInterval);
                    // WaitFor polls LastSensorConfig after the refresh request until the first
                    // sensor's AlarmHigh becomes the 90 typed into the sensor dialog.
                    lttc.SetRequest_RefreshPeripheralConfig();
                    Assert.True(StandIn.WaitFor(() => lttc.LastSensorConfig.Sensors[0].AlarmHigh == 90));
                }
                finally
                {
                    ScriptTests.Disconnect(lttc);
                }
            }
        }
    }
}
