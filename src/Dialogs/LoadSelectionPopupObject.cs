/*
 * Holds the power figures for one load group and turns them into text summaries for a
 * load-selection dialog. PowerChecking is filled in several steps: SetFromGroup copies the group's
 * rated voltage, maxima, applied power and phase mode; SetCapacityAndMinimum or
 * SetCapacityFromTriangle then supply the available watts and the inductive and capacitive VAR.
 * The text builders read those shared fields, so they should run only after the setters.
 * GetCapacityDerated and GetLoadstepInfo also need TapVolts and TapFrequency, which only
 * SetCapacityFromTriangle or SetFromGroup with OverrideCapacity set. LoadSelectionPopupObject is a
 * plain holder for the targets chosen in the dialog and for what was sent.
 */
using System;
using System.Linq;
using System.Text;
using Velterex.SigmaAPI;
using NorvoRo.Loadbank;
using static LoadBankUI.Nodes.Groups;
using System.Windows.Forms;
using NorvoRo.CustomControls;

namespace LoadBankUI.Dialogs
{
    public class PowerChecking
    {
        public PowerChecking() { }

        //minimums
        public double SmallestKW = double.NaN;
        public double SmallestKVAR = double.NaN;
        public double SmallestKVARC = double.NaN;

        //the configuration
        public double GroupRatedVoltage = 0;//for derating
        public double GroupMaxKW = 0;
        public double GroupMaxKVAR = 0;
        public double GroupAppliedKW = 0;
        public double GroupAppliedKVAR = 0;
        public bool UseSinglePhaseMode = false;//only one phase used for power
        
        //what gets sent to be adjusted
        public double AdjustedKW = 0;
        public double AdjustedKVAR = 0;
        public double AdjustedAmps = 0;

        public bool KVARIsSplit = false;//split kvar 4Q loads, GetLoadstepInfo

        //the capacity
        public double TapVolts = 0;
        public double TapFrequency = 0;
        public double AvailableWatts = 0;
        public double AvailableVARl = 0;
        public double AvailableVARc = 0;

        //amps
        public double aAmps = 0;
        public uint AmpLimit = 0;

        public bool isAlarms = false;

        public PowerTriangle GetGroupMax()
        {
            // GroupMaxKW and GroupMaxKVAR are stored in kilo units, so they are multiplied by
            // 1.0e3 to give W and VAR.
            return PowerTriangle.CreateFakeTriangleFromNaNVolts(GroupMaxKW*1.0e3, GroupMaxKVAR*1.0e3);
        }

        public bool hasGroupMax
        {
            get { return GetGroupMax().VA > 0; }
        }

        public PowerTriangle GetCapacityDerated()
        {
            // Inductive and capacitive VAR are netted into one signed value. For example, 300
            // inductive and 100 capacitive give 200. The result is then passed through
            // DerateValues with the group's rated voltage.
            PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(TapVolts, TapFrequency, AvailableWatts, AvailableVARl - AvailableVARc);
            return pt.DerateValues(GroupRatedVoltage);
        }

        public void SetCapacityAndMinimum(SigmaReadings lr) 
        {
            // The (object) cast makes this a reference comparison that skips any == overload on
            // the type. A null reading leaves every field unchanged.
            if((object)lr != null)
            {
                this.AvailableWatts = lr.AvailableWatts;
                this.AvailableVARl = lr.AvailableVARl;
                this.AvailableVARc = lr.AvailableVARc;
                // Minimums are divided by 1.0e3, so a MinimumStepWatts of 5000 gives a SmallestKW
                // of 5. Available values are copied without scaling.
                this.SmallestKW = lr.MinimumStepWatts/1.0e3;
                this.SmallestKVAR = lr.MinimumStepVARl/1.0e3;
                this.SmallestKVARC = lr.MinimumStepVARc/1.0e3;
            }
        }

        public void SetCapacityFromTriangle(PowerTriangle pt)
        {
            if((object)pt != null)
            {
                this.TapVolts = pt.SystemVolts;
                this.TapFrequency = pt.Frequency;
                this.AvailableWatts = pt.W;
                // Splits the signed VAR by its sign. For example, -250 gives AvailableVARl 0 and
                // AvailableVARc 250, and +250 gives the reverse. Only one side is ever nonzero.
                if(pt.VAR < 0)
                {
                    this.AvailableVARl = 0;
                    this.AvailableVARc = Math.Abs(pt.VAR);
                }
                else
                {
                    this.AvailableVARl = pt.VAR;
                    this.AvailableVARc = 0;
                }
            }

        }

