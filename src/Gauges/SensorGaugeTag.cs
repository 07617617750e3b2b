/*
 * Keeps one sensor's gauge controls together with its config item, and moves the value label and
 * its box between two fixed layouts. UpdateValue sets the gauge value, then picks the left or
 * right layout by the gauge's name prefix. Both layouts take a range from SCI, can clamp it, and
 * switch positions at the range midpoint.
 */
using System;
using C1.Win.C1Gauge;
using NorvoRo.Loadbank;

namespace LoadBankUI.Gauges
{
    public class SensorGaugeTag
    {
        public object Tag = null;
        public int SensorIndex = -1; //denotes position within GroupObject
        /// <summary>
        /// SCI supplies the RangeLow and RangeHigh read by the adjust methods, so it must be set
        /// before UpdateValue runs on a RadLeft or RadRight gauge.
        /// </summary>
        public LoadbankSensorConfigItem SCI = null;
        public string NiceName = "";
        public bool ShrinkTotalRange = false; //prevent exceeding a default range.
        public C1Gauge oHolderG = null;
        public C1RadialGauge oGauge = null;
        public C1GaugeSingleLabel oValueLabel = null;
        public C1GaugeRectangle oBoxValue = null;
        public C1GaugeRange oRangeLow = null;
        public C1GaugeRange oRangeHigh = null;

        /// <summary>
        /// X goes to the label's Location and Y to its OrthogonalOffset; nothing happens when no
        /// label is attached.
        /// </summary>
        public void SetValLabelPosition(double X, double Y)
        {
            if(oValueLabel != null)
            {
                oValueLabel.Location = X;
                oValueLabel.OrthogonalOffset = Y;
            }
        }

        /// <summary>
        /// A gauge whose name starts with neither prefix only receives the value.
        /// </summary>
        public void UpdateValue(double Val)
        {
            if (oGauge != null)
            {
                oGauge.Value = Val;

                if(oGauge.Name.StartsWith("RadLeft"))
                {
                    AdjustRadialLeft(this, Val);
                }
                else if (oGauge.Name.StartsWith("RadRight"))
                {
                    AdjustRadialRight(this, Val);
                }
            }

        }

        /// <summary>
        /// Requires SCI and oBoxValue to be set; only the label is null-checked.
        /// </summary>
        public static void AdjustRadialLeft(SensorGaugeTag SGT, double Val)
        {
            double RangeLow = SGT.SCI.RangeLow;
            double RangeHigh = SGT.SCI.RangeHigh;

            if(SGT.ShrinkTotalRange)
            {
                RangeLow = Math.Max(RangeLow, 0);
                RangeHigh = Math.Min(RangeHigh, 250);
            }

            double RangeTotal = RangeHigh - RangeLow;

            // RangeHigh minus half the span is the midpoint. With an SCI range of -50..300 and
            // ShrinkTotalRange set, the range becomes 0..250 and the midpoint 125, so 100 takes
            // the first layout and 125 or more the second.
            if(Val < (RangeHigh - 0.5 * RangeTotal))
            {
                SGT.SetValLabelPosition(-30, 5);
                SGT.oBoxValue.CenterPointX = 0.47;
                SGT.oBoxValue.CenterPointY = 0.345;
            }
            else
            {
                SGT.SetValLabelPosition(-1, 35);
                SGT.oBoxValue.CenterPointX = 0.325;
                SGT.oBoxValue.CenterPointY = 0.490;
            }
        }

        /// <summary>
        /// Uses the same midpoint test as AdjustRadialLeft, with mirrored box X positions and a
        /// label offset of 7 instead of 5 in the lower half.
        /// </summary>
        public static void AdjustRadialRight(SensorGaugeTag SGT, double Val)
        {
            double RangeLow = SGT.SCI.RangeLow;
            double RangeHigh = SGT.SCI.RangeHigh;

            if (SGT.ShrinkTotalRange)
            {
                RangeLow = Math.Max(RangeLow, 0);
                RangeHigh = Math.Min(RangeHigh, 250);
            }

            double RangeTotal = RangeHigh - RangeLow;

            if (Val < (RangeHigh - 0.5 * RangeTotal))
            {
                SGT.SetValLabelPosition(-30, 7);
                SGT.oBoxValue.CenterPointX = 0.535;
                SGT.oBoxValue.CenterPointY = 0.345;
            }
            else
            {
                SGT.SetValLabelPosition(-1, 35);
                SGT.oBoxValue.CenterPointX = 0.675;
                SGT.oBoxValue.CenterPointY = 0.490;
            }
        }

    }
}
