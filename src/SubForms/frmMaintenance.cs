/*
 * Builds a firmware table of the active load banks each time the form becomes visible. It is a
 * snapshot from that moment and does not update while the form stays open. Each row takes the
 * unit's last model data and asks Program how its version compares with the packaged version,
 * whether the version is unsafe, and which firmware file matches its board generation. The label
 * above the table shows the program's long version, then one line for each bundled firmware found.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using NorvoRo.Loadbank;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The maintenance view of the Connect page: each connected unit's firmware against the
    /// packaged version for its board and the firmware files found for it, and the firmware
    /// bundled with the installation.
    /// </summary>
    public class frmMaintenance : Form
    {
        private DataGridView dgvFirmware = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
        private Label lblVersions = new Label { Dock = DockStyle.Top, AutoSize = true };

        public frmMaintenance()
        {
            Controls.Add(dgvFirmware);
            Controls.Add(lblVersions);
            // Hiding the form and showing it again is the way to refresh it.
            VisibleChanged += (s, e) => { if (Visible) { ShowFirmware(); } };
        }

        private void ShowFirmware()
        {
            // A new table is built on each showing and replaces the grid's data source instead of
            // being edited in place.
            DataTable dt = new DataTable("Firmware");
            dt.Columns.Add("IPAddress");
            dt.Columns.Add("Serial#");
            dt.Columns.Add("Board");
            dt.Columns.Add("Version");
            dt.Columns.Add("Against Packaged");
            // Typed as bool so the grid shows this column as check boxes.
            dt.Columns.Add("Unsafe", typeof(bool));
            dt.Columns.Add("Packaged Firmware File");
            foreach (LoadbankTCPThreadConnection lttc in Nodes.LoadBanks.GetActiveLoadBanks())
            {
                LoadbankModelData lmd = lttc.LastModel;
                FirmwareInfo fi = Program.FindFirmware(lmd.TheBoardGeneration);
                // A board with no firmware file found shows (not found) in the last column.
                dt.Rows.Add(lttc.IPAddressString, lmd.SerialNumber, lmd.TheBoardGeneration, lmd.Version,
                    Program.CompareVersionToPackagedVersion(lmd.Version, lmd.TheBoardGeneration),
                    Program.IsThisVersionUnsafe(lmd.Version), fi?.ToString() ?? "(not found)");
            }
            dgvFirmware.DataSource = dt;

            // The builder starts with LongVersionToString(true), and each bundled firmware appends
            // its own line.
            StringBuilder sb = new StringBuilder(Program.LongVersionToString(true));
            foreach (FirmwareInfo f in Program.TryFindingBundledInstalledFirmware()) { sb.AppendLine("Bundled: " + f); }
            lblVersions.Text = sb.ToString();
        }
    }
}
