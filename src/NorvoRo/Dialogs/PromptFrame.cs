using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoRo.Dialogs
{
    /// <summary>
    /// The frame the themed prompts share: a message on top, the prompt's own control below it
    /// and OK / Cancel at the bottom right. [Enter] is OK, [Esc] is Cancel.
    /// </summary>
    public abstract class PromptFrame : Form
    {
        protected readonly Label lblPrompt = new Label() { Name = "lblPrompt", TextAlign = ContentAlignment.MiddleCenter };
        protected readonly Button btOK = new Button() { Name = "btOK", Text = "OK", Size = new Size(100, 50), DialogResult = DialogResult.OK };
        protected readonly Button btCancel = new Button() { Name = "btCancel", Text = "Cancel", Size = new Size(100, 50), DialogResult = DialogResult.Cancel };
        private readonly Control body;

        protected PromptFrame(Control body)
        {
            this.body = body;
            Font = new Font("Verdana", 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Controls.Add(lblPrompt);
            if (body != null) { Controls.Add(body); }
            Controls.Add(btOK);
            Controls.Add(btCancel);
            AcceptButton = btOK;
            CancelButton = btCancel;
        }

        /// <summary>
        /// Lays the frame out around the prompt text (wrapped at the width of the body, 420 at
        /// least) and shows it modally.
        /// </summary>
        protected DialogResult ShowPrompt(IWin32Window owner, string prompt, string title)
        {
            const int m = 10;
            int w = Math.Max(420, (body?.Width ?? 0) + 2 * m);
            Size text = TextRenderer.MeasureText(prompt ?? "", Font, new Size(w - 2 * m, 0), TextFormatFlags.WordBreak);
            Text = title ?? "";
            lblPrompt.Text = prompt ?? "";
            lblPrompt.Bounds = new Rectangle(m, m, w - 2 * m, text.Height + m);
            int y = lblPrompt.Bottom + m;
            if (body != null) { body.Location = new Point((w - body.Width) / 2, y); y = body.Bottom + m; }
            btOK.Location = new Point(w - m - btOK.Width, y);
            btCancel.Location = new Point(btOK.Left - m - btCancel.Width, y);
            ClientSize = new Size(w, y + btOK.Height + m);
            return ShowDialog(owner);
        }
    }
}
