using System.Drawing;
using System.Windows.Forms;
using NorvoRo.CustomControls;

namespace NorvoRo.Dialogs
{
    /// <summary>
    /// Themed text prompt (UITheme.InputBox) with an on-screen keyboard for the touch panel.
    /// </summary>
    public class InputBox : PromptFrame
    {
        private readonly TextBox tbResponse;

        public InputBox() : this(new TextBox() { Name = "tbResponse" }) { }
        private InputBox(TextBox tb) : base(Body(tb, new RxKeyboard() { TextBoxForUse = tb }))
        {
            tbResponse = tb;
        }

        /// <summary>The text box on top, the keys below it.</summary>
        internal static Panel Body(TextBox tb, Control keys)
        {
            Panel p = new Panel() { Size = new Size(keys.Width, tb.Height + 10 + keys.Height) };
            tb.Bounds = new Rectangle(0, 0, keys.Width, tb.Height);
            keys.Location = new Point(0, tb.Height + 10);
            p.Controls.Add(tb);
            p.Controls.Add(keys);
            return p;
        }

        /// <summary>Most characters the answer may have.</summary>
        public int MaxLength
        {
            get { return tbResponse.MaxLength; }
            set { tbResponse.MaxLength = value; }
        }

        /// <summary>The text of the last answer given with OK.</summary>
        public string strResponse { get; private set; } = "";

        public DialogResult ShowDialog(IWin32Window owner, string prompt, string title, string defaultValue, bool isPassword)
        {
            tbResponse.UseSystemPasswordChar = isPassword;
            tbResponse.Text = defaultValue ?? "";
            ActiveControl = tbResponse;
            DialogResult dr = ShowPrompt(owner, prompt, title);
            if (dr == DialogResult.OK) { strResponse = tbResponse.Text; }
            return dr;
        }
    }
}
