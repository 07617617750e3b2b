/*
 * Runs a load-bank script one step row at a time. For each step it reads that step's per-group
 * targets from StepContents, subtracts each group's offsets, orders the group's loadbank
 * connections and collects pairings into one list. It then sends IO and power commands to every
 * connected unit in that list and holds the load for the step's duration. Monitor handlers in
 * CxStuff are set to Run before the first step, and they get field notes, waveform capture and
 * snapshots at each step start. Their capture is closed at each step stop. Cancellation ends the
 * loop early and is rethrown as OperationCanceledException; Cx_PerformScriptStop is public and is
 * called separately.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Velterex.SigmaAPI;
using static LoadBankUI.Nodes;
using static LoadBankUI.Nodes.Groups;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;

namespace LoadBankUI.Scripting
{
	public static class Runner
	{
		/// <summary>
		/// Static switch, shared by all runs, that decides whether each group's resulting power is
		/// sent to the local syslog.
		/// </summary>
		public static bool OkToSendGroupLoadMessages = true;

		/// <summary>
		/// Does nothing when arg is not a ScriptRunArguments.
		/// </summary>
		public static void ScriptRunner(object arg)
		{
			// Upper bound in milliseconds for waiting on the countdown of queued load commands in
			// each step.
			int handlewaitms = 5000;
			ScriptRunArguments sra = arg as ScriptRunArguments;

			if (sra != null)
			{
				try
				{
					Cx_PerformScriptStart(sra);

					// Starts at StepToStartRowIndex so a run can resume part way through the step
					// table.
					int i = sra.StepToStartRowIndex;

					for (; i < sra.StepList.Rows.Count; i++)
					{
						if (sra.ct.IsCancellationRequested)
						{
							break;
						}

						DataRow dr = sra.StepList.Rows[i];

						object[] oo = new object[]
						{
							dr
						};
						if (sra.ProgressEvent != null)
						{
							// Reports the current step row through the UI task scheduler so the
							// callback can touch UI state.
							new Task(sra.ProgressEvent, oo).Start(sra.UITS);
						}

						int tmpStepID = (int)dr["StepID"];
						string tmpStepName = dr?["Step"]?.ToString() ?? "";
						uint tmpOperationTime = (uint)dr["Duration"];
						double tmpKW = (double)dr["StepKW"];
						double tmpKVAR = (double)dr["StepKVAR"];

						// Step totals are in kW and kVAR; the triangle wants W and VAR, so 12.5 kW
						// becomes 12500 W.
						PowerTriangle ptLastScriptTri = PowerTriangle.CreateFakeTriangleFromNaNVolts(tmpKW * 1000, tmpKVAR * 1000);

						DataRow[] rowsStepContent =
							sra.StepContents.Select("StepID=" + tmpStepID.ToString());

						List<Groups.LBPairing> finalLBPairingList = new List<Groups.LBPairing>();

						foreach (DataRow r in rowsStepContent)
						{
							string gpName = r["GroupName"]?.ToString() ?? "";
							double kW = (double)r["KW"];
							double kVAR = (double)r["KVAR"];

							var go = Nodes.Groups.GetGroupInfo(gpName);
							// Offsets are clamped at zero: 50 kW with a 10 kW offset asks for 40,
							// with a 60 kW offset asks for 0.
							kW = Math.Max(0, kW - go.OffsetKW);
							kVAR = Math.Max(0, kVAR - go.OffsetKVAR);

							LoadSharingAlgorithm tmpLSA = sra.LSA;

							var gpList = Poller.GetGroupConnections(gpName);
							var loadbankOrdering = new MyLoadbankOrdering(tmpLSA, go);
							gpList.Sort(loadbankOrdering);

							GroupCollectionOptions collectOptions =
								new GroupCollectionOptions(tmpLSA, kW, kVAR)
								{
									OkToSkipUnitsThatLack_RM_FANS_NoAlarms
										= true
								};
							// The same list is passed for every group, so pairings from all groups
							// of the step pile up in it before any command is sent.
							var CGLC = Nodes.Groups.CollectThingsForGroupLoadCondensed(finalLBPairingList, go, gpList, collectOptions);

							if (OkToSendGroupLoadMessages)
							{
								Syslog_SendSwitchResults(tmpStepName, gpName, CGLC.Making);
							}
						}

						// Runs after the pairings are collected and before load commands go out.
						Cx_PerformStepStart(sra, dr, rowsStepContent);

						CountdownEvent loadSyncrEvents =
							new CountdownEvent(0);

						// AddCount throws on a CountdownEvent whose count is already zero, so the
						// runner holds one count of its own until all commands are queued.
						loadSyncrEvents.Reset(1);

						foreach (Groups.LBPairing pair in finalLBPairingList)
						{
							if (pair != null && pair.con != null)
							{
								if (pair.con.SocketConnected)
								{
									LoadbankTCPThreadConnection ltcp = pair.con as LoadbankTCPThreadConnection;
									if (ltcp != null)
									{
										bool UseSetPowerWithSetIO = ltcp.LastModel.UseSetPowerWithSetIO;

										uint tmpUseIO = pair.SwitchIO;

										uint MULTIBANKREGISTERDELAY_SwitchDelay =
											SettingsHandler.Delays.IO_Switches;

										// Models that set power along with IO get no IO delay; the
										// switch delay moves to SetLoadPower instead.
										uint ioDelayMS =
											UseSetPowerWithSetIO ? 0 : MULTIBANKREGISTERDELAY_SwitchDelay;

										// One count for each command that is handed the event, two
										// when SetLoadPower is also called.
										loadSyncrEvents.AddCount(); // 1

										ResultStatus rs =
											ltcp.SetIOState(tmpUseIO, ioDelayMS, loadSyncrEvents);

										if (UseSetPowerWithSetIO)
										{
											loadSyncrEvents.AddCount(); // x2

											ltcp.SetLoadPower(pair.cmdWatts, pair.cmdVARs, MULTIBANKREGISTERDELAY_SwitchDelay, loadSyncrEvents);
										}
									}

									SigmaTCPThreadConnection sigmaTCPThreadConnection =
										pair.con as SigmaTCPThreadConnection;

									if (sigmaTCPThreadConnection != null)
									{
										PowerTriangle ptSigmaOperatingCapacity =
											sigmaTCPThreadConnection.ProduceOperatingCapacity();

										double suppliedVoltsForDerate = ptSigmaOperatingCapacity.SystemVolts;

										GroupObject scriptingGroup = pair.theGo;
										if (scriptingGroup.isRealGroup)
										{
											// A real group's rated voltage replaces the Sigma
											// unit's own system volts as the base for the derate.
											suppliedVoltsForDerate =
												scriptingGroup.RatedVoltage;
										}

										// Reactive power is built from its magnitude and then
										// derated to the Sigma unit's system volts.
										PowerTriangle DerateAdjustment
											= PowerTriangle.CreateFromWAndVAR(suppliedVoltsForDerate, ptSigmaOperatingCapacity.Frequency, pair.ToMakeKW * 1000, Math.Abs(pair.ToMakeKVAR) * 1000).DerateValues(ptSigmaOperatingCapacity.SystemVolts);

										double sigmaKVAR = DerateAdjustment.KVAR;
										double tmpCAP = 0;
										// Negative kVAR is passed as the third argument: for -20
										// kVAR, reactive is sent as 0 and the derated 20 kVAR goes
										// in tmpCAP.
										if (pair.ToMakeKVAR < 0)
										{
											sigmaKVAR = 0;
											tmpCAP = DerateAdjustment.KVAR;
										}

										sigmaTCPThreadConnection.TriggerSetLoad(DerateAdjustment.KW, sigmaKVAR, tmpCAP);
									}

									// Pauses between connected units; cancellation wakes the wait
									// early.
									sra.ct.WaitHandle.WaitOne((int)SettingsHandler.Delays.Iteration_Switches);
								}
							}
						}

						// Published after all commands are sent, whether or not they finish.
						Program.ptLastScriptStep = ptLastScriptTri;

						// Releases the runner's own count so the wait can reach zero once every
						// queued command has signalled.
						loadSyncrEvents.Signal();

						bool loadChangeWorked = loadSyncrEvents.Wait(handlewaitms);

						finalLBPairingList.Clear();


						Console.WriteLine(DateTime.Now.ToString() + " ::: StepID: {0} Sleeping for {1}s", tmpStepID, tmpOperationTime);

						// Duration is in seconds: 90 becomes a 90000 ms wait that cancellation
						// cuts short, and step stop still runs for that step.
						sra.ct.WaitHandle.WaitOne((int) (1000*tmpOperationTime));

						Cx_PerformStepStop(sra, dr);
					}

					// A cancelled run reports "Cancelled" through the UI scheduler and then leaves
					// by throwing.
					if (sra.ct.IsCancellationRequested)
					{
						if (sra.ProgressEvent != null)
						{
							new Task(sra.ProgressEvent, "Cancelled").Start(sra.UITS);
						}
						sra.ct.ThrowIfCancellationRequested();
					}
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Writes one local syslog line giving step, group, tap voltage text and resulting power
		/// triangle.
		/// </summary>
		static void Syslog_SendSwitchResults(string strStepName, string strGroupName, PowerTriangle ptResultingPower)
		{
			string prettyVolts = UNITS.TapToString(ptResultingPower.SystemVolts, ptResultingPower.Frequency);
			string prettyResultingPowerTriangle = UNITS.PowerTriangleToString(ptResultingPower);

			SysLogger.SendLocal(string.Format("STEP [{0}] GROUP [{1}] => Set to [{2}]\t[{3}]",
				strStepName, strGroupName, prettyVolts, prettyResultingPowerTriangle));
		}

		/// <summary>
		/// Sets every monitor row's handler to Run logging before the first step and drops field
		/// notes left from earlier runs.
		/// </summary>
		static void Cx_PerformScriptStart(ScriptRunArguments sra)
		{
			DataRow[] drsCXs = sra.CxStuff.Select();
			foreach (DataRow dr in drsCXs)
			{
				CxHandler _cx = dr["Obj"] as CxHandler;
				if (_cx != null)
				{
					_cx.SetLoggingState(NorvoRo.Loadbank.Extracted.MonitorSampleState.Run);

					if (sra.Cx_IsDoingFieldNotes)
					{
						// clear any backlogged entries from before
						_cx._Added_FieldNotes.Clear();
					}
				}
			}
			Thread.Sleep(1);
		}

		/// <summary>
		/// Writes field notes that failed during the run, only to connected handlers, and traces a
		/// failed write.
		/// </summary>
		public static void Cx_PerformScriptStop(ScriptRunArguments sra, /* unused for now */ Task t)
		{
			DataRow[] drsCXs = sra.CxStuff.Select();
			foreach (DataRow dr in drsCXs)
			{
				CxHandler _cx = dr["Obj"] as CxHandler;
				if (_cx != null)
				{
					if (_cx.SocketConnected)
					{
						if (sra.Cx_IsDoingFieldNotes)
						{
							List<FieldNoteCommandType> drsFieldNotes = _cx._Added_FieldNotes;

							if (drsFieldNotes.Count > 0)
							{
								int logMessageFlags = 1;
								bool bWroteFieldNotes = _cx.WriteNewFieldNotes(_cx._Added_FieldNotes);
								if (!bWroteFieldNotes)
								{
									Trace.WriteLine(_cx.TheIPAddress + " WriteNewFieldNotes()=" + bWroteFieldNotes);
								}
							}
						}
					}
				}
			}
		}

		static void Cx_PerformStepStart(ScriptRunArguments sra, DataRow drStep, DataRow[] drsStepContents)
		{
			DataRow[] drsCXs = sra.CxStuff.Select();

			uint operationTimeSeconds = (uint)drStep["Duration"];
			double stepWantKW = (double)drStep["StepKW"];

			string stepName = drStep["Step"]?.ToString() ?? "";

			// Gives text such as "[Warm] => 100KW for 60s [G1 => 50KW] [G2 => 50KW]", used for
			// field notes and snapshot labels.
			string fnStepName = string.Format("[{0}] => {1}KW for {2}s", stepName, stepWantKW, operationTimeSeconds);

			foreach (DataRow dr in drsStepContents)
			{
				string groupName = dr["GroupName"]?.ToString() ?? "";
				double groupWantKW = (double)dr["KW"];

				fnStepName += string.Format(" [{0} => {1}KW]", groupName, groupWantKW);
			}

			foreach (DataRow dr in drsCXs)
			{
				CxHandler _cx = dr["Obj"] as CxHandler;
				if (_cx != null)
				{
					int swellFlags = 1;

					// A 30 s step gives 1800, then 1799; a 200 s step gives 11999 and is capped at
					// 7200.
					int waveformDuration = (int)(60 * operationTimeSeconds);
					{
						waveformDuration--;
						if (waveformDuration > (2 * 60) * 60)
							waveformDuration = (2 * 60) * 60; // two hours if it's getting waveforms
					}

					int eventid = -1;
					// Falls back to the local clock; replaced by the waveform result's timestamp
					// or by the device's second returned time.
					uint timestamp = ByteManip.ConvertFromNET(DateTime.Now)[0];

					if (sra.Cx_IsDoingWaveformCapture)
					{
						WaveformResultType wvResult;

						wvResult = _cx.SetSwellState(swellFlags, waveformDuration);

						eventid = (int)wvResult.EventID;
						timestamp = wvResult.TimeStamp;
					}
					else
					{
						DateTime[] tmpDTs =
							_cx.GetDateTime();

						timestamp = ByteManip.ConvertFromNET(tmpDTs[1])[0];
					}

					if (sra.Cx_IsDoingFieldNotes)
					{
						FieldNoteCommandType fnct =
							new FieldNoteCommandType(timestamp, eventid, fnStepName);
						// A failed write is kept in _Added_FieldNotes so Cx_PerformScriptStop can
						// retry it.
						bool bRes = _cx.WriteFieldNote(fnct);
						if (!bRes)
						{
							_cx._Added_FieldNotes.Add(fnct);
						}
					}

					// Steady State snapshots are progammed into the unit.  If anything
					// goes down at an unexpected time, the snapshots will still be logged
					if (sra.Cx_IsDoingSteadyStateSnapshot)
					{
						// fire off request to take a snapshot 2/4th's of the way
						// through the load step.
						uint ms_until_snapshot =
							((operationTimeSeconds * 1000)/2);

						bool bRes =
							_cx.TriggerAFutureSnapshot(
								new TimeSpan(0, 0, 0, 0, (int)ms_until_snapshot),
								"STEADY: " + fnStepName);

						Console.WriteLine(DateTime.Now.ToString() + " ::: TriggerAFutureSnapshot()=" + bRes);
					}
				}
			}
		}

		/// <summary>
		/// Closes the swell capture started in Cx_PerformStepStart by sending zero flags and zero
		/// duration.
		/// </summary>
		static void Cx_PerformStepStop(ScriptRunArguments sra, DataRow drStep)
		{
			DataRow[] drsCXs = sra.CxStuff.Select();
			foreach (DataRow dr in drsCXs)
			{
				CxHandler _cx = dr["Obj"] as CxHandler;
				if (_cx != null)
				{
					if (sra.Cx_IsDoingWaveformCapture)
					{
						WaveformResultType wvResult = _cx.SetSwellState(0, 0);
					}
				}
			}
		}
	}
}
