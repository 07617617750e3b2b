/*
 * Shows the load bank grid and, below it, controls for the selected unit that reflect its last
 * payload and send commands to it. Every action button except Features goes through WithUnit,
 * which does nothing without a selected connection and redraws the unit panel afterwards. ShowUnit
 * reads the IO and alarm words only while the socket is connected, and treats a missing or
 * disconnected unit as all zero. Program feeds this page both poller refreshes and connection
 * events, and forwards payloads only while the page is enabled. The step buttons rebuild the whole
 * IO word so that one click flips one step.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The Loadbanks page: the units, and for the one selected its remote mode, blowers, volt
    /// mode, alarms and load steps, with locate, its configuration and its model's features.
    /// </summary>
    public class frmLoadbanks : Form
    {
        private DataGridView dgvLoadbanks = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private FlowLayoutPanel panelUnit = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private Label lblRemote = new Label { AutoSize = true };
        private Button btRemoteOn = new Button { Text = "Remote", AutoSize = true };
        private Button btRemoteOff = new Button { Text = "Local", AutoSize = true };
        private Label lblBlowers = new Label { AutoSize = true };
        private Button btBlowersOn = new Button { Text = "Blowers On", AutoSize = true };
        private Button btBlowersOff = new Button { Text = "Blowers Off", AutoSize = true };
        private Label lblVoltMode = new Label { AutoSize = true };
        private Button bt240 = new Button { Text = "240V", AutoSize = true };
        private Button bt480 = new Button { Text = "480V", AutoSize = true };
        private Button btLocate = new Button { Text = "Locate", AutoSize = true };
        private Button btConfig = new Button { Text = "Configure", AutoSize = true };
        private Button btFeatures = new Button { Text = "Features", AutoSize = true };
        private Button btAlarms = new Button { Size = new Size(40, 40), BackgroundImageLayout = ImageLayout.Stretch };
        private Label lblAlarmCode = new Label { AutoSize = true };
        private Label lblSwitchFlags = new Label { AutoSize = true };
        /// <summary>
        /// One button for each possible switch, whether or not the unit has that many;
        /// UpdateSwitchButtons is handed all of them.
        /// </summary>
        private Button[] btSteps = new Button[aHardwareConfig.MaxSwitches];

        public frmLoadbanks()
        {
            panelUnit.Controls.AddRange(new Control[] { btRemoteOn, btRemoteOff, lblRemote, btBlowersOn, btBlowersOff, lblBlowers, bt240, bt480, lblVoltMode, btLocate, btConfig, btFeatures, btAlarms, lblAlarmCode, lblSwitchFlags });
            // The flow break after the flags label puts the step buttons on their own row.
            panelUnit.SetFlowBreak(lblSwitchFlags, true);
            for (int i = 0; i < btSteps.Length; i++)
            {
                btSteps[i] = new Button { Size = new Size(90, 50) };
                // All step buttons share one handler, which finds the clicked step by comparing
                // each button with sender.
                btSteps[i].Click += btStep_Click;
            }
            panelUnit.Controls.AddRange(btSteps);
            Controls.Add(dgvLoadbanks);
            Controls.Add(panelUnit);

            btRemoteOn.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetRemoteMode(lttc, true));
            btRemoteOff.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetRemoteMode(lttc, false));
            btBlowersOn.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetBlowers(lttc, true));
            btBlowersOff.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetBlowers(lttc, false));
            bt240.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetVoltMode(lttc, true));
            bt480.Click += (s, e) => WithUnit(lttc => Nodes.LoadBanks.SetVoltMode(lttc, false));
            btLocate.Click += (s, e) => WithUnit(lttc => Nodes.LocateUnit(this, UITheme.MessageBox(), lttc));
            // The dialog is shown modally with this page as owner and is disposed when it closes.
            btConfig.Click += (s, e) => WithUnit(lttc => { using (dlgLoadBankConfig dlg = new dlgLoadBankConfig { LoadBank = lttc }) { dlg.ShowDialog(this); } });
            // Not wrapped in WithUnit; which unit the window receives is left to Program.
            btFeatures.Click += (s, e) => Program.LaunchFeatureControlWindow();
            // Program forwards the units' new payloads only while this page is the one shown.
            EnabledChanged += (s, e) => Program.frmLoadbanks_WantsPayloads = Enabled;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CommonThingsForConnectScreens.Build_Connect_dgvLoadbanks(Name, dgvLoadbanks, SettingsHandler.DisplayDigits.strColumnDoubles,
                new string[] { "State", "Status", "CanBeInGroups", "Obj", "MAC", "Version", "LastResponse", "MRT", "ART", "RCC", "MW", "TTC" });
            CommonThingsForConnectScreens.FollowPoller(dgvLoadbanks, Program.oSavedSelectionForLoadbanks);
            dgvLoadbanks.CurrentCellChanged += (s, ev) => ShowUnit();
            ShowUnit();
        }

        /// <summary>
        /// The load bank of the grid's current row, or null (none, or a Sigma gateway).
        /// </summary>
        public LoadbankTCPThreadConnection SelectedLoadbank
        {
            get
            {
                DataRow dr = (dgvLoadbanks.CurrentRow?.DataBoundItem as DataRowView)?.Row;
                // Detached or deleted rows count as no selection, as does an Obj that is not a
                // LoadbankTCPThreadConnection.
                return (dr != null && dr.RowState != DataRowState.Detached && dr.RowState != DataRowState.Deleted) ? dr["Obj"] as LoadbankTCPThreadConnection : null;
            }
        }

        public void RefreshFromPoller()
        {
            CommonThingsForConnectScreens.RedrawBoundGrid(dgvLoadbanks, Program.oSavedSelectionForLoadbanks);
            // ShowUnit follows the redraw so the panel matches whatever row is current afterwards.
            ShowUnit();
        }

        /// <summary>
        /// The connections' events, as Program forwards them: a closed connection or a changed
        /// model strategy redraws the units, and any of the three redraws the selected unit.
        /// </summary>
        public void lttc_AsyncResult(object sender, LoadbankEventArgs e)
        {
            // Off the UI thread, the same call is re-queued there with the same arguments, and
            // this call returns.
            if (InvokeRequired) { BeginInvoke(new EventHandler<LoadbankEventArgs>(lttc_AsyncResult), sender, e); return; }
            // Events are dropped once the form is disposed or while Program.OKUSA is false.
            if (Program.OKUSA && !IsDisposed)
            {
                if (e.EventType != LoadbankEventType.UpdatedLBData) { CommonThingsForConnectScreens.RedrawBoundGrid(dgvLoadbanks, Program.oSavedSelectionForLoadbanks); }
                // A reference comparison with the current row's connection, so events from other
                // units leave the panel alone.
                if (sender == SelectedLoadbank) { ShowUnit(); }
            }
        }

        private void WithUnit(Action<LoadbankTCPThreadConnection> act)
        {
            LoadbankTCPThreadConnection lttc = SelectedLoadbank;
            if (lttc != null) { act(lttc); ShowUnit(); }
        }

        private void ShowUnit()
        {
            LoadbankTCPThreadConnection lttc = SelectedLoadbank;
            // A selected but disconnected unit is shown like no unit: the toggles get null, there
            // are no alarms and no steps.
            bool isLive = lttc != null && lttc.SocketConnected;
            uint io = isLive ? lttc.LastPayload.IO : 0;
            uint alarms = isLive ? lttc.LastPayload.Alarms : 0;

            UITheme.SetUIToggleControlState(lblRemote, btRemoteOn, btRemoteOff, isLive ? io.IsSet(SoftIOBitMask.SystemInControl) : (bool?)null);
            UITheme.SetUIToggleControlState(lblBlowers, btBlowersOn, btBlowersOff, isLive ? io.IsSet(SoftIOBitMask.BlowersOn) : (bool?)null);
            UITheme.SetUIToggleControlState(lblVoltMode, bt240, bt480, isLive ? io.IsSet(SoftIOBitMask.VoltMode) : (bool?)null);
            UITheme.UpdateAlarmSection(btAlarms, alarms, null, lblAlarmCode);
            lblSwitchFlags.Text = SwitchFlags(lttc);

            PowerTriangle[] steps = new PowerTriangle[0];
            bool useSinglePhase = false;
            if (isLive)
            {
                Nodes.Groups.GroupObject go = Nodes.Groups.GetGroupInfoFromLoadbank(lttc);
                // Step values for the unit's current tap position, limited by its per-switch
                // enables.
                steps = lttc.LastHardwareConfig.GetTapPositionPowerValues(Nodes.LoadbankDetails.GetCurrentTapPosition(lttc), lttc.arySwitchEnables);
                // Derated to a real group's rated voltage, as the grid's capacity is.
                if (go.isRealGroup) { steps = aHardwareConfig.DerateSwitchValues(steps, go.RatedVoltage); }
                useSinglePhase = go.UseSinglePhaseMode;
            }
            // Both start as NaN and are passed by ref for UpdateSwitchButtons to fill.
            double SmallestKW = double.NaN, SmallestKVAR = double.NaN;
            // alarms != 0 passes whether any alarm bit is set.
            UITheme.UpdateSwitchButtons(btSteps, steps, alarms != 0, useSinglePhase, ref SmallestKW, ref SmallestKVAR);
            for (int i = 0; i < btSteps.Length; i++)
            {
                // io is 0 when the unit is not live, so every step then shows off.
                bool isOn = (io & aHardwareConfig.SwitchBit(i)) != 0;
                UITheme.SetButtonState(Properties.Buttons.ResourceManager, btSteps[i], isOn ? UITheme.ButtonState.Active : UITheme.ButtonState.NotActive);
                btSteps[i].BackColor = isOn ? UITheme.Colors.State_ON : SystemColors.Control;
            }
        }

        /// <summary>
        /// What keeps the unit's steps from switching, as text; empty when they can.
        /// </summary>
        private static string SwitchFlags(LoadbankTCPThreadConnection lttc)
        {
            // A null connection or payload reads as IO 0, which raises NeedRemoteMode and
            // NeedBlowers as well as Disconnected.
            uint io = lttc?.LastPayload?.IO ?? 0;
            // The flag holder is static and shared, so clear, set and format have to run together
            // in this order.
            SwitchTextFlagStuff.ClearFlags();
            SwitchTextFlagStuff.SetFlagState(SwitchResultFlags.Disconnected, lttc == null || !lttc.SocketConnected);
            SwitchTextFlagStuff.SetFlagState(SwitchResultFlags.NeedRemoteMode, !io.IsSet(SoftIOBitMask.SystemInControl));
            SwitchTextFlagStuff.SetFlagState(SwitchResultFlags.NeedBlowers, !io.IsSet(SoftIOBitMask.BlowersOn));
            return SwitchTextFlagStuff.FlagToString();
        }

        /// <summary>
        /// Flips the clicked load step; the unit keeps control, blowers, volt mode and its other
        /// steps (step i is IO bit i + 4).
        /// </summary>
        private void btStep_Click(object sender, EventArgs e)
        {
            LoadbankTCPThreadConnection lttc = SelectedLoadbank;
            // Empty text means all three flags are clear, which also means lttc is not null and is
            // connected below.
            if (SwitchFlags(lttc) == "")
            {
                uint io = lttc.LastPayload.IO;
                uint mask = 0;
                // Control and blowers are sent as on, matching the check above, and volt mode is
                // copied so the unit keeps its current mode.
                mask = mask.SetBitState(SoftIOBitMask.SystemInControl, true);
                mask = mask.SetBitState(SoftIOBitMask.BlowersOn, true);
                mask = mask.SetBitState(SoftIOBitMask.VoltMode, io.IsSet(SoftIOBitMask.VoltMode));
                for (int i = 0; i < btSteps.Length; i++)
                {
                    uint bit = aHardwareConfig.SwitchBit(i);
                    // A step's bit is set when it is on and not clicked, or off and clicked: with
                    // steps 0 and 2 on and step 2 clicked, only step 0's bit is sent, so step 2
                    // turns off.
                    if (((io & bit) != 0) != (btSteps[i] == sender)) { mask |= bit; }
                }
                // The whole word goes out with the IO_Switches delay from settings.
                lttc.SetIOState(mask, SettingsHandler.Delays.IO_Switches, null);
            }
        }
    }
}
