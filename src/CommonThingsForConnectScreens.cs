using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Rectangle = System.Drawing.Rectangle;
using Region = System.Drawing.Region;
using System.Resources;
using NorvoRo.Loadbank;
using System.Net;
using System.Net.NetworkInformation;
using LoadBankUI.SubForms;
using LoadBankUI.Utility;
using System.Runtime.CompilerServices;


namespace LoadBankUI
{
    /// <summary>
    /// Shared helpers for the connect screens: the embedded maintenance form, the discovered-units
    /// grid and the network adapter drop-down.
    /// </summary>
    public static class CommonThingsForConnectScreens //When more than 1 UserControl has the same features, put them in here.
    {

        /// <summary>
        /// Builds the maintenance form as a borderless child control that fills the owner. It is
        /// returned hidden and behind the other controls, so the caller has to show it and bring it
        /// to the front.
        /// </summary>
        public static frmMaintenance Build_frmMaintenance(Form owner) //This function will create the instance of frmMaintenance and append it to the calling forms Control collection.
        {
            frmMaintenance R = new frmMaintenance(); //Create Instance of frmMaintenance
            R.FormBorderStyle = FormBorderStyle.None;
            // A form must be non-top-level before it can be added to another control's Controls
            // collection. Otherwise Add throws.
            R.TopLevel = false;
            //
            R.Location = new System.Drawing.Point(0, 0); //Maintenance form always opens in Top Left Corner, so you can click the Connect and Dispatch buttons while its opened.
            R.Dock = DockStyle.Fill;
            //
            owner.Controls.Add(R); //Forces Maintenance screen to appear on topmost form when switching forms.
            // Hidden and sent to back so that adding it does not cover the connect screen's own
            // controls until it is asked for.
            R.Visible = false;
            R.SendToBack();
            return R;
        }

        /// <summary>
        /// Binds the grid to the poller table through a DataView and BindingSource, then applies
        /// the saved sort and the column formatting. The formatting steps run after binding because
        /// they look up columns the binding creates.
        /// </summary>
        public static void Build_Connect_dgvLoadbanks(string strThisName, DataGridView dgvLoadbanks, string strFormatDoublesColumns, string[] aryColsToHide) //This function binds the DataGridView and formats it like frmConnect_ConnectScreen
        {

            DataTable dtbl = Nodes.Poller.GetPollerDataTable();
            // The empty filter and sort keep every current row in table order. The saved sort is
            // applied by UITheme on the next line.
            DataView dv = new DataView(dtbl, string.Empty, string.Empty, DataViewRowState.CurrentRows);
            BindingSource bs = new BindingSource(dv, string.Empty);
            dgvLoadbanks.DataSource = bs;

            UITheme.ApplySortColumn(dtbl, dv, bs, SettingsHandler.Connection.SortColumn, SettingsHandler.Connection.SortDirection);

            UITheme.SetDoubleBufferState(dgvLoadbanks, true);
            UITheme.AdjustColumnHeight(dgvLoadbanks, 5);
            // The timestamp format shows fractions down to ten-thousandths of a second.
            UITheme.SetFormatString(dgvLoadbanks, new string[] { "LastResponse" }, "MM/dd/yyyy HH:mm:ss.ffff");
            UITheme.SetFormatString(dgvLoadbanks, new string[] { "Applied(KW)", "Applied(KVAR)", "Avg Vrms", "Avg Irms", "Avg KW" }, strFormatDoublesColumns);
            UITheme.CenterColumns(dgvLoadbanks);
            UITheme.HideColumns(dgvLoadbanks, aryColsToHide);
            // Column widths are looked up by the caller's name, so each screen keeps its own
            // widths.
            UITheme.AssignColumnWidths(strThisName, dgvLoadbanks);
            UITheme.AssignColumnHeaderColors(dgvLoadbanks, new string[] { "Avg Vrms", "Avg Irms", "Avg KW", "Avg KVAR" }, UITheme.Colors.OnBoardMeterReadingsHeader, null); //Color meter reading headers
        }

        private static bool bRedrawing = false;
        /// <summary>
        /// A grid on the poller table takes no list events, since scans add rows from their own
        /// threads: the main window's timer redraws it here, on the UI thread, and puts back the
        /// row the user last chose (FollowPoller records it).
        /// </summary>
        public static void RedrawBoundGrid(DataGridView dgv, Nodes.UniqueDataRowID oSelection)
        {
            BindingSource bs = dgv.DataSource as BindingSource;
            lock (Nodes.Poller.lock_dtPoller)
            {
                bRedrawing = true;
                Nodes.PayAttentionToBindingSource(bs, dgv, true, oSelection);
                Nodes.PayAttentionToBindingSource(bs, dgv, false, oSelection);
                bRedrawing = false;
            }
        }
        /// <summary>
        /// Takes a bound grid off list events, records the row the user chooses and colours the
        /// rows by connection, alarm and firmware state.
        /// </summary>
        public static void FollowPoller(DataGridView dgv, Nodes.UniqueDataRowID oSelection)
        {
            Nodes.PayAttentionToBindingSource(dgv.DataSource as BindingSource, dgv, false, oSelection);
            dgv.CurrentCellChanged += (s, e) => { if (!bRedrawing) { Nodes.GrabSelection(dgv, oSelection); } };
            dgv.CellFormatting += (s, e) => UITheme.DataGridViewColorization(dgv, e);
        }


