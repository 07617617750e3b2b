/*
 * Shows the groups in an upper grid and, below it, the units of whichever group row is current.
 * The group table comes from Nodes.Groups.GetGroups through a BindingSource. The lower grid is
 * built by CommonThingsForConnectScreens, and its BindingSource filter is rewritten to the current
 * group's name each time the upper grid's current cell moves. RefreshFromPoller replaces the group
 * table and redraws the unit grid.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// The Groups page: the groups with their totals, and the units of the group selected.
    /// </summary>
    public class frmGroups : Form
    {
        private DataGridView dgvGroups = new DataGridView { Dock = DockStyle.Top, Height = 240, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private DataGridView dgvInGroup = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        private BindingSource bsGroups = new BindingSource();

        public frmGroups()
        {
            // The Fill grid is added before the Top grid, so docking places the groups grid above
            // the units.
            Controls.Add(dgvInGroup);
            Controls.Add(dgvGroups);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            bsGroups.DataSource = Nodes.Groups.GetGroups();
            dgvGroups.DataSource = bsGroups;
            UITheme.HideColumns(dgvGroups, new string[] { "MakeSchemaFail" });
            UITheme.SetFormatString(dgvGroups, new string[] { "MaxKW", "MaxKVAR", "AppliedKW", "MeasuredKW", "AppliedKVAR", "MeasuredKVAR" }, SettingsHandler.DisplayDigits.strColumnDoubles);
            // The lower grid's data source must be a BindingSource, since ShowGroupUnits casts it
            // to one to set the filter.
            CommonThingsForConnectScreens.Build_Connect_dgvLoadbanks(Name, dgvInGroup, SettingsHandler.DisplayDigits.strColumnDoubles, new string[] { "State", "Status", "CanBeInGroups", "Obj", "MRT", "ART", "RCC", "MW", "TTC" });
            CommonThingsForConnectScreens.FollowPoller(dgvInGroup, Program.oSavedSelectionForGroupsInGroup);
            dgvGroups.CurrentCellChanged += (s, ev) => ShowGroupUnits();
            ShowGroupUnits();
        }

        public void RefreshFromPoller()
        {
            // GetGroups builds the table afresh, with the groups' latest totals.
            bsGroups.DataSource = Nodes.Groups.GetGroups();
            CommonThingsForConnectScreens.RedrawBoundGrid(dgvInGroup, Program.oSavedSelectionForGroupsInGroup);
        }

        private void ShowGroupUnits()
        {
            // With no current group the name is null and the filter becomes Group='', so only
            // units with an empty group value show; a name such as O'Brien is escaped to
            // Group='O''Brien'.
            string strGroupName = (bsGroups.Current as DataRowView)?["GroupName"] as string;
            ((BindingSource)dgvInGroup.DataSource).Filter = "Group='" + (strGroupName ?? "").Replace("'", "''") + "'";
            // Redrawn with the same saved selection RefreshFromPoller uses, so both paths treat
            // the selection alike.
            CommonThingsForConnectScreens.RedrawBoundGrid(dgvInGroup, Program.oSavedSelectionForGroupsInGroup);
        }
    }
}