        public void SetFromGroup(GroupObject aGO, bool OverrideCapacity = false)
        {
            if (aGO != null)
            {
                GroupRatedVoltage = aGO.RatedVoltage;
                GroupMaxKW = aGO.MaxKW;
                GroupMaxKVAR = aGO.MaxKVAR;
                // The offset is added so the shown applied values include it. For example, 10
                // applied plus 2 offset shows as 12.
                GroupAppliedKW = aGO.AppliedKW + aGO.OffsetKW; //show the offset applied
                GroupAppliedKVAR = aGO.AppliedKVAR + aGO.OffsetKVAR;
                UseSinglePhaseMode = aGO.UseSinglePhaseMode;

                // Only the override takes the tap voltage and frequency from the group. Otherwise
                // the tap values from SetCapacityFromTriangle are kept.
                if (OverrideCapacity)
                {
                    TapVolts = aGO.RatedVoltage;
                    TapFrequency = aGO.TapPositionFrequency;
                }
            }
        } 
        public string GetGroupSettings(bool IgnoreAmps = false, bool IgnoreIsAlarms = false)
        {
            StringBuilder sb = new StringBuilder("");
            sb.AppendLine("Input Voltage:");
            sb.AppendFormat("   {0:0.##} Volts", GroupRatedVoltage).AppendLine();
            sb.AppendLine("Applied KW:");
            // A NaN maximum prints as "---". With 12.3 applied and a maximum of 50, the line reads
            // "12.3 / 50".
            sb.AppendFormat("   {0:0.0#} / {1:0.##}", GroupAppliedKW, !double.IsNaN(GroupMaxKW) ? (object)GroupMaxKW : "---").AppendLine();
            sb.AppendLine("Applied KVAR:");
            sb.AppendFormat("   {0:0.##} / {1:0.##}", GroupAppliedKVAR, !double.IsNaN(GroupMaxKVAR) ? (object)GroupMaxKVAR : "---").AppendLine();

            // The amps section appears only when an amp limit is set and the caller has not asked
            // to skip it.
            if (!IgnoreAmps && AmpLimit != 0)
            {
                sb.AppendLine("MAX Amps:");
                sb.AppendFormat("   {0:0} / {1:0}", aAmps, (AmpLimit != 0 ? (object)AmpLimit : "---")).AppendLine();
            }

            if (!IgnoreIsAlarms && isAlarms)
            {
                sb.Append("*** ALARMS ***");
            }

            return sb.ToString();
        }

        public string GetTapInfo()
        {
            string tapinfo = "Tap: ";
            tapinfo += UNITS.DoubleToSIUnit(TapVolts, 0, "V", 0);

            // A frequency of exactly 0 marks a DC tap. Any other value is printed in whole hertz,
            // so 60 gives "@60Hz".
            bool isDC = TapFrequency == 0;
            if (isDC)
            {
                tapinfo += " DC";
            }
            else
            {
                tapinfo += string.Format("@{0:0}Hz", TapFrequency);
            }

            if (UseSinglePhaseMode)
            {
                tapinfo += " [Single Phase]";
            }
            return tapinfo;
        }
        public string GetLoadstepInfo()
        {
            StringBuilder sb = new StringBuilder("");

            sb.AppendLine("Capacity: ");
            // In split mode each part is built and derated on its own, so inductive and capacitive
            // capacity are listed separately instead of being netted as in GetCapacityDerated.
            if (KVARIsSplit)
            {
                PowerTriangle ptw = PowerTriangle.CreateFromWAndVAR(TapVolts, TapFrequency, AvailableWatts, 0).DerateValues(GroupRatedVoltage);
                PowerTriangle ptr = PowerTriangle.CreateFromWAndVAR(TapVolts, TapFrequency, 0, AvailableVARl).DerateValues(GroupRatedVoltage);
                PowerTriangle ptc = PowerTriangle.CreateFromWAndVAR(TapVolts, TapFrequency, 0, AvailableVARc).DerateValues(GroupRatedVoltage);

                sb.AppendFormat("   {0:0.00#}", UNITS.DoubleToSIUnit(ptw.W, 0, "W")).AppendLine();
                sb.AppendFormat("   {0:0.00#} Ind", UNITS.DoubleToSIUnit(ptr.VAR, 0, "VAR")).AppendLine();
                sb.AppendFormat("   {0:0.00#} Cap", UNITS.DoubleToSIUnit(ptc.VAR, 0, "VAR")).AppendLine(); 
            }
            else
            {
                PowerTriangle vdm = GetCapacityDerated();
                sb.AppendFormat("   {0:0.00#}", UNITS.DoubleToSIUnit(vdm.KW, 1, "W")).AppendLine();
                sb.AppendFormat("   {0:0.00#}", UNITS.DoubleToSIUnit(vdm.KVAR, 1, "VAR")).AppendLine();
            }
            

            sb.AppendLine("Minimum: ");
            sb.AppendFormat("   {0:0.00#}", UNITS.DoubleToSIUnit(SmallestKW, 1, "W")).AppendLine();
            sb.AppendFormat("   {0:0.00#} Ind", UNITS.DoubleToSIUnit(SmallestKVAR, 1, "VAR")).AppendLine();
            // The capacitive minimum line appears only in split mode, matching the capacity
            // section above.
            if (KVARIsSplit)
            {
                sb.AppendFormat("   {0:0.00#} Cap", UNITS.DoubleToSIUnit(SmallestKVARC, 1, "VAR")).AppendLine();
            }

            return sb.ToString();
        }


    }

    public class LoadSelectionPopupObject
    {
        /// <summary>
        /// The dialog's chosen targets. Inductive and capacitive VAR are kept apart here, as in
        /// PowerChecking.
        /// </summary>
        public uint QueuedIO = 0;
        public double TargetKW = 0;
        public double TargetKVARl = 0;
        public double TargetKVARc = 0;

        public uint IOToSend = 0;
        public int cmdWatts = 0;
        public int cmdVARs = 0;

        /// <summary>
        /// Two triangles, so the request and the value actually sent can be compared. Both stay
        /// null until assigned.
        /// </summary>
        public PowerTriangle ptWhatWasSortaRequested = null;
        public PowerTriangle ptWhatWasSent = null;

    }

}
