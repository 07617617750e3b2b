using System;
using System.Text;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// One step of a three-phase test: the switch it turns on (none for a no-load relax step), its
    /// tap, the triangle it should draw, and what was measured. A phase passes when its measured
    /// per-phase ohms are within the allowed error of the expected ones, the step's watts when
    /// the measured total is within the allowed error of the expected watts: the larger of the
    /// decimal part of the expected value and the absolute unit error.
    /// </summary>
    public class LoadbankSwitchResistance
    {
        internal LoadbankSwitchResistance(SoftIOBitMask whichSwitch, bool is240, PowerTriangle expected, bool isNoLoadRelaxStep, bool swapCA_BC)
        {
            WhichSwitch = whichSwitch;
            this.is240 = is240;
            ptExpected = expected;
            this.isNoLoadRelaxStep = isNoLoadRelaxStep;
            SwapCA_BC = swapCA_BC;
        }

        public SoftIOBitMask WhichSwitch { get; }
        /// <summary>The step is on the 240 tap (tap 1).</summary>
        public bool is240 { get; }
        public PowerTriangle ptExpected { get; }
        public bool isNoLoadRelaxStep { get; }
        /// <summary>The BC and CA readings come swapped.</summary>
        private readonly bool SwapCA_BC;

        public PowerTriangle MeasuredAB { get; set; }
        public PowerTriangle MeasuredBC { get; set; }
        public PowerTriangle MeasuredCA { get; set; }
        public PowerTriangle ptMeasuredTotal { get; set; }
        public LoadbankPayloadData lpdOptionalFeedback { get; set; }

        public double Allowed_Resistance_ErrorPerDec { get; set; }
        public double Allowed_Resistance_Unit_Error { get; set; }
        public double Allowed_Watt_ErrorPercentDecimal { get; set; }
        public double Allowed_Watt_Unit_Error { get; set; }

        /// <summary>False for a value not measured (NaN).</summary>
        private static bool Within(double value, double expected, double errorPerDec, double unitError)
        {
            return Math.Abs(value - expected) <= Math.Max(Math.Abs(expected) * errorPerDec, unitError);
        }

        private bool PhasePassed(PowerTriangle measured)
        {
            return Within(measured?.R ?? double.NaN, ptExpected.R, Allowed_Resistance_ErrorPerDec, Allowed_Resistance_Unit_Error);
        }

        public bool PassedAB { get { return PhasePassed(MeasuredAB); } }
        public bool PassedBC { get { return PhasePassed(SwapCA_BC ? MeasuredCA : MeasuredBC); } }
        public bool PassedCA { get { return PhasePassed(SwapCA_BC ? MeasuredBC : MeasuredCA); } }
        public bool Passed_W { get { return Within(ptMeasuredTotal?.W ?? double.NaN, ptExpected.W, Allowed_Watt_ErrorPercentDecimal, Allowed_Watt_Unit_Error); } }

        /// <summary>
        /// Grades the step against the given decimal errors (they become its allowed errors, so
        /// the Passed flags follow them) and writes a line per phase and one for the watts.
        /// </summary>
        public void ToResultsString(StringBuilder sb, double resistanceErrorPerDec, double wattErrorPerDec)
        {
            Allowed_Resistance_ErrorPerDec = resistanceErrorPerDec;
            Allowed_Watt_ErrorPercentDecimal = wattErrorPerDec;
            AppendLine(sb, "A-B", MeasuredAB?.R, ptExpected.R, "Ohm", PassedAB);
            AppendLine(sb, "B-C", (SwapCA_BC ? MeasuredCA : MeasuredBC)?.R, ptExpected.R, "Ohm", PassedBC);
            AppendLine(sb, "C-A", (SwapCA_BC ? MeasuredBC : MeasuredCA)?.R, ptExpected.R, "Ohm", PassedCA);
            AppendLine(sb, "Total", ptMeasuredTotal?.W, ptExpected.W, "W", Passed_W);
        }

        private static void AppendLine(StringBuilder sb, string position, double? measured, double expected, string unit, bool passed)
        {
            sb.AppendFormat("   [{0}] => [{1}]  ~= [{2}] => [{3}]", position, UNITS.DoubleToSIUnit(measured ?? double.NaN, 0, unit, 3, true),
                UNITS.DoubleToSIUnit(expected, 0, unit, 3, true), passed ? "PASS" : "FAIL").AppendLine();
        }
    }
}
