using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorvoRo.CustomControls
{
    /// <summary>
    /// On-screen number pad for the touch panel: its keys type into the text box it is shown for
    /// (ShowThisKeypad), and the Allow flags say which characters may go in, from its keys or
    /// from a real keyboard. [Esc] and [Enter] press the form's Cancel and Accept buttons.
    /// </summary>
    public class SmallNumericKeypad : UserControl
    {
        const int KeySize = 50;
        private bool allowDash, visibleDecimal = true, visibleEnter = true, visibleEscape = true;

        public SmallNumericKeypad() : this(new[] { "7 8 9 Bksp", "4 5 6 Clr", "1 2 3 Esc", "- 0 . Enter" }) { }

        /// <summary>Builds one 50x50 key per caption; rows of captions split at spaces.</summary>
        protected SmallNumericKeypad(string[] rows)
        {
            for (int r = 0; r < rows.Length; r++)
            {
                string[] keys = rows[r].Split(' ');
                for (int c = 0; c < keys.Length; c++)
                {
                    Button b = new Button() { Name = "btKey" + keys[c], Text = keys[c], TabStop = false, Bounds = new Rectangle(c * KeySize, r * KeySize, KeySize, KeySize) };
                    b.Click += Key_Click;
                    Controls.Add(b);
                }
            }
            Size = new Size(rows.Max(x => x.Split(' ').Length) * KeySize, rows.Length * KeySize);
            Font = new Font("Verdana", 10);
            ShowKey("-", false);
        }

        public Color TextBoxInactiveBackColor { get; set; }
        public TextBox TextBoxForUse { get; set; }
        /// <summary>Empties the text box when the keypad is shown for it.</summary>
        public bool ClearOnShow { get; set; }

        public bool AllowNumbers { get; set; } = true;
        public bool AllowDecimal { get; set; }
        public bool AllowLetters { get; set; }
        public bool AllowReturn { get; set; }
        public bool AllowSpace { get; set; }
        public bool AllowUnderbar { get; set; }
        /// <summary>Allows the minus sign; its key shows only then.</summary>
        public bool AllowDash
        {
            get { return allowDash; }
            set { allowDash = value; ShowKey("-", value); }
        }
        public bool VisibleDecimal
        {
            get { return visibleDecimal; }
            set { visibleDecimal = value; ShowKey(".", value); }
        }
        public bool VisibleEnter
        {
            get { return visibleEnter; }
            set { visibleEnter = value; ShowKey("Enter", value); }
        }
        public bool VisibleEscape
        {
            get { return visibleEscape; }
            set { visibleEscape = value; ShowKey("Esc", value); }
        }

        private void ShowKey(string key, bool visible)
        {
            Control b = Controls["btKey" + key];
            if (b != null) { b.Visible = visible; }
        }

        /// <summary>
        /// Points the keys at tb: the text box they typed into before gets its inactive colour
        /// back, tb gets the active one, and typing into tb is held to the allowed characters.
        /// </summary>
        public void ShowThisKeypad(TextBox tb)
        {
            if (TextBoxForUse != null)
            {
                TextBoxForUse.BackColor = TextBoxInactiveBackColor;
                TextBoxForUse.KeyPress -= TextBox_KeyPress;
            }
            TextBoxForUse = tb;
            if (tb != null)
            {
                tb.BackColor = Color.LightYellow;
                tb.KeyPress += TextBox_KeyPress;
                if (ClearOnShow) { tb.Text = ""; }
            }
            Visible = true;
        }

        private bool IsAllowed(char c)
        {
            if (char.IsDigit(c)) { return AllowNumbers; }
            if (char.IsLetter(c)) { return AllowLetters; }
            switch (c)
            {
                case '-': return AllowDash;
                case '.': return AllowDecimal;
                case ' ': return AllowSpace;
                case '_': return AllowUnderbar;
                case '\r': return AllowReturn;
                default: return false;
            }
        }

        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace and the other control keys pass; Return only when allowed.
            if (!char.IsControl(e.KeyChar) || e.KeyChar == '\r') { e.Handled = !IsAllowed(e.KeyChar); }
        }

        /// <summary>A key of the pad was pressed: edit the text box or press a form button.</summary>
        protected virtual void Key_Click(object sender, EventArgs e)
        {
            string key = ((Control)sender).Text;
            TextBox tb = TextBoxForUse;
            switch (key)
            {
                case "Esc": FindForm()?.CancelButton?.PerformClick(); break;
                case "Enter": FindForm()?.AcceptButton?.PerformClick(); break;
                case "Clr": if (tb != null) { tb.Text = ""; } break;
                case "Bksp": if (tb != null && tb.TextLength > 0) { tb.Text = tb.Text.Substring(0, tb.TextLength - 1); } break;
                default:
                    char c = key == "Space" ? ' ' : key[0];
                    if (tb != null && IsAllowed(c) && tb.TextLength < tb.MaxLength)
                    {
                        tb.Text += c;
                        tb.SelectionStart = tb.TextLength;
                    }
                    break;
            }
        }
    }
}
