using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using LoadBankUI.LiveCharts;
using LoadBankUI.SubForms;
using LoadBankUI.Utility;

namespace LoadBankUI
{
    /// <summary>
    /// The main window: a side panel of page buttons (Connect, Loadbanks, Groups and the admin
    /// lock) with ESTOP, the pages beside it, and the timers that poll the units and write the
    /// trending logs. The Modbus server and the listeners live in the other parts of this class.
    /// </summary>
    public partial class MainForm : Form, iSplashESTOP
    {
        public PictureButton pbConnect = new PictureButton { Name = "pbConnect", Text = "Connect" };
        public PictureButton pbLoadBanks = new PictureButton { Name = "pbLoadBanks", Text = "Loadbanks" };
        public PictureButton pbGroups = new PictureButton { Name = "pbGroups", Text = "Groups" };
        // Its own grouping keeps the page buttons from clearing it; its selection shows the unlock.
        private PictureButton pbAdmin = new PictureButton { Name = "pbAdmin", Text = "Admin", Grouping = "Admin", ActLikeRadioButton = false, SelectOnClick = false };
        public frmLoadbanks frmLoadbanks = new frmLoadbanks();
        private frmConnect frmConnect = new frmConnect();
        private frmGroups frmGroups = new frmGroups();

        private FlowLayoutPanel panelLeft = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 136, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private Panel panelPages = new Panel { Dock = DockStyle.Fill };
        private Button btLiveCharts = new Button { Text = "Live Charts", Size = new Size(120, 40) };
        private Button btTemperatureProbes = new Button { Text = "Temperature Probes", Size = new Size(120, 40) };
        private Button btESTOP = new Button { Text = "ESTOP", Size = new Size(120, 80), BackColor = Color.Red, ForeColor = Color.White, Font = new Font(Control.DefaultFont.FontFamily, 16, FontStyle.Bold) };
        private Label lblSplash = new Label { AutoSize = true, MaximumSize = new Size(120, 0) };
        private System.Windows.Forms.Timer tmrPoll = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer tmrLogs = new System.Windows.Forms.Timer { Interval = 500 };

        private Form frmLiveChart = null;
        private Form frmTemperatureProbes = null;
        private Form frmFeatureControl = null;

        public event EventHandler ESTOPClicked;

