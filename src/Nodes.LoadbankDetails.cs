using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorvoRo.Loadbank;

namespace LoadBankUI {
    public static partial class Nodes {
        /// <summary>
        /// The Existing Nodes handler is putting in too much duplicative decision logic for GUI ADDED Loadbank
        /// information.
        /// </summary>
        public static class LoadbankDetails {
            /// <summary>
            /// One saved entry per MAC address; lookups and saves are keyed on MACAddress, so an
            /// empty MAC is never stored.
            /// </summary>
            public class DetailObject {
                public string MACAddress = "";
                public string SerialNumber = "";
                public string Nickname = "";
                /// <summary>
                /// -1 means no tap position has been stored for this unit.
                /// </summary>
                public int UIStoredTapPosition = -1;
                /// <summary>
                /// Not saved to the table; it is worked out again each time a connection is
                /// resolved.
                /// </summary>
                public int TapPositionOrVM = -1;
            } // class DetailObject

            // -----------------------Fields------------------------
            private static List<DetailObject> aryDetails = new List<DetailObject>();
            /// <summary>
            /// Guards aryDetails for the table conversions and for appends done by SaveDetails.
            /// </summary>
            private static object lock_dtLoadbankDetails = new object();

            /// <summary>
            /// Creates the standard loadbank details table.
            /// </summary>
            /// <returns>Standard data table</returns>
            private static DataTable CreateLoadbankDetailsTable() {
                // The table and column names here are what a saved table must carry, because
                // TableToArray reads the rows by these names.
                DataTable dt = new DataTable("LoadbankDetail");
                DataColumn dc = dt.Columns.Add("LoadbankMAC", typeof(string));
                dt.Columns.Add("LoadbankSerialNumber", typeof(string));
                dt.Columns.Add("Nickname", typeof(string));
                // Unsaved tap positions default to -1, the same "none stored" value that
                // DetailObject uses.
                dt.Columns.Add("TapPosition", typeof(int)).DefaultValue = -1;

                // Create the primary key for a fast lookup on the mac address.
                dt.PrimaryKey = new DataColumn[] { dc };

                // MAC is the primary key, so a table built here rejects two rows with the same
                // MAC.
                return dt;
            } // createLoadbankDetailsTable

            #region Cached Data Tools (Fill, Convert, Set, Merge)

            /// <summary>
            /// This is the local processing that takes a data table and turns it into an array
            /// </summary>
            /// <param name="dtInLoadbankDetails">Data Table</param>
            /// <param name="Clobber">If true, will clear previous contents and overwrite.</param>
            private static void TableToArray(DataTable dtInLoadbankDetails, bool Clobber) {
                // The clear and the refill happen under one lock, so no other locked access sees a
                // half-filled list.
                lock (lock_dtLoadbankDetails) {
                    if (Clobber) {
                        // Without clobbering, rows are appended even when an entry already has the
                        // same MAC; FindDetailsFromMAC then returns the first match.
                        aryDetails.Clear();
                    }

                    // Is the data table actually valid?
                    if (dtInLoadbankDetails != null) {
                        // In the first release, the TapPosition column doesn't exist.
                        bool containsTapColumn = dtInLoadbankDetails.Columns.Contains("TapPosition");

                        // A null table leaves the list cleared (when clobbering) or unchanged.
                        foreach (DataRow dr in dtInLoadbankDetails.Rows) {
                            DetailObject oDo = new DetailObject();
                            // DBNull turns into an empty string through ToString, and a null turns
                            // into one through the fallback.
                            oDo.Nickname = (dr["Nickname"]?.ToString() ?? "");
                            oDo.MACAddress = (dr["LoadbankMAC"]?.ToString() ?? "");
                            oDo.SerialNumber = (dr["LoadbankSerialNumber"]?.ToString() ?? "");
                            // A table saved without the TapPosition column, or a null cell, loads
                            // as -1.
                            int iDefault = (containsTapColumn && !DBNull.Value.Equals(dr["TapPosition"]))
                                ? (int)dr["TapPosition"] : -1;

                            // Only the stored position is restored; TapPositionOrVM keeps its -1
                            // default until a connection resolves it.
                            oDo.UIStoredTapPosition = iDefault;
                            aryDetails.Add(oDo);
                        }
                    }
                }
            } // TableToArray()

            /// <summary>
            /// Then this turns the array into a data table.
            /// </summary>
            /// <returns>New Data table</returns>
            private static DataTable ArrayToTable() {
                // The table is built outside the lock, because it is a new local object that no
                // other thread can reach yet.
                DataTable dtBackup = CreateLoadbankDetailsTable();
                lock (lock_dtLoadbankDetails) {
                    foreach (DetailObject o in aryDetails) {
                        DataRow dr = dtBackup.NewRow();
                        dr["Nickname"] = o.Nickname;
                        dr["LoadbankMAC"] = o.MACAddress;
                        dr["LoadbankSerialNumber"] = o.SerialNumber;
                        dr["TapPosition"] = o.UIStoredTapPosition;
                        // A duplicate MAC in the list would make this throw, because MAC is the
                        // primary key.
                        dtBackup.Rows.Add(dr);
                    }
                }
                return dtBackup;
            } // ArrayToTable()

