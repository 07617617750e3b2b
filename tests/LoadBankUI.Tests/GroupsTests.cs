/*
 * Tests the group layer: groups of units keyed by MAC that survive a save and load of the cluster
 * file, group totals that follow the switches set on StandIn units, and the choice of switch words
 * for a requested group load. SetGroups fills the tables GetSaveData returns and hands them back
 * through SetDataFromSave, the path a load takes. Tests with units connect them through
 * ScriptTests.Connect, add them to the poller after their group is set, and disconnect them in
 * finally.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using Xunit;

namespace LoadBankUI.Tests
{
    public class GroupsTests
    {
        /// <summary>Sets the groups (name, max kW, single phase, its units' MACs) as a load would.</summary>
        internal static void SetGroups(params (string Name, double MaxKW, bool SinglePhase, string[] MACs)[] groups)
        {
            // Table 0 holds one row per group and table 1 one row per unit membership. All four
            // tables are cleared first, so the groups given replace any set before, and
            // SetGroups() with none empties them.
            DataTable[] t = Nodes.Groups.GetSaveData();
            foreach (DataTable dt in t) dt.Rows.Clear();
            foreach (var g in groups)
            {
                DataRow dr = t[0].NewRow(); dr["GroupName"] = g.Name; dr["MaxKW"] = g.MaxKW; dr["UseSinglePhaseMode"] = g.SinglePhase; t[0].Rows.Add(dr);
                foreach (string mac in g.MACs)
                {
                    dr = t[1].NewRow(); dr["GroupName"] = g.Name; dr["LoadbankMAC"] = mac; t[1].Rows.Add(dr);
                }
            }
            Nodes.Groups.SetDataFromSave(t[0], t[1], t[2], t[3], true);
        }

        [Fact]
        public void ClusterFileBringsBackTwoGroupsAndTheirUnits()
        {
            SetGroups(("North", 100, true, new[] { "AA01", "AA02" }), ("South", 0, false, new[] { "AA03" }));
            DataTable[] t = Nodes.Groups.GetSaveData();
            DataRow dr = t[2].NewRow(); dr["GroupName"] = "North"; dr["ProbeID"] = 7u; dr["OverTempDegreesF"] = 150.0; t[2].Rows.Add(dr);
            // Nulls for the other tables leave the groups just set in place; only the probe rows
            // are handed over.
            Nodes.Groups.SetDataFromSave(null, null, t[2], null, true);
            Assert.True(Nodes.AutoSaveCluster());

            // A fresh start has no groups until the auto-save file is loaded; loading twice must
            // replace the groups, not add them again.
            SetGroups();
            // With the groups cleared, a known MAC no longer maps to a real group.
            Assert.False(Nodes.Groups.GetGroupInfoFromMAC("AA01").isRealGroup);
            Assert.True(Nodes.AutoLoadCluster());
            Assert.True(Nodes.AutoLoadCluster());
            Assert.Equal(2, Nodes.Groups.GetGroups().Rows.Count);
            Nodes.Groups.GroupObject north = Nodes.Groups.GetGroupInfoFromMAC("AA02");
            Assert.Equal("North", north.GroupName);
            Assert.Equal(100.0, north.MaxKW);
            Assert.True(north.UseSinglePhaseMode);
            Assert.Equal("South", Nodes.Groups.GetGroupInfoFromMAC("AA03").GroupName);
            // A MAC in no group yields a group named "--".
            Assert.Equal("--", Nodes.Groups.GetGroupInfoFromMAC("BB99").GroupName);
            Assert.Equal(150.0, (double)Nodes.Groups.GetSaveData()[2].Select("GroupName = 'North' AND ProbeID = 7")[0]["OverTempDegreesF"]);

            Nodes.ResetAllData();
            Assert.Equal(0, Nodes.Groups.GetGroups().Rows.Count);
            Assert.Equal("--", Nodes.Groups.GetGroupInfoFromMAC("AA01").GroupName);
        }

        /// <summary>Connects to the stand-in's units as the Connect page does (their poller rows are added once their group is set).</summary>
        static LoadbankTCPThreadConnection[] Connect(params string[] ips) => ips.Select(ScriptTests.Connect).ToArray();

        /// <summary>Sends the unit the IO word and waits until it reports it.</summary>
        static void SetIO(LoadbankTCPThreadConnection unit, SoftIOBitMask io)
        {
            unit.SetIOState((uint)io);
            // RemoteMode, Fans and MasterPower are masked out before comparing, as they are not
            // part of the word sent; only bits within allValues count.
            Assert.True(StandIn.WaitFor(() => (unit.LastPayload.IO & (uint)SoftIOBitMask.allValues & ~(uint)(SoftIOBitMask.RemoteMode | SoftIOBitMask.Fans | SoftIOBitMask.MasterPower)) == (uint)io));
        }

        const SoftIOBitMask Ready = SoftIOBitMask.SystemInControl | SoftIOBitMask.BlowersOn;

        [Fact]
        public void GroupTotalsFollowTheLoadOfItsUnits()
        {
            // The stand-in's first unit has steps of 5, 10, 10, 25, 50, 50, 100, 100 kW; the second twice those.
            using (new StandIn("--loadbank", "127.0.10.1", "--loadbank", "127.0.10.2"))
            using (Form window = new Form())
            {
                window.Show(); // the poller refreshes its rows only while the program has a window
                LoadbankTCPThreadConnection[] units = Connect("127.0.10.1", "127.0.10.2");
                bool logging = SettingsHandler.Nodes.EnableTrendingLogs;
                try
                {
                    // Both units join one group by their MACs, read from the model data they
                    // reported on connect.
                    SetGroups(("West", 0, false, units.Select(u => u.LastModel.MAC).ToArray()));
                    foreach (LoadbankTCPThreadConnection u in units) Nodes.Poller.AddTCPPoller(u);
                    SettingsHandler.Nodes.EnableTrendingLogs = true;
                    // Earlier trending records are cleared, so the last West record below comes
                    // from this test.
                    hurpLog.ClearLoggingDataGroups();

                    SetIO(units[0], Ready | SoftIOBitMask.Switch4);
                    SetIO(units[1], Ready | SoftIOBitMask.Switch1);
                    // Switch4 on the first unit is 25 kW and Switch1 on the second is 2 × 5 = 10
                    // kW, so the group totals 35 kW once this call updates it.
                    Nodes.ThingsThatHappenWithoutUI("test");
                    Nodes.Groups.GroupObject go = Nodes.Groups.GetGroupInfo("West");
                    Assert.Equal(35.0, go.AppliedKW, 3);
                    Assert.Equal(35.0, go.MeasuredKW, 3);

                    // Switch5 on the second unit is 2 × 50 = 100 kW, replacing its 10 kW step: 25
                    // + 100 = 125 kW.
                    SetIO(units[1], Ready | SoftIOBitMask.Switch5);
                    Nodes.ThingsThatHappenWithoutUI("test");
                    Assert.Equal(125.0, Nodes.Groups.GetGroupInfo("West").MeasuredKW, 3);
                    Trending.GroupRecord gr = hurpLog.aryTrackingGroups["West"].Last();
                    Assert.Equal(125.0, gr.AppliedKW, 3);
                    // Both units carry load, so the record counts two active units.
                    Assert.Equal(2u, gr.ActiveUnits);
                }
                finally
                {
                    SettingsHandler.Nodes.EnableTrendingLogs = logging;
                    ScriptTests.Disconnect(units);
                }
            }
        }

        [Fact]
        public void GroupLoadPicksSwitchWordsWithinTheRequestAndTheGroupMax()
        {
            using (new StandIn("--loadbank", "127.0.10.3", "--loadbank", "127.0.10.4"))
            {
                LoadbankTCPThreadConnection[] units = Connect("127.0.10.3", "127.0.10.4");
                try
                {
                    SetGroups(("East", 80, false, units.Select(u => u.LastModel.MAC).ToArray()));
                    foreach (LoadbankTCPThreadConnection u in units) Nodes.Poller.AddTCPPoller(u);
                    Nodes.Groups.GroupObject go = Nodes.Groups.GetGroupInfo("East");
                    List<aTCPThread> lbs = Nodes.Poller.GetGroupConnections("East");
                    Assert.Equal(units, lbs);

                    // Units not yet in remote mode with blowers take nothing unless they may be skipped.
                    List<Nodes.Groups.LBPairing> pairs = new List<Nodes.Groups.LBPairing>();
                    // This call comes before the units report SystemInControl and BlowersOn, so no
                    // pairs are produced and the fail reason names remote mode.
                    Nodes.Groups.SelectionResult sr = Nodes.Groups.CollectThingsForGroupLoadCondensed(pairs, go, lbs, new Nodes.Groups.GroupCollectionOptions(Nodes.LoadSharingAlgorithm.Balanced, 60, 0));
                    Assert.Empty(pairs);
                    Assert.Contains("[Not all in Remote Mode]", sr.GetFailReason());

                    foreach (LoadbankTCPThreadConnection u in units) SetIO(u, Ready);
                    // 60 kW: the first unit's 50 and 10 kW steps; nothing is left for the second.
                    sr = Nodes.Groups.CollectThingsForGroupLoadCondensed(pairs, go, lbs, new Nodes.Groups.GroupCollectionOptions(Nodes.LoadSharingAlgorithm.Balanced, 60, 0));
                    Assert.Equal(60.0, sr.Making.KW, 3);
                    Assert.Equal(2, pairs.Count);
                    // pairs[0].SwitchIO, evaluated at 480 V against the first unit's hardware,
                    // yields the 60 kW asked for, and cmdWatts carries the same figure in watts.
                    Assert.Equal(60.0, units[0].LastHardwareConfig.GetPowerValuesFromIO(0, pairs[0].SwitchIO, 480, null).KW, 3);
                    Assert.Equal(60000, pairs[0].cmdWatts);
                    // The second unit keeps only the Ready bits, with no switch in.
                    Assert.Equal((uint)Ready, pairs[1].SwitchIO);

                    // 500 kW asked of a group with an 80 kW max: 50 + 25 + 5.
                    pairs.Clear();
                    sr = Nodes.Groups.CollectThingsForGroupLoadCondensed(pairs, go, lbs, new Nodes.Groups.GroupCollectionOptions(Nodes.LoadSharingAlgorithm.Balanced, 500, 0));
                    Assert.Equal(80.0, sr.Making.KW, 3);
                    // Removing the Ready bits leaves only switch bits. 50 + 25 + 5 = 80 kW meets
                    // the group max, and either of the first unit's two 50 kW steps can supply the
                    // 50.
                    uint switches = pairs[0].SwitchIO & ~(uint)Ready;
                    Assert.True(switches == (uint)(SoftIOBitMask.Switch5 | SoftIOBitMask.Switch4 | SoftIOBitMask.Switch1) || switches == (uint)(SoftIOBitMask.Switch6 | SoftIOBitMask.Switch4 | SoftIOBitMask.Switch1));
                    Assert.Equal((uint)Ready, pairs[1].SwitchIO);
                }
                finally
                {
                    ScriptTests.Disconnect(units);
                }
            }
        }
    }
}
