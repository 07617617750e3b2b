/*
 * Runs a cold, unpowered three-phase resistance test. It overrides the hooks of ThreePhaseTest and
 * uses two connections: the load bank (ltcLB) selects each step's switch pattern, and the ohm
 * meter (ltcOhms) is moved through the AB, BC and CA positions and read. On a relax step it can
 * record baseline readings into the shared PassedInArg. On a load step it subtracts the lead
 * resistance, halves each reading into a per-line PowerTriangle and takes the pass flags from the
 * step. The static helpers convert between line-to-line readings and leg or parallel resistances.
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
    /// <summary>
    /// Cold variant of the three-phase test; it is ready only when both the load bank and the ohm
    /// meter connections report good.
    /// </summary>
    public class ColdTest : ThreePhaseTest
    {
        /// <summary>
        /// Identification text for the meter connection, shown in the report header through
        /// ExtraHeaderLines.
        /// </summary>
        public string ID_Ohms { get { return LoadBankIDString(ltcOhms); } }
        /// <summary>
        /// Combined with LoadbankOK in bTestIsOkToGo and again at the start of PerformTestStep; if
        /// it is false, no step measures anything.
        /// </summary>
        public bool OhmsOK { get { return LBGood(ltcOhms); } }
        /// <summary>
        /// Milliseconds TriggerReading waits between its two position writes; a value of 0 is
        /// raised to 1.
        /// </summary>
        public ushort OhmMeterSettleTime = 300;
        public LoadbankTCPThreadConnection ltcOhms = null;
        /// <summary>
        /// When true, PostTestAction writes 0 to the meter's outputs, so no position stays selected
        /// after the run.
        /// </summary>
        public bool MoveToOffAtEnd = true;

        /// <summary>
        /// Three leg resistances; NaN marks a value that was not computed. ToString prints four
        /// decimals each, for example "1.0000, 2.0000, 3.0000".
        /// </summary>
        public class Thruple
        {
            public override string ToString()
            {
                return this.R1.ToString("0.0000") + ", " + this.R2.ToString("0.0000") + ", " + this.R3.ToString("0.0000");
            }

            public double R1 = Double.NaN;
            public double R2 = Double.NaN;
            public double R3 = Double.NaN;
        }

        /// <summary>
        /// The load bank connection goes to the base class, and the meter connection is kept in
        /// ltcOhms for every reading.
        /// </summary>
        public ColdTest(LoadbankTCPThreadConnection Loadbank, LoadbankTCPThreadConnection OhmsMeter)
            : base(Loadbank)
        {
            ltcOhms = OhmsMeter;
        }

        protected override string TheTestName { get { return "Cold"; } }
        protected override string ExtraHeaderLines
        {
            get
            {
                return string.Format("Ohm Meter [{0}]", ID_Ohms);
            }
        }
        protected override bool bTestIsOkToGo { get { return LoadbankOK && OhmsOK; } }
        protected override void PreTestAction(CancellationToken areCancel) { }
        protected override void PostTestAction()
        {
            if (MoveToOffAtEnd)
                SetIOFor3P(ltcOhms, 0);
        }
        #region not used game plan
        /// <summary>
        /// Parallel combination in which a NaN branch counts as absent: R1 = 6 and R2 = 3 give 18 /
        /// 9 = 2; NaN and 5 give 5; two NaN give NaN.
        /// </summary>
        public static double ParaR1andR2(double R1, double R2)
        {
            double ret = Double.NaN;
            if (Double.IsNaN(R1))
                ret = R2;
            else if (Double.IsNaN(R2))
                ret = R1;
            else
                ret = R1 * R2 / (R1 + R2);
            return ret;
        }

        /// <summary>
        /// Solves the parallel formula RT = R1·R2/(R1+R2) for the unknown branch: R1 =
        /// R2·RT/(R2−RT). With RT = 2 and R2 = 3 this gives 6 / 1 = 6. A NaN R2 returns RT
        /// unchanged and prints nothing.
        /// </summary>
        public static double GetR1FromR2AndRT(double RT, double R2)
        {
            double ret = RT;
            if (!Double.IsNaN(R2))
            {
                ret = R2 * RT / (R2 - RT);
                System.Console.WriteLine("RT = " + RT.ToString());
                System.Console.WriteLine("R1 = " + ret.ToString());
                System.Console.WriteLine("R2 = " + R2.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Converts three line-to-line readings, each the sum of two legs, into the three legs. If
        /// any reading is NaN, the raw readings are returned as the legs.
        /// </summary>
        public static Thruple Calculate(double AB, double BC, double CA)
        {
            Thruple ret = new Thruple();

            ret.R1 = AB;
            ret.R2 = BC;
            ret.R3 = CA;

            if (!Double.IsNaN(AB) && !Double.IsNaN(BC) && !Double.IsNaN(CA))
            {
                //http://www.wolframalpha.com/input/?i=Y-D%3A+R1+%2B+R2+%3D+AB%3B+R2+%2B+R3+%3D+BC%3B+R1+%2B+R3%3D+CA
                //   R1   =   → (AB + CA - BC)/2
                //   R2   =   → (AB + BC - CA)/2
                //   R3   =   → (BC + CA - AB)/2

                ret.R1 = (AB + CA - BC) / 2.0;
                // Each leg is half of the two readings that include it, less the opposite reading.
                // Example: AB = 3, BC = 5, CA = 4 gives R1 = 1, R2 = 2, R3 = 3. The divisor is
                // the constant 2, so no reading can cause a division by zero.
                ret.R2 = (AB + BC - CA) / 2.0;
                ret.R3 = (BC + CA - AB) / 2.0;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Sets the step's switch pattern, optionally jiggles it, then either relaxes or measures.
        /// The do/while(false) turns each cancellation into a break that jumps to the return,
        /// skipping the feedback text. A null step, a connection that is not OK, or a cancel all
        /// return the default TestStepResult.
        /// </summary>
        protected override TestStepResult PerformTestStep(LoadbankSwitchResistance step, CancellationToken areCancel)
        {
            TestStepResult ret = new TestStepResult();
            string strRelax = "Relax Step(" + this.RelaxStepWaitMS.ToString() + "ms)";
            if (LoadbankOK && OhmsOK)
            {
                if (step != null)
                {
                    // The limits are copied onto the step before measuring, so the step carries
                    // this test's tolerances when its pass flags are read below.
                    step.Allowed_Resistance_ErrorPerDec = this.Allowed_Resistance_ErrorPerDec;
                    step.Allowed_Resistance_Unit_Error = this.Allowed_Resistance_Unit_Error;
                    step.Allowed_Watt_ErrorPercentDecimal = this.Allowed_Watt_ErrorPercentDecimal;
                    step.Allowed_Watt_Unit_Error = this.Allowed_Watt_Unit_Error;
                    do
                    {
                        // A relax step shows only the wait label; a load step replaces it with its
                        // switch name and expected values.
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
                        // The output word has OUT5 set, OUT2 matching the step's mode, and the
                        // step's own switch bit set.
                        ping = ping.SetBitState(SoftIOBitMask.OUT5, true);
                        ping = ping.SetBitState(SoftIOBitMask.OUT2, step.is240);
                        ping = ping.SetBitState(step.WhichSwitch, true);
                        // If an earlier IO write is still busy, this waits once for up to 100 ms
                        // (less if cancelled); the write below then goes ahead regardless.
                        if (ltcLB.isBusy_SetIO)
                        {
                            areCancel.WaitHandle.WaitOne(100);
                        }
                        NorvoRo.Loadbank.Extracted.ResultStatus rs = SetIOFor3P(ltcLB, ping);

                        // A failed write is only logged, and the step carries on.
                        if (rs != NorvoRo.Loadbank.Extracted.ResultStatus.RELEASE_STALE_CONNECTION__SUCCESS)
                            Console.WriteLine("FAIL: PerformColdTestStep() => SetIOState(" + ping.ToString() + ") " + rs.ToString());

                        //****************************
                        Application.DoEvents();
                        // ColdTest is a doozy where you often have to jiggle the jig... so this tries to do that...
                        if ((!step.isNoLoadRelaxStep) && this.PassedInArg.ExtraTimesToJiggleLoadSteps != 0)
                        {
                            // Each pass keeps only the lowest four bits of ping for 300 ms, then
                            // restores the full pattern for 300 ms, so N extra jiggles add about
                            // 600·N ms. Cancellation is checked after each pass.
                            for (int y = 0; y < this.PassedInArg.ExtraTimesToJiggleLoadSteps; y++)
                            {
                                if (ltcLB.isBusy_SetIO)
                                {
                                    areCancel.WaitHandle.WaitOne(50);
                                }
                                SetIOFor3P(ltcLB, ping & 15);
                                areCancel.WaitHandle.WaitOne(300);
                                SetIOFor3P(ltcLB, ping);
                                areCancel.WaitHandle.WaitOne(300);
                                if (areCancel.IsCancellationRequested)
                                    break;
                            }
                        }
                        if (areCancel.IsCancellationRequested)
                            break;

                        StringBuilder feedBack = new StringBuilder("");

                        // A relax step waits RelaxStepWaitMS. With HaltOnBaselineBusLoad set, it
                        // also waits RegularStepWaitMS and reads the three positions into the
                        // baseline fields.
                        if (step.isNoLoadRelaxStep)
                        {
                            areCancel.WaitHandle.WaitOne(this.RelaxStepWaitMS);
                            Application.DoEvents();
                            if (this.PassedInArg.HaltOnBaselineBusLoad)
                            {
                                _UpdateText("Checking bus baseline...\r\n");
                                areCancel.WaitHandle.WaitOne(this.RegularStepWaitMS);
                                Application.DoEvents();
                                double systemVolts = step.ptExpected.SystemVolts;
                                double frequency = step.ptExpected.Frequency;
                                ushort settleTime = this.OhmMeterSettleTime;
                                // Readings are taken in the fixed order AB, BC, CA. A cancel
                                // between them breaks out before the meter is reset to 0 below.
                                double AB = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionAB, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                double BC = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionBC, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                double CA = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionCA, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                Thread.Sleep(100);
                                Application.DoEvents();
                                // Deselects the meter positions once all three readings are in.
                                SetIOFor3P(ltcOhms, 0);
                                // A reading above ColdTest_Max_ValidOhmsMeterReading is stored as
                                // NaN, and so is a NaN reading, because the comparison is false.
                                // For example, with a maximum of 100 a reading of 150 becomes NaN.
                                this.PassedInArg.baselineAB = (AB <= SettingsHandler.ThreePhaseTests.ColdTest_Max_ValidOhmsMeterReading) ? AB : double.NaN;
                                this.PassedInArg.baselineBC = (BC <= SettingsHandler.ThreePhaseTests.ColdTest_Max_ValidOhmsMeterReading) ? BC : double.NaN;
                                this.PassedInArg.baselineCA = (CA <= SettingsHandler.ThreePhaseTests.ColdTest_Max_ValidOhmsMeterReading) ? CA : double.NaN;

                                Console.WriteLine(systemVolts.ToString() + "@" + frequency.ToString() + " => " + this.PassedInArg.baselineAB.ToString() + ", " + this.PassedInArg.baselineBC.ToString() + ", " + this.PassedInArg.baselineCA.ToString());
                                _UpdateText(string.Format("\t =>AB = {0:0.0000}, BC = {1:0.0000}, CA = {2:0.0000}\r\n",
                                    this.PassedInArg.baselineAB,
                                    this.PassedInArg.baselineBC,
                                    this.PassedInArg.baselineCA));
                                // One flag per line pair, set to true where that baseline was
                                // stored as NaN.
                                ret.Results = new bool[]{
                                     Double.IsNaN(this.PassedInArg.baselineAB),
                                     Double.IsNaN(this.PassedInArg.baselineBC),
                                     Double.IsNaN(this.PassedInArg.baselineCA)};
                            }
                        }
                        else
                        {
                            // A load step waits RegularStepWaitMS before reading, so the switches
                            // have time to close.
                            areCancel.WaitHandle.WaitOne(this.RegularStepWaitMS);
                            Application.DoEvents();
                            if (areCancel.IsCancellationRequested)
                                break;
                            else
                            {
                                double systemVolts = step.ptExpected.SystemVolts;
                                double frequency = step.ptExpected.Frequency;
                                ushort settleTime = this.OhmMeterSettleTime;
                                double AB = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionAB, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                double BC = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionBC, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                double CA = TriggerReading(ltcOhms, ThreePhaseTestPosition.PositionCA, settleTime);
                                if (areCancel.IsCancellationRequested)
                                    break;
                                Thread.Sleep(100);
                                Application.DoEvents();
                                SetIOFor3P(ltcOhms, 0);
                                // The lead resistance is subtracted from each reading only when it
                                // is set and non-zero. For example, 10.2 with leads of 0.2 gives
                                // 10.0.
                                if (!Double.IsNaN(this.PassedInArg.OhmsForTestLeads) && this.PassedInArg.OhmsForTestLeads != 0)
                                {
                                    AB -= PassedInArg.OhmsForTestLeads;
                                    BC -= PassedInArg.OhmsForTestLeads;
                                    CA -= PassedInArg.OhmsForTestLeads;
                                }

                                // The average of the three readings: 10, 11 and 12 give 11, which
                                // is halved below for the total.
                                double TotalR = (AB + BC + CA) / 3.0;
                                // Each corrected reading is halved before it becomes a purely
                                // resistive PowerTriangle at the expected voltage and frequency;
                                // an AB of 10 gives 5.
                                step.MeasuredAB = new PowerTriangle(AB / 2.0, 0, systemVolts, frequency);
                                step.MeasuredBC = new PowerTriangle(BC / 2.0, 0, systemVolts, frequency);
                                step.MeasuredCA = new PowerTriangle(CA / 2.0, 0, systemVolts, frequency);

                                PowerTriangle ptActual = new PowerTriangle(TotalR / 2.0, 0, systemVolts, frequency);
                                step.ptMeasuredTotal = ptActual;

                                // Indexes 0 to 2 hold the AB, BC and CA flags and index 3 holds
                                // the wattage flag. They are read only after all measured values
                                // are set on the step.
                                ret.Results[0] = step.PassedAB;
                                ret.Results[1] = step.PassedBC;
                                ret.Results[2] = step.PassedCA;
                                ret.Results[3] = step.Passed_W;
                                step.ToResultsString(feedBack, this.Allowed_Resistance_ErrorPerDec, this.Allowed_Watt_ErrorPercentDecimal);
                            }
                        }

                        _UpdateText(feedBack.ToString());
                    } while (false);
                }
            }
            return ret;
        }

        /// <summary>
        /// Requests a fresh payload and returns its VoltsAB field when the parse is valid;
        /// otherwise, or for a null connection, it returns NaN.
        /// </summary>
        public static double GetValueForTestPosition(LoadbankTCPThreadConnection ltc, ThreePhaseTestPosition ctp)
        {
            double ret = Double.NaN;
            if (ltc != null)
            {
                LoadbankPayloadData payload = new LoadbankPayloadData();
                //Update Payload
                NorvoRo.Loadbank.Extracted.ResultStatus rs = ltc.GetPayloadData(out payload);

                #region AllNaNHack
                LoadbankPayloadData otherPayload = ltc.LastPayload;

                // The cached LastPayload is compared with the fresh payload only to log a
                // mismatch; the fresh payload is what gets checked and used.
                if (otherPayload.VoltsAB != payload.VoltsAB)
                {
                    Console.WriteLine("Mismatch PayloadData");
                }
                otherPayload = payload;
                if (otherPayload.ValidParse == ValidParseEnum.VALID)
                {
                    //Grab
                    ret = otherPayload.VoltsAB;
                }
                #endregion
            }
            return ret;
        }

        /// <summary>
        /// Writes the position code to the meter's outputs, waits SettleTime ms (at least 1),
        /// writes the code again, then waits 11 × 100 ms while pumping UI messages before reading.
        /// With the default of 300 ms, each reading takes about 1.4 s. A null or disconnected meter
        /// gives NaN.
        /// </summary>
        static double TriggerReading(LoadbankTCPThreadConnection ltcOhm, ThreePhaseTestPosition ctp, ushort SettleTime)
        {
            double ret = Double.NaN;
            int nTries = 11;

            if (ltcOhm != null && ltcOhm.SocketConnected)
            {
                NorvoRo.Loadbank.Extracted.ResultStatus rs1 = SetIOFor3P(ltcOhm, (uint)ctp);
                Application.DoEvents();
                System.Threading.Thread.Sleep(Math.Max((ushort)1, SettleTime));
                Application.DoEvents();
                NorvoRo.Loadbank.Extracted.ResultStatus rs2 = SetIOFor3P(ltcOhm, (uint)ctp);
                for (int i = 0; i < nTries; ++i)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                }
                ret = GetValueForTestPosition(ltcOhm, ctp);
            }
            return ret;
        }

        public static ThreePhaseTestArgument GetDefaultArgument()
        {
            // The same argument values as HotTest.GetDefaultArgument.
            return new ThreePhaseTestArgument(uint.MaxValue, uint.MaxValue, false, false, false, 3);
        }

    }
}
