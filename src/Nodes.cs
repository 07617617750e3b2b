/*
 * Keeps shared state and helpers used across the load bank UI: the version table written into
 * cluster files, grid selection and scroll restoration around binding resets, the background
 * update and trending-log cycle, and saving and loading the cluster configuration as an XML
 * DataSet. On the periodic path, ThingsThatHappenWithoutUI refreshes the poller and group data.
 * CollectTrendingRecords then queues one record per loggable connection, and
 * HandleWritingTrendingLogs flushes those records once enough 500 ms ticks have added up. The
 * public FLAG_ fields let other code ask that cycle to clear averages, restart its count or
 * rewrite interval headers. Cluster files combine the version table, settings, load bank details,
 * groups and optionally a SavedIP table, whose rows LoadClusterFromFile keeps in dtSavedIPs for
 * ReconnectSavedLoadbanks. All storage paths sit under a Documents folder named from the
 * application's company and product names, created when first asked for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;

using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using SigmaAPI = Velterex.SigmaAPI;


namespace LoadBankUI
{
	public static partial class Nodes
	{
		//============================================================================
		// The Nodes class holds universal 'global-like' variables and methods that
		//   can be used by any of the classes.
		//----------------------------------------------------------------------------
		const double myVersion = 1;
		/// <summary>
		/// Milliseconds counted toward the next regular trending write. HandleWritingTrendingLogs
		/// adds 500 per call and resets it to zero after a write, or when
		/// FLAG_CorrectTheLoggingInterval is set.
		/// </summary>
		static uint TrendingWriteElapsedMS;

		/// <summary>
		/// Built once by the static constructor. SaveClusterToFile adds a copy of it to each file
		/// it writes, because a DataTable can belong to only one DataSet and this instance is
		/// reused by every save.
		/// </summary>
		static DataTable dtVersion = null;
		/// <summary>
		/// Serializes ThingsThatHappenWithoutUI so that two callers never run the poller and group
		/// refreshes interleaved.
		/// </summary>
		static object lock_NON_UIThing = new object();

		//===============================
		const string strURLForControlledFolderAccess = "https://support.microsoft.com/en-us/windows/allow-an-app-to-access-controlled-folders-b5b6627a-b008-2ca2-7931-7e51e912b034";
		//===============================
		const string strAutoSaveFilename = "AutoSave.xml";
		/// <summary>
		/// Bare file names. The matching Get...Filename methods below join them to the Documents
		/// storage or LiveCharts directory.
		/// </summary>
		const string strAutoSaveScriptFilename = "ScriptAutoSave.xml";
		const string strAutoSaveLiveChartSettingsFilename = "LiveChartsSettings.xml";
		const string strLiveChartsSnapDataPNGFilename = "LiveChartsSnap.png";
		const string strLiveChartsSnapDataXMLFilename = "LiveChartsSnap.xml";
		//============================================================================
		static TimeSpan tsMaxGroupUpdate = new TimeSpan(0);
		/// <summary>
		/// Largest poller and group update durations seen so far. ThingsThatHappenWithoutUI prints
		/// its timings only on a pass that raises one of these.
		/// </summary>
		static TimeSpan tsMaxLoadbankUpdate = new TimeSpan(0);

		/// <summary>
		/// Largest regular trending-write durations seen so far, raised by
		/// HandleWritingTrendingLogs.
		/// </summary>
		public static TimeSpan tsMaxGroupLogs = new TimeSpan(0);
		public static TimeSpan tsMaxLoadbankLogs = new TimeSpan(0);

		/// <summary>
		/// Starts true, so the first HandleWritingTrendingLogs call writes the interval headers.
		/// That call then clears the flag, and the headers are written again only when the flag is
		/// set anew.
		/// </summary>
		public static bool FLAG_WriteTheLogInterval = true;
		/// <summary>
		/// When set, the next HandleWritingTrendingLogs call clears the load bank and group logging
		/// data before it writes anything, then resets this flag.
		/// </summary>
		public static bool FLAG_ClearLoggingAverages = false;
		/// <summary>
		/// When set, the next HandleWritingTrendingLogs call restarts the 500 ms tick count, so the
		/// following regular write waits a full interval from that call.
		/// </summary>
		public static bool FLAG_CorrectTheLoggingInterval = false;
		//============================================================================
		public static DataTable dtSavedIPs = null;
		//============================================================================
		static List<string> DeviceMessages = new List<string>();
		/// <summary>
		/// Lock object paired with DeviceMessages.
		/// </summary>
		static Object Lock_DeviceMessages = new Object();
		//============================================================================
		static string GetContolledFolderAccessMessage(bool IncludeWebURL)
		{
			// Builds the hint added to SecurityException reports. Both callers in this file pass
			// false, so the web link is left out of those messages.
			string strRval = "";
			strRval += "Please check that windows is not blocking access to 'My Documents' with their 'Controlled folder access' system.\r\n";
			strRval += "(Found under 'Virus & threat protection' of Settings)\r\n";
			if (IncludeWebURL)
			{
				strRval += strURLForControlledFolderAccess + "\r\n";
			}
			return strRval;
		}
		//----------------------------------------------------------------------------
		static Nodes()
		{
			// A static constructor runs before any member of Nodes is first used, so dtVersion
			// already exists when the first save copies it.
			dtVersion = CreateVersionTable();
		}
		//----------------------------------------------------------------------------
		private static DataTable CreateVersionTable()
		{
			// Builds three rows, one per component, each carrying myVersion and a date. The
			// ConfigSettings row uses a fixed date. The LoadBankUI and library rows take build
			// timestamps read at run time from Program and from the library's Utility class.
			DataTable dtRval = new DataTable("Version");

			dtRval.Columns.Add("Component", typeof(string));
			DataColumn dcDummyVersion = dtRval.Columns.Add("Version", typeof(double));

			DataColumn dcDate = dtRval.Columns.Add("Date", typeof(DateTime));
			// A row added without a Date value gets DateTime.MinValue instead of DBNull.
			dcDate.DefaultValue = DateTime.MinValue;

			DataRow drLine = dtRval.NewRow();
			drLine["Component"] = "ConfigSettings";
			drLine["Version"] = myVersion;
			drLine["Date"] = new DateTime(2017, 1, 30);
			dtRval.Rows.Add(drLine);

			drLine = dtRval.NewRow();
			drLine["Component"] = "LoadBankUI";
			drLine["Version"] = myVersion;
			drLine["Date"] = Program.LinkerTimeStamp;
			dtRval.Rows.Add(drLine);

			drLine = dtRval.NewRow();
			drLine["Component"] = "NorvoRo.Loadbank.dll";
			drLine["Version"] = myVersion;
			drLine["Date"] = NorvoRo.Loadbank.Utility.NorvoRoLoadbankTimestamp;
			dtRval.Rows.Add(drLine);

			return dtRval;
		}
		//============================================================================
		//============================================================================
		//============================================================================
		public static int GetTimerPollRate()
		{
			int iRval = 1000;

			// The first value is overwritten, so every caller gets 2000.
			iRval = 2000;

			return iRval;
		}
		//============================================================================
		//============================================================================
		//============================================================================
		#region  Visual Updates
		//----------------------------------------------------------------------------
		private static void AdjustDisplayedRow(DataGridView dgv, int RowIDX)
		{
			// Guards against a null grid, an empty grid and an index outside 0..Count-1. Setting
			// FirstDisplayedScrollingRowIndex to an out-of-range row throws.
			if (dgv != null && dgv.Rows.Count > 0 && dgv.Rows.Count > RowIDX && RowIDX > -1)
			{
				dgv.FirstDisplayedScrollingRowIndex = RowIDX;
			}
		}
		//----------------------------------------------------------------------------
		private static void AdjustDisplayedColumn(DataGridView dgv, int ColIDX, int ExtraColOffset)
		{
			// Restores the first visible column, then the pixel scroll offset within it. An offset
			// of zero or less is skipped, which leaves whatever offset the column assignment
			// produced.
			if (dgv != null && dgv.Columns.Count > 0 && dgv.Columns.Count >= ColIDX && ColIDX > -1)
			{
				dgv.FirstDisplayedScrollingColumnIndex = ColIDX;

				var numDisplayed = dgv.DisplayedColumnCount(true);

				if (ExtraColOffset > 0)
				{
					dgv.HorizontalScrollingOffset = ExtraColOffset;
				}

			}
		}
		//----------------------------------------------------------------------------
		public static void SelectBasedOn(DataGridView dgv, UniqueDataRowID oUniqueID)
		{
			// The null-conditional guards let a null oUniqueID or grid reach the Contains check
			// without a NullReferenceException.
			string strColName = oUniqueID?.ColumnName ?? "";
			var colValue = oUniqueID?.ColumnValue;

			BindingSource bs = dgv?.DataSource as BindingSource;

			if (dgv != null && dgv.Columns.Contains(strColName))
			{
				if (bs != null)
				{
					// BindingSource.Find needs the underlying list to support searching, as a
					// DataView does. Moving Position also moves the grid's current row, which is
					// how the row gets selected on this path.
					int iFoundIDX = bs.Find(strColName, colValue);
					if (iFoundIDX != -1)
					{
						bs.Position = iFoundIDX;
					}
					else
					{
						Console.WriteLine( DateTime.Now.ToString() + " ::: PROBLEM! ProgSelect: [" + (colValue?.ToString()) + "]  NOT FOUND!");
					}
				}
				else
				{
					Console.WriteLine("SelectBasedOn() without bindingsource");
					// Without a BindingSource, scans the grid rows for the first cell equal to the
					// value. object.Equals treats two nulls as equal, so a null value selects the
					// first row whose cell Value is null.
					foreach (DataGridViewRow dgvRow in dgv.Rows)
					{
						if (object.Equals(dgvRow.Cells[strColName].Value, colValue))
						{
							dgvRow.Selected = true;
							// Setting CurrentCell moves the current row as well, which marking the
							// row Selected alone does not.
							dgv.CurrentCell = dgvRow.Cells[0];
							break;
						}

					}
				}
			}
		}
		//============================================================================
		public static void GrabSelection(DataGridView dgv, UniqueDataRowID oUniqueID)
		{
			//
			DataTable dtTest = (dgv?.DataSource as DataTable);

			// The grid may be bound to a DataTable directly or through a BindingSource over a
			// DataView. Both routes end at the underlying table; any other binding leaves dtTest
			// null and falls to the grid-cell branch.
			if (dtTest == null)
			{
				BindingSource tBS = dgv?.DataSource as BindingSource;
				var tDV = tBS?.DataSource as DataView;
				dtTest = tDV?.Table;
			}

			//
			if (dtTest != null && dtTest.Columns.Contains(oUniqueID.ColumnName))
			{
				// get the current value under our Selection[?] Column
				oUniqueID.ColumnValue = null;
				// ColumnValue is cleared first, so having no current row leaves null rather than a
				// stale key. The key is read from the bound DataRow rather than a cell, so this
				// branch only needs the column in the table, not in the grid.
				DataRow currRow = (dgv?.CurrentRow?.DataBoundItem as DataRowView)?.Row;
				if (currRow != null)
				{
					oUniqueID.ColumnValue = currRow[oUniqueID.ColumnName];
					Console.WriteLine( DateTime.Now.ToString() + " ::: Marking Source: [" + oUniqueID.ColumnValue?.ToString() + "]");
				}
			}

			//
			else if (dgv != null && oUniqueID != null && dgv.Columns.Contains(oUniqueID.ColumnName))
			{
				// Fallback for grids whose source isn't reached as a DataTable: the key is read
				// straight from the current row's cell, which requires the column to exist in the
				// grid.
				oUniqueID.ColumnValue = null;
				if (dgv.CurrentRow != null)
				{
					oUniqueID.ColumnValue = dgv.CurrentRow.Cells[oUniqueID.ColumnName].Value;
					Console.WriteLine( DateTime.Now.ToString() + " ::: Marking UI: [" + oUniqueID.ColumnValue?.ToString() + "]");
				}
			}
		}
		//============================================================================
		public static void PayAttentionToBindingSource(BindingSource bs, DataGridView dgv, bool AllowEvents, UniqueDataRowID oUniqueID)
		{
			// With AllowEvents false, this only suspends list-changed events on the source. With
			// true, it turns them back on, refreshes the grid once, and restores the scroll
			// position and the row whose key GrabSelection recorded in oUniqueID.
			if (bs != null)
			{
				if (!AllowEvents)
				{
					bs.RaiseListChangedEvents = false;
				}
				else
				{
					// grab stuff pre-updates
					dgvState oData = new dgvState();
					if (dgv != null)
					{
						// Scroll and selection state are captured before ResetBindings, because
						// the reset rebuilds the grid's rows and can lose them.
						oData.Parse(dgv);
					}

					//
					bs.RaiseListChangedEvents = true;
					// Passing false means the items changed but the schema did not, so the grid
					// keeps its columns.
					bs.ResetBindings(false);


					if (dgv != null)
					{
						//set stuff
						AdjustDisplayedRow(dgv, oData.rowIDX);
						AdjustDisplayedColumn(dgv, oData.colIDX, oData.horizScroll);

						//
						string strColName = oUniqueID?.ColumnName ?? "";
						if (oUniqueID != null && dgv.Columns.Contains(strColName))
						{
							var colValue = oUniqueID?.ColumnValue;
							// Re-finds the remembered row by its key value, since row indexes may
							// have shifted while events were off. A key that is no longer present
							// leaves the position where the reset put it.
							int iFoundIDX = bs.Find(strColName, colValue);
							if (iFoundIDX > -1)
							{
								bs.Position = iFoundIDX;
							}
						}
					}
				}
			}
		}
		//----------------------------------------------------------------------------
		#endregion
		//============================================================================
		//============================================================================
		#region  Loadbank Workers
		//============================================================================
		public static void ThingsThatHappenWithoutUI(string strWhoIsCallingMe)
		{
			// The lock keeps concurrent callers from interleaving the poller refresh and the group
			// totals, which run in that order on every pass. strWhoIsCallingMe is only passed
			// through to the poller.
			lock(lock_NON_UIThing)
			{
			// Read once per pass, so both updates and the timing message use the same setting even
			// if it changes mid-pass.
			bool AreWeWritingTrendingLogs = SettingsHandler.Nodes.EnableTrendingLogs;

			var tmrUpDate_LoadBank = new System.Diagnostics.Stopwatch();
			tmrUpDate_LoadBank.Start();
			Poller.UpdatePollerDataTable(strWhoIsCallingMe, AreWeWritingTrendingLogs);
			var t1= tmrUpDate_LoadBank.Elapsed; tmrUpDate_LoadBank.Restart();

			var tmrUpDate_Groups = new System.Diagnostics.Stopwatch();
			tmrUpDate_Groups.Start();
			Groups.UpdateGroupTotals(AreWeWritingTrendingLogs);
			var t2 = tmrUpDate_Groups.Elapsed; tmrUpDate_Groups.Restart();

			//
			bool bWriteMaxMessage = false; ;
			// Timings are printed only when a pass sets a new maximum and trending logs are on.
			// For load bank update times of 5 ms, 3 ms and 8 ms, the first pass prints because the
			// maximum starts at zero, the second is silent, and the third prints.
			if(t1 > tsMaxLoadbankUpdate) { tsMaxLoadbankUpdate = t1; bWriteMaxMessage = true; }
			if(t2 > tsMaxGroupUpdate) { tsMaxGroupUpdate = t2; bWriteMaxMessage = true; }
			if(bWriteMaxMessage & AreWeWritingTrendingLogs) Console.WriteLine( DateTime.Now.ToString() + " ::: Update LB/Groups = " + t1.TotalMilliseconds.ToString() + "ms and " + t2.TotalMilliseconds.ToString() + "ms");


			}
		}
		//----------------------------------------------------------------------------
		//============================================================================
		public static bool isLoggableUnit(LoadbankTCPThreadConnection lttc, bool OnlySimpleChecks)
		{
			// Starts true, and any failing check clears it. The checks don't stop early, so every
			// applicable check runs. The simple checks exclude ohms meters, the two listed model
			// numbers and units with a blank serial number.
			bool bRval = true;

			LoadbankModelData lmd = lttc.LastModel;
			LoadbankPayloadData ld = lttc.LastPayload;

			// Certain unit types will not be logged: Bad, Not Loadbanks, etc.
			if (lmd.isOhmsMeter)
				bRval = false;

			if (lmd.iModel == (int)SupportedHWConfigs.SVG_DimCabinet_10001)
				bRval = false;

			if (lmd.iModel == (int)SupportedHWConfigs.DriveSpeedController_10002)
				bRval = false;

			if (string.IsNullOrEmpty(lmd.SerialNumber.Trim()))
				bRval = false;


			// Deep checks add live state: a connected socket, a fully parsed payload, and numeric
			// voltage, current, watts and VAR. Watts and VAR are cast to double before the NaN
			// test.
			if (!OnlySimpleChecks)//if deep checks
			{
				// Unit must be valid & connected
				if (!lttc.SocketConnected)
					bRval = false;

				// Unit Payload must be valid
				if (ld.ValidParse != ValidParseEnum.Full)
					bRval = false;

				// And contain valid readings..
				if (Double.IsNaN(ld.AverageVoltage) || Double.IsNaN(ld.AverageCurrent) || Double.IsNaN((double)ld.TotalWatts) || Double.IsNaN((double)ld.TotalVAR))
					bRval = false;

			}

			return bRval;

		}
		//============================================================================
		//============================================================================
		//============================================================================
		public static bool isLoggableUnit(SigmaAPI.SigmaTCPThreadConnection sttc, bool OnlySimpleChecks)
		{
			// Same accumulate-and-clear pattern for Sigma connections. The simple checks here need
			// a serial number and a MAC that is neither blank nor the all-zero string.
			bool bRval = true;

			SigmaAPI.SigmaReadings sr = sttc.LastPayload;
			// The MAC is trimmed once and reused by both MAC checks.
			string strSTTCmac = sttc.MAC.Trim();


			if (string.IsNullOrEmpty(sttc.SerialNumber.Trim()))
				bRval = false;

			if (string.IsNullOrEmpty(strSTTCmac))
				bRval = false;

			if (strSTTCmac.Equals("000000000000"))
				bRval = false;




			if (!OnlySimpleChecks)//if deep checks
			{
				// Unit must be valid & connected
				if (!sttc.SocketConnected)
					bRval = false;

				// Unit Payload must be valid
				if (sr.ValidParse != ValidParseEnum.Full)
					bRval = false;

				// And contain valid readings..
				if (Double.IsNaN(sr.AverageVoltage) || Double.IsNaN(sr.AverageCurrent) || Double.IsNaN(sr.TotalWatts) || Double.IsNaN(sr.TotalVAR))
					bRval = false;

			}

			return bRval;

		}
		//============================================================================
		//============================================================================
		//============================================================================
		public static void CollectTrendingRecords()
		{
			// For each active connection, builds one record stamped with the current time when the
			// unit passes the deep isLoggableUnit checks, and hands it to hurpLog. Connections
			// that are neither a load bank nor a Sigma connection produce nothing.
			aTCPThread[] actThreads = LoadBanks.GetActiveConnections();

			for (int i = 0; i < actThreads.Length; i++)
			{
				aTCPThread act = actThreads[i];

				// These lookups run for every connection, including ones skipped below. Their
				// results go into the record unchanged.
				Groups.GroupObject go = Groups.GetGroupInfoFromLoadbank(act);
				LoadbankDetails.DetailObject ldo = LoadbankDetails.GetObjectFromConnection(act);

				LoadbankTCPThreadConnection lttc = act as LoadbankTCPThreadConnection;

				if (lttc != null)
				{
					bool bIsLoggableUnit = Nodes.isLoggableUnit(lttc, false);
                    if (bIsLoggableUnit)
					{
						Trending.LoadbankRecord nLR = new Trending.LoadbankRecord();
						Trending.LoadbankRecord.FromObjects(nLR, DateTime.Now, lttc, go, ldo, 1);
						hurpLog.AddLoadbankRecord(lttc, nLR);
					}
				} // if a regular loadbank 
				else
				{
					// Not a load bank connection, so the Sigma connection type is tried instead.
					SigmaAPI.SigmaTCPThreadConnection tttc = act as SigmaAPI.SigmaTCPThreadConnection;
					if (tttc != null)
					{
						bool bIsLoggableUnit = Nodes.isLoggableUnit(tttc, false);
						if (bIsLoggableUnit)
						{
							Trending.LoadbankRecord nLR = new Trending.LoadbankRecord();
							Trending.LoadbankRecord.FromObjects(nLR, DateTime.Now, tttc, go, ldo, 1);
							hurpLog.AddLoadbankRecord(tttc, nLR);
						}
					} // if a sigma unit
				}

			}// foreach thread


		}
		//============================================================================
		//============================================================================
		//============================================================================
		public static void HandleWritingTrendingLogs()
		{
			// Each call counts as 500 ms toward the write interval, so a log period matches real
			// time only if callers invoke this at that rate. Within one call the steps run in
			// order: clear averages, restart the count, write interval headers, then write the
			// regular entries.
			bool AreWeWritingTrendingLogs = SettingsHandler.Nodes.EnableTrendingLogs;
			// Read once per call, so the headers and the entries use the same interval.
			uint WriteTrendingPeriodMS = SettingsHandler.Nodes.TrendingLogInterval;

			var t1 = TimeSpan.Zero; //maxLB1;
			var t2 = TimeSpan.Zero; //maxGrp1;
			var t3 = TimeSpan.Zero; //maxLB2;
			var t4 = TimeSpan.Zero; //maxGrp2;
			bool bWriteMaxMessage = false;

			// One stopwatch is restarted after each write step, so that t1 through t4 each measure
			// a single step.
			var tmrWrite_LoadBank = new System.Diagnostics.Stopwatch();
			tmrWrite_LoadBank.Start();

			//+++++++++++++++++++++++++++++++++
			//+++ If we should clear averages +
			//+++++++++++++++++++++++++++++++++
			if (FLAG_ClearLoggingAverages)
			{
				// Clearing happens before any write in the same call, so the next written entries
				// start from emptied data.
				hurpLog.ClearLoggingDataLoadbanks();
				hurpLog.ClearLoggingDataGroups();
				FLAG_ClearLoggingAverages = false;
			}

			//+++++++++++++++++++++++++++++++++++++++++++
			//+++ If we have manually changed something +
			//+++++++++++++++++++++++++++++++++++++++++++
			if(FLAG_CorrectTheLoggingInterval)
			{
				// Restarting the count pushes the next regular write a full interval past this
				// call.
				TrendingWriteElapsedMS = 0U;
				FLAG_CorrectTheLoggingInterval = false;
			}


			//+++++++++++++++++++++++++++++++++++++++++++
			//+++ If we have changed the Log Interval: +
			//+++ Write out the Header+Filenames       +
			//+++++++++++++++++++++++++++++++++++++++++++
			if (FLAG_WriteTheLogInterval)
			{
				// Headers are written whenever the flag is set, even while trending logs are
				// disabled. The flag is then cleared, so they are written once per request.
				hurpLog.WriteLoadbankLogIntervals(WriteTrendingPeriodMS);
				t1 = tmrWrite_LoadBank.Elapsed; tmrWrite_LoadBank.Restart();

				hurpLog.WriteGroupLogIntervals(WriteTrendingPeriodMS);
				t2 = tmrWrite_LoadBank.Elapsed; tmrWrite_LoadBank.Restart();

				FLAG_WriteTheLogInterval = false;


			}//FLAG_WriteTheLogInterval
			//++++++++++++++++++++++++++++++
			//+++ Regular log entries    +++
			//++++++++++++++++++++++++++++++
			if (AreWeWritingTrendingLogs)
			{
				// Worked example: with a 2000 ms interval, calls one to three reach 500, 1000 and
				// 1500, and the fourth reaches 2000 and writes. With a 1200 ms interval, the third
				// call writes at 1500, so periods effectively round up to 500 ms steps.
				TrendingWriteElapsedMS += 500;
				if (TrendingWriteElapsedMS >= WriteTrendingPeriodMS)
				{
					DateTime dtNow = DateTime.Now;
					hurpLog.WriteLoadbankEntriesToFiles(dtNow, WriteTrendingPeriodMS);
					t3 = tmrWrite_LoadBank.Elapsed; tmrWrite_LoadBank.Restart();

					hurpLog.WriteGroupEntriesToFiles(WriteTrendingPeriodMS);
					t4 = tmrWrite_LoadBank.Elapsed; tmrWrite_LoadBank.Restart();

					// Reset to zero rather than reduced by the period, so any overshoot past the
					// interval is dropped.
					TrendingWriteElapsedMS = 0;

				}
			}



			//++++++++++++++++++++++++++
			//++++++++++++++++++++++++++
			if (t3 > tsMaxLoadbankLogs) { tsMaxLoadbankLogs = t3; bWriteMaxMessage = true; }
			// Only the regular-entry timings t3 and t4 feed these maxima and the message. Both
			// stay zero on calls that don't write entries.
			if (t4 > tsMaxGroupLogs) { tsMaxGroupLogs = t4; bWriteMaxMessage = true; }
			if (bWriteMaxMessage & AreWeWritingTrendingLogs) Console.WriteLine( DateTime.Now.ToString() + " ::: Write LB/Groups = " + t3.TotalMilliseconds.ToString() + "ms and " + t4.TotalMilliseconds.ToString() + "ms");

			tmrWrite_LoadBank.Stop();
		}
		//============================================================================
		//============================================================================
		//============================================================================
		#endregion
		//============================================================================
		//============================================================================
		//============================================================================
		public static bool AutoLoadCluster()
		{
			// Reads the fixed AutoSave file with all three parts requested, but only when the
			// startup option is on. It returns false when the option is off or the load result is
			// incomplete.
			bool bRval = false;

			if( SettingsHandler.Nodes.AutoLoadConfigurationOnStartup )
			{
				string strFullFilename = GetAutoSaveFileName(null);
				bRval = LoadClusterFromFile(strFullFilename, true, true, true);
			}

			return bRval;
		}
		//============================================================================
		public static bool AutoSaveCluster()
		{
			// Returns false when the option is off, so a false result doesn't always mean a failed
			// write.
			bool bRval = false;

			if (SettingsHandler.Nodes.AutoSaveConfigurationOnChange)
			{
				string strFullFilename = GetAutoSaveFileName(null);
				bRval = SaveClusterToFile(strFullFilename);

			}

			return bRval;
		}
		//----------------------------------------------------------------------------
		private static bool BackupCluster()
		{
			// Writes a timestamped copy beside the AutoSave file regardless of the autosave
			// setting. Because names differ by the second, backups taken in different seconds
			// don't overwrite each other.
			bool bRval = false;
			DateTime dtNow = DateTime.Now;
			string strFullFilename = GetAutoSaveFileName(dtNow);
			bRval = SaveClusterToFile(strFullFilename);

			return bRval;
		}
		//============================================================================
		public static void ResetAllData()
		{
			// ===== Find the tables that should be removed from the DataSet =====
			DataTable tableGroup = null;
			// Resets groups, details and settings by feeding empty tables through the same
			// SetDataFromSave calls that a file load uses.
			DataTable tableEntry = null;
			DataTable tableLoadbankDetail = null;
			DataTable tableTemperatureSteup = null;
			DataTable tableCxEntry = null;
			DataTable tableSettingsHandler = null;

			//
			DataTable[] dtSH = SettingsHandler.GetDefaultData();
			// Clearing the rows keeps the columns, so the SetDataFromSave calls below receive
			// empty tables with the expected schema.
			DataTable[] dtLBD = LoadbankDetails.GetSaveData();
			DataTable[] dtGRP = Groups.GetSaveData();

			// Only the first table from the default settings is used.
			tableSettingsHandler = dtSH[0];

			foreach (DataTable dt in dtLBD)
			{
				dt.Rows.Clear();
				if (dt.TableName == "LoadbankDetail") tableLoadbankDetail = dt;
			}

			foreach (DataTable dt in dtGRP)
			{
				dt.Rows.Clear();
				if (dt.TableName == "Entry") tableEntry = dt;
				if (dt.TableName == "Group") tableGroup = dt;
				if (dt.TableName == "TemperatureSetup") tableTemperatureSteup = dt;
				if (dt.TableName == "CxEntry") tableCxEntry = dt;
			}

			// A table name not found in the loops above stays null and is passed on as null. After
			// the three sets, AutoSaveCluster writes the emptied state when autosave is enabled.
			Groups.SetDataFromSave(tableGroup, tableEntry, tableTemperatureSteup, tableCxEntry, true);
			LoadbankDetails.SetDataFromSave(tableLoadbankDetail, true);
			SettingsHandler.SetDataFromSave(tableSettingsHandler, true);

			//===================================
			AutoSaveCluster();
			//===================================
		}
		//============================================================================
		//============================================================================
		/// <summary>
		///   <para>
		///     a wrapper method that handles the loading and writing of settings
		///     to both groups and loadbanks, as well as the combined web interface
		///     settings.
		///   </para>
		/// </summary>
		/// <param name="strFullFilename">
		///     a string path to the cluster settings XML-based file.
		/// </param>
		/// <param name="LoadGroupSettings">
		///   If true, tells the load to load the groups' settings. Redundant but,
		///   useful.
		/// </param>
		/// <param name="LoadLoadbankDetails">
		///   If true, tells the load to load the loadbank settings. Redundant but,
		///   useful.
		/// </param>
		/// <param name="LoadSettingsHandler">
		///   If true, tells the load to load the web interface settings. Redundant
		///   but, useful.
		/// </param>
		/// <returns></returns>
		public static bool LoadClusterFromFile(string strFullFilename, bool LoadGroupSettings, bool LoadLoadbankDetails, bool LoadSettingsHandler)
		{
			// A missing file returns false without touching any state. Otherwise, each requested
			// part is applied before the result is worked out, so a false return can still follow
			// changes to groups, details or settings.
			bool bRval = false;

			DataTable tableVersion = null;
			DataTable tableGroup = null;
			DataTable tableEntry = null;
			DataTable tableTemperatureSetup = null;
			DataTable tableCxEntry = null;
			DataTable tableNickname = null;
			DataTable tableLoadbankDetail = null;
			DataTable tableSettingsHandler = null;
			DataTable tableSavedIP = null;

			try
			{
				// make sure the file find-able
				if (File.Exists(strFullFilename))
				{
					DataSet ds = new DataSet();

					// read the setting file
					try
					{
						// A read error is caught here and doesn't stop the load. The table checks
						// below still run on whatever ds contains.
						using (XmlReader reader = XmlReader.Create(strFullFilename, new XmlReaderSettings()))
							ds.ReadXml(reader);
					}
					catch (Exception xmlE)
					{
						string strDebug = xmlE.Message;
						bool bDevTest = (strDebug == "");
					}



					// Each Copy returns a table that belongs to no DataSet, so the receivers can
					// own it independently of ds.
					if (ds.Tables.Contains("Version")) tableVersion = ds.Tables["Version"].Copy();
					if (ds.Tables.Contains("Group")) tableGroup = ds.Tables["Group"].Copy();
					if (ds.Tables.Contains("Entry")) tableEntry = ds.Tables["Entry"].Copy();
					if (ds.Tables.Contains("TemperatureSetup")) tableTemperatureSetup = ds.Tables["TemperatureSetup"].Copy();
					if (ds.Tables.Contains("CxEntry")) tableCxEntry = ds.Tables["CxEntry"].Copy();
					if (ds.Tables.Contains("Nickname")) tableNickname = ds.Tables["Nickname"].Copy();
					if (ds.Tables.Contains("LoadbankDetail")) tableLoadbankDetail = ds.Tables["LoadbankDetail"].Copy();
					if (ds.Tables.Contains("SettingsHandler")) tableSettingsHandler = ds.Tables["SettingsHandler"].Copy();
					if (ds.Tables.Contains("SavedIP")) tableSavedIP = ds.Tables["SavedIP"].Copy();


					// Each part is applied only when requested. Any table the file lacks is passed
					// on as null.
					if (LoadGroupSettings)
					{
						Groups.SetDataFromSave(tableGroup, tableEntry, tableTemperatureSetup, tableCxEntry, true);
					}

					if (LoadSettingsHandler)
					{
						SettingsHandler.SetDataFromSave(tableSettingsHandler, true);
					}

					// Falls back to the Nickname table when there is no LoadbankDetail table. If
					// both are missing, SetDataFromSave receives null.
					if (LoadLoadbankDetails)
					{
						// try the Loadbank settings
						if (tableLoadbankDetail != null)
							LoadbankDetails.SetDataFromSave(tableLoadbankDetail, true);
						else
							LoadbankDetails.SetDataFromSave(tableNickname, true); // try the nicknames then
					}

					// The saved IP list is replaced only when the file has one, so loading a file
					// without a SavedIP table keeps the previous list.
					if (tableSavedIP != null)
						dtSavedIPs = tableSavedIP;

					//
					bool goodGroups = tableGroup != null && tableEntry != null;
					bool goodTempSteup = tableTemperatureSetup != null;
					bool goodCxEntry = tableCxEntry != null;

					bool goodVersion = tableVersion != null;
					bool goodSettingsHandler = ((tableSettingsHandler != null && LoadSettingsHandler) || (!LoadSettingsHandler));

					bool goodLoadbankDetail = tableLoadbankDetail != null && LoadLoadbankDetails;
					bool goodLoadbankSettings = tableNickname != null && LoadLoadbankDetails;
					bool goodLBOverall = !LoadLoadbankDetails || (goodLoadbankDetail || goodLoadbankSettings);



					// Success needs a Version table plus every requested part. For example,
					// loading only settings from a file that has Version and SettingsHandler
					// tables but no Group table gives true, while also requesting groups from that
					// same file gives false.
					bRval = goodVersion && ((goodGroups && LoadGroupSettings) || !LoadGroupSettings) && goodLBOverall && goodSettingsHandler;

				}
			}
			catch (SecurityException se)
			{
				// A SecurityException gets the Controlled folder access hint added to its message,
				// while other exceptions are shown with just the method name. Either way the
				// method returns false.
				string strCFAmsg = "LoadClusterFromFile()\r\n" + GetContolledFolderAccessMessage(false);
				ReportException(strCFAmsg, se);
			}
			catch (Exception e)
			{
				ReportException("LoadClusterFromFile()", e);
			}

			return bRval;
		}
		//----------------------------------------------------------------------------
		/// <summary>
		/// At start, when ReconnectToLoadbanksOnStartup is set, connects to every unit that the
		/// cluster file's SavedIP table holds ("SigmaG" rows as Sigma gateways, the others as
		/// load banks) and puts it in the poller table. Units already connected are left alone.
		/// </summary>
		public static void ReconnectSavedLoadbanks()
		{
			if (SettingsHandler.Connection.ReconnectToLoadbanksOnStartup && dtSavedIPs != null)
			{
				foreach (DataRow dr in dtSavedIPs.Rows)
				{
					System.Net.IPAddress ip;
					// Rows whose address doesn't parse are skipped, as are addresses that already
					// have a connection, so running this twice doesn't duplicate connections.
					if (System.Net.IPAddress.TryParse(dr["IPAddress"]?.ToString(), out ip) && LoadBanks.GetConnectionByIP(ip) == null)
					{
						// A missing WhatAmI value, or any value other than SigmaG, is treated as a
						// load bank.
						if ((dr["WhatAmI"]?.ToString() ?? "") == "SigmaG")
						{
							Poller.AddTCPPoller(LoadBanks.AddSigmaToDiscovered(Program.UIContext, ip));
						}
						else
						{
							Poller.AddTCPPoller(LoadBanks.AddLoadBankToDiscovered(Program.UIContext, ip, new EventHandler<LoadbankEventArgs>(Program.lttc_AsyncResult), null));
						}
					}
				}
			}
		}
		//----------------------------------------------------------------------------
		public static bool SaveClusterToFile(string strFullFilename)
		{
			bool bRval = false;


			try
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: SaveClusterToFile()");


				DataSet dsMasterSettings = new DataSet("MasterSettings");

				// Copied because a DataTable can belong to only one DataSet, and dtVersion is
				// reused by every save.
				dsMasterSettings.Tables.Add(dtVersion.Copy());

				// The tables are found by name when the file is loaded, so the order they are
				// added in here doesn't matter to LoadClusterFromFile.
				dsMasterSettings.Tables.AddRange(SettingsHandler.GetSaveData());
				dsMasterSettings.Tables.AddRange(LoadbankDetails.GetSaveData());
				dsMasterSettings.Tables.AddRange(Groups.GetSaveData());


				if (SettingsHandler.Connection.ReconnectToLoadbanksOnStartup)
				{
					// This local table shadows the static dtSavedIPs, so a save leaves the static
					// field unchanged.
					DataTable dtSavedIPs = new DataTable("SavedIP");
					dtSavedIPs.Columns.Add("IPAddress");
					dtSavedIPs.Columns.Add("MAC");
					dtSavedIPs.Columns.Add("WhatAmI").DefaultValue = "iLB"; // ("iLB", "SigmaG");


					// Holds the poller's lock while enumerating its table, so code that takes the
					// same lock can't change rows during the loop.
					lock(Poller.lock_dtPoller)
					{
					var tbl = Poller.GetPollerDataTable();
					foreach(DataRow dr in tbl.Rows)
					{
						DataRow newRow = dtSavedIPs.NewRow();

						// Row values are the fallback. A live connection object overrides the IP
						// and, for the two known connection types, the MAC and type. Any other
						// connection type keeps the row's MAC and the type iLB.
						string strIP = (dr["IPAddress"]?.ToString() ?? "");
						string strMAC = (dr["MAC"]?.ToString() ?? "");
						string strWhatAmI = "iLB";

						aTCPThread aTCPT = dr["Obj"] as aTCPThread;
						if(aTCPT != null)
						{
							strIP = aTCPT.IPAddressString;

							LoadbankTCPThreadConnection ltc = aTCPT as LoadbankTCPThreadConnection;
							if(ltc != null)
							{
								strMAC = ltc.LastModel.MAC;
								strWhatAmI = "iLB";
							}
							else
							{
								SigmaAPI.SigmaTCPThreadConnection sigmaT = aTCPT as SigmaAPI.SigmaTCPThreadConnection;
								if(sigmaT != null)
								{
									strMAC = sigmaT.MAC;
									strWhatAmI = "SigmaG";
								}
							}

						}

						newRow["IPAddress"] = strIP;
						newRow["MAC"] = strMAC;

						newRow["WhatAmI"] = strWhatAmI;

						dtSavedIPs.Rows.Add(newRow);
					}

					}

					dsMasterSettings.Tables.Add(dtSavedIPs);
				}





				// WriteSchema stores the column types with the data, so reading the file back
				// restores typed columns such as Version's double and Date's DateTime. bRval
				// becomes true only after this write finishes.
				dsMasterSettings.WriteXml(strFullFilename, XmlWriteMode.WriteSchema);

				bRval = true;
			}
			catch (SecurityException se)
			{
				string strCFAmsg = "SaveClusterToFile()\r\n" + GetContolledFolderAccessMessage(false);
				ReportException(strCFAmsg, se);
			}
			catch (Exception e)
			{
				ReportException("SaveClusterToFile()", e);
			}

			return bRval;
		}
		//----------------------------------------------------------------------------
		public static string GetLiveChartDataSnapFilename()
		{
			string strRval = Path.Combine(GetLiveChartsDirectory(), strLiveChartsSnapDataXMLFilename);
			return strRval;
		}
		//----------------------------------------------------------------------------
		public static string GetLiveChartPNGSnapFilename()
		{
			string strRval = Path.Combine(GetLiveChartsDirectory(), strLiveChartsSnapDataPNGFilename);
			return strRval;
		}
		//----------------------------------------------------------------------------
		public static string GetAutoSaveLiveChartSettingsFilename()
		{
			string strRval = Path.Combine(GetLiveChartsDirectory(), strAutoSaveLiveChartSettingsFilename);
			return strRval;
		}
		//----------------------------------------------------------------------------
		public static string GetAutoSaveScriptFilename()
		{
			// The script autosave sits directly in the Documents storage folder, not in
			// LiveCharts.
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), strAutoSaveScriptFilename);
			return strRval;
		}
		//----------------------------------------------------------------------------
		private static string GetAutoSaveFileName(DateTime? dt)
		{
			// With null, returns <storage>\AutoSave.xml. With a timestamp, returns
			// AutoSave_yyyyMMdd_HHmmss.xml in the same folder, at one-second resolution.
			string strRval = "";

			string strStorageLoc = GetDocumentsStorageDirectory();

			strRval = Path.Combine(strStorageLoc, strAutoSaveFilename);

			if (dt != null)
			{
				strRval = Path.Combine(strStorageLoc, Path.GetFileNameWithoutExtension(strRval));
				strRval = strRval + "_" + dt.Value.ToString("yyyyMMdd_HHmmss") + ".xml";
			}

			return strRval;
		}
		//----------------------------------------------------------------------------
		public static string GetDocumentsStorageDirectory()
		{
			// Personal is the user's Documents folder, and the result is
			// Documents\<company>\<product>, created if absent. Unlike the subfolder helpers, this
			// method doesn't catch a failure to create the folder, so the exception reaches its
			// callers, for example the catch blocks of the cluster load and save.
			string strRval = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			var strODRsubDir = Application.CompanyName;
			var strProductName = Application.ProductName;
			strRval = Path.Combine(strRval, strODRsubDir, strProductName);

			if (!Directory.Exists(strRval))
			{
				Directory.CreateDirectory(strRval);
			}

			return strRval;
		}
		//----------------------------------------------------------------------------
		static string GetLocalAppStorageDirectory()
		{
			// Same company\product layout, placed under LocalApplicationData instead of Documents.
			string strRval = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			var strODRsubDir = Application.CompanyName;
			var strProductName = Application.ProductName;
			strRval = Path.Combine(strRval, strODRsubDir, strProductName);

			if (!Directory.Exists(strRval))
			{
				Directory.CreateDirectory(strRval);
			}

			return strRval;
		}
		//============================================================================
		public static string GetSysLogsDirectory()
		{
			// Like the other subfolder helpers, logs a creation failure to the console and still
			// returns the path, so the error surfaces later, when a file in it is used.
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), @"SysLog");

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: GetSysLogsDirectory() => " + e);
				}
			}

			return strRval;
		}
		//============================================================================
		public static string GetLiveChartsDirectory()
		{
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), @"LiveCharts");

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch(Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: GetLiveChartsDirectory() => " + e);
				}
			}

			return strRval;
		}
		//============================================================================
		public static string GetTrendingLogsDirectory()
		{
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), @"Trending");

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: GetTrendingLogsDirectory() => " + e);
				}
			}

			return strRval;
		}
		//----------------------------------------------------------------------------
		static string GetTrendingLogSubdirectory(string SubDir)
		{
			// Returns Trending\<SubDir>. GetTrendingLogsDirectory creates the parent first, then
			// this method creates the subfolder on demand.
			string strRval = Path.Combine(GetTrendingLogsDirectory(), SubDir);

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: GetTrendingLogSubdirectory(" + SubDir + ") => " + e);
				}
			}

			return strRval;
		}
		//----------------------------------------------------------------------------
		public static string GetTrendingDirectory_Loadbanks()
		{
			return GetTrendingLogSubdirectory("Loadbanks");
		}
		//----------------------------------------------------------------------------
		public static string GetTrendingDirectory_Groups()
		{
			return GetTrendingLogSubdirectory("Groups");
		}
		//----------------------------------------------------------------------------
		public static string GetTrendingDirectory_Peripherals()
		{
			return GetTrendingLogSubdirectory("Peripherals");
		}
		//============================================================================
		public static string Get_CustomHTML_Directory()
		{
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), @"CustomHTML");

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: Get_UserHTML_Directory() => " + e);
				}
			}

			return strRval;
		}
		//============================================================================
		public static string Get_LBLogs_Directory()
		{
			string strRval = Path.Combine(GetDocumentsStorageDirectory(), @"Logs");

			if (!Directory.Exists(strRval))
			{
				try
				{
					Directory.CreateDirectory(strRval);
				}
				catch (Exception e)
				{
					Console.WriteLine(DateTime.Now.ToString() + " ::: Get_LBLogs_Directory() => " + e);
				}
			}

			return strRval;
		}
		//============================================================================
		private static void ReportException(string msg, Exception ee)
		{
			// Shows a modal box owned by Program.FormForIOwner. The exception's ToString adds its
			// type, message and stack trace to the caller's text.
			MessageBox.Show(Program.FormForIOwner, msg + "\r\n" + ee, "ReportException!");
		}
		//============================================================================
		public static void LocateUnit(IWin32Window owner, NorvoRo.Dialogs.MsgBox myMsgBox, LoadbankTCPThreadConnection lttc)
		{
			// Prompts only when the unit is connected, has a fully parsed model and a non-zero
			// locate time, and a dialog was supplied. The page request is queued only if the user
			// answers OK, and anything else leaves the unit untouched.
			var ret = ResultStatus.UnitDeleted;
			uint uiLocateSeconds = SettingsHandler.Connection.LocateTimeSeconds;

			// if (my selected lb is lb'ish
			if (lttc != null
				&& lttc.SocketConnected
				&& lttc.LastModel != null && lttc.LastModel.ValidParse == ValidParseEnum.Full
				&& uiLocateSeconds != 0 && myMsgBox != null)
			{
				string strInfoPopup = string.Format("\r\nUnit [{0}] will rapidly blink green light for {1} seconds.\r\n\r\nContinue?", lttc.LastModel.SerialNumber, uiLocateSeconds);
				var res = myMsgBox.ShowDialog(owner, strInfoPopup, "Locate Unit", true, false);

				// and answered yes
				if (res == DialogResult.OK)
				{
					ret = lttc.PageUnitQueued(uiLocateSeconds);
				}

			}


		}
		//============================================================================
	}
}