            /// <summary>
            /// Merging incoming details into the existing ones; it does nothing.
            /// </summary>
            /// <param name="dtInLoadbankDetails">Incoming data table, likely not complete, to be merged</param>
            /// <param name="Clobber">If true, will clear previous contents and overwrite.</param>
            private static void MergeData(DataTable dtInLoadbankDetails, bool Clobber) {
            }

            /// <summary>
            /// This is the standard function that Nodes calls to fill out the "AutoSave" data table for Loadbanks.
            /// </summary>
            /// <returns>Standard array of data tables for this object.</returns>
            public static DataTable[] GetSaveData() {
                // Returned as an array so the caller can handle every save source alike; this
                // source only ever adds one table.
                List<DataTable> aryBuilds = new List<DataTable>();
                aryBuilds.Add(ArrayToTable());
                return aryBuilds.ToArray();
            } // GetSaveData()

            /// <summary>
            /// This is the standard function that Nodes calls to set all the underlying Nodes data
            /// based on the "AutoSave" data table for Loadbanks.
            /// </summary>
            /// <param name="dtInLoadbankDetails">Standard data table for Loadbank details</param>
            /// <param name="Clobber">If true, will clear previous contents and overwrite.</param>
            public static void SetDataFromSave(DataTable dtInLoadbankDetails, bool Clobber) {
                TableToArray(dtInLoadbankDetails, Clobber);
            } // SetDataFromSave()
            #endregion

            #region Logic tools

            /// <summary>
            /// Given a mac address, find the entry in the dtLoadbankDetails that represents that MAC address.
            /// </summary>
            /// <param name="strMAC">MAC address</param>
            /// <returns>Null if not found or entry if found.</returns>
            private static DetailObject FindDetailsFromMAC(string strMAC) {
                // The scan runs under the lock, so it cannot overlap a concurrent append or clear.
                DetailObject oDo = null;

                // First match wins and the comparison is exact and case-sensitive, so "aa:bb" and
                // "AA:BB" count as different units.
                lock (lock_dtLoadbankDetails) {
                    foreach (DetailObject o in aryDetails) {
                        if (o.MACAddress.Equals(strMAC)) {
                            oDo = o;
                            break;
                        }
                    }
                }
                return oDo;
            } // FindDetailsFromMAC()

            /// <summary>
            /// Given any loadbank connection (NorvoRo or Sigma) we can find out the abaility to
            /// read the current tap state, read the stored tap state, or do nothing. This routine
            /// uses the abstractions to make sense of the situation.
            /// </summary>
            /// <param name="atc">Connection in question</param>
            /// <returns>Details for the connection</returns>
            public static DetailObject GetObjectFromConnection(NorvoRo.Loadbank.Extracted.aTCPThread atc) {
                // A null, unknown or MAC-less connection gets a fresh object with empty strings
                // and -1 taps, which is not held in the list.
                DetailObject oDo = new DetailObject();

                if (atc != null) {
                    // Declare this early so we can convert NorvoRo with enum to Sigma with HW or UI, or 0.
                    NorvoRo.Loadbank.ValueComesFrom whereTap = NorvoRo.Loadbank.ValueComesFrom.None;
                    // Holds the hardware tap bit as 1 or 0; it is used only when the tap source is
                    // HardWarePayload.
                    int TapPositionOrVM = 0;

                    string strMAC = "", strSerialNumber = "";
                    int uiStoredTapPosition = -1;

                    // There are two types of connections, and the normalizing function for
                    // where to get the taps needs to be different.
                    NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc = atc as NorvoRo.Loadbank.LoadbankTCPThreadConnection;
                    if (lttc != null) {
                        strMAC = lttc.LastModel.MAC;
                        strSerialNumber = lttc.LastModel.SerialNumber;
                        whereTap = lttc.LastHardwareConfig.TapPositionComesFrom;
                        TapPositionOrVM = lttc.LastPayload.IO.IsSet(NorvoRo.Loadbank.SoftIOBitMask.TapBitMask) ? 1 : 0;
                    } else {
                        // The 1,2,nothing is a NorvoRo thing, so we'll convert this value depending on who the connection is for.
                        Velterex.SigmaAPI.SigmaTCPThreadConnection sttc = atc as Velterex.SigmaAPI.SigmaTCPThreadConnection;
                        if (sttc != null) {
                            strMAC = sttc.MAC;
                            strSerialNumber = sttc.SerialNumber;
                            // A Sigma unit gets 0 instead of -1 as the stored tap for a new entry;
                            // whereTap stays None, so its live tap resolves to 0.
                            uiStoredTapPosition = 0;
                        }
                    }

                    // With no MAC the details cannot be keyed, so the blank default object is
                    // returned.
                    if (!String.IsNullOrEmpty(strMAC)) {
                        // The details should be remembered by MAC address, so lets go find out if this
                        // MAC address is already in the table.
                        DetailObject oUiSave = FindDetailsFromMAC(strMAC);
                        if (oUiSave != null) {
                            // The stored list entry is returned by reference, so callers that
                            // change it change the saved state directly.
                            oDo = oUiSave;
                        } else {
                            // A new object is not added to the list here; it is kept only once
                            // SaveDetails is called.
                            oDo.MACAddress = strMAC;
                            oDo.SerialNumber = strSerialNumber;
                            oDo.UIStoredTapPosition = uiStoredTapPosition;
                        }

                        // Given the table, we know how this connection will be using it's tap value.
                        if (whereTap == NorvoRo.Loadbank.ValueComesFrom.HardWarePayload) {
                            // The tap value is written onto the shared entry each time this runs,
                            // so it reflects the most recent connection read.
                            oDo.TapPositionOrVM = TapPositionOrVM;
                        } else if (whereTap == NorvoRo.Loadbank.ValueComesFrom.UISaved) {
                            oDo.TapPositionOrVM = oDo.UIStoredTapPosition;
                        } else if (whereTap == NorvoRo.Loadbank.ValueComesFrom.None) {
                            // A tap source value not listed here leaves TapPositionOrVM at its
                            // existing value, -1 for a new object.
                            oDo.TapPositionOrVM = 0;
                        }
                    }
                }
                return oDo;
            } // GetObjectFromConnection(aTCPThread atc)

