/*
 * Lets the user find load banks on the network and manage the list of units found, shown in a grid
 * set up by CommonThingsForConnectScreens. The constructor lays out the top bar and applies the
 * settings that show or hide Manual Add and Remove Entry. It also restores the last manually added
 * address and re-merges the adapter list whenever the page becomes enabled. OnLoad then builds the
 * grid, ties it to Program's saved selection for this page and creates the maintenance form. Scan
 * and Manual Add hand the work to FindDevices, and Remove Entry drops a unit from the poller and
 * the load bank list; each then saves the cluster.
 */
using System;
using System.Data;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using LoadBankUI.Utility;
using NorvoRo.Loadbank.Extracted;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The Connect page: the adapter to scan, Scan, Manual Add and Remove Entry, the units found,
    /// and the maintenance view of their firmware.
    /// </summary>
    public class frmConnect : Form
    {
        private ComboBox ddlNetworkLists = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320 };
        private Button btScan = new Button { Text = "Scan", AutoSize = true };
        private TextBox tbManualAddIP = new TextBox { Width = 120 };
        private Button btManualAdd = new Button { Text = "Manual Add", AutoSize = true };
        private Button btRemoveEntry = new Button { Text = "Remove Entry", AutoSize = true };
        private Button btMaintenance = new Button { Text = "Maintenance", AutoSize = true };
        /// <summary>
        /// Rows come only from the bound poller data, and Remove Entry acts on whichever row is
        /// current.
        /// </summary>
        private DataGridView dgvLoadbanks = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        /// <summary>
        /// Set in OnLoad; the Maintenance button then toggles this one instance rather than making
        /// new ones.
        /// </summary>
        private frmMaintenance frmMaintenance = null;

        public frmConnect()
        {
            FlowLayoutPanel panelTop = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panelTop.Controls.AddRange(new Control[] { ddlNetworkLists, btScan, tbManualAddIP, btManualAdd, btRemoveEntry, btMaintenance });
            Controls.Add(dgvLoadbanks);
            Controls.Add(panelTop);

            // The address box and its button follow one setting, so they are shown or hidden
            // together.
            tbManualAddIP.Visible = btManualAdd.Visible = SettingsHandler.Connection.ShowManualAddButton;
            btRemoveEntry.Visible = SettingsHandler.Connection.ShowRemoveEntryButton;
            // The setting starts at 255.255.255.255, meaning none typed yet.
            IPAddress ipLast = SettingsHandler.Connection.LastManualAddIP;
            // Any other saved address is put back in the box, so it can be re-added with one
            // click.
            if (!ipLast.Equals(IPAddress.Broadcast)) { tbManualAddIP.Text = ipLast.ToString(); }

            btScan.Click += btScan_Click;
            btManualAdd.Click += btManualAdd_Click;
            btRemoveEntry.Click += btRemoveEntry_Click;
            btMaintenance.Click += btMaintenance_Click;
            // Each user sort writes the column and direction back to the connection settings
            // through the two setters.
            dgvLoadbanks.Sorted += (s, e) => UITheme.SaveSortColumn(dgvLoadbanks, c => SettingsHandler.Connection.SortColumn = c, d => SettingsHandler.Connection.SortDirection = d);
            // The adapter list is merged afresh each time the page is chosen (Mono's NetworkChange
            // events close descriptors that are not theirs, so they are not used).
            EnabledChanged += (s, e) => { if (Enabled) { CommonThingsForConnectScreens.UpdateNetworkList(ddlNetworkLists, DiscoverIPs.GetAllAvailableNetworkIPs(false, false)); } };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CommonThingsForConnectScreens.RefreshNetworkList(ddlNetworkLists);
            CommonThingsForConnectScreens.Build_Connect_dgvLoadbanks(Name, dgvLoadbanks, SettingsHandler.DisplayDigits.strColumnDoubles, new string[] { "State", "Status", "CanBeInGroups", "Obj" });
            // FollowPoller and RefreshFromPoller are both given Program.oSavedSelectionForConnect,
            // so the two calls share one saved selection.
            CommonThingsForConnectScreens.FollowPoller(dgvLoadbanks, Program.oSavedSelectionForConnect);
            frmMaintenance = CommonThingsForConnectScreens.Build_frmMaintenance(this);
        }

        public void RefreshFromPoller()
        {
            CommonThingsForConnectScreens.RedrawBoundGrid(dgvLoadbanks, Program.oSavedSelectionForConnect);
        }

        private void btScan_Click(object sender, EventArgs e)
        {
            // Nothing happens when no adapter is selected, for example when the list is empty.
            NetworkAndIP nap = ddlNetworkLists.SelectedItem as NetworkAndIP;
            if (nap != null)
            {
                // One scan at a time: the probes share one countdown.
                btScan.Enabled = btManualAdd.Enabled = false;
                // The buttons stay disabled until this token system is cancelled; the registered
                // callback is the only place they are re-enabled after a scan.
                TokenSystem tsScanDone = new TokenSystem();
                // BeginInvoke moves the re-enable and cluster save onto the UI thread, whichever
                // thread cancels the token.
                tsScanDone.GetCancelToken().Register(() => BeginInvoke(new Action(() =>
                {
                    btScan.Enabled = btManualAdd.Enabled = true;
                    Nodes.AutoSaveCluster();
                })));
                FindDevices.LaunchFullScan(tsScanDone, null, nap);
            }
        }

        private void btManualAdd_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            // Text that does not parse as an IP address, including an empty box, is ignored
            // without a message.
            if (IPAddress.TryParse(tbManualAddIP.Text.Trim(), out ip))
            {
                // Saved before scanning so the constructor can refill the box with it later.
                SettingsHandler.Connection.LastManualAddIP = ip;
                btScan.Enabled = btManualAdd.Enabled = false;
                // The call returns before the next line runs, so the buttons are re-enabled only
                // after ScanForDevice finishes.
                FindDevices.ScanForDevice(ip);
                btScan.Enabled = btManualAdd.Enabled = true;
                Nodes.AutoSaveCluster();
                RefreshFromPoller();
            }
        }

        private void btRemoveEntry_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgr = dgvLoadbanks.CurrentRow;
            // The row's Obj value is read before the poller removal, and its address is then used
            // to remove the load banks.
            aTCPThread att = (dgr?.DataBoundItem as DataRowView)?.Row["Obj"] as aTCPThread;
            Nodes.Poller.RemoveTCPPoller(dgr);
            // Removes every load bank with that address; a row whose Obj is not an aTCPThread
            // skips this step.
            if (att != null) { Nodes.LoadBanks.RemoveAllLoadBanksByIP(att.TheIPAddress, true); }
            Nodes.AutoSaveCluster();
            RefreshFromPoller();
        }

        private void btMaintenance_Click(object sender, EventArgs e)
        {
            frmMaintenance.Visible = !frmMaintenance.Visible;
            if (frmMaintenance.Visible) { frmMaintenance.BringToFront(); }
        }
    }
}
