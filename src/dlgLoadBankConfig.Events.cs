/*
 * Manages the load bank configuration dialog's interactive side: showing sensor settings,
 * prompting for field values, turning the tap and step text boxes into switch-value storage, and
 * writing everything to the unit on OK. On OK, the dropdown selections are checked and a fully
 * parsed config must already be held by lttc. The form values are then written onto that config,
 * the socket style is switched off, and the config, switch-value storage and (when the model
 * supports it) sensor config are sent in that order, before the socket style is switched back on.
 * CreateStorageFromUI is shared by the save path and by UpdateCapacityLabel. UpdateCapacityLabel
 * reruns whenever a step, voltage or frequency box changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NorvoRo.Loadbank;
using NorvoRo.Dialogs;
using LoadBankUI.Dialogs;
using Extracted = NorvoRo.Loadbank.Extracted;

namespace LoadBankUI
{
    public partial class dlgLoadBankConfig : dlgRxBase
    {
        #region MyRegion SensorInterects


        /// <summary>
        /// Rebuilds tvSensors as one "Sensors" root with exactly ten children, whatever the length
        /// of lsc.Sensors. Each child label is its two-digit slot number, an optional override
        /// name, the sensor type and, for typed sensors, the alarm range, for example "03]
        /// [Oil].[T].A[10.0 - 90.0]" where T is the type. When lsc is null the tree is left
        /// untouched, but UpdateUISensorsModified still runs.
        /// </summary>
        private void SetSenorsUIFromConfig(LoadbankSensorConfig lsc, string[] aryOverrideNames)
        {
            if (lsc != null)
            {
                TreeNode tn = new TreeNode("Sensors");
                for (int x = 0; x < 10; x++)
                {
                    // x = 0 gives "01" and x = 9 gives "10", so all ten labels start with two
                    // digits.
                    string strName = (x + 1).ToString().PadLeft(2, '0');
                    string strText = strName + "]  ";
                    // A null override array counts as length 0. A shorter array names only the
                    // first slots, and the rest get no bracketed name.
                    if (x < (aryOverrideNames?.Length ?? 0))
                    {
                        strText += "[" + aryOverrideNames[x] + "].";
                    }
                    object tag = null;
                    // Slots beyond the end of lsc.Sensors get no type text and keep a null Tag.
                    if (x < lsc.Sensors.Length)
                    {
                        // The node's Tag holds the object returned by Clone rather than the entry
                        // inside lsc.
                        LoadbankSensorConfigItem lsci = lsc.Sensors[x].Clone();
                        tag = lsci;
                        strText += "[" + lsci.pertype.ToString() + "]";
                        // The alarm range is appended only for a sensor whose type is not None.
                        if (lsci.pertype != SupportedSensorType.None)
                        {
                            strText += string.Format(".A[{0:0.0} - {1:0.0}]", lsci.AlarmLow, lsci.AlarmHigh);
                        }
                    }

                    TreeNode tnsub = new TreeNode(strText);
                    tnsub.Tag = tag;
                    tn.Nodes.Add(tnsub);
                }
                // The old tree is cleared before the new root is added, so repeated calls replace
                // the tree instead of adding more roots.
                tvSensors.Nodes.Clear();
                tvSensors.Nodes.Add(tn);
                tn.ExpandAll();
                tvSensors.SelectedNode = null;
            }
            UpdateUISensorsModified();
        }

        /// <summary>
        /// Fills the detail box with five labelled lines: type, configuration, safety, range and
        /// alarm. A null item produces an empty string, which clears the box.
        /// </summary>
        private void SetSensorsUIForItem(LoadbankSensorConfigItem lsci)
        {
            string OutStr = "";
            if (lsci != null)
            {
                OutStr += string.Format("Type: [{0}]\r\n", lsci.pertype);
                OutStr += string.Format("Conf: [{0}]\r\n", lsci.sensortype);
                OutStr += string.Format("Safety: [{0}]\r\n", lsci.safety);
                OutStr += string.Format("Range: [{0:0.0} to {1:0.0}]\r\n", lsci.RangeLow, lsci.RangeHigh);
                OutStr += string.Format("Alarm: [{0:0.0} to {1:0.0}]\r\n", lsci.AlarmLow, lsci.AlarmHigh);
            }
            SetTextThreadSafe(tbSensorConfigItemDetail, OutStr);
        }
        #endregion MyRegion SensorInterects

        #region Reading UI Elements
        /// <summary>
        /// Builds the switch-value storage from the form. Each branch is chosen by the hardware
        /// config's default storage type and passes the model name, tap voltages and frequencies,
        /// and a fixed number of step values to a matching factory. If no branch matches, the
        /// result is the plain JustNameStorage holding only the model name.
        /// </summary>
        private TapAndNameStorage CreateStorageFromUI(aHardwareConfig ahwc)
        {
            TapAndNameStorage tns = new JustNameStorage("");
            int MaxModelNameLen = 16;

            string AssocModelName = tbLoadbankModelName.Text.Trim();
            // The trimmed name is cut to 16 characters, so an 18-character entry keeps its first
            // 16. An empty entry falls back to the model name of the selected hardware config.
            AssocModelName = AssocModelName.Substring(0, Math.Min(MaxModelNameLen, AssocModelName.Length));
            if (string.IsNullOrEmpty(AssocModelName))
            {
                AssocModelName = aHardwareConfig.GetModelNameFromSupportedHWConfigs(ahwc.HWConfig);
            }
            tns.LoadbankModelName = AssocModelName;

            // These are fallbacks: each box that fails to parse leaves its own default, so tap 0
            // can be 480 V / 60 Hz while tap 1 uses a typed value.
            double V0 = 480, F0 = 60;
            double V1 = 240, F1 = 60;
            if (double.TryParse(tbTap0Voltage.Text, out double parsed))
            {
                V0 = parsed;
            }
            if (double.TryParse(tbTap0Frequency.Text, out parsed))
            {
                F0 = parsed;
            }
            if (double.TryParse(tbTap1Voltage.Text, out parsed))
            {
                V1 = parsed;
            }
            if (double.TryParse(tbTap1Frequency.Text, out parsed))
            {
                F1 = parsed;
            }

            var AllTap0_Steps = new List<double>();
            var AllTap1_Steps = new List<double>();

            // Unparsable step text is stored as NaN rather than skipped, so list index i always
            // matches text box i.
            double d = double.NaN;
            foreach (TextBox tbc in this.tbStepsA)
            {
                string temp = tbc.Text.Trim();
                AllTap0_Steps.Add((double.TryParse(temp, out d) ? d : double.NaN));
            }
            foreach (TextBox tbc in this.tbStepsB)
            {
                string temp = tbc.Text.Trim();
                AllTap1_Steps.Add((double.TryParse(temp, out d) ? d : double.NaN));
            }

            List<double> tap0_stepSettings = new List<double>();
            List<double> tap1_stepSettings = new List<double>();

            // GetRange(0, NumSteps) throws ArgumentException if fewer step boxes exist than the
            // branch needs. Double-tap branches mostly take 8 values from each of tbStepsA and
            // tbStepsB, while single-tap branches take 16 from tbStepsA only.
            TapAndNameStorage ts = ahwc.tnsDefaultType;
            if (ts.StorageType == ArbitraryStorageTypeEnum.DoubleWKW_TapPositionAndNameStorage)
            {
                int NumSteps = 8;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tap1_stepSettings.AddRange(AllTap1_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.Create_DoubleKWTapAndNameStorage(tns.LoadbankModelName, ahwc.HWConfig, V0, F0, tap0_stepSettings.ToArray(), V1, F1, tap1_stepSettings.ToArray());
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.SingleWKW_TapPositionAndNameStorage)
            {
                int NumSteps = 16;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.Create_SingleKWTapAndNameStorage(tns.LoadbankModelName, ahwc.HWConfig, V0, F0, tap0_stepSettings.ToArray());
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.SingleWKVAR_TapPositionAndNameStorage)
            {
                int NumSteps = 16;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.Create_SingleKVARTapAndNameStorage(tns.LoadbankModelName, ahwc.HWConfig, V0, F0, tap0_stepSettings.ToArray());
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.DoubleWKVAR_TapPositionAndNameStorage)
            {
                int NumSteps = 8;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tap1_stepSettings.AddRange(AllTap1_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.Create_DoubleKVARTapAndNameStorage(tns.LoadbankModelName, ahwc.HWConfig, V0, F0, tap0_stepSettings.ToArray(), V1, F1, tap1_stepSettings.ToArray());
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.ResolutionW_DoubleKW_TapPositionAndNameStorage)
            {
                // This double-tap kind takes 16 steps from each tap, unlike the other double-tap
                // branches, which take 8.
                int NumSteps = 16;
                double res = 1.0f;

                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tap1_stepSettings.AddRange(AllTap1_Steps.GetRange(0, NumSteps));
                res = double.NaN;
                tns = TapAndNameStorage.Create_ResolutionDoubleKWTapAndNameStorage(tns.LoadbankModelName, ahwc.HWConfig, res, V0, F0, tap0_stepSettings.ToArray(), V1, F1, tap1_stepSettings.ToArray());
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.SingleKW_TapPositionAndNameStorage)
            {
                int NumSteps = 16;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                // The plain kW storage kinds use factories that do not receive ahwc.HWConfig. The
                // two double kinds below differ only in passing NonRes_W_Fmt or Res_W_Fmt.
                tns = TapAndNameStorage.FromSingleTapKWSwitches(tns.LoadbankModelName, V0, F0, tap0_stepSettings.ToArray(), ValueStorageFormatEnum.NonRes_W_Fmt);
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.DoubleKW_TapPositionAndNameStorage)
            {
                int NumSteps = 8;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tap1_stepSettings.AddRange(AllTap1_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.FromDefinedDoubleTapKWSwitches(tns.LoadbankModelName, V0, F0, tap0_stepSettings.ToArray(), V1, F1, tap1_stepSettings.ToArray(), ValueStorageFormatEnum.NonRes_W_Fmt);
            }
            else if (ts.StorageType == ArbitraryStorageTypeEnum.Resolution_DoubleKW_TapPositionAndNameStorage)
            {
                int NumSteps = 8;
                tap0_stepSettings.AddRange(AllTap0_Steps.GetRange(0, NumSteps));
                tap1_stepSettings.AddRange(AllTap1_Steps.GetRange(0, NumSteps));
                tns = TapAndNameStorage.FromDefinedDoubleTapKWSwitches(tns.LoadbankModelName, V0, F0, tap0_stepSettings.ToArray(), V1, F1, tap1_stepSettings.ToArray(), ValueStorageFormatEnum.Res_W_Fmt);
            }


            return tns;
        }

        #endregion Reading UI Elements

        #region Button / Form Events

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Saves the dialog to the unit. Validation messages collect in ErrorOut, and a message box
        /// is shown at the end only if something was added. On success the dialog closes with
        /// DialogResult.OK and ErrorOut stays empty.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            string ErrorOut = "";

            SupportedHWConfigs sel = GetSelectedModelAsENUM();
            // Each dropdown read falls back to -1 cast into its enum. The Enum.IsDefined checks
            // below decide whether the value is a declared member.
            PowerMeterTypeEnum pm = GetVal(ddlPowerMeter, unchecked((PowerMeterTypeEnum)(-1)));
            UARTBaudRateEnum baudenm = GetVal(ddlBaudRate_COMA, unchecked((UARTBaudRateEnum)(-1)));
            UARTStopBitsEnum stopenm = GetVal(ddlStopBits_COMA, unchecked((UARTStopBitsEnum)(-1)));

            bool IsDefinedPowerMeter = Enum.IsDefined(typeof(PowerMeterTypeEnum), pm);
            bool IsDefinedBaud = Enum.IsDefined(typeof(UARTBaudRateEnum), baudenm);
            bool IsDefinedStop = Enum.IsDefined(typeof(UARTStopBitsEnum), stopenm);

            // A model value of -1 marks no valid model selection.
            bool IsSelectedProperly = ((int)sel == -1 ? false : true);
            if (!IsSelectedProperly)
            {
                ErrorOut += "Need to select a valid/supported Model Type.\r\n";
            }
            if (!IsDefinedPowerMeter)
            {
                ErrorOut += "Need to select a valid/supported Power Meter Type.\r\n";
            }
            if (!IsDefinedBaud)
            {
                ErrorOut += "Need to select a valid/supported Baud Rate.\r\n";
            }
            if (!IsDefinedStop)
            {
                ErrorOut += "Need to select a valid/supported Stops Bits.\r\n";
            }

            // The save goes ahead only if a full config was last read from the unit. The baud and
            // stop-bit checks also block the save.
            bool PasstheSanityChecks = ((lttc?.LastConfig != null && lttc.LastConfig.ValidParse == ValidParseEnum.FullParse) && IsSelectedProperly && IsDefinedPowerMeter && IsDefinedBaud && IsDefinedStop);
            if (PasstheSanityChecks)
            {
                int Model = (int)sel;
                string strRxSerialNumber = tbRxSerialNumber.Text.Trim();
                string strMAC = tbMACAddress.Text.Trim();
                // Log interval defaults to 300 when the box cannot be read; the zone timings and
                // amp limit default to 0.
                UInt16 ushPerOut = (UInt16)TB2UINT(tbLogIntervalSeconds, 300);
                // Slave mode and zone-1 coil count are saved as the dropdowns' SelectedIndex, so
                // item order in those lists is the stored value. An index of -1 cast to byte
                // becomes 255.
                Byte bySlaveMode = (byte)ddlSlaveMode.SelectedIndex;
                string strChildSN = tbChildSerialNumber.Text.Trim();
                Byte byMeterChoice = (byte)pm;
                UInt16 ushZone1On = (UInt16)TB2UINT(tbZone1MS_On, 0);
                UInt16 ushZone1Off = (UInt16)TB2UINT(tbZone1MS_Off, 0);
                UInt16 ushZone2On = (UInt16)TB2UINT(tbZone2MS_On, 0);
                UInt16 ushZone2Off = (UInt16)TB2UINT(tbZone2MS_Off, 0);
                Byte byNumCoilsInZone1 = (Byte)ddlZoneCoilCount.SelectedIndex;
                UInt16 ushAmpLimit = (UInt16)TB2UINT(tbMaxCurrentValue, 0);
                UInt16 ushUARTBaud = (UInt16)baudenm;
                UInt16 ushUARTStopBits = (UInt16)stopenm;
                string strUserSN = tbUserSerialNumber.Text.Trim();

                // Only the fields assigned below change on the last config read from the unit;
                // every other field keeps the value it had.
                LoadbankConfig lc = lttc.LastConfig;
                lc.Model = Model;
                lc.RxSerialNumber = strRxSerialNumber;
                lc.LogInterval = ushPerOut;
                lc.SlaveMode = bySlaveMode;
                lc.SlaveSerialNumber = strChildSN;
                lc.MeterChoice = byMeterChoice;
                lc.Zone1_ON_MS = ushZone1On;
                lc.Zone1_OFF_MS = ushZone1Off;
                lc.Zone2_ON_MS = ushZone2On;
                lc.Zone2_OFF_MS = ushZone2Off;
                lc.Zone1_CoilCount = byNumCoilsInZone1;
                lc.AmpLimit = ushAmpLimit;
                lc.UARTBaud = ushUARTBaud;
                lc.UARTStopBits = ushUARTStopBits;

                // SetMAC reports whether the text was accepted. When it is not, nothing is sent
                // and a MAC error is added instead.
                bool IsMACOkay = lc.SetMAC(strMAC);

                if (IsMACOkay)
                {
                    // The socket style is switched off before any transfer and back on after the
                    // success and failure branches alike.
                    lttc.SetSocketStyle(false);
                    System.Threading.Thread.Sleep(10);//10ms COMPORT TWEAK

                    System.Threading.Thread.Sleep(10);
                    System.Threading.Thread.Sleep(10);

                    Extracted.ResultStatus rsLoadbankConfigSave = Extracted.ResultStatus.OK;
                    Extracted.ResultStatus rsArbitraryStorageSave = Extracted.ResultStatus.OK;

                    rsLoadbankConfigSave = lttc.SetLoadbankConfig(lc);
                    System.Console.WriteLine(DateTime.Now.ToString() + " ::: SetLoadbankConfig(Model=" + lc.Model.ToString() + ") = " + rsLoadbankConfigSave.ToString());

                    // ClientDoesNotExist is treated the same as OK, so the storage and sensor
                    // steps still run.
                    if (rsLoadbankConfigSave == Extracted.ResultStatus.ClientDoesNotExist || rsLoadbankConfigSave == Extracted.ResultStatus.OK)
                    {
                        StringBuilder ResultToPrint = new StringBuilder("");
                        ResultToPrint.AppendLine();
                        ResultToPrint.AppendLine("Configs have been sent down to loadbank.");
                        ResultToPrint.AppendFormat("(Set Config Result: {0})", rsLoadbankConfigSave).AppendLine();

                        //start arbitrary storage
                        aHardwareConfig ahwc = aHardwareConfig.GetAConfigFromModelIndex(Model);

                        System.Threading.Thread.Sleep(10);//10ms COMPORT TWEAK

                        // Name starts as the hardware config's name and is only used in the
                        // console log line below.
                        string Name = ahwc.Name;

                        ArbitraryStorage abs = new ArbitraryStorage();
                        // The fresh storage is filled with 0xFF. When switch values do not come
                        // from the UI, this filled block is what gets sent.
                        abs.WipeData(0xFF);
                        if (ahwc.SwitchValuesComesFrom == ValueComesFrom.UserUI)
                        {
                            TapAndNameStorage tns = CreateStorageFromUI(ahwc);
                            // For UI-driven models the storage built from the text boxes replaces
                            // the filled block, and its model name replaces Name.
                            abs = tns;
                            Name = tns.LoadbankModelName;
                        }
                        rsArbitraryStorageSave = lttc.SetArbitraryStorage(abs);
                        System.Console.WriteLine(DateTime.Now.ToString() + " ::: SetArbitraryStorage(" + abs?.StoredInBytesType.ToString() + ", '" + Name + "') = " + rsArbitraryStorageSave.ToString());

                        ResultToPrint.AppendFormat("(Set SwitchValues Result: {0})", rsArbitraryStorageSave).AppendLine();//end arb storage

                        System.Threading.Thread.Sleep(10);//10ms COMPORT TWEAK
                        ArbitraryStorage abs2 = new ArbitraryStorage();
                        Extracted.ResultStatus rsArbitraryStorageRead2 = lttc.GetArbitraryStorage(out abs2);

                        System.Threading.Thread.Sleep(200);

                        // The feature check uses lttc.LastModel, the model last reported by the
                        // unit, not the model just selected in the dropdown.
                        bool SupportsConfigSensors = aHardwareConfig.CanUseThisFeature(lttc.LastModel, aHardwareConfig.FeatureEnum.sixeen_sensors);
                        if (SupportsConfigSensors)
                        {
                            //grab configsensors
                            LoadbankSensorConfig lsclast = lttc.LastSensorConfig;
                            // The sensor config is built from the UI and sent over
                            // lttc._sockASYNC.
                            LoadbankSensorConfig lsc = BuildSensorConfigFromUI();
                            lsc.Version = lsclast.Version;
                            lsc.Version = 0;
                            Extracted.ResultStatus rsSensorConfigSave = lttc.SetPeriphSensorConfig(lttc._sockASYNC, lsc);
                            ResultToPrint.AppendFormat("(Set SensorConfig Result: {0})", rsSensorConfigSave).AppendLine();
                            System.Threading.Thread.Sleep(200);
                        }

                        ResultToPrint.AppendLine().AppendLine();
                        ResultToPrint.AppendLine("Please reboot to apply changes.");
                        // The result box is modal, so the read-back calls below run only after the
                        // user dismisses it.
                        myMsgBox.ShowDialog(this, ResultToPrint.ToString(), "Saving...", false, false);


                        LoadbankModelData lmd1 = new LoadbankModelData();

                        // Config and model data are re-read after the save. A failure is only
                        // written to the console, and the dialog still closes with OK.
                        Extracted.ResultStatus rsReturnedGetLoadbankConfig = lttc.GetLoadbankConfig(out lc);

                        Extracted.ResultStatus rsReturnedGetModelData = lttc.GetModelData(out lmd1);

                        if (rsReturnedGetLoadbankConfig != Extracted.ResultStatus.OK ||
                            rsReturnedGetModelData != Extracted.ResultStatus.OK
                        )
                        {
                            System.Console.WriteLine(DateTime.Now.ToString() + " ::: rsReturnedGetLoadbankConfig = " + rsReturnedGetLoadbankConfig.ToString()
                                + ", rsReturnedGetModelData = " + rsReturnedGetModelData.ToString());
                        }
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else
                    {
                        // The failure text shows the result both as its number and its name.
                        ErrorOut += string.Format("Could not save config.{0}Result is: [{1}] {2}{3}", Environment.NewLine, (int)rsLoadbankConfigSave, rsLoadbankConfigSave, Environment.NewLine);
                    }

                    lttc.SetSocketStyle(true);
                    System.Threading.Thread.Sleep(10);//10ms COMPORT TWEAK
                }
                else
                {
                    ErrorOut += string.Format("Could not save config.{0}MAC Address does not appear to be valid.{1}", Environment.NewLine, Environment.NewLine);
                }
            }
            if (!string.IsNullOrEmpty(ErrorOut))
            {
                myMsgBox.ShowDialog(this, ErrorOut, "Failed To Save", false, true);
            }
        }

        #region Value AKA DataGridView Prompting
        /// <summary>
        /// Shows the input box preloaded with the text box's current text. On OK, the response is
        /// written back unless it is empty and AcceptEmptyValue is false. The dialog result is
        /// returned either way, and a null text box returns Cancel without prompting.
        /// </summary>
        private DialogResult StringPrompt(TextBox tb, string strMessage, string strTitle, bool AcceptEmptyValue, int MaxLength = 16)
        {
            DialogResult dr = DialogResult.Cancel;
            if (tb != null)
            {
                string CurrentTextValue = tb.Text ?? "";
                myIB.MaxLength = tb.MaxLength;
                myIB.MaxLength = MaxLength;
                dr = myIB.ShowDialog(this, strMessage, strTitle, CurrentTextValue, false);
                if (dr == DialogResult.OK)
                {
                    string strResponse = myIB.strResponse;
                    if (AcceptEmptyValue || !string.IsNullOrEmpty(strResponse))
                    {
                        tb.Text = strResponse;
                    }
                }
            }
            return dr;
        }
        /// <summary>
        /// Prompts for a whole number and clamps it into [MinValue, MaxValue]. With limits 2 and
        /// 3600, "5000" becomes 3600 and "1" becomes 2. An empty response leaves the text
        /// unchanged. The caret is moved to the start afterwards.
        /// </summary>
        private void NumericTimePrompt(TextBox tb, string strTitle, string strMessage, uint MaxValue, uint MinValue)
        {
            string CurrentTextValue = tb?.Text ?? "";
            myNIB.AllowDash = false;
            myNIB.AllowDecimal = true;
            DialogResult dr = myNIB.ShowDialog(this, strMessage, strTitle, CurrentTextValue, false);
            if (dr == DialogResult.OK)
            {
                string strResponse = myNIB.strResponse;
                uint uintResponse = 0;
                if (tb != null && !string.IsNullOrEmpty(strResponse))
                {
                    // Text that does not parse as uint, such as a decimal, is taken as 0 and
                    // then clamped like any other value.
                    uint.TryParse(strResponse, out uintResponse);
                    if (uintResponse > MaxValue)
                    {
                        uintResponse = MaxValue;
                    }
                    if (uintResponse < MinValue)
                    {
                        uintResponse = MinValue;
                    }
                    tb.Text = uintResponse.ToString();
                }
            }
            tb?.Select(0, 0);
        }
        /// <summary>
        /// Prompts for a non-negative decimal, rounded to two places, so "2.4567" is written as
        /// "2.46". With DoMaxValueCheck the upper limit is 65535 / 10 = 6553.5, so "7000" becomes
        /// 6553.5.
        /// </summary>
        private void NumericSwitchPrompt(TextBox tb, string strTitle, string strMessage, bool DoMaxValueCheck = true)
        {
            string CurrentTextValue = tb?.Text ?? "";
            double minenforcedvalueallowed = 0;
            double maxenforcedvalueallowed = 65535.0 / 10.0;
            myNIB.AllowDash = false;
            myNIB.AllowDecimal = true;
            DialogResult dr = myNIB.ShowDialog(this, strMessage, strTitle, CurrentTextValue, false);
            if (dr == DialogResult.OK)
            {
                string strResponse = myNIB.strResponse;
                double doubleResponse = 0;
                if (tb != null && !string.IsNullOrEmpty(strResponse))
                {
                    if (double.TryParse(strResponse, out doubleResponse))
                    {
                        doubleResponse = Math.Max(doubleResponse, minenforcedvalueallowed);
                        if (DoMaxValueCheck) { doubleResponse = Math.Min(doubleResponse, maxenforcedvalueallowed); }
                    }
                }
                // After OK, an empty or unparsable response leaves doubleResponse at 0, so the box
                // is set to "0".
                tb.Text = Math.Round(doubleResponse, 2).ToString();
            }
            tb?.Select(0, 0);
        }

        #endregion Value AKA DataGridView Prompting

        #region UI Interfaces


        /// <summary>
        /// The MAC prompt uses the text box's own MaxLength as its limit and rejects an empty
        /// answer.
        /// </summary>
        private void btEditMAC_Click(object sender, EventArgs e)
        {
            StringPrompt(tbMACAddress, "Set MAC Address", "MAC Address", false, tbMACAddress.MaxLength);
        }

        private void tbSerialNumber_MouseDown(object sender, MouseEventArgs e)
        {
            StringPrompt(tbRxSerialNumber, "Set " + strSNTitle, strSNTitle, false);
        }

        private void tbUserSerialNumber_MouseDown(object sender, MouseEventArgs e)
        {
            StringPrompt(tbUserSerialNumber, "Set User " + strSNTitle, strSNTitle, false);
        }

        private void tbChildSerialNumber_MouseDown(object sender, MouseEventArgs e)
        {
            // Unlike the other serial numbers, the child serial number accepts an empty answer, so
            // it can be cleared.
            StringPrompt(tbChildSerialNumber, "Set Child " + strSNTitle, strSNTitle, true);
        }

        private void tbLoadbankModelName_MouseDown(object sender, MouseEventArgs e)
        {
            StringPrompt(tbLoadbankModelName, "Set Loadbank Model Name", "Model Name", false);
        }

        /// <summary>
        /// The prompt message names the step by its parent control's Text.
        /// </summary>
        private void SwitchSetting_MouseDown_KW(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            NumericSwitchPrompt(tb, "kW", "Set kW for " + tb?.Parent?.Text);
        }

        /// <summary>
        /// Every step edit recomputes the capacity label from the current box values.
        /// </summary>
        private void SwitchSetting_TextChanged(object sender, EventArgs e)
        {
            UpdateCapacityLabel();
        }

        private void TapVoltageFrequency_TextChanged(object sender, EventArgs e)
        {
            UpdateCapacityLabel();
        }


        /// <summary>
        /// Builds one tap line, with volts and hertz rounded to whole numbers, in the form
        /// "480V@60Hz [VA] =&gt; W / VAR", each power term formatted by UNITS.DoubleToSIUnit.
        /// </summary>
        private static string PowerTriangleAsTapString(PowerTriangle pt)
        {
            StringBuilder sb = new StringBuilder("");
            sb.AppendFormat("{0:0}V@{1:0}Hz ", pt.SystemVolts, pt.Frequency);
            sb.AppendFormat("[{0}] => ", UNITS.DoubleToSIUnit(pt.VA, 0, "VA", 2, true));
            sb.AppendFormat("{0} / ", UNITS.DoubleToSIUnit(pt.W, 0, "W", 2, true));
            sb.AppendFormat("{0}", UNITS.DoubleToSIUnit(pt.VAR, 0, "VAR", 2, true));
            return sb.ToString();
        }
        /// <summary>
        /// Runs only when AllowedToUpdateCap is set and no update is already in progress. For
        /// UI-driven models it builds storage from the form and sums each tap's switch power
        /// triangles into one line per tap. For other models it shows the hardware config's
        /// capacity for tap position 0.
        /// </summary>
        private void UpdateCapacityLabel()
        {
            if (AllowedToUpdateCap && !AlreadyUpdating)
            {
                AlreadyUpdating = true;


                string MoreInfo = "";

                SupportedHWConfigs sel = GetSelectedModelAsENUM();
                aHardwareConfig ahwc = aHardwareConfig.GetAConfigFromModelIndex((int)sel);
                if (ahwc.SwitchValuesComesFrom == ValueComesFrom.UserUI)
                {
                    TapAndNameStorage ArbitraryStorageInUI = CreateStorageFromUI(ahwc);
                    var alltaps = ArbitraryStorageInUI.TheTaps;
                    for (int t = 0; t < alltaps.Count; t++)
                    {
                        TapDefinitionDouble tap = alltaps[t];
                        double Voltage = tap.Voltage;
                        double Frequency = tap.Frequency;
                        // Each tap's total starts as a zero-power triangle at the tap's voltage
                        // and frequency, and each switch's triangle is added to it with +.
                        PowerTriangle ttapwa = new PowerTriangle(0, 0, Voltage, Frequency);
                        for (int i = 0; i < tap.Values.Count; i++)
                        {
                            SwitchPowerPairDouble powrpair = tap.Values[i];
                            double W = powrpair.W_Value;
                            double VAR = powrpair.VAR_Value;
                            PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(Voltage, Frequency, W, VAR);

                            if (ttapwa == null)
                            {
                                ttapwa = pt;
                            }
                            else
                            {
                                ttapwa += pt;
                            }
                        }
                        MoreInfo += ttapwa != null ? PowerTriangleAsTapString(ttapwa) + "\r\n" : "";
                    }

                }
                else
                {
                    PowerTriangle pt = ahwc.GetTapPositionCapacity(0);
                    MoreInfo = PowerTriangleAsTapString(pt) + "\r\n";
                }
                lblCapacity.Text = MoreInfo;

                AlreadyUpdating = false;
            }
        }
        /// <summary>
        /// Coil timing prompts allow 0 up to MaxCoilTimingsValue milliseconds.
        /// </summary>
        private void ZoneCoilMS_MouseDown_KW(object sender, MouseEventArgs e)
        {
            TextBox tbmscoilmsturnonorofftiming = sender as TextBox;
            string Message = "Time in Milliseconds (Max: " + MaxCoilTimingsValue.ToString() + ")";
            string Title = "Set millisecond timing for " + tbmscoilmsturnonorofftiming?.Parent?.Text;
            NumericTimePrompt(tbmscoilmsturnonorofftiming, Message, Title, MaxCoilTimingsValue, 0);
        }

        private void tbMaxCurrentValue_MouseDown(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Amps keep the lower limit of 0 but skip the 6553.5 upper limit.
            NumericSwitchPrompt(tb, "Amps", "Set Amps for " + tb?.Parent?.Text, DoMaxValueCheck: false);
        }

        /// <summary>
        /// Labels the prompt by which of the four tap boxes raised the event. Any other sender gets
        /// "Tap" and "-?-". No upper limit is applied.
        /// </summary>
        private void TapVoltageFrequency_MouseDown(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string strTap = "Tap";
            string strUnits = "-?-";
            if (tb == tbTap0Voltage)
            {
                strTap = "Tap 0";
                strUnits = "Volts";
            }
            else if (tb == tbTap1Voltage)
            {
                strTap = "Tap 1";
                strUnits = "Volts";
            }
            else if (tb == tbTap0Frequency)
            {
                strTap = "Tap 0";
                strUnits = "Hz";
            }
            else if (tb == tbTap1Frequency)
            {
                strTap = "Tap 1";
                strUnits = "Hz";
            }
            NumericSwitchPrompt(tb, strUnits, "Set " + strUnits + " for " + strTap, DoMaxValueCheck: false);
        }

        /// <summary>
        /// The log interval is limited to 2 through 3600 seconds (60 * 60).
        /// </summary>
        private void tbLogIntervalSeconds_MouseDown(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            uint MinSeconds = 2;
            uint MaxSeconds = 60 * 60;
            string Message = "Time in Seconds (Max: " + MaxSeconds.ToString() + ", Min: " + MinSeconds.ToString() + ")";
            string Title = "Set Seconds timing for " + tb?.Parent?.Text;
            NumericTimePrompt(tb, Message, Title, MaxSeconds, MinSeconds);
        }
        #endregion UI Interfaces
        #endregion Button / Form Events
    }
}//end namespace