            /// <summary>
            /// Overload for NorvoRo connection types which have more characteristics about hardware.
            /// </summary>
            /// <param name="lttc">connection in question</param>
            /// <returns>Tap position</returns>
            /// <example>ValueComesFrom -> Tap, associated variables, return</example>
            /// <example>HardWarePayload -> lttc.Last.Payload.(tap), NULL, sttc..tap</example>
            /// <example>UISaved -> NULL, DataTable, DataTable -> tap</example>
            /// <example>None -> NULL, NULL, 0</example>
            public static int GetCurrentTapPosition(NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc) {
                // -1 comes back for a null connection or for a tap source this method does not
                // handle.
                int iTapPosition = -1;

                if (lttc != null) {
                    // Get the hardware configuration or use the default.
                    NorvoRo.Loadbank.aHardwareConfig aHC = lttc.LastHardwareConfig;

                    // Must match the same three cases as GetObjectFromConnection so that both give
                    // the same tap for a unit.
                    if (aHC.TapPositionComesFrom == NorvoRo.Loadbank.ValueComesFrom.HardWarePayload) {
                        iTapPosition = lttc.LastPayload.IO.IsSet(NorvoRo.Loadbank.SoftIOBitMask.TapBitMask) ? 1 : 0;
                    } else if (aHC.TapPositionComesFrom == NorvoRo.Loadbank.ValueComesFrom.UISaved) {
                        // Goes through the MAC lookup, so a unit not yet saved reports -1 and an
                        // NorvoRo unit with no MAC reports -1 as well.
                        iTapPosition = LoadbankDetails.GetObjectFromConnection(lttc).UIStoredTapPosition;
                    } else if (aHC.TapPositionComesFrom == NorvoRo.Loadbank.ValueComesFrom.None) {
                        iTapPosition = 0;
                    } else {
                        // New entry type added and we don't know how to generate it.
                    }
                }
                return iTapPosition;
            } // GetCurrentTapPosition(lttc)

            /// <summary>
            /// This is all that we're going to save for Loadbank details.
            /// </summary>
            /// <param name="oDetails">Object to save</param>
            public static void SaveDetails(DetailObject oDetails) {
                // Can only save if mac address is most present.
                if (!String.IsNullOrEmpty(oDetails?.MACAddress)) {
                    // An existing entry is not replaced. The caller is expected to have changed
                    // that same object, which GetObjectFromConnection hands back by reference.
                    DetailObject oDetailsExisting = FindDetailsFromMAC(oDetails.MACAddress);
                    if (oDetailsExisting == null) {
                        // Going to save a new entry at the end of the array.
                        lock (lock_dtLoadbankDetails) {
                            // The MAC lookup runs outside this lock, so two saves at the same time
                            // can both add the same MAC. ArrayToTable would then throw on the
                            // primary key.
                            aryDetails.Add(oDetails);
                        }
                    }

                    // The Push Notification or the Tap Selection gets the LTTC or the SttC for this
                    // UI change, but we still need to trigger the autobackup process.
                    Nodes.AutoSaveCluster();
                }
            } // SaveDetails()

            /// <summary>
            /// When LoadbankControl.Tapselected is changed, it should use this to set the Nodes
            /// Array object.
            /// </summary>
            /// <param name="lttc">RxLoadbank Connection</param>
            /// <param name="iTapPosition">Tap Position that has been selected</param>
            public static void SetTapPositionFromConnection(NorvoRo.Loadbank.LoadbankTCPThreadConnection lttc, int iTapPosition) {
                // For a known MAC this is the stored entry itself, so the assignment below already
                // updates the list before the save.
                DetailObject oDo = GetObjectFromConnection(lttc);
                oDo.UIStoredTapPosition = iTapPosition;
                SaveDetails(oDo);
            } // SetTapPositionFromConnection()

            #endregion
        } // LoadbankDetails
    }
}
