/*
 * Sends trace output to a WinForms TextBox: Write and WriteLine post text to the UI
 * synchronization context, which later runs ThreadSafeAppendText on the UI thread. One static flag
 * gates every instance.
 */
using System;
using System.Windows.Forms;

namespace LoadBankUI {
    class OutputWindow : System.Diagnostics.TraceListener {
        protected System.Windows.Forms.TextBox textbox = null;

        public static bool Enabled { get { return enabled; } set { enabled = value; } }

        protected System.Windows.Forms.WindowsFormsSynchronizationContext uiContext =
            new System.Windows.Forms.WindowsFormsSynchronizationContext();

        /// <summary>
        /// Static, so turning Enabled off silences all listeners at once.
        /// </summary>
        private static bool enabled = true;

        public OutputWindow(TextBox t, object context) {
            textbox = t;
            uiContext = context as WindowsFormsSynchronizationContext;
        }

        public override void Write(string message) {
            if (enabled) {
                uiContext.Post(ThreadSafeAppendText, message + Environment.NewLine);
            }
        } // Write(string)

        public override void WriteLine(string message) {
            if (enabled) {
                // A message logged at 14:05:09 appears as "14:05:09: message"; Write adds no time.
                string strTime = DateTime.Now.ToString("HH:mm:ss: ");
                uiContext.Post(ThreadSafeAppendText, strTime + message + Environment.NewLine);
            }
        } // WriteLine()

        /// <summary>
        /// Post is asynchronous, so this runs after Write returns; exceptions from AppendText are
        /// discarded.
        /// </summary>
        public void ThreadSafeAppendText(object state) {
            try {
                textbox.AppendText(state as string);
            } catch {
            }
        }
    } // OutputWindow
}
