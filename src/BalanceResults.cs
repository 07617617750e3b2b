/*
 * Runs a three-phase balance test on a load bank on a background task and reports progress and
 * results as text. PerformTest caches the argument, builds the step list from the bank's last
 * hardware configuration, and starts PerformInThread. That method turns loads off, calls the
 * subclass hooks PreTestAction, PerformTestStep for each step with retries, and PostTestAction,
 * and raises ProgressNotification lines as it goes. A continuation raises TestTaskComplete when it
 * ends. ResultsToString and AllPassed then read the per-step pass flags held in TheSteps, and
 * SegmentResistance turns one payload's line voltages and currents into resistances.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;

namespace LoadBankUI
{
	public class ThreePhaseTestArgument
	{
		/// <summary>
		/// Not read anywhere in this document; ExtraTimesToJiggleLoadSteps defaults to zero, not to
		/// this value.
		/// </summary>
		public const uint DefaultExtraJiggles = 3;

		/// <summary>
		/// Bit masks passed to GetSwitchResistances as BitMaskInclusion480 and BitMaskInclusion240
		/// to choose which switch steps the test runs.
		/// </summary>
		public uint Pattern480 = 0;
		public uint Pattern240 = 0;
		public bool HaltOnFailure = false;
		public bool HaltOnBaselineBusLoad = false;
		public double OhmsForTestLeads = 0;
		public uint ExtraTimesToJiggleLoadSteps = 0;
		/// <summary>
		/// Extra attempts after a failed load step: a step runs at most NumberOfRetries + 1 times
		/// before the loop moves on.
		/// </summary>
		public uint NumberOfRetries = 0;
		public uint RelaxStepSettleTime = 0;
		public uint LoadStepSettleTime = 0;

		/// <summary>
		/// Stay NaN unless set by other code; ResultsToString prints them for no-load steps when
		/// HaltOnBaselineBusLoad is set.
		/// </summary>
		public double baselineAB = double.NaN;
		public double baselineBC = double.NaN;
		public double baselineCA = double.NaN;

		public ThreePhaseTestArgument()
		{
		}

		/// <summary>
		/// Only the two patterns and the retry count are stored; the other flags keep their field
		/// defaults.
		/// </summary>
		public ThreePhaseTestArgument(uint P480, uint P240, bool All480, bool All240, bool HaltOnFailures, uint NumberOfRetries)
		{
			Pattern480 = P480;
			Pattern240 = P240;

			this.NumberOfRetries = NumberOfRetries;
		}
	}

	public class TestStepResult
	{
		public TestStepResult()
		{
		}

		/// <summary>
		/// False for an empty array, otherwise true only if every entry is true; the default four
		/// entries are all false.
		/// </summary>
		public bool EverybodyPassed
		{
			get
			{
				bool bRet = (Results.Length > 0);

				foreach (bool b in Results)
				{
					bRet &= b;
				}

				return bRet;
			}
		}

		public bool[] Results =
			new bool[4];
	}



	public abstract class ThreePhaseTest
	{
		public const int Default_RelaxStepWaitMS = 5000;
		public const int Default_RegularStepWaitMS = 5000;
		public const int Default_MinWaitMS = 1000;
		public const int Default_MaxWaitMS = 120000;


		protected abstract string TheTestName { get; }
		protected abstract string ExtraHeaderLines { get; }

		public LoadbankTCPThreadConnection ltcLB = null;

		/// <summary>
		/// Milliseconds; printed in the report header through UITheme.TimeSpanToString.
		/// </summary>
		public int RelaxStepWaitMS = Default_RelaxStepWaitMS;
		public int RegularStepWaitMS = Default_RegularStepWaitMS;

		/// <summary>
		/// Tolerances are decimal fractions that the header multiplies by 100, so 0.05 prints as
		/// "5%"; the resistance and watt ones go to ToResultsString.
		/// </summary>
		public double Allowed_Resistance_ErrorPerDec = 0;
		public double Allowed_Resistance_Unit_Error = 0;
		public double Allowed_Watt_ErrorPercentDecimal = 0;
		public double Allowed_Watt_Unit_Error = 0;

		public DateTime dtTestStart = DateTime.Now;

		//This is so we can use PassedInArg elsewhere, and cache the switches as we load them
		protected ThreePhaseTestArgument PassedInArg = null;

		/// <summary>
		/// Empty until PerformTest fills it; AllPassed and ResultsToString read the pass flags
		/// stored on these objects.
		/// </summary>
		protected LoadbankSwitchResistance[] TheSteps =
			new LoadbankSwitchResistance[0];

		protected abstract bool bTestIsOkToGo { get; }

		public ThreePhaseTest(LoadbankTCPThreadConnection theLB)
		{
			ltcLB = theLB;
		}



		//This performs a single test step
		protected abstract TestStepResult PerformTestStep(LoadbankSwitchResistance thestep, System.Threading.CancellationToken areCancel);
		protected abstract void PreTestAction(System.Threading.CancellationToken areCancel);
		protected abstract void PostTestAction();


		/// <summary>
		/// Returns true when the task was started, not when the test passed; false if bTestIsOkToGo
		/// is false or arg is null.
		/// </summary>
		public bool PerformTest(ThreePhaseTestArgument arg, System.Threading.CancellationToken areCancel)
		{
			bool bRet = false;

			if (bTestIsOkToGo)
			{
				if (arg != null)
				{
					//Cache this
					PassedInArg = arg;

					// Replaces TheSteps on every run, so results from an earlier run are dropped.
					TheSteps = ltcLB.LastHardwareConfig.GetSwitchResistances(IgnoreBadParse: true, BitMaskInclusion480: arg.Pattern480, BitMaskInclusion240: arg.Pattern240, SwapCA_BC: false, SwapCA_BC_2W: false);

					//Create a task to run it with the passed in cancellation token:
					TaskCreationOptions taskCreationOptions = TaskCreationOptions.LongRunning;
					// The token is passed both as the task's state, which PerformInThread unboxes,
					// and as the task's cancellation token.
					Task theTask = new Task(
						(state) =>
						{
							PerformInThread(state);
						},
						areCancel, areCancel, taskCreationOptions);
					// TaskScheduler.FromCurrentSynchronizationContext throws when the calling
					// thread has no synchronization context, so call PerformTest from the UI
					// thread; the continuation then runs there whatever way the task ends.
					theTask.ContinueWith(FinishedTask, TaskScheduler.FromCurrentSynchronizationContext());
					theTask.Start();

					bRet = true;
				}
			}

			return bRet;
		}


		public event EventHandler<StringEventArgs> ProgressNotification;


		/// <summary>
		/// Every progress line goes through EventSync with Program.UIContext rather than invoking
		/// ProgressNotification on the worker thread.
		/// </summary>
		protected void _UpdateText(string str)
		{
			EventSync.SyncEvent<StringEventArgs>(Program.UIContext, ProgressNotification, this, new StringEventArgs(str));
		}

		public event EventHandler<EventArgs> TestTaskComplete;

		private void FinishedTask(Task T)
		{
			EventSync.SyncEvent<EventArgs>(Program.UIContext, TestTaskComplete, this, new EventArgs());
		}

		/// <summary>
		/// The loop index only advances when bMoveOn is set, so a failed load step is run again in
		/// place until it passes or its retries are used up.
		/// </summary>
		private void PerformInThread(object arg)
		{
			bool bRet = false;
			CancellationToken areCancel = (CancellationToken)arg;

			// Checked again on the worker thread because the condition may change after
			// PerformTest started the task.
			if (bTestIsOkToGo)
			{
				dtTestStart = DateTime.Now;
				string extraInfoPerformTest = ExtraHeaderLines;

				//Print time + test parameters
				System.Text.StringBuilder sb = new System.Text.StringBuilder("");
				sb.AppendFormat("{0} Test for [{1}]", TheTestName, ID_Loadbank).AppendLine();
				sb.AppendFormat("Test Date: {0}", dtTestStart.ToString()).AppendLine();
				sb.AppendFormat("Resistance Balance Error Allowed: {0}%", Allowed_Resistance_ErrorPerDec * 100).AppendLine();
				sb.AppendFormat("Total Watt Error Allowed: {0}%", Allowed_Watt_ErrorPercentDecimal * 100).AppendLine();
				sb.AppendFormat("No loads Wait: {0}", UITheme.TimeSpanToString(TimeSpan.FromMilliseconds(RelaxStepWaitMS), false)).AppendLine();
				sb.AppendFormat("Loads Wait: {0}", UITheme.TimeSpanToString(TimeSpan.FromMilliseconds(RegularStepWaitMS), false)).AppendLine();
				if (String.IsNullOrEmpty(extraInfoPerformTest) == false)
				{
					sb.AppendLine(extraInfoPerformTest);
				}
				_UpdateText(sb.ToString());

				//Before we call the inidividual callbacks, set up totals/failure counts
				int TotalCountTests = 0;
				int PassedCountTests = 0;
				int FailedCountTests = 0;
				System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
				sw.Start();

				// Starts from a known state with loads off, which waits the default 3300 ms before
				// any step runs.
				SendBasicLoadOff(ltcLB, areCancel);

				PreTestAction(areCancel);

				_UpdateText("   [Position] => [Measured]  ~= [Expected] => [Grade]\r\n");

				int currentRetryCount = 0;

				//Now call the callbacks
				for (int i = 0; (i < TheSteps.Length) && (areCancel.IsCancellationRequested == false); )
				{
					bool bMoveOn = false;
					LoadbankSwitchResistance thestep = TheSteps[i];

					//Perform the test
					TestStepResult results = PerformTestStep(thestep, areCancel);
					// Counts attempts, not retries: with NumberOfRetries = 2, failures at counts 1
					// and 2 retry, and the failure at count 3 moves on.
					currentRetryCount++;

					if (areCancel.IsCancellationRequested)
					{
						break;
					}

					// No-load steps never retry; their results are added to the totals only when
					// HaltOnBaselineBusLoad is set.
					if (thestep.isNoLoadRelaxStep)
					{
						//Ok, this type of step is the QUICK step - a step that shouldn't fail. 
						//Also - this type passes no matter what.
						bMoveOn = true;

						//If we are halting on failure, there are tests that we want the bus to NEVER fail
						if (PassedInArg.HaltOnBaselineBusLoad)
						{
							if (results.EverybodyPassed == false)
							{
								_UpdateText("***Failure on bus, Halting...\r\n");
								bMoveOn = true;
								// Setting i past the end ends the for loop; the i++ below does not
								// matter once it is past the end.
								i = TheSteps.Length;
							}

							if (bMoveOn)
							{
								TotalCountTests += results.Results.Length;
								foreach (bool b in results.Results)
								{
									if (b)
										PassedCountTests++;
									else
										FailedCountTests++;
								}
							}
						}
					}
					else
					{
						if (results.EverybodyPassed == true)
						{
							bMoveOn = true;
						}
						else
						{
							// Once retries are used up the step is counted with its failures
							// either way; HaltOnFailure only chooses whether the remaining steps
							// run.
							if (currentRetryCount > PassedInArg.NumberOfRetries)
							{
								//We are retrying to configure, but we've passed our number of allowed retries
								if (PassedInArg.HaltOnFailure)
								{
									_UpdateText("***Failure, Halting...\r\n");
									bMoveOn = true;
									i = TheSteps.Length;
								}
								else
								{
									bMoveOn = true;
								}
							}
							else
							{
								//Retry it
								_UpdateText(String.Format("***Retrying {0} of {1}\r\n", currentRetryCount, PassedInArg.NumberOfRetries));

								//Turn off loads
								SendBasicLoadOff(ltcLB, areCancel, 700);  //wait a bit before retrying the current test

								// The load-off wait ends early on cancellation, so this check
								// stops the loop before another attempt is made.
								if (areCancel.IsCancellationRequested)
									break;
							}
						}
						if (bMoveOn)
						{
							TotalCountTests += results.Results.Length;
							foreach (bool b in results.Results)
							{
								if (b)
									PassedCountTests++;
								else
									FailedCountTests++;
							}
						}
					}

					if (bMoveOn)
					{
						i++;
						currentRetryCount = 0;
					}
				}

				//Do anything you need to do for post test
				PostTestAction();

				sw.Stop();

				_UpdateText(String.Format("Total: {0}, Passed: {1}, Failed: {2}\r\n", TotalCountTests, PassedCountTests, FailedCountTests));
				_UpdateText(String.Format("Test took: {0} \r\n\r\n", sw.Elapsed));

				// The test is over here whether it was cancelled or finished.
				bRet = (areCancel.IsCancellationRequested == false);
			}
		}

		/// <summary>
		/// Reads the PassedAB, PassedBC, PassedCA and Passed_W flags held on the steps, so the
		/// results must already be set, for example by running ResultsToString; false when no load
		/// steps exist.
		/// </summary>
		public bool AllPassed()
		{
			bool bRet = false;

			int TotalCountTests = 0;
			int PassedCountTests = 0;
			int FailedCountTests = 0;

			foreach (var thestep in TheSteps)
			{
				if (thestep.isNoLoadRelaxStep == false)
				{
					bool[] testResults = { thestep.PassedAB, thestep.PassedBC, thestep.PassedCA, thestep.Passed_W };

					TotalCountTests += testResults.Length;
					foreach (bool b in testResults)
					{
						if (b)
							PassedCountTests++;
						else
							FailedCountTests++;
					}
				}
			}

			//Now - let's set the pass/fail bool
			if (TotalCountTests > 0)
			{
				bRet = (PassedCountTests == TotalCountTests);
			}


			return bRet;
		}

		/// <summary>
		/// PassedInArg must be set by PerformTest first, because no-load steps read it here.
		/// </summary>
		public string ResultsToString()
		{
			System.Text.StringBuilder sbFinalResults = new System.Text.StringBuilder("");
			sbFinalResults.AppendFormat("{0} Test for [{1}]", TheTestName, ID_Loadbank).AppendLine();
			sbFinalResults.AppendFormat("Test Date: {0}", dtTestStart.ToString()).AppendLine();
			sbFinalResults.AppendFormat("Ohm Balance Error Allowed: {0}%", Allowed_Resistance_ErrorPerDec * 100).AppendLine();
			sbFinalResults.AppendFormat("Total Watt Error Allowed: {0}%", Allowed_Watt_ErrorPercentDecimal * 100).AppendLine();
			sbFinalResults.AppendFormat("No loads Wait: {0}", UITheme.TimeSpanToString(TimeSpan.FromMilliseconds(RelaxStepWaitMS), false)).AppendLine();
			sbFinalResults.AppendFormat("Loads Wait: {0}", UITheme.TimeSpanToString(TimeSpan.FromMilliseconds(RegularStepWaitMS), false)).AppendLine();
			sbFinalResults.AppendLine(ExtraHeaderLines);
			sbFinalResults.AppendLine("   [Position] => [Measured]  ~= [Expected] => [Grade]");

			//Before we call the inidividual callbacks, set up totals/failure counts
			int TotalCountTests = 0;
			int PassedCountTests = 0;
			int FailedCountTests = 0;
			List<bool> AllResults = new List<bool>();

			foreach (LoadbankSwitchResistance thestep in TheSteps)
			{
				if (thestep.isNoLoadRelaxStep == false)
				{
					double resistancePerPhase =
						(230400 / thestep.MeasuredAB.R_In_Delta);

					if (thestep.isNoLoadRelaxStep == false)
					{
						sbFinalResults.AppendFormat("[{0}] {1}", thestep.WhichSwitch, PowerTriangle_ToStepInfoString(thestep.ptExpected)).AppendLine();
						if (thestep.lpdOptionalFeedback != null)
						{
							if (thestep.lpdOptionalFeedback.ValidParse == ValidParseEnum.Valid)
							{
								sbFinalResults.AppendFormat("[Feedback] {1}", thestep.WhichSwitch, PowerTriangle_ToStepInfoString(thestep.lpdOptionalFeedback.ToPowerTriangle())).AppendLine();
							}
						}
					}
					// Writes the measured lines and sets the step's pass flags, which the four Add
					// calls below then read.
					thestep.ToResultsString(sbFinalResults, Allowed_Resistance_ErrorPerDec, Allowed_Watt_ErrorPercentDecimal);

					//This test will condense, but we need the Passed_ vars set from this function - since they are set upon generating results strings as above
					AllResults.Add(thestep.PassedAB);
					AllResults.Add(thestep.PassedBC);
					AllResults.Add(thestep.PassedCA);
					AllResults.Add(thestep.Passed_W);
				}
				else
				{
					// For a no-load step only the baseline line-to-line values are reported, and
					// only when HaltOnBaselineBusLoad is set.
					if (PassedInArg.HaltOnBaselineBusLoad)
					{
						sbFinalResults.AppendFormat("\t =>AB = {0:0.0000}, BC = {1:0.0000}, CA = {2:0.0000}\r\n",
							PassedInArg.baselineAB,
							PassedInArg.baselineBC,
							PassedInArg.baselineCA);

						AllResults.Add(Double.IsNaN(PassedInArg.baselineAB));
						AllResults.Add(Double.IsNaN(PassedInArg.baselineBC));
						AllResults.Add(Double.IsNaN(PassedInArg.baselineCA));
					}
				}
			}

			TotalCountTests += AllResults.Count;
			foreach (bool b in AllResults)
			{
				if (b)
					PassedCountTests++;
				else
					FailedCountTests++;
			}

			sbFinalResults.AppendFormat("Total: {0}, Passed: {1}, Failed: {2}", TotalCountTests, PassedCountTests, FailedCountTests).AppendLine();

			return sbFinalResults.ToString();
		}

		/// <summary>
		/// The short sleep and DoEvents run only for models whose UseSetPowerWithSetIO flag is set;
		/// the status is whatever SetIOState returned.
		/// </summary>
		protected static ResultStatus SetIOFor3P(LoadbankTCPThreadConnection ltc, uint IOToSend)
		{
			ResultStatus status = ResultStatus.InvalidOperation;

			bool bNeedExtraSendOnIOState = ltc.LastModel.UseSetPowerWithSetIO;

			status = ltc.SetIOState(IOToSend);

			if (bNeedExtraSendOnIOState)
			{
				System.Threading.Thread.Sleep(10);
				Application.DoEvents();
			}

			return status;
		}


		/// <summary>
		/// The command starts from zero, so every IO bit is cleared except CallFor3PhaseTest and
		/// Control3Phase, which are set, and OutputDisconnected, which keeps its last reported
		/// state.
		/// </summary>
		private static void SendBasicLoadOff(LoadbankTCPThreadConnection ltcLB, System.Threading.CancellationToken areCancel, int LongerWaitMS = 3000)
		{
			bool bOutput = ltcLB.LastPayload.IO.IsSet(SoftIOBitMask.CallFor3PhaseTest);
			bool b3PhaseConfigBit = ltcLB.LastPayload.IO.IsSet(SoftIOBitMask.Control3Phase);
			bool bOutputConfigBit = ltcLB.LastPayload.IO.IsSet(SoftIOBitMask.OutputDisconnected);

			uint IOToSend = 0;
			IOToSend = IOToSend.SetBitState(SoftIOBitMask.CallFor3PhaseTest | SoftIOBitMask.Control3Phase, true);
			IOToSend = IOToSend.SetBitState(SoftIOBitMask.OutputDisconnected, bOutputConfigBit);

			SetIOFor3P(ltcLB, IOToSend);

			//There's 2 reasons for this wait
			//1 - It's a middle step, may need extra time to settle from one step to the next
			//2 - It's turning off the load, so may need extra time to settle out voltage
			areCancel.WaitHandle.WaitOne(300);

			//Do this after we toggle IO - might short our time to read it
			if (LongerWaitMS > 0)
				areCancel.WaitHandle.WaitOne(LongerWaitMS);
		}

		public string ID_Loadbank
		{
			get
			{
				// Gives "(No Device)" when there is no connection, otherwise the serial number and
				// the MAC with colons.
				return LoadBankIDString(ltcLB);
			}
		}

		public bool LoadbankOK
		{
			get
			{
				return LBGood(ltcLB);
			}
		}

		/// <summary>
		/// True only for a connection that exists and reports its socket as connected.
		/// </summary>
		protected static bool LBGood(LoadbankTCPThreadConnection ltc)
		{
			return ((ltc != null) && ltc.SocketConnected);
		}

		/// <summary>
		/// Any position other than the four listed gives "Unknown".
		/// </summary>
		public static string GetTestPositionName(ThreePhaseTestPosition ctp)
		{
			string strRet = "Unknown";

			if (ctp == ThreePhaseTestPosition.PositionOff)
			{
				strRet = "OFF";
			}
			else if (ctp == ThreePhaseTestPosition.PositionAB)
			{
				strRet = "A-B";
			}
			else if (ctp == ThreePhaseTestPosition.PositionBC)
			{
				strRet = "B-C";
			}
			else if (ctp == ThreePhaseTestPosition.PositionCA)
			{
				strRet = "C-A";
			}

			return strRet;
		}

		public static string LoadBankIDString(LoadbankTCPThreadConnection ltc)
		{
			string strRet = "(No Device)";

			if (ltc != null)
			{
				strRet = String.Format("{0}   ({1})", ltc.LastModel.SerialNumber, ltc.LastModel.MACColons);
			}

			return strRet;
		}

		/// <summary>
		/// Builds one line of the form "volts@frequency =&gt; watts w/ ohms" using the SI unit
		/// helper.
		/// </summary>
		protected static string PowerTriangle_ToStepInfoString(PowerTriangle pt)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("");

			sb.AppendFormat("{0}@{1}",
				UNITS.DoubleToSIUnit(pt.SystemVolts, 0, "V"),
				UNITS.DoubleToSIUnit(pt.Frequency, 0, "Hz"));
			sb.Append(" => ");
			sb.AppendFormat("{0} w/ {1}",
				UNITS.DoubleToSIUnit(pt.W, 0, "W", 2, true),
				UNITS.DoubleToSIUnit(pt.RForPP, 0, "Ohm", 2, true));
			return sb.ToString();
		}

		public class SegmentResistance
		{
			public SegmentResistance()
			{
			}

			/// <summary>
			/// Computes the results at once, so the fields are ready after construction.
			/// </summary>
			public SegmentResistance(LoadbankPayloadData lpd, LoadbankPayloadData lpdNoLoads)
			{
				this.lpd = lpd;
				this.lpdNoLoads = lpdNoLoads;
				Update();
			}

			public LoadbankPayloadData lpd;
			public LoadbankPayloadData lpdNoLoads;

			/// <summary>
			/// NaN here makes isTestFailed true whenever Update cannot compute, for example when
			/// lpd is null or did not parse as Valid.
			/// </summary>
			public void ClearResults()
			{
				L1Res = L2Res = L3Res = double.NaN;

				R1 = R2 = R3 = double.NaN;
				Z = R4 = R5 = R6 = double.NaN;

				iA = iB = iC = double.NaN;

				Results = "";
			}

			/// <summary>
			/// Subtracting the no-load currents leaves only the current drawn by the switched
			/// loads; this is skipped when that baseline is missing or invalid.
			/// </summary>
			public void Update()
			{
				ClearResults();

				if (lpd != null)
				{
					if (lpd.ValidParse == ValidParseEnum.Valid)
					{
						double SqrtOf3 = Math.Sqrt(3);

						iA = lpd.CurrentA;
						iB = lpd.CurrentB;
						iC = lpd.CurrentC;

						if (lpdNoLoads != null)
						{
							if (lpdNoLoads.ValidParse == ValidParseEnum.Valid)
							{
								iA -= lpdNoLoads.CurrentA;
								iB -= lpdNoLoads.CurrentB;
								iC -= lpdNoLoads.CurrentC;
							}
						}

						// Line-to-line voltage divided by the square root of 3 gives the
						// line-to-neutral voltage, which assumes balanced supply voltages.
						double voltsA = lpd.VoltsAB / SqrtOf3;
						double voltsB = lpd.VoltsBC / SqrtOf3;
						double voltsC = lpd.VoltsCA / SqrtOf3;

						// Example: 480 V and 10 A of load current on each line give 480 / 1.732 =
						// 277.1 V and 277.1 / 10 = 27.71 ohms per wye leg.
						R4 = (voltsA / iA);
						R5 = (voltsB / iB);
						R6 = (voltsC / iC);

						// Wye-to-delta step: the sum of pair products divided by one wye leg; with
						// three 27.71-ohm legs that is 2303.7 / 27.71 = 83.14 ohms per delta leg.
						double R456 = R4 * R5 + R5 * R6 + R6 * R4;

						R1 = R456 / R4;
						R2 = R456 / R5;
						R3 = R456 / R6;

						// Each terminal-pair resistance is one delta leg in parallel with the
						// other two in series: 83.14 × 166.28 / 249.42 = 55.43 ohms, twice the wye
						// leg.
						L1Res = R3 * (R1 + R2) / (R1 + R2 + R3);
						L2Res = R1 * (R2 + R3) / (R1 + R2 + R3);
						L3Res = R2 * (R1 + R3) / (R1 + R2 + R3);

						System.Text.StringBuilder sb = new System.Text.StringBuilder("");

						sb.Append("PayloadValid = ").Append(lpd.ValidParse == ValidParseEnum.Valid).AppendLine();
						sb.AppendFormat("Vpp: {0:0.00#} / {1:0.00#} / {2:0.00#}", lpd.VoltsAB, lpd.VoltsBC, lpd.VoltsCA).AppendLine();
						sb.AppendFormat("Vpn: {0:0.00#} / {1:0.00#} / {2:0.00#}", voltsA, voltsB, voltsC).AppendLine();
						sb.AppendFormat("I: {0:0.00#} / {1:0.00#} / {2:0.00#}", iA, iB, iC).AppendLine();
						sb.AppendFormat("Rpp: {0} / {1} / {2}", L1Res, L2Res, L3Res).AppendLine();
						sb.AppendFormat("wyeR: {0} / {1} / {2}", R4, R5, R6).AppendLine();
						sb.AppendFormat("deltaR?: {0} / {1} / {2}", R1, R2, R3).AppendLine();

						Results = sb.ToString();
					}
				}
			}

			/// <summary>
			/// Only NaN counts as a failure; an infinite value from a zero current is not caught
			/// here.
			/// </summary>
			public bool isTestFailed { get { return (double.IsNaN(L1Res) || double.IsNaN(L2Res) || double.IsNaN(L3Res)); } }
			public double L1Res = double.NaN;
			public double L2Res = double.NaN;
			public double L3Res = double.NaN;
			double R1 = double.NaN;
			double R2 = double.NaN;
			double R3 = double.NaN;

			double R4 = double.NaN;
			double R5 = double.NaN;
			double R6 = double.NaN;

			double iA = double.NaN;
			double iB = double.NaN;
			double iC = double.NaN;
			/// <summary>
			/// Only cleared by ClearResults; nothing in Update sets it.
			/// </summary>
			public double Z = double.NaN;

			public string Results = "";
		}

	}




}
