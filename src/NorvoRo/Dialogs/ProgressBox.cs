/*
 * Shows a modal marquee bar that closes itself once CancelToken is cancelled, returning
 * CancelTokenDialogResult. Set both properties before showing the box, because the token is
 * watched only from OnShown on.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NorvoRo.Dialogs
{
    /// <summary>
    /// Themed "please wait" box (UITheme.ProgressBox): it runs until the work it waits on cancels
    /// CancelToken, then closes with CancelTokenDialogResult.
    /// </summary>
    public class ProgressBox : Form
    {
        private CancellationTokenRegistration ctr;

        public CancellationToken CancelToken { get; set; }
        public DialogResult CancelTokenDialogResult { get; set; }

        public ProgressBox()
        {
            Font = new Font("Verdana", 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 60);
            Controls.Add(new ProgressBar() { Name = "pbProgress", Style = ProgressBarStyle.Marquee, Bounds = new Rectangle(10, 10, 400, 40) });
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Cancellation may happen on another thread, so the callback posts the close to the UI
            // thread. A token that is already cancelled runs the callback at once, and the box
            // closes right after it appears.
            ctr = CancelToken.Register(() => BeginInvoke((MethodInvoker)(() => { DialogResult = CancelTokenDialogResult; Close(); })));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unregisters the callback, so a cancel after closing no longer posts to this form.
            ctr.Dispose();
            base.OnFormClosed(e);
        }
    }
}
