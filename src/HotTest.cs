/*
 * Runs a powered (hot) three-phase test through the load bank connection alone. PreTestAction can
 * store a no-load payload in lpdNoLoads as an offset. Each load step then reads the load bank's
 * last payload, derives per-line resistances through SegmentResistance using that offset, removes
 * the offset's W and VAR from the total and passes the result to DerateValues with the expected
 * voltage before the pass flags are read. The offset is shared by the header text and every step,
 * so it applies only after PreTestAction has stored it.
 */
using System;
using System.Linq;
using System.Text;
using NorvoRo.Loadbank;
using System.Windows.Forms;
using System.Threading;
using NorvoRo.CustomControls;

namespace LoadBankUI
{
    public class HotTest : ThreePhaseTest
    {
        /// <summary>
        /// When false, no offset is captured, and steps use the raw feedback totals.
        /// </summary>
        public bool PerformOffsetCheckOnStartup = true;
        /// <summary>
        /// Stays null unless PreTestAction sees a valid payload with no load steps enabled; while
        /// it is null, no offset is applied.
        /// </summary>
        LoadbankPayloadData lpdNoLoads = null;
        public HotTest(LoadbankTCPThreadConnection Loadbank)
            : base(Loadbank)
        {
        }
        /// <summary>
        /// Needs lpdNoLoads to be non-null, and both callers check this first. Currents are rounded
        /// to two decimals (0.456 gives 0.46), and the total watts are written with an SI prefix.
        /// </summary>
        private string Offset_ToString()
        {
            return string.Format("Offset => [Amps: {0} / {1} / {2}], [{3}]",
                Math.Round(lpdNoLoads.CurrentA,2), 
                Math.Round(lpdNoLoads.CurrentB, 2), 
                Math.Round(lpdNoLoads.CurrentC, 2), 
                UNITS.DoubleToSIUnit(this.lpdNoLoads.TotalWatts, 0, "W", 3, false));
        }