        /// <summary>
        /// Merges a fresh adapter list into the drop-down by matching adapters on nic.Id and IP. An
        /// existing item keeps its object identity, so the current selection survives a refresh.
        /// </summary>
        public static void UpdateNetworkList(ComboBox ddlNetworkLists, NetworkAndIP[] naps)
        {
            List<NetworkAndIP> naps_to_Remove = new List<NetworkAndIP>();
            List<NetworkAndIP> naps_to_Add = new List<NetworkAndIP>();
            for (int x = 0; x < ddlNetworkLists.Items.Count; x++)
            {
                NetworkAndIP nap1 = ddlNetworkLists.Items[x] as NetworkAndIP;
                if (nap1 != null)
                {
                    NetworkAndIP nap2 = null;
                    foreach (NetworkAndIP nap in naps)
                    {
                        if (nap1.nic.Id == nap.nic.Id && nap1.ip.Equals(nap.ip))
                        {
                            nap2 = nap;
                            break;
                        }
                    }
                    if (nap2 == null)
                    {
                        naps_to_Remove.Add(nap1);
                    }
                    else
                    {
                        // The mask is copied onto the existing item instead of replacing it, which
                        // keeps the same object selected.
                        bool maskchanged = !nap1.mask.Equals(nap2.mask);
                        if(maskchanged)
                        {
                            nap1.mask = nap2.mask;
                        }
                    }
                }
            }

            for (int x = 0; x < naps.Length; x++)
            {
                NetworkAndIP nap1 = naps[x];
                bool bfnd = false;
                foreach (NetworkAndIP nap2 in ddlNetworkLists.Items)
                {
                    if (nap1.nic.Id == nap2.nic.Id && nap1.ip.Equals(nap2.ip)) { bfnd = true; }
                }
                if (!bfnd) { naps_to_Add.Add(nap1); }
            }

            foreach (NetworkAndIP nap in naps_to_Remove)
            {
                ddlNetworkLists.Items.Remove(nap);
            }

            foreach (NetworkAndIP nap in naps_to_Add)
            {
                ddlNetworkLists.Items.Add(nap);
            }

            // Falls back to the first entry only when nothing is selected. A selection that still
            // exists is left alone.
            if(ddlNetworkLists.SelectedIndex < 0 && ddlNetworkLists.Items.Count > 0)
            {
                ddlNetworkLists.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the drop-down from scratch and reselects the adapter whose IP matches the last
        /// saved network IP. If no IP matches, the first entry is selected. If several match, the
        /// last one wins.
        /// </summary>
        public static void RefreshNetworkList(ComboBox ddlNetworkLists)
        {
            IPAddress ipaddrLast = SettingsHandler.Connection.LastNetworkIP;

            List<NetworkAndIP> naps = new List<NetworkAndIP>();
            naps.AddRange(DiscoverIPs.GetAllAvailableNetworkIPs(false, false));

            if (Program.isDebug)
            {
                // In debug builds, fixed /24 test addresses are attached to the first real
                // adapter. With no adapters, nic0 is null.
                NetworkInterface nic0 = (naps.Count > 0 ? naps[0].nic : null);
                string[] ips = new string[] { "192.168.250.1", "192.168.3.1", "192.168.50.1", "192.168.7.1" };
                foreach (string ip in ips)
                {
                    naps.Add(new NetworkAndIP(nic0, IPAddress.Parse(ip), IPAddress.Parse("255.255.255.0")));
                }
            }

            ddlNetworkLists.Items.Clear();
            int nIdxSelectdItem = 0;
            for(int x = 0; x < naps.Count; x++)
            {
                int idx = ddlNetworkLists.Items.Add(naps[x]);
                NetworkAndIP nap = naps[x];
                if (nap.ip.Equals(ipaddrLast))
                {
                    nIdxSelectdItem = x;
                }
            }
            // SelectedIndex cannot be set on an empty list, so an empty adapter list leaves
            // nothing selected.
            if (ddlNetworkLists.Items.Count > 0)
            {
                ddlNetworkLists.SelectedIndex = nIdxSelectdItem; 
            }

        }

        
        
    }
}
