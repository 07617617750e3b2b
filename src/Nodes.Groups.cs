using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using LoadBankUI.Trending;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Groups
        {
            #region Cached Data Tools (Get, Set)

            /// <summary>
            /// The Group table, built from the in-memory groups so it carries the latest totals.
            /// </summary>
            public static DataTable GetGroups()
            {
                return ArrayToTable();
            }

            /// <summary>
            /// This is the standard function that Nodes calls to fill out the "AutoSave" data tables for Groups:
            /// Group, Entry, TemperatureSetup and CxEntry.
            /// </summary>
            public static DataTable[] GetSaveData()
            {
                // Copies, because a table can belong to only one DataSet and the save adds these
                // to its own.
                List<DataTable> aryBuilds = new List<DataTable>();
                lock (lock_dsGroupSettings)
                {
                    aryBuilds.Add(ArrayToTable().Copy());
                    aryBuilds.Add(dtEntries.Copy());
                    aryBuilds.Add(dtTemperatureSetups.Copy());
                    aryBuilds.Add(dtCxEntries.Copy());
                }
                return aryBuilds.ToArray();
            }

            /// <summary>
            /// This is the standard function that Nodes calls to set all the group data from the
            /// "AutoSave" data tables. A null table leaves its data as it was.
            /// </summary>
            /// <param name="Clobber">If true, will clear previous contents and overwrite.</param>
            public static void SetDataFromSave(DataTable dtInGroups, DataTable dtInEntries, DataTable dtInTemperatureSetups, DataTable dtInCxEntries, bool Clobber)
            {
                lock (lock_dsGroupSettings)
                {
                    TableToArray(dtInGroups, Clobber);
                    MergeData(dtGroups, dtInGroups, Clobber);
                    MergeData(dtEntries, dtInEntries, Clobber);
                    MergeData(dtTemperatureSetups, dtInTemperatureSetups, Clobber);
                    MergeData(dtCxEntries, dtInCxEntries, Clobber);
                }
            }
            private static void MergeData(DataTable dtOurs, DataTable dtIn, bool Clobber)
            {
                if (dtIn != null)
                {
                    if (Clobber) dtOurs.Clear();
                    // Rows merge on the primary key; columns our schema lacks are dropped.
                    dtOurs.Merge(dtIn, false, MissingSchemaAction.Ignore);
                    dtOurs.AcceptChanges();
                }
            }
            #endregion

            #region Group lookups

            /// <summary>
            /// A copy of the named group, or DefaultGroup (when null, the "--" group) if there is
            /// no such group.
            /// </summary>
            public static GroupObject GetGroupInfo(string GroupName, GroupObject DefaultGroup = null)
            {
                GroupObject go = DefaultGroup ?? new GroupObject();
                lock (lock_dsGroupSettings)
                {
                    foreach (GroupObject o in aryTheGroups)
                    {
                        if (o.GroupName == GroupName)
                        {
                            go = o.Clone();
                            break;
                        }
                    }
                }
                return go;
            }

            /// <summary>
            /// The group a unit belongs to through the Entry table, else the "--" group.
            /// </summary>
            public static GroupObject GetGroupInfoFromMAC(string strMAC)
            {
                string strGroupName = "--";
                if (!String.IsNullOrEmpty(strMAC))
                {
                    lock (lock_dsGroupSettings)
                    {
                        DataRow dr = dtEntries.Rows.Find(strMAC);
                        if (dr != null) strGroupName = dr["GroupName"].ToString();
                    }
                }
                return GetGroupInfo(strGroupName);
            }

            public static GroupObject GetGroupInfoFromLoadbank(aTCPThread lb)
            {
                string strMAC = "";
                LoadbankTCPThreadConnection lttc = lb as LoadbankTCPThreadConnection;
                if (lttc != null)
                {
                    strMAC = lttc.LastModel?.MAC;
                }
                else
                {
                    Velterex.SigmaAPI.SigmaTCPThreadConnection sttc = lb as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                    if (sttc != null) strMAC = sttc.MAC;
                }
                return GetGroupInfoFromMAC(strMAC);
            }
            #endregion

            #region Group totals

            /// <summary>
            /// Sums each group's applied and measured KW/KVAR from the poller rows of its talking
            /// units and, when logging, hands a group record to the trending logs.
            /// </summary>
            public static void UpdateGroupTotals(bool writingTrendingLogs)
            {
                DateTime dtNow = DateTime.Now;
                List<KeyValuePair<string, GroupRecord>> aryRecords = new List<KeyValuePair<string, GroupRecord>>();

                // Poller before groups, the order the poller's own update takes them in.
                lock (Poller.lock_dtPoller)
                {
                    lock (lock_dsGroupSettings)
                    {
                        foreach (GroupObject go in aryTheGroups)
                        {
                            uint ActiveUnits = 0;
                            double AppliedKW = 0, AppliedKVAR = 0, MeasuredKW = 0, MeasuredKVAR = 0;
                            foreach (DataRow dr in Poller.GetFilteredByGroupRows(go.GroupName))
                            {
                                aTCPThread con = dr["Obj"] as aTCPThread;
                                if (con != null && con.SocketConnected)
                                {
                                    ActiveUnits++;
                                    AppliedKW += (double)dr["Applied(KW)"];
                                    AppliedKVAR += (double)dr["Applied(KVAR)"];
                                    // A payload that did not parse shows NaN readings, which add
                                    // nothing.
                                    double KW = (double)dr["Avg KW"], KVAR = (double)dr["Avg KVAR"];
                                    if (!double.IsNaN(KW)) MeasuredKW += KW;
                                    if (!double.IsNaN(KVAR)) MeasuredKVAR += KVAR;
                                }
                            }
                            go.AppliedKW = AppliedKW;
                            go.AppliedKVAR = AppliedKVAR;
                            go.MeasuredKW = MeasuredKW;
                            go.MeasuredKVAR = MeasuredKVAR;

                            if (writingTrendingLogs)
                            {
                                GroupRecord gr = new GroupRecord();
                                GroupRecord.FromObjects(gr, dtNow, ActiveUnits, go);
                                aryRecords.Add(new KeyValuePair<string, GroupRecord>(go.GroupName, gr));
                            }
                        }
                    }
                }

                // Handed on outside the locks: the log writer takes its own lock before it asks
                // for the groups.
                foreach (KeyValuePair<string, GroupRecord> kvp in aryRecords)
                {
                    hurpLog.AddGroupRecord(kvp.Key, kvp.Value);
                }
            }
            #endregion

            /// <summary>
            /// Replaces every character a file name cannot hold with '_'.
            /// </summary>
            public static string CoerceValidFileName(string FileName)
            {
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    FileName = FileName.Replace(c, '_');
                }
                return FileName;
            }

            #region Group load selection

            /// <summary>
            /// Picks the switches of the group's units for the KW and KVAR in options, clipped to
            /// the group's limits, and adds one LBPairing per unit that can take load to aryPairs.
            /// Nothing is picked unless the units are ready (or options allow skipping those that
            /// are not).
            /// </summary>
            public static SelectionResult CollectThingsForGroupLoadCondensed(List<LBPairing> aryPairs, GroupObject theGo, List<aTCPThread> lbs, GroupCollectionOptions options)
            {
                SelectionResult sr = new SelectionResult();
                StepTableResultBits srb = new StepTableResultBits();
                DataTable dtSteps = CreateStepTableCondensed(theGo, lbs, srb);

                int CountUnits = lbs.Count(lb => lb != null);
                sr.haveALoadBank = CountUnits > 0;
                sr.isTalking = srb.CountConnected == CountUnits;
                sr.isRemoteMode = srb.CountRemoteMode == CountUnits;
                sr.isFansOn = srb.CountFansOn == CountUnits;
                sr.isAlarmsOK = srb.CountNoAlarms == CountUnits;
                sr.isKWValuesOK = !double.IsNaN(options.TotalKWToMake);
                sr.isKVARValuesOK = !double.IsNaN(options.TotalKVARToMake);
                sr.GroupCapacityKW = srb.GroupCapacityKW;
                sr.GroupCapacityKVAR = srb.GroupCapacityKVAR;

                if (sr.IMadeThingsAdjusted(options.OkToSkipUnitsThatLack_RM_FANS_NoAlarms))
                {
                    // A limit of zero or NaN is no limit.
                    double KW = options.TotalKWToMake;
                    double KVAR = options.TotalKVARToMake;
                    if (theGo.MaxKW > 0) KW = Math.Min(KW, theGo.MaxKW);
                    if (theGo.MaxKVAR > 0) KVAR = Math.Min(KVAR, theGo.MaxKVAR);

                    double[] Making = PickStepsCondensed_Both(dtSteps, KW, KVAR, false, false, theGo.UseSinglePhaseMode);
                    sr.Making = PowerTriangle.CreateFromWAndVAR(theGo.RatedVoltage, theGo.TapPositionFrequency, Making[0] * 1000.0d, Making[1] * 1000.0d);

                    foreach (DataRow dr in dtSteps.Rows)
                    {
                        LBPairing pair = new LBPairing();
                        pair.con = dr["Obj"] as aTCPThread;
                        pair.theGo = theGo;
                        // The word sent replaces the unit's whole IO, so it keeps the unit's
                        // control, tap and blower bits beside the picked switches.
                        LoadbankTCPThreadConnection ltc = pair.con as LoadbankTCPThreadConnection;
                        if (ltc != null) pair.SwitchIO = ltc.LastPayload.IO & (uint)(SoftIOBitMask.SystemInControl | SoftIOBitMask.VoltMode | SoftIOBitMask.BlowersOn);
                        pair.SwitchIO |= (uint)dr["IOMap"];
                        pair.ToMakeKW = (double)dr["ToMakeKW"];
                        pair.ToMakeKVAR = (double)dr["ToMakeKVAR"];
                        pair.cmdWatts = (int)dr["cmdWatts"];
                        pair.cmdVARs = (int)dr["cmdVARs"];
                        aryPairs.Add(pair);
                    }
                }
                return sr;
            }
            #endregion
        }
    }
}
