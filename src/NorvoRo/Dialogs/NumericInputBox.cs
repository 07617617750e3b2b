using System.Windows.Forms;
using NorvoRo.CustomControls;

namespace NorvoRo.Dialogs
{
    /// <summary>
    /// Themed number prompt (UITheme.NumericInputBox) with a numeric keypad for the touch panel.
    /// </summary>
    public class NumericInputBox : PromptFrame
    {
        private readonly TextBox tbResponse;
        private readonly SmallNumericKeypad keypad;

        public NumericInputBox() : this(new TextBox() { Name = "tbResponse" }, new SmallNumericKeypad() { AllowNumbers = true, VisibleEnter = true, VisibleEscape = true }) { }
        private NumericInputBox(TextBox tb, SmallNumericKeypad keys) : base(InputBox.Body(tb, keys))
        {
            tbResponse = tb;
            keypad = keys;
        }

        /// <summary>Whether a minus sign may be keyed in.</summary>
        public bool AllowDash
        {
            get { return keypad.AllowDash; }
            set { keypad.AllowDash = value; }
        }

        /// <summary>Whether a decimal point may be keyed in.</summary>
        public bool AllowDecimal
        {
            get { return keypad.AllowDecimal; }
            set { keypad.AllowDecimal = value; keypad.VisibleDecimal = value; }
        }

        /// <summary>The text of the last answer given with OK.</summary>
        public string strResponse { get; private set; } = "";

        public DialogResult ShowDialog(IWin32Window owner, string prompt, string title, string defaultValue, bool isPassword)
        {
            tbResponse.UseSystemPasswordChar = isPassword;
            tbResponse.Text = defaultValue ?? "";
            keypad.ShowThisKeypad(tbResponse);
            ActiveControl = tbResponse;
            DialogResult dr = ShowPrompt(owner, prompt, title);
            if (dr == DialogResult.OK) { strResponse = tbResponse.Text; }
            return dr;
        }
    }
}
