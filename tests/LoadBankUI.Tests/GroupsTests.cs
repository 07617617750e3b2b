using System.Data;
using System.IO;
using Xunit;

namespace LoadBankUI.Tests
{
    public class GroupsTests
    {
        /// <summary>Sets two groups, North (units AA01, AA02, single phase, 100 kW max) and South (unit AA03), as a load would.</summary>
        static void SetTwoGroups()
        {
            DataTable[] t = Nodes.Groups.GetSaveData();
            foreach (DataTable dt in t) dt.Rows.Clear();
            DataRow dr = t[0].NewRow(); dr["GroupName"] = "North"; dr["MaxKW"] = 100.0; dr["UseSinglePhaseMode"] = true; t[0].Rows.Add(dr);
            dr = t[0].NewRow(); dr["GroupName"] = "South"; dr["RatedVoltage"] = 400.0; t[0].Rows.Add(dr);
            foreach (string[] e in new[] { new[] { "North", "AA01" }, new[] { "North", "AA02" }, new[] { "South", "AA03" } })
            {
                dr = t[1].NewRow(); dr["GroupName"] = e[0]; dr["LoadbankMAC"] = e[1]; t[1].Rows.Add(dr);
            }
            dr = t[2].NewRow(); dr["GroupName"] = "North"; dr["ProbeID"] = 7u; dr["OverTempDegreesF"] = 150.0; t[2].Rows.Add(dr);
            Nodes.Groups.SetDataFromSave(t[0], t[1], t[2], t[3], true);
        }

        [Fact]
        public void ClusterFileBringsBackTwoGroupsAndTheirUnits()
        {
            SetTwoGroups();
            string file = Path.Combine(Nodes.GetDocumentsStorageDirectory(), "Cluster.xml");
            Assert.True(Nodes.SaveClusterToFile(file));

            Nodes.ResetAllData();
            Assert.False(Nodes.Groups.GetGroupInfoFromMAC("AA01").isRealGroup);
            Assert.Equal(0, Nodes.Groups.GetGroups().Rows.Count);

            // Loading twice must replace the groups, not add them again.
            Assert.True(Nodes.LoadClusterFromFile(file, true, true, true));
            Assert.True(Nodes.LoadClusterFromFile(file, true, true, true));
            Assert.Equal(2, Nodes.Groups.GetGroups().Rows.Count);
            Nodes.Groups.GroupObject north = Nodes.Groups.GetGroupInfoFromMAC("AA02");
            Assert.Equal("North", north.GroupName);
            Assert.Equal(100.0, north.MaxKW);
            Assert.True(north.UseSinglePhaseMode);
            Assert.Equal(400.0, Nodes.Groups.GetGroupInfoFromMAC("AA03").RatedVoltage);
            Assert.Equal("--", Nodes.Groups.GetGroupInfoFromMAC("BB99").GroupName);
            DataTable[] saved = Nodes.Groups.GetSaveData();
            Assert.Equal(150.0, (double)saved[2].Select("GroupName = 'North' AND ProbeID = 7")[0]["OverTempDegreesF"]);
        }
    }
}
