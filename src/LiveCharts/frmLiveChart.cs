using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace LoadBankUI.LiveCharts
{
    /// <summary>
    /// Plots the live-chart channels of the chart chosen in the live-chart settings, over the
    /// minutes those settings show; with no channels set, every load bank and group sampled, by
    /// the settings' column choice. Redrawn each second, as the samples come.
    /// </summary>
    public class frmLiveChart : Form
    {
        /// <summary>
        /// One tick a second only invalidates; each repaint then reads the samples afresh.
        /// </summary>
        private Timer tmrDraw = new Timer { Interval = 1000 };
        private static readonly Color[] aryColors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal, Color.Magenta };

        public frmLiveChart()
        {
            Text = "Live Charts";
            UITheme.ApplyLogoIcon(this);
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
            Size = new Size(900, 500);
            // The chart settings are loaded before the first paint reads them.
            Program.LiveChartSettings.DoAnRxLoad();
            Rectangle rLast = SettingsHandler.LiveCharts.LastWindowBounds;
            // An empty rectangle means no bounds were saved yet, so the default size and position
            // stay.
            if (!rLast.IsEmpty) { StartPosition = FormStartPosition.Manual; Bounds = rLast; }
            if (SettingsHandler.LiveCharts.LastWindowWasMaximized) { WindowState = FormWindowState.Maximized; }
            tmrDraw.Tick += (s, e) => Invalidate();
            tmrDraw.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer goes first, so no tick invalidates a form that is closing.
            tmrDraw.Dispose();
            SettingsHandler.LiveCharts.LastWindowWasMaximized = WindowState == FormWindowState.Maximized;
            // When maximized or minimized, Bounds is not the normal size, so RestoreBounds is kept
            // instead.
            SettingsHandler.LiveCharts.LastWindowBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Program.LiveChartSettings.DoAnRxSave();
            Nodes.AutoSaveCluster();
            base.OnFormClosed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _SettingsLiveChart settings = Program.LiveChartSettings;
            // The same window as the chart's JSON: from Now less the minutes into the past, for
            // the minutes to show, but not past Now.
            DateTime dtEnd = DateTime.Now;
            DateTime dtStart = dtEnd.AddMinutes(-settings.Last_MinutesIntoThePast);
            // Example: 30 minutes into the past with 10 to show gives Now-30 to Now-20; with 10
            // into the past and 30 to show, the end stays at Now.
            if (dtStart.AddMinutes(settings.Last_TotalMinutesToShow) < dtEnd) { dtEnd = dtStart.AddMinutes(settings.Last_TotalMinutesToShow); }

            List<ChannelDesc> lstChannels = new List<ChannelDesc>(settings.GetChannelsForType(settings.SelectedChart));
            if (lstChannels.Count == 0)
            {
                foreach (string strMAC in LiveChartHandler.DupLB().Keys) { lstChannels.Add(new ChannelDesc("LB", settings.SelectedGroupColumnChoice, strMAC, strMAC + "_" + settings.SelectedGroupColumnChoice)); }
                foreach (string strGroup in LiveChartHandler.DupGroup().Keys) { lstChannels.Add(ChannelDesc.G(settings.SelectedGroupColumnChoice, strGroup)); }
            }

            // Each channel's samples in the window, as (time, value); NaN values are gaps.
            List<List<KeyValuePair<DateTime, float>>> lstSeries = new List<List<KeyValuePair<DateTime, float>>>();
            // Starting at 0 and 1 keeps zero on the scale and keeps fMax - fMin above zero for the
            // Y division below.
            float fMin = 0, fMax = 1;
            foreach (ChannelDesc chan in lstChannels)
            {
                // A column name with no public field on LiveChartEntry gives null; every value is
                // then NaN, so the channel plots no points.
                FieldInfo fi = typeof(LiveChartEntry).GetField(chan.ColumnName, BindingFlags.Public | BindingFlags.Instance);
                List<KeyValuePair<DateTime, float>> lstPoints = new List<KeyValuePair<DateTime, float>>();
                foreach (LiveChartEntry ent in LiveChartHandler.GetData(chan))
                {
                    float fValue = fi != null ? (float)fi.GetValue(ent) : float.NaN;
                    // The window's start is included and its end is not; NaN samples are left out,
                    // so they neither plot nor move the scale.
                    if (ent.Timestamp >= dtStart && ent.Timestamp < dtEnd && !float.IsNaN(fValue))
                    {
                        lstPoints.Add(new KeyValuePair<DateTime, float>(ent.Timestamp, fValue));
                        fMin = Math.Min(fMin, fValue);
                        fMax = Math.Max(fMax, fValue);
                    }
                }
                lstSeries.Add(lstPoints);
            }

            Graphics g = e.Graphics;
            // 70 pixels on the left hold the value labels and 190 on the right the channel names;
            // Math.Max keeps the size at least 1 in a tiny window.
            Rectangle rPlot = new Rectangle(70, 20, Math.Max(1, ClientSize.Width - 260), Math.Max(1, ClientSize.Height - 60));
            g.DrawRectangle(Pens.Black, rPlot);
            g.DrawString(fMax.ToString("0.##"), Font, Brushes.Black, 5, rPlot.Top);
            g.DrawString(fMin.ToString("0.##"), Font, Brushes.Black, 5, rPlot.Bottom - Font.Height);
            g.DrawString(dtStart.ToString("HH:mm:ss"), Font, Brushes.Black, rPlot.Left, rPlot.Bottom + 5);
            g.DrawString(dtEnd.ToString("HH:mm:ss"), Font, Brushes.Black, rPlot.Right - 60, rPlot.Bottom + 5);
            // Kept at one second or more, so a zero-length window does not divide by zero.
            double dSeconds = Math.Max(1, (dtEnd - dtStart).TotalSeconds);
            for (int i = 0; i < lstSeries.Count; i++)
            {
                // Colours repeat after eight channels.
                Color c = aryColors[i % aryColors.Length];
                // fMin maps to the bottom edge and fMax to the top; on a 0 to 100 scale, 25 sits a
                // quarter of the way up.
                List<PointF> lstXY = lstSeries[i].ConvertAll(kv => new PointF(
                    rPlot.Left + (float)((kv.Key - dtStart).TotalSeconds / dSeconds * rPlot.Width),
                    rPlot.Bottom - (kv.Value - fMin) / (fMax - fMin) * rPlot.Height));
                // DrawLines needs at least two points, so a channel with one sample draws no line.
                using (Pen pen = new Pen(c, 2)) { if (lstXY.Count > 1) { g.DrawLines(pen, lstXY.ToArray()); } }
                using (Brush br = new SolidBrush(c)) { g.DrawString(lstChannels[i].ChannelName, Font, br, rPlot.Right + 10, rPlot.Top + i * (Font.Height + 4)); }
            }
        }
    }
}
