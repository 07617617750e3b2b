/*
 * Rebuilds the probe table from UDPLBNetworkScan's beacon report on a one-second UI timer and
 * rebinds it to the grid. The constructor also fills it once right away, so the window does not
 * open empty, and the timer is disposed on close. The showDetails choice made at construction
 * decides whether the IPAddress and Timestamp columns are shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The temperature probes heard on the network, refreshed each second; with details, where
    /// each was heard from and when.
    /// </summary>
    public class frmTemperatureProbes : Form
    {
        private DataGridView dgvProbes = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
        private Timer tmrRefresh = new Timer { Interval = 1000 };
        private bool showDetails;

        public frmTemperatureProbes(bool showDetails)
        {
            this.showDetails = showDetails;
            Text = "Temperature Probes";
            Width = 520;
            UITheme.ApplyLogoIcon(this);
            Controls.Add(dgvProbes);
            tmrRefresh.Tick += (s, e) => ShowProbes();
            tmrRefresh.Start();
            ShowProbes();
            FormClosed += (s, e) => tmrRefresh.Dispose();
        }

        private void ShowProbes()
        {
            DataTable dt = new DataTable("Probes");
            dt.Columns.Add("ProbeID", typeof(uint));
            dt.Columns.Add("Temperature", typeof(double));
            dt.Columns.Add("IPAddress");
            dt.Columns.Add("Timestamp", typeof(DateTime));
            // The report is read afresh on every tick, one row per beacon.
            foreach (THBeacon thb in UDPLBNetworkScan.ReportAllTHBeacons()) { dt.Rows.Add(thb.ProbeID, thb.Temperature, thb.IP, thb.Timestamp); }
            dgvProbes.DataSource = dt;
            // Applied again on every tick, because binding a new table lets the grid generate its
            // columns anew.
            UITheme.SetColumnVisibility(dgvProbes, new string[] { "IPAddress", "Timestamp" }, showDetails);
        }
    }
}
