// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI.Http.REST;
namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Groups
        {
            public static string CoerceValidFileName(string name) { throw new NotImplementedException(); }
            public static SelectionResult CollectThingsForGroupLoadCondensed(List<LBPairing> pairs, GroupObject go, List<aTCPThread> lbs, GroupCollectionOptions options) { throw new NotImplementedException(); }
            public static GroupObject GetGroupInfo(string groupName, object b = null) { throw new NotImplementedException(); }
            public static GroupObject GetGroupInfoFromLoadbank(aTCPThread lb) { throw new NotImplementedException(); }
            public static GroupObject GetGroupInfoFromMAC(string mac) { throw new NotImplementedException(); }
            public static DataTable GetGroups() { throw new NotImplementedException(); }
            public static DataTable[] GetSaveData() { throw new NotImplementedException(); }
            public static void SetDataFromSave(DataTable group, DataTable entry, DataTable temperatureSetup, DataTable cxEntry, bool b) { throw new NotImplementedException(); }
            public static void UpdateGroupTotals(bool writingTrendingLogs) { throw new NotImplementedException(); }
        }
    }
}
