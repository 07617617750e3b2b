/*
 * Shows one toggle button for each model-specific feature whose extended-output mask in the unit's
 * hardware configuration is non-zero, and keeps the buttons in step with the unit once a second. A
 * click sets or clears that feature's mask bits in the last reported extended outputs and sends
 * the result. The timer then reads the bits back into each button's Checked state. With no
 * connection the window opens empty and no timer runs.
 */
using System;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The model-specific action features of one load bank, those its configuration gives an
    /// extended-output mask, each switched on and off here.
    /// </summary>
    public class frmFeatureControl : Form
    {
        private FlowLayoutPanel panelFeatures = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
        /// <summary>
        /// A Windows Forms timer, so ShowStates runs on the UI thread; it is disposed when the
        /// window closes.
        /// </summary>
        private Timer tmrRefresh = new Timer { Interval = 1000 };
        private LoadbankTCPThreadConnection lttc;

        public frmFeatureControl(LoadbankTCPThreadConnection lttc)
        {
            this.lttc = lttc;
            Text = "Features: " + (lttc?.LastModel.SerialNumber ?? "no load bank selected");
            Width = 320;
            UITheme.ApplyLogoIcon(this);
            Controls.Add(panelFeatures);
            if (lttc != null)
            {
                foreach (aHardwareConfig.ModelSpecificActionEnum feature in Enum.GetValues(typeof(aHardwareConfig.ModelSpecificActionEnum)))
                {
                    uint mask = lttc.LastHardwareConfig.GetExtendedOutputsMaskForFeature(feature);
                    if (mask != 0)
                    {
                        // The mask is kept in Tag so ShowStates can test each button without
                        // looking the feature up again.
                        CheckBox cb = new CheckBox { Text = feature.ToString(), Tag = mask, AutoSize = true, Appearance = Appearance.Button };
                        // Click is the user's alone; the timer below only sets Checked.
                        cb.Click += (s, e) => lttc.SetExtendedOutputs(cb.Checked ? lttc.LastPayload.ExtendedOutputsBits | mask : lttc.LastPayload.ExtendedOutputsBits & ~mask);
                        panelFeatures.Controls.Add(cb);
                    }
                }
                tmrRefresh.Tick += (s, e) => ShowStates();
                tmrRefresh.Start();
                ShowStates();
            }
            FormClosed += (s, e) => tmrRefresh.Dispose();
        }

        private void ShowStates()
        {
            uint bits = lttc.LastPayload.ExtendedOutputsBits;
            // A button shows on only when all its mask bits are set: mask 0x6 with bits 0x4 shows
            // off, and with bits 0x6 or 0x7 shows on.
            foreach (CheckBox cb in panelFeatures.Controls) { cb.Checked = (bits & (uint)cb.Tag) == (uint)cb.Tag; }
        }
    }
}