        protected override string TheTestName { get { return "Hot"; } }
        protected override string ExtraHeaderLines
        {
            get
            {
                StringBuilder sb = new StringBuilder("");
                if (this.lpdNoLoads != null)
                {
                    sb.Append(Offset_ToString());
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Only the load bank is needed; there is no meter connection.
        /// </summary>
        protected override bool bTestIsOkToGo { get { return LoadbankOK; } }
        protected override void PostTestAction()
        { }
        /// <summary>
        /// Waits 1.5 s, then takes the cached last payload as the offset only if it parsed validly
        /// and has no load steps enabled; otherwise it reports "Could not compute Offsets". A
        /// cancel during the wait skips both and prints nothing.
        /// </summary>
        protected override void PreTestAction(CancellationToken areCancel)
        {
            StringBuilder sb = new StringBuilder("");

            if (this.PerformOffsetCheckOnStartup)
            {
                areCancel.WaitHandle.WaitOne(1500);
                if (!areCancel.IsCancellationRequested)
                {
                    bool gotOffset = false;
                    LoadbankPayloadData lastPayload = this.ltcLB.LastPayload;
                    if (lastPayload.ValidParse == ValidParseEnum.VALID && !lastPayload.hasLoadStepsEnabled)
                    {
                        this.lpdNoLoads = lastPayload;
                        sb.AppendLine(Offset_ToString());
                        gotOffset = true;
                    }
                    if (!gotOffset)
                    {
                        sb.AppendLine("Could not compute Offsets");
                    }
                }
            }
            if (sb.Length > 0)
                _UpdateText(sb.ToString());
        }
        /// <summary>
        /// Uses the same switching sequence as the cold test, but without jiggling. Load steps
        /// measure from the load bank's own feedback instead of a meter.
        /// </summary>
        protected override TestStepResult PerformTestStep(LoadbankSwitchResistance step, CancellationToken areCancel)
        {
            TestStepResult ret = new TestStepResult();
            string strRelax = "Relax Step(" + this.RelaxStepWaitMS.ToString() + "ms)";
            if (bTestIsOkToGo)
            {
                if (step != null)
                {
                    step.Allowed_Resistance_ErrorPerDec = this.Allowed_Resistance_ErrorPerDec;
                    step.Allowed_Resistance_Unit_Error = this.Allowed_Resistance_Unit_Error;
                    step.Allowed_Watt_ErrorPercentDecimal = this.Allowed_Watt_ErrorPercentDecimal;
                    step.Allowed_Watt_Unit_Error = this.Allowed_Watt_Unit_Error;
                    do
                    {
                        string strStep = string.Format("\t [{0}]\r\n", strRelax);
                        if (!step.isNoLoadRelaxStep)
                        {
                            #region step stuff
                            strStep = string.Format("[{0}] {1}\r\n", step.WhichSwitch, ThreePhaseTest.PowerTriangle_ToStepInfoString(step.ptExpected));
                            #endregion
                        }

                        _UpdateText(strStep);

                        // OUT2 in the last reported IO state is compared with the step's mode, and
                        // the voltage mode is changed only on a mismatch.
                        bool isIs240 = ltcLB.LastPayload.IO.IsSet(SoftIOBitMask.OUT2);
                        if (isIs240 != step.is240)
                        {
                            Nodes.LoadBanks.SetVoltMode(ltcLB, step.is240, true);
                        }

                        //****************************

                        uint ping = 0;
                        ping = ping.SetBitState(SoftIOBitMask.OUT5, true);
                        ping = ping.SetBitState(SoftIOBitMask.OUT2, step.is240);
                        ping = ping.SetBitState(step.WhichSwitch, true);
                        // Waits once for up to 100 ms if an earlier IO write is busy; the write
                        // proceeds either way, and a failure is only traced.
                        if (ltcLB.isBusy_SetIO)
                        {
                            areCancel.WaitHandle.WaitOne(100);
                        }
                        NorvoRo.Loadbank.Extracted.ResultStatus rs = SetIOFor3P(ltcLB, ping);

                        if (rs != NorvoRo.Loadbank.Extracted.ResultStatus.RELEASE_STALE_CONNECTION__SUCCESS)
                            System.Diagnostics.Trace.WriteLine("FAIL: PerformHotTestStep() => SetIOState() " + rs.ToString());

                        //****************************
                        Application.DoEvents();

                        if (areCancel.IsCancellationRequested)
                            break;

                        if (step.isNoLoadRelaxStep)
                        {
                            areCancel.WaitHandle.WaitOne(this.RelaxStepWaitMS);
                            Application.DoEvents();
                        }
                        else
                        {
                            StringBuilder feedBack = new StringBuilder("");
                            areCancel.WaitHandle.WaitOne(this.RegularStepWaitMS);
                            Application.DoEvents();

                            if (areCancel.IsCancellationRequested)
                                break;

                            // The cached last payload reflects what arrived during the wait above,
                            // and it is kept on the step with its results.
                            LoadbankPayloadData lpdFeedback = this.ltcLB.LastPayload;
                            step.lpdOptionalFeedback = lpdFeedback;
                            #region SegmentLogic
                            ThreePhaseTest.SegmentResistance segRes = new ThreePhaseTest.SegmentResistance(lpdFeedback, this.lpdNoLoads);
                            if (Program.isDebug)
                                Console.WriteLine("Test: " + segRes.Results);
                            if (segRes.isTestFailed)
                                System.Diagnostics.Trace.WriteLine("Test Fail: " + segRes.Results);
                            #endregion
                            // Line-to-line volts divided by √3 give the phase voltage (480 V gives
                            // about 277 V); the segment resistances are halved, as in the cold
                            // test.
                            step.MeasuredAB = new PowerTriangle(segRes.L1Res / 2.0, 0, lpdFeedback.VoltsAB / Math.Sqrt(3), lpdFeedback.Frequency);
                            step.MeasuredBC = new PowerTriangle(segRes.L2Res / 2.0, 0, lpdFeedback.VoltsBC / Math.Sqrt(3), lpdFeedback.Frequency);
                            step.MeasuredCA = new PowerTriangle(segRes.L3Res / 2.0, 0, lpdFeedback.VoltsCA / Math.Sqrt(3), lpdFeedback.Frequency);

                            bool shouldDerate = false;
                            PowerTriangle ptTotalFeedback = lpdFeedback.ToPowerTriangle();
                            PowerTriangle ptAdjustedTotal = null;


                            // The offset is used only when it exists and parsed validly; otherwise
                            // ptAdjustedTotal stays null.
                            if (this.lpdNoLoads != null && this.lpdNoLoads.ValidParse == ValidParseEnum.VALID)
                            {
                                PowerTriangle ptNoLoadFeedback = this.lpdNoLoads.ToPowerTriangle();
                                if (shouldDerate)
                                {
                                    PowerTriangle ptDeratedNLFB = ptNoLoadFeedback.DerateValues(lpdFeedback.AverageVoltage);
                                    if (ptDeratedNLFB.hasW)
                                        ptAdjustedTotal = PowerTriangle.Subtract(ptTotalFeedback, ptDeratedNLFB); //derate hot..
                                }
                                else
                                {
                                    // With shouldDerate false, the offset is removed by plain
                                    // subtraction. For example, 10,500 W of feedback with a 500 W
                                    // offset gives 10,000 W; VAR is subtracted the same way.
                                    double adjustedW = (ptTotalFeedback.W - ptNoLoadFeedback.W);
                                    double adjustedVAR = ptTotalFeedback.VAR - ptNoLoadFeedback.VAR;
                                    if (ptNoLoadFeedback.hasW)
                                        ptAdjustedTotal = PowerTriangle.CreateFromWAndVAR(ptTotalFeedback.SystemVolts, ptTotalFeedback.Frequency, adjustedW, adjustedVAR);
                                }
                            }
                            // Without a usable offset, the raw feedback total is used.
                            if (ptAdjustedTotal == null)
                                ptAdjustedTotal = ptTotalFeedback;

                            // DerateValues is given the step's expected system voltage, and its
                            // result becomes the measured total that the wattage check reads.
                            PowerTriangle desiredPT = ptAdjustedTotal.DerateValues(step.ptExpected.SystemVolts);
                            step.ptMeasuredTotal = desiredPT;

                            ret.Results[0] = step.PassedAB;
                            ret.Results[1] = step.PassedBC;
                            ret.Results[2] = step.PassedCA;
                            ret.Results[3] = step.Passed_W;

                            // The report shows the unadjusted feedback total first, then the
                            // step's result lines.
                            string BasicFormula = string.Format("[Feedback] {0}", ThreePhaseTest.PowerTriangle_ToStepInfoString(ptTotalFeedback));
                            feedBack.AppendFormat("{0}", BasicFormula).AppendLine();
                            step.ToResultsString(feedBack, this.Allowed_Resistance_ErrorPerDec, this.Allowed_Watt_ErrorPercentDecimal);
                            // A cancel here drops this step's text even though its results are
                            // already set.
                            if (areCancel.IsCancellationRequested)
                                break;
                            _UpdateText(feedBack.ToString());

                        }
                    } while (false);
                }
            }
            return ret;
        }
        public static ThreePhaseTestArgument GetDefaultArgument()
        {
            // The same argument values as ColdTest.GetDefaultArgument.
            return new ThreePhaseTestArgument(uint.MaxValue, uint.MaxValue, false, false, false, 3);
        }

    }
}
