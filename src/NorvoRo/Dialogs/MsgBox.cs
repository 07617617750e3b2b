using System.Drawing;
using System.Windows.Forms;

namespace NorvoRo.Dialogs
{
    /// <summary>
    /// Themed message box (UITheme.MessageBox): one instance is shown again and again.
    /// </summary>
    public class MsgBox : PromptFrame
    {
        public MsgBox() : base(null) { }

        /// <summary>Alignment of the message text; centred unless set.</summary>
        public ContentAlignment MessageAlignment
        {
            get { return lblPrompt.TextAlign; }
            set { lblPrompt.TextAlign = value; }
        }

        /// <summary>
        /// Shows the message with OK, and Cancel when hasCancel is set. The button that has the
        /// focus at first is OK when defaultIsOK is set, else Cancel. Without Cancel, [Esc] closes
        /// the box as OK.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string message, string title, bool hasCancel = false, bool defaultIsOK = true)
        {
            btCancel.Visible = hasCancel;
            CancelButton = hasCancel ? btCancel : btOK;
            ActiveControl = (hasCancel && !defaultIsOK) ? btCancel : btOK;
            return ShowPrompt(owner, message, title);
        }
    }
}
