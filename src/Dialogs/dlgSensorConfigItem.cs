using System;
using System.Drawing;
using System.Windows.Forms;
using NorvoRo.CustomControls;
using NorvoRo.Loadbank;

namespace LoadBankUI.Dialogs
{
    /// <summary>
    /// Editor for one sensor of a unit's sensor config (dlgLoadBankConfig, Sensors tab): shows the
    /// sensor's type, config, safety and range, and sets its alarm limits with the keypad.
    /// </summary>
    public class dlgSensorConfigItem : dlgRxBase
    {
        private readonly GroupBox gbSection = new GroupBox() { Name = "gbSection", Bounds = new Rectangle(12, 8, 424, 120) };
        private readonly Label lblSensor = new Label() { Name = "lblSensor", Dock = DockStyle.Fill };
        private readonly TextBox tbAlarmLow = new TextBox() { Name = "tbAlarmLow", ReadOnly = true, BackColor = Color.White, Dock = DockStyle.Fill };
        private readonly TextBox tbAlarmHigh = new TextBox() { Name = "tbAlarmHigh", ReadOnly = true, BackColor = Color.White, Dock = DockStyle.Fill };
        private readonly SmallNumericKeypad smallNumericKeypad1 = new SmallNumericKeypad() { Name = "smallNumericKeypad1", Location = new Point(12, 196), AllowDash = true, AllowDecimal = true, VisibleEnter = false, VisibleEscape = false };
        private LoadbankSensorConfigItem _LoadedLSCI;

        /// <summary>The sensor shown; GetSensorItemFromUI returns a copy with the edits.</summary>
        public LoadbankSensorConfigItem LoadedLSCI
        {
            get { return _LoadedLSCI; }
            set { _LoadedLSCI = value; SetUIFromItem(value); }
        }

        /// <summary>Caption of the sensor's section, e.g. "Settings: 05".</summary>
        public string SectionText
        {
            get { return gbSection.Text; }
            set { gbSection.Text = value; }
        }

        public dlgSensorConfigItem()
        {
            Font = new Font("Verdana", 12);
            Text = "Sensor Config";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(448, 408);
            gbSection.Controls.Add(lblSensor);
            Controls.Add(gbSection);
            Controls.Add(Box("Alarm Low", tbAlarmLow, new Point(12, 134)));
            Controls.Add(Box("Alarm High", tbAlarmHigh, new Point(230, 134)));
            Controls.Add(smallNumericKeypad1);
            Button btOK = new Button() { Name = "btOK", Text = "Ok", DialogResult = DialogResult.OK, Bounds = new Rectangle(336, 346, 100, 50) };
            Button btCancel = new Button() { Name = "btCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(336, 290, 100, 50) };
            Controls.Add(btOK);
            Controls.Add(btCancel);
            AcceptButton = btOK;
            CancelButton = btCancel;
            UITheme.ThemeControlDialog(this, true);

            // The boxes are read-only: the keypad types into the one last tapped.
            tbAlarmLow.MouseDown += (s, e) => smallNumericKeypad1.ShowThisKeypad(tbAlarmLow);
            tbAlarmHigh.MouseDown += (s, e) => smallNumericKeypad1.ShowThisKeypad(tbAlarmHigh);
            smallNumericKeypad1.TextBoxInactiveBackColor = tbAlarmLow.BackColor;
            smallNumericKeypad1.ShowThisKeypad(tbAlarmLow);
        }

        private static GroupBox Box(string caption, TextBox tb, Point at)
        {
            GroupBox gb = new GroupBox() { Text = caption, Bounds = new Rectangle(at, new Size(206, 56)) };
            gb.Controls.Add(tb);
            return gb;
        }

        private void SetUIFromItem(LoadbankSensorConfigItem lsci)
        {
            lblSensor.Text = lsci == null ? "" : string.Format("Type: [{0}]  Conf: [{1}]  Safety: [{2}]\r\nRange: [{3:0.0} to {4:0.0}]",
                lsci.pertype, lsci.sensortype, lsci.safety, lsci.RangeLow, lsci.RangeHigh);
            tbAlarmLow.Text = lsci?.AlarmLow.ToString() ?? "";
            tbAlarmHigh.Text = lsci?.AlarmHigh.ToString() ?? "";
        }

        /// <summary>
        /// A copy of the loaded sensor with the alarm limits keyed in; a box that does not parse
        /// keeps the loaded limit.
        /// </summary>
        public LoadbankSensorConfigItem GetSensorItemFromUI()
        {
            LoadbankSensorConfigItem lsci = LoadedLSCI.Clone();
            if (double.TryParse(tbAlarmLow.Text, out double low)) { lsci.AlarmLow = low; }
            if (double.TryParse(tbAlarmHigh.Text, out double high)) { lsci.AlarmHigh = high; }
            return lsci;
        }
    }
}
