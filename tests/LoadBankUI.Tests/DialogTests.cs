using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Mono's WinForms runs one UI thread at a time: test classes that show forms must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoadBankUI.Tests
{
    public class DialogTests
    {
        /// <summary>Shows dlg modally and runs the steps once it is on screen, as a user's taps would.</summary>
        internal static DialogResult Drive(Form dlg, Action steps)
        {
            failed = null;
            dlg.Shown += (s, e) => Run(dlg, steps);
            DialogResult dr = dlg.ShowDialog();
            if (failed != null) { throw new Exception("while a dialog was shown", failed); }
            return dr;
        }

        private static Exception failed;

        /// <summary>A step that fails closes its dialog, so the test ends instead of waiting on it.</summary>
        private static void Run(Form f, Action steps)
        {
            try { steps(); }
            catch (Exception ex) { failed = failed ?? ex; f.DialogResult = DialogResult.Abort; }
        }

        /// <summary>
        /// Runs steps on the next form of type T to come up (a dialog a tap opens), once it is on
        /// screen.
        /// </summary>
        internal static void WhenShown<T>(Action<T> steps) where T : Form
        {
            Timer t = new Timer() { Interval = 50 };
            t.Tick += (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (f != null) { t.Dispose(); Run(f, () => steps(f)); }
            };
            t.Start();
        }

        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

        /// <summary>A tap on a control: its MouseDown handlers run.</summary>
        internal static void Tap(Control parent, string name)
        {
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Find<Control>(parent, name), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        internal static void Keys(Control parent, params string[] keys)
        {
            foreach (string k in keys) { Find<Button>(parent, "btKey" + k).PerformClick(); }
        }

        [Fact]
        public void TimePickerReturnsTheTimeKeyedIn()
        {
            using (var tp = UITheme.TimePicker())
            {
                DialogResult dr = Drive(tp, () =>
                {
                    Tap(tp, "tbHours"); Keys(tp, "1");
                    Tap(tp, "tbMinutes"); Keys(tp, "2", "5");
                    Tap(tp, "tbSeconds"); Keys(tp, "9", "Bksp", "7");
                    Find<Button>(tp, "btOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, dr);
                Assert.Equal(new TimeSpan(1, 25, 7).TotalSeconds, tp.Seconds);
                // The theme gave the buttons the blank image of their size from Properties.Buttons.
                Assert.Equal(new System.Drawing.Size(100, 50), Find<Button>(tp, "btOK").BackgroundImage.Size);
            }
        }
    }
}
