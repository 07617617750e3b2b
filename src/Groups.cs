/*
 * Holds load bank group settings in two forms: a four-table DataSet whose schema
 * CreateGroupsDataSet defines, and a list of GroupObject for fast access. ArrayToTable copies the
 * list into the Group table of a fresh dataset, and TableToArray copies table rows back into the
 * list, either replacing it or appending to it. Both conversions run under one lock object, which
 * guards the list while it is read or rebuilt. The static constructor builds the stored dataset
 * before any member is used, and four private properties expose its tables by name.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace LoadBankUI
{
    public static partial class Nodes
    {
        public static partial class Groups
        {
            /// <summary>
            /// In-memory group list; the two converters below read or write it only while holding
            /// lock_dsGroupSettings.
            /// </summary>
            private static List<GroupObject> aryTheGroups = new List<GroupObject>();
            private static object lock_dsGroupSettings = new object();
            /// <summary>
            /// Set once by the static constructor, so the table accessors below can assume it is
            /// not null.
            /// </summary>
            private static DataSet dsGroupSettings = null;
            private static string[] aryCSVColumnNames =
            new string[] {"GroupName"
                        , "VoltMode"
                        , "TapPositionFrequency"
                        , "RatedVoltage"
                        , "MaxKW"
                        , "MaxKVAR"
                        , "OffsetKW"
                        , "OffsetKVAR"
                        , "DesignMaxKW"
                        , "AppliedKW"
                        , "MeasuredKW"
                        , "AppliedKVAR"
                        , "MeasuredKVAR"
                        , "UseSinglePhaseMode"
            };

            /// <summary>
            /// Runs before the first use of Groups, so dsGroupSettings already has all four tables
            /// when any member runs.
            /// </summary>
            static Groups()
            {
                dsGroupSettings = CreateGroupsDataSet();
            }

            // the golden source is a dataset containing tables
            // the array structure is designed to be quickly accessed and modified while mouse is moving - and use a list of data wrapped in a class for speed
            private static DataTable ArrayToTable()
            {
                // Takes the Group table of a brand-new dataset rather than dsGroupSettings, so the
                // result has the same schema and defaults but is separate from the stored
                // settings; the list is only read here.
                DataTable dtClones = CreateGroupsDataSet().Tables["Group"];

                lock (lock_dsGroupSettings)
                {
                    foreach (GroupObject go in aryTheGroups)
                    {
                        // NewRow fills every column with its default, so MakeSchemaFail, which is
                        // never assigned here, stays NaN.
                        DataRow dr = dtClones.NewRow();
                        dr["GroupName"] = go.GroupName;
                        dr["VoltMode"] = go.VoltMode;
                        dr["TapPositionFrequency"] = go.TapPositionFrequency;
                        dr["RatedVoltage"] = go.RatedVoltage;
                        dr["MaxKW"] = go.MaxKW;
                        dr["MaxKVAR"] = go.MaxKVAR;
                        dr["OffsetKW"] = go.OffsetKW;
                        dr["OffsetKVAR"] = go.OffsetKVAR;
                        dr["DesignMaxKW"] = go.DesignMaxKW;
                        dr["DesignMaxKVAR"] = go.DesignMaxKVAR;
                        dr["AppliedKW"] = go.AppliedKW;
                        dr["MeasuredKW"] = go.MeasuredKW;
                        dr["AppliedKVAR"] = go.AppliedKVAR;
                        dr["MeasuredKVAR"] = go.MeasuredKVAR;
                        dr["UseSinglePhaseMode"] = go.UseSinglePhaseMode;
                        
                        // GroupName is the primary key, so two groups with the same name make
                        // Rows.Add throw a ConstraintException partway through, leaving the
                        // earlier rows in the table.
                        dtClones.Rows.Add(dr);
                    }
                }
                return dtClones;
            }
            /// <summary>
            /// Copies rows into aryTheGroups. With Clobber true the list is emptied first and
            /// rebuilt; with false the rows are appended, and nothing stops a name already in the
            /// list from appearing twice. A null table does nothing.
            /// </summary>
            private static void TableToArray(DataTable dtInGroups, bool Clobber)
            {
                List<GroupObject> aryToFillOut = aryTheGroups;

                if (aryToFillOut != null && dtInGroups != null)
                {
                    lock (lock_dsGroupSettings)
                    {
                        // Clearing happens inside the lock, so no code holding the same lock sees
                        // the list half rebuilt.
                        if (Clobber) aryToFillOut.Clear();

                        foreach (DataRow dr in dtInGroups.Rows)
                        {
                            GroupObject go = new GroupObject();
                            // Direct casts need every named column present with exactly that type;
                            // a DBNull or missing column throws, and with Clobber the list is then
                            // left cleared and only partly refilled.
                            go.GroupName = (string)dr["GroupName"];
                            go.VoltMode = (double)dr["VoltMode"];
                            go.TapPositionFrequency = (double)dr["TapPositionFrequency"];
                            go.RatedVoltage = (double)dr["RatedVoltage"];
                            go.MaxKW = (double)dr["MaxKW"];
                            go.MaxKVAR = (double)dr["MaxKVAR"];
                            go.OffsetKW = (double)dr["OffsetKW"];
                            go.OffsetKVAR = (double)dr["OffsetKVAR"];
                            go.DesignMaxKW = (double)dr["DesignMaxKW"];
                            go.DesignMaxKVAR = (double)dr["DesignMaxKVAR"];
                            go.AppliedKW = (double)dr["AppliedKW"];
                            go.MeasuredKW = (double)dr["MeasuredKW"];
                            go.AppliedKVAR = (double)dr["AppliedKVAR"];
                            go.MeasuredKVAR = (double)dr["MeasuredKVAR"];
                            go.UseSinglePhaseMode = (bool)dr["UseSinglePhaseMode"];
                            aryToFillOut.Add(go);
                        }
                    }
                }
            }
            /// <summary>
            /// Each accessor looks its table up by name on every call; the names match those
            /// created in CreateGroupsDataSet.
            /// </summary>
            private static DataTable dtGroups { get { return dsGroupSettings.Tables["Group"]; } }
            private static DataTable dtEntries { get { return dsGroupSettings.Tables["Entry"]; } }
            private static DataTable dtTemperatureSetups { get { return dsGroupSettings.Tables["TemperatureSetup"]; } }
            private static DataTable dtCxEntries { get { return dsGroupSettings.Tables["CxEntry"]; } }
            /// <summary>
            /// Adds a column and sets its default and XML mapping; MappingType.Element writes the
            /// value as a child element when the dataset is saved as XML.
            /// </summary>
            private static DataColumn CreateAColumn(DataTable dt, string strColumnName, Type tValue, object DefaultValue, MappingType ColumnMapping = MappingType.Element)
            {
                DataColumn dc = null;
                dc = dt.Columns.Add(strColumnName, tValue);
                dc.DefaultValue = DefaultValue;
                dc.ColumnMapping = ColumnMapping;
                return dc;
            }
            /// <summary>
            /// Builds the empty four-table schema used both for the stored settings and for each
            /// ArrayToTable copy; no relations are defined, so GroupName links between the tables
            /// are not enforced.
            /// </summary>
            private static DataSet CreateGroupsDataSet()
            {
                DataSet ds = new DataSet("GroupSettings");
                DataTable dtGroups = new DataTable("Group");
                DataColumn dcPK_Group = dtGroups.Columns.Add("GroupName", typeof(string));
                dtGroups.Columns.Add("VoltMode", typeof(double)).DefaultValue = 480;
                dtGroups.Columns.Add("TapPositionFrequency", typeof(double)).DefaultValue = 60;
                dtGroups.Columns.Add("RatedVoltage", typeof(double)).DefaultValue = 480;
                dtGroups.PrimaryKey = new DataColumn[] { dcPK_Group };
                dtGroups.Columns.Add("MaxKW", typeof(double)).DefaultValue = 0;
                dtGroups.Columns.Add("MaxKVAR", typeof(double)).DefaultValue = 0;
                CreateAColumn(dtGroups, "OffsetKW", typeof(double), (double)0);
                CreateAColumn(dtGroups, "OffsetKVAR", typeof(double), (double)0);
                // The design, applied and measured values default to NaN instead of 0, so a row
                // added without them carries NaN; the offsets default to 0.
                CreateAColumn(dtGroups, "DesignMaxKW", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "DesignMaxKVAR", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "MakeSchemaFail", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "AppliedKW", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "MeasuredKW", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "AppliedKVAR", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "MeasuredKVAR", typeof(double), double.NaN);
                CreateAColumn(dtGroups, "UseSinglePhaseMode", typeof(bool), false);


                DataTable dtMemberships = new DataTable("Entry");
                dtMemberships.Columns.Add("GroupName", typeof(string));
                DataColumn dcPK_LoadBank = dtMemberships.Columns.Add("LoadbankMAC", typeof(string));
                dtMemberships.Columns.Add("LoadbankSerialNumber", typeof(string));
                // Entry is keyed on LoadbankMAC alone, so each MAC can appear in only one row and
                // thus in only one group.
                dtMemberships.PrimaryKey = new DataColumn[] { dcPK_LoadBank };

                DataTable dtTemperatureSetups = new DataTable("TemperatureSetup");
                DataColumn dc1 = dtTemperatureSetups.Columns.Add("GroupName", typeof(string));
                DataColumn dc2 = dtTemperatureSetups.Columns.Add("ProbeID", typeof(uint)); dc2.DefaultValue = 0;
                dtTemperatureSetups.Columns.Add("OverTempDegreesF", typeof(double)).DefaultValue = 0;
                dtTemperatureSetups.Columns.Add("TemperatureBand", typeof(double)).DefaultValue = 0;
                dtTemperatureSetups.Columns.Add("MillisecondsBeforeProbeNoTalkTimeout", typeof(int)).DefaultValue = 0;
                // Composite key: a group can hold a given ProbeID once, while the same ProbeID may
                // repeat across groups.
                dtTemperatureSetups.PrimaryKey = new DataColumn[] { dc1, dc2 };

                DataTable dtCxMemberships = new DataTable("CxEntry");
                dtCxMemberships.Columns.Add("GroupName", typeof(string));
                dtCxMemberships.Columns.Add("CxMAC", typeof(string)).DefaultValue = "";
                DataColumn dcPK_CxSerial = dtCxMemberships.Columns.Add("CxSerialNumber", typeof(string));
                // CxEntry is keyed on serial number, not MAC; CxMAC defaults to an empty string.
                dtCxMemberships.PrimaryKey = new DataColumn[] { dcPK_CxSerial };


                ds.Tables.Add(dtGroups);
                ds.Tables.Add(dtMemberships);
                ds.Tables.Add(dtTemperatureSetups);
                ds.Tables.Add(dtCxMemberships);
                return ds;
            }
        }
    }
}
