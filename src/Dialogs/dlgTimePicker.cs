/*
 * Shows a time-entry dialog whose hours, minutes, seconds and optional milliseconds boxes are
 * read-only and filled through the on-screen numeric keypad, which a mouse press on a box points
 * at that box. Callers set Seconds or Milliseconds before showing to split the value into the
 * boxes, then read either property after OK, which rebuilds a TimeSpan from the box text and
 * clamps it.
 */
using System;
using System.Windows.Forms;

namespace LoadBankUI.Dialogs
{
    public partial class dlgTimePicker : dlgRxBase
    {
        /// <summary>
        /// Starts at the hard maximum, so the result is limited further only if a caller sets
        /// tsUserMax lower.
        /// </summary>
        private TimeSpan _tsUserMax = tsHardMax;

        /// <summary>
        /// This is the theoretical maximum for how long you can set the timespan.
        /// </summary>
        public static TimeSpan tsHardMax { get { return new TimeSpan(23, 59, 59); } }

        /// <summary>
        /// This is the timespan total in seconds
        /// </summary>
        public UInt32 Seconds
        {
            get
            {
                TimeSpan ts = Get_TimeSpan_FromUI();
                // The cast drops any milliseconds part, e.g. 3723.004 s reads as 3723.
                return (UInt32)ts.TotalSeconds;
            }
            set { Set_UI_FromTimeSpan(TimeSpan.FromSeconds(value)); }
        }

        /// <summary>
        /// This is the timespan total in milliseconds
        /// </summary>
        public UInt32 Milliseconds
        {
            get
            {
                TimeSpan ts = Get_TimeSpan_FromUI();
                return (UInt32)ts.TotalMilliseconds;
            }
            set { Set_UI_FromTimeSpan(TimeSpan.FromMilliseconds(value)); }
        }

        public TimeSpan tsUserMax
        {
            get { return _tsUserMax; }
            set { _tsUserMax = value; }
        }

        public bool ShowMilliseconds
        {
            get { return gbMilliseconds.Visible; }
            set { gbMilliseconds.Visible = value; }
        }

        public dlgTimePicker()
        {
            InitializeComponent();
            UITheme.ThemeControlDialog(this, true);
        }

        private void dlgTimePicker_Load(object sender, EventArgs e)
        {
            TextBox[] tbs = { tbHours, tbMinutes, tbSeconds, tbMilliseconds };
            GroupBox[] gbs = { gbHours, gbMinutes, gbSeconds, gbMilliseconds };
            foreach (TextBox tb in tbs)
            {
                tb.MouseDown += tb_MouseDown;
            }

            smallNumericKeypad1.TextBoxInactiveBackColor = tbSeconds.BackColor;
            // The keypad starts on the seconds box, after taking that box's current colour as its
            // inactive colour.
            smallNumericKeypad1.ShowThisKeypad(tbSeconds);
        }

        private void tb_MouseDown(object sender, MouseEventArgs e)
        {
            smallNumericKeypad1.ShowThisKeypad(sender as TextBox);
        }

        private void Set_UI_FromTimeSpan(TimeSpan ts)
        {
            // Only the time-of-day parts are read, so days drop out: 90061 s (1 day, 1 h, 1 min, 1
            // s) shows as 1, 1, 1 with milliseconds 0.
            UInt32 hours = (UInt32)ts.Hours;
            UInt32 minutes = (UInt32)ts.Minutes;
            UInt32 seconds = (UInt32)ts.Seconds;
            UInt32 millisec = (UInt32)ts.Milliseconds;

            tbHours.Text = hours.ToString() ?? "";
            tbMinutes.Text = minutes.ToString() ?? "";
            tbSeconds.Text = seconds.ToString() ?? "";
            tbMilliseconds.Text = millisec.ToString() ?? "";
        }

        private TimeSpan Get_TimeSpan_FromUI()
        {
            UInt32 hours = 0;
            UInt32 minutes = 0;
            UInt32 seconds = 0;
            UInt32 millisec = 0;

            // Empty or non-numeric text counts as zero.
            if (!UInt32.TryParse(tbHours.Text, out hours)) { hours = 0; }
            if (!UInt32.TryParse(tbMinutes.Text, out minutes)) { minutes = 0; }
            if (!UInt32.TryParse(tbSeconds.Text, out seconds)) { seconds = 0; }
            if (!UInt32.TryParse(tbMilliseconds.Text, out millisec)) { millisec = 0; }

            // Folds hours and minutes into seconds: 1 h, 2 min, 3 s, 4 ms gives 3723 s, and
            // 3,723,004 ms below.
            seconds += hours * 60 * 60;
            seconds += minutes * 60;

            TimeSpan ts = TimeSpan.FromMilliseconds(millisec + (seconds * 1000));

            // The caller's limit is applied first, then 23:59:59 caps the result even if tsUserMax
            // was set higher.
            if (ts > _tsUserMax) { ts = _tsUserMax; }
            if (ts > tsHardMax) { ts = tsHardMax; }

            return ts;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