        public MainForm()
        {
            // Creating the controls above installed the UI thread's context.
            Program.UIContext = SynchronizationContext.Current;

            Text = Program.GetBrandingText("MainTitle");
            Size = new Size(1280, 800);
            UITheme.ApplyLogoIcon(this);
            UITheme.ThemeBackgroundColorAndImage(this);

            foreach (PictureButton pb in new PictureButton[] { pbConnect, pbLoadBanks, pbGroups, pbAdmin })
            {
                pb.Size = new Size(120, 60);
                // Shows the selection where the button has no images.
                pb.ForeColorSelected = UITheme.Colors.BlankButtonActive;
            }
            panelLeft.Controls.Add(new PictureBox { Image = DetermineLogo(), Size = new Size(120, 60), SizeMode = PictureBoxSizeMode.Zoom });
            panelLeft.Controls.AddRange(new Control[] { pbConnect, pbLoadBanks, pbGroups, pbAdmin, btLiveCharts, btTemperatureProbes, btESTOP, lblSplash });
            Controls.Add(panelPages);
            Controls.Add(panelLeft);
            UITheme.ThemeMasterPictureButtons(Properties.Buttons.ResourceManager, panelLeft, (s, e) => Program.MasterButtons_Click(s, pbAdmin));

            btLiveCharts.Visible = Program.OPTION_AllowLiveCharts;
            btTemperatureProbes.Visible = Program.OPTION_AllowTemperatureDevices;
            btLiveCharts.Click += (s, e) => LaunchLiveChartWindow();
            btTemperatureProbes.Click += (s, e) => LaunchTemperatureProbeWindow(Program.isUnlocked);
            btESTOP.Click += (s, e) => ESTOPClicked?.Invoke(this, e);
            ESTOPClicked += (s, e) => Nodes.Poller.RunESTOPOnEveryone();
            Program.AttachHandlerToLockStatusChangedEvent((s, e) => SetLeftBarLockState(!Program.isUnlocked));

            tmrPoll.Interval = Nodes.GetTimerPollRate();
            tmrPoll.Tick += (s, e) =>
            {
                Nodes.ThingsThatHappenWithoutUI("MainForm");
                frmConnect.RefreshFromPoller();
                frmLoadbanks.RefreshFromPoller();
                frmGroups.RefreshFromPoller();
            };
            // HandleWritingTrendingLogs counts 500 ms for each call.
            tmrLogs.Tick += (s, e) => { Nodes.CollectTrendingRecords(); Nodes.HandleWritingTrendingLogs(); };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Placed once this window is open, so that it stays the first of the open forms
            // (Program.FormForIOwner), whose state gates the polling.
            Program.AddFormToSidePanel(panelPages, frmConnect, pbConnect);
            Program.AddFormToSidePanel(panelPages, frmLoadbanks, pbLoadBanks);
            Program.AddFormToSidePanel(panelPages, frmGroups, pbGroups);
            StartModbusServer();
            StartListeners();
            if (Program.OPTION_AllowLiveCharts) { LiveChartHandler.StartThread(Program.UIContext, null); }
            tmrPoll.Start();
            tmrLogs.Start();
            pbConnect.PerformClick();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Nodes.ReconnectSavedLoadbanks();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            tmrPoll.Stop();
            tmrLogs.Stop();
            FindDevices.CancelAll();
            Nodes.LoadBanks.CloseOutEveryone();
            Nodes.Cxs.Cx_CloseEveryone();
            StopModbusServer();
            StopListeners();
            if (Program.OPTION_AllowLiveCharts) { LiveChartHandler.StopThread(); }
        }

        public void SetSplash(string message)
        {
            if (InvokeRequired) { BeginInvoke(new Action<string>(SetSplash), message); return; }
            lblSplash.Text = message;
            lblSplash.Refresh();
        }

        /// <summary>
        /// The admin button on the side panel shows the lock: selected while unlocked.
        /// </summary>
        public void SetLeftBarLockState(bool isLocked)
        {
            pbAdmin.Selected = !isLocked;
        }

        /// <summary>
        /// The left-top image: the customer's own logo where the brand allows one, else the brand's
        /// logo, else the program's. A new bitmap on each call, which the caller disposes.
        /// </summary>
        public static Bitmap DetermineLogo()
        {
            RxCustomerBrand brand = Program.myBranding;
            Bitmap bm = (brand != null && brand.AllowedToUseOverrideLogo) ? Program.FindCustomOverrideLogo() : null;
            if (bm == null && brand != null && brand.isValid) { bm = (Bitmap)brand.LogoIcon?.Clone(); }
            return bm ?? UITheme.GetLogoBMP() ?? Properties.Resources.LogoIcon.ToBitmap();
        }

        #region Windows
        /// <summary>
        /// Shows the window, creating it when there is none yet or it was closed.
        /// </summary>
        private Form LaunchWindow(Form f, Func<Form> create)
        {
            if (f == null || f.IsDisposed) { f = create(); f.Show(this); }
            else { f.Activate(); }
            return f;
        }

        public void LaunchLiveChartWindow() { frmLiveChart = LaunchWindow(frmLiveChart, () => new frmLiveChart()); }
        public void CloseLiveChartWindow() { frmLiveChart?.Close(); }
        public void LaunchTemperatureProbeWindow(bool showDetails) { frmTemperatureProbes = LaunchWindow(frmTemperatureProbes, () => new frmTemperatureProbes(showDetails)); }
        public void CloseTemperatureProbeWindow() { frmTemperatureProbes?.Close(); }
        public void LaunchFeatureControlWindow() { frmFeatureControl = LaunchWindow(frmFeatureControl, () => new frmFeatureControl(frmLoadbanks.SelectedLoadbank)); }
        public void CloseFeatureControlWindow() { frmFeatureControl?.Close(); }
        #endregion Windows
    }
}
