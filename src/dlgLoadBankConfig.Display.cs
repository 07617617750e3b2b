/*
 * Fills and refreshes the display side of the load bank configuration dialog. Selecting a model in
 * the tree runs SetUIToMatch. It picks where the switch values come from: the model's own storage,
 * the unit's last stored block, the hardware config's defaults, or a power table. It then hands a
 * storage, or null, to FillInFromTapNameAndStorage, which writes tap voltage, frequency and
 * per-switch kW or kVAR boxes. Edits on the other tabs all funnel into ChangeUIForNonDefaultItems,
 * which recolors group boxes and tab headers and lists what differs from defaults. The sensor tab
 * handlers share lastSelectedSensorNode and lastSelectedLSCI, set on selection and read when an
 * item is edited.
 */
using System;
using System.Windows.Forms;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.HardwareConfigs;
using System.Drawing;
using System.Threading;

using NorvoRo.Loadbank.Extracted;

using NorvoRo.CustomControls;
using LoadBankUI.Dialogs;

namespace LoadBankUI
{
    public partial class dlgLoadBankConfig : LoadBankUI.Dialogs.dlgRxBase
    {
        #region Displaying Helpers

        /// <summary>
        /// Resets every step box to "0" and then either fills the switch and tap boxes from tns,
        /// or, when tns is null, hides the switch group and marks the first two switch positions
        /// red. The last step paints both rows of sixteen switch group boxes from the color array
        /// c.
        /// </summary>
        private void FillInFromTapNameAndStorage(TapAndNameStorage tns, SupportedHWConfigs sHWC)
        {
            Console.WriteLine("FillInFromTapNameAndStorage() for " + sHWC.ToString());
            //--- Model Name, Kind of ------------
            lblModelName.Text = sHWC.ToString() ?? "";

            // Entries left unset stay default(Color), which is Color.Empty. Lime entries mark
            // those positions on both rows; for example, Model21_2tap_24_1 lights positions 3 and
            // 4 (indices 2 and 3).
            Color[] c = new Color[16];
            if (sHWC == SupportedHWConfigs.Model12_2tap_106_2) { c[0] = Color.Lime; c[1] = Color.Lime; }
            if (sHWC == SupportedHWConfigs.Model1_2tap_105_2) { c[0] = Color.Lime; c[1] = Color.Lime; c[2] = Color.Lime; }
            if (sHWC == SupportedHWConfigs.Model17_2tap_24_2) { c[0] = Color.Lime; c[1] = Color.Lime; c[2] = Color.Lime; }
            if (sHWC == SupportedHWConfigs.Model21_2tap_24_1) { c[2] = Color.Lime; c[3] = Color.Lime; }

            // Each count defaults to every box in its row. Only the two DPS models shorten the A
            // count, to their config's unlocked switch number. A boxes at or past that index are
            // disabled and take the dialog's back color below; B boxes only have Enabled set.
            int numStepsA = tbStepsA.Length, numStepsB = tbStepsB.Length;
            if (sHWC == SupportedHWConfigs.Model15_DPS_Single_Tap)
                { numStepsA = DPSPatternSingleTapConfig.ModelUnLockedSwitchesA; }

            if (sHWC == SupportedHWConfigs.DPSPattern1Mv2)
                { numStepsA = DPSPattern1MConfig.ModelUnLockedSwitchesA; }

            // The texts are zeroed before any branch, so a null tns, or a storage type matching
            // neither branch below, shows zeros instead of the previous model's values.
            for (int i = 0; i < tbStepsA.Length; i++) { tbStepsA[i].Text = "0"; }
            for (int i = 0; i < tbStepsB.Length; i++) { tbStepsB[i].Text = "0"; }
            tbLoadbankModelName.Text = "";

            if (tns != null)
            {
                // This is true here, so every box inside the active step count and every tap box
                // becomes enabled.
                bool valueForEnabled = true;

                for (int i = 0; i < tbStepsA.Length; i++)
                {
                    tbStepsA[i].Enabled = (i < numStepsA) ? (valueForEnabled) : (false);
                    tbStepsA[i].BackColor = (i < numStepsA) ? (Color.White) : (this.BackColor);
                }

                for (int i = 0; i < tbStepsB.Length; i++)
                {
                    tbStepsB[i].Enabled = (i < numStepsB) ? (valueForEnabled) : (false);
                }
                tbLoadbankModelName.Enabled = valueForEnabled;
                tbTap0Voltage.Enabled = valueForEnabled;
                tbTap0Frequency.Enabled = valueForEnabled;
                tbTap1Voltage.Enabled = valueForEnabled;
                tbTap1Frequency.Enabled = valueForEnabled;
                gbSwitchSettings.Visible = true;

                tbLoadbankModelName.Text = tns.LoadbankModelName;
                //defaults for the text boxes we edit
                string mt0_voltage = "480";
                string mt0_frequency = "60";
                string mt1_voltage = "240";
                string mt1_frequency = "60";
                // Tap boxes start with their parent's back color and switch to White when the
                // matching tap is missing. With one tap, Tap0 keeps the parent color and Tap1
                // turns White; with none, both are White.
                Color colorForText_Tap0 = tbTap0Voltage.Parent.BackColor;
                Color colorForText_Tap1 = tbTap1Voltage.Parent.BackColor;
                if (tns.TheTaps.Count < 2) { colorForText_Tap1 = Color.White; }
                if (tns.TheTaps.Count < 1) { colorForText_Tap0 = Color.White; }
                tbTap0Voltage.BackColor = colorForText_Tap0;
                tbTap0Frequency.BackColor = colorForText_Tap0;
                tbTap1Voltage.BackColor = colorForText_Tap1;
                tbTap1Frequency.BackColor = colorForText_Tap1;

                // These are single-tap storage types: only tap 0 feeds the display, the Tap1 panel
                // and divider line are hidden, and every B switch panel is disabled and hidden.
                if (
                    (tns.StorageType == ArbitraryStorageTypeEnum.NoVoltage_SingleTap)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.DPSPattern_SingleWithFreq)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.DPSPattern_SingleWithFreq_U24)
                )
                {
                    if (tns.TheTaps.Count > 0)
                    {
                        mt0_voltage = tns.TheTaps[0].dVoltage.ToString() ?? "";
                        mt0_frequency = tns.TheTaps[0].dFrequency.ToString() ?? "";
                    }
                    tbTap0Voltage.BackColor = colorForText_Tap0;
                    lblHorizontalLine.Visible = false;
                    pnTap1.Visible = false;

                    // This selects the element of GetKValue's array: 0 for kW, and 1 for kVAR only
                    // when kVAR is stored and kW is not. When both are stored, kW is shown.
                    int loopOnFloatArrayType = 0;
                    string theLabelUnit = "kW";
                    if ((tns.storeKVAR == true) && (tns.storeKW == false))
                    {
                        theLabelUnit = "kVAR";
                        loopOnFloatArrayType = 1;
                    }
                    lblSwitchSettingsUnit.Text = theLabelUnit;
                    // SwitchesPerTap decides how many A panels stay visible. Panels past it are
                    // disabled and hidden, while their text keeps the "0" written earlier.
                    int showTheseManySwitches = tns.SwitchesPerTap;
                    TapDefinitionDouble theTap0 = (tns.TheTaps.Count > 0) ? (tns.TheTaps[0]) : (null);
                    for (int i = 0; i < tbStepsA.Length; i++)
                    {
                        if (i < showTheseManySwitches)
                        {
                            // When theTap0 is null, the whole null-conditional chain yields null,
                            // so the box shows 0.
                            double theValue = theTap0?.GetKValue(i)[loopOnFloatArrayType] ?? 0;
                            tbStepsA[i].Text = theValue.ToString() ?? "";
                            tbStepsA[i].Parent.Enabled = true;
                            tbStepsA[i].Parent.Visible = true;
                        }
                        else
                        {
                            tbStepsA[i].Parent.Enabled = false;
                            tbStepsA[i].Parent.Visible = false;
                        }
                    }
                    for (int i = 0; i < tbStepsB.Length; i++)
                    {
                        tbStepsB[i].Parent.Enabled = false;
                        tbStepsB[i].Parent.Visible = false;
                    }
                }
                else if (
                    (tns.StorageType == ArbitraryStorageTypeEnum.VoltageAndFreq_DualTaps)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.VoltageFreqAndType_DualTaps)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.VoltageAndFreq_DualTaps_U24)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.DPSPattern_Seperate)
                    || (tns.StorageType == ArbitraryStorageTypeEnum.DPSPattern_Seperate_U24)
                )
                {
                    // These are dual-tap storage types. Tap 0 and tap 1 each override the 480/60
                    // and 240/60 defaults only when present, and the Tap1 panel and divider appear
                    // only with at least two taps.
                    if (tns.TheTaps.Count > 0)
                    {
                        mt0_voltage = tns.TheTaps[0].dVoltage.ToString() ?? "";
                        mt0_frequency = tns.TheTaps[0].dFrequency.ToString() ?? "";
                    }
                    if (tns.TheTaps.Count > 1)
                    {
                        mt1_voltage = tns.TheTaps[1].dVoltage.ToString() ?? "";
                        mt1_frequency = tns.TheTaps[1].dFrequency.ToString() ?? "";
                    }
                    lblHorizontalLine.Visible = tns.TheTaps.Count > 1;
                    pnTap1.Visible = tns.TheTaps.Count > 1;

                    int loopOnFloatArrayType = 0;
                    string theLabelUnit = "kW";
                    if ((tns.storeKVAR == true) && (tns.storeKW == false))
                    {
                        theLabelUnit = "kVAR";
                        loopOnFloatArrayType = 1;
                    }
                    lblSwitchSettingsUnit.Text = theLabelUnit;
                    int showTheseManySwitches = tns.SwitchesPerTap;
                    //--- Tap0 up to showTheseManySwitches --------
                    TapDefinitionDouble theTap0 = (tns.TheTaps.Count > 0) ? (tns.TheTaps[0]) : (null);
                    for (int i = 0; i < tbStepsA.Length; i++)
                    {
                        if (i < showTheseManySwitches)
                        {
                            double theValue = theTap0?.GetKValue(i)[loopOnFloatArrayType] ?? 0;
                            tbStepsA[i].Text = theValue.ToString() ?? "";
                            tbStepsA[i].Parent.Enabled = true;
                            tbStepsA[i].Parent.Visible = true;
                        }
                        else
                        {
                            tbStepsA[i].Parent.Enabled = false;
                            tbStepsA[i].Parent.Visible = false;
                        }
                    }
                    //--- Tap1 up to showTheseManySwitches --------
                    TapDefinitionDouble theTap1 = (tns.TheTaps.Count > 1) ? (tns.TheTaps[1]) : (null);
                    // The B row uses the same SwitchesPerTap count as the A row but reads from tap
                    // 1. With fewer than two taps, every visible B box shows 0.
                    for (int i = 0; i < tbStepsB.Length; i++)
                    {
                        if (i < showTheseManySwitches)
                        {
                            double theValue = theTap1?.GetKValue(i)[loopOnFloatArrayType] ?? 0;
                            tbStepsB[i].Text = theValue.ToString() ?? "";
                            tbStepsB[i].Parent.Enabled = true;
                            tbStepsB[i].Parent.Visible = true;
                        }
                        else
                        {
                            tbStepsB[i].Parent.Enabled = false;
                            tbStepsB[i].Parent.Visible = false;
                        }
                    }
                }
                // These are written after both branches, so a storage type outside both lists
                // still gets the 480 V / 60 Hz and 240 V / 60 Hz defaults.
                tbTap0Voltage.Text = mt0_voltage;
                tbTap0Frequency.Text = mt0_frequency;
                tbTap1Voltage.Text = mt1_voltage;
                tbTap1Frequency.Text = mt1_frequency;
            }
            else
            {
                // With no storage, positions 1 and 2 turn red on both rows, overriding any Lime
                // set for the model above.
                c[0] = System.Drawing.Color.Red; c[1] = Color.Red;
                gbSwitchSettings.Visible = false;
            }

            GroupBox[] gba = new GroupBox[] {	gbSwitch1, gbSwitch2, gbSwitch3, gbSwitch4, gbSwitch5, gbSwitch6, gbSwitch7, gbSwitch8,
												gbSwitch9, gbSwitch10, gbSwitch11, gbSwitch12, gbSwitch13, gbSwitch14, gbSwitch15, gbSwitch16
											  };

            GroupBox[] gbb = new GroupBox[] {	gbSwitchB1, gbSwitchB2, gbSwitchB3, gbSwitchB4, gbSwitchB5, gbSwitchB6, gbSwitchB7, gbSwitchB8,
												gbSwitchB9, gbSwitchB10, gbSwitchB11, gbSwitchB12, gbSwitchB13, gbSwitchB14, gbSwitchB15, gbSwitchB16
											  };

            // c, gba and gbb each hold sixteen entries, so each group box gets the color at its
            // own index. The bounds checks only matter if the lengths ever differ.
            for (int i = 0; i < c.Length; i++)
            {
                if (i < gba.Length) { gba[i].BackColor = c[i]; }
                if (i < gbb.Length) { gbb[i].BackColor = c[i]; }
            }
        }

        //--------------------------------------------------------------------
        private void SetUIToMatch(CustomPreBuiltModel cmPassedIn)
        {
            // This stays false while fields are rewritten and is set back to true at the end, just
            // before UpdateCapacityLabel runs once with everything in place.
            AllowedToUpdateCap = false;
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");

            // A null model leaves these fallbacks: Unknown_Invalid, no storage, no power meter and
            // an amp limit of 0.
            SupportedHWConfigs passedInModelIndex = SupportedHWConfigs.Unknown_Invalid;
            TapAndNameStorage ourABS = null;
            PowerMeterTypeEnum ourPM = PowerMeterTypeEnum.NoPowerMeter_0;
            uint ourAmpLimit = 0;

            if (cmPassedIn != null)
            {
                passedInModelIndex = cmPassedIn.Model;
                ourABS = cmPassedIn.ABS;
                ourPM = cmPassedIn.PowerMeter;
                ourAmpLimit = cmPassedIn.AmpLimit;
            }

            int selectedModelAsInt = (int)passedInModelIndex;
            // The hardware config is looked up by the enum's integer value; its tnsDefaultType
            // serves as the fallback storage below.
            aHardwareConfig mCHC = aHardwareConfig.GetAConfigFromModelIndex(selectedModelAsInt);
            TapAndNameStorage dTNS = mCHC.tnsDefaultType;

            SetVal<PowerMeterTypeEnum>(ddlPowerMeter, ourPM, true);
            tbMaxCurrentValue.Text = ourAmpLimit.ToString() ?? "";

            // Storage is chosen in this order. First comes the model's own ABS when present. Next
            // comes the unit's last stored block, when the unit reports this same model and the
            // block's marker and checksum are good and its stored type matches the default's type.
            // Otherwise the default is used with its tap values cleared, or null when the base
            // model cannot be selected.
            if (mCHC.SwitchValuesComesFrom == ValueComesFrom.LastArbitraryStorage)
            {
                LoadbankConfig mDLC = lttc?.LastConfig;
                TapAndNameStorage mDTNS = TapAndNameStorage.FromArbitraryStorage(lttc?.LastArbitraryStorage);
                
                TapAndNameStorage tnsToUse = dTNS;
                // With no connection or no last config, the model compares as 0, so the unit only
                // matches a model whose index is 0.
                bool unitReportsThisModel = (mDLC?.Model ?? 0) == selectedModelAsInt;
                bool noModelStorage = ourABS == null;
                bool storedBlockMatches = (mDTNS != null) && (mDTNS.MarkerAndChecksumGood == true) && (mDTNS.StoredInBytesType == dTNS.StorageType);
                if (!noModelStorage) { tnsToUse = ourABS; }
                else if (unitReportsThisModel && noModelStorage && storedBlockMatches) { tnsToUse = mDTNS; }
                else
                {
                    tnsToUse = dTNS;
                    // The clear runs before the BaseModelCannotBeSelected check, so it happens
                    // even when tnsToUse is then set to null.
                    for (int i = 0; i < tnsToUse.TheTaps.Count; i++) { tnsToUse.TheTaps[i].Values.Clear(); }// avoid mixing up with old device settings
                    if (mCHC.BaseModelCannotBeSelected)
                    {
                        tnsToUse = null;
                    }
                }

                // The OK button is disabled here after AfterSelect has already enabled it, so this
                // later call wins. FillInFromTapNameAndStorage then hides the switch group and
                // marks positions 1 and 2 red.
                if (tnsToUse == null)
                {
                    btOK.Enabled = false;
                }

                FillInFromTapNameAndStorage(tnsToUse, passedInModelIndex);
            }
            else
            {
                // Fixed-value models read their switch table from the hardware config at the
                // unit's current tap position, falling back to position 0 when that is empty. The
                // text gets a "volts @ Hz" header, then one "(n) [VA] => W / VAR" line per switch.
                int currentTapPosition = Nodes.LoadbankDetails.GetCurrentTapPosition(lttc);
                PowerTriangle[] vaArray = mCHC.GetTapPositionPowerValues(currentTapPosition);
                if (vaArray.Length == 0) { vaArray = mCHC.GetTapPositionPowerValues(0); }
                if (vaArray.Length > 0)
                {
                    double tapVolts = vaArray[0].SystemVolts;
                    double tapFreqs = vaArray[0].Frequency;
                    sb.AppendFormat("{0} @ {1}", UNITS.DoubleToSIUnit(tapVolts, digits: 0, unitLabel: "V", useDemarcation: true)
                    , UNITS.DoubleToSIUnit(tapFreqs, 0, "Hz", 1, useDemarcation: true)).AppendLine();
                }
                for (int i = 0; i < vaArray.Length; i++)
                {
                    PowerTriangle pT = vaArray[i];
                    sb.AppendFormat("({0}) ", i + 1);
                    sb.AppendFormat("[{0}] => ", UNITS.DoubleToSIUnit(pT.VA, digits: 0, unitLabel: "VA", useDemarcation: true));
                    sb.AppendFormat("{0} / ", UNITS.DoubleToSIUnit(pT.W, digits: 0, unitLabel: "W", useDemarcation: true));
                    sb.AppendFormat("{0}", UNITS.DoubleToSIUnit(pT.VAR, digits: 0, unitLabel: "VAR", useDemarcation: true));
                    sb.AppendLine();
                }

                // No storage is passed here, so the editable switch group is hidden and the model
                // info text carries the power table instead.
                FillInFromTapNameAndStorage(null, passedInModelIndex);
            }

            // The LastArbitraryStorage branch never writes to sb, so that path always ends up
            // here, as does an empty power table at both positions. The sub-model hint is skipped
            // for the unknown, SVG and drive speed controller entries.
            if (sb.Length == 0)
            {
                sb.AppendLine("No available switches to show.");
                if ((passedInModelIndex != SupportedHWConfigs.Unknown_Invalid) && (passedInModelIndex != SupportedHWConfigs.Unknown_0)
            && (passedInModelIndex != SupportedHWConfigs.SVG_FanUnit_10000) && (passedInModelIndex != SupportedHWConfigs.SVG_DimCabinet_10001) && (passedInModelIndex != SupportedHWConfigs.DriveSpeedController_10002))
                {
                    sb.AppendLine("Please check for sub-models.");
                }
            }

            AllowedToUpdateCap = true;
            UpdateCapacityLabel();

            bool aTabTest = false;

            //--- For this type of unit, we want to store the sensor data for producing graphs.
            //---     So, force the sensor tab on so the repeater stuff will happen.
            if ((lttc as aTCPThread)?.SocketConnected == true)
            {
                // Otherwise aTabTest stays false. The model data mixes the selected model index
                // with the connected unit's version and board generation before the
                // RepeaterStorage feature check.
                LoadbankModelData tMD = new LoadbankModelData();
                tMD.Version = lttc.LastModel.Version;
                tMD.iModel = selectedModelAsInt;
                tMD._BoardGeneration = lttc.LastModel._BoardGeneration;
                aTabTest = aHardwareConfig.CanUseThisFeature(tMD, aHardwareConfig.FeatureEnum.RepeaterStorage);
            }

            DecideTabState(tabSensors, aTabTest);
            lblModelInfo.Text = sb.ToString();
        }

        #endregion Displaying Helpers

        #region MODELS - Stuff Having To Do With The Model Numbers Tree View

        /// <summary>
        /// Runs only once the initial load is done. A prompt appears only when crossing into or out
        /// of LC_LiquidCooled. Nodes without a CustomPreBuiltModel tag count as Unknown_Invalid, so
        /// moving from a LiquidCooled model to a category node also asks. OK rebuilds the sensor
        /// tree; Cancel sets e.Cancel so the old node stays selected.
        /// </summary>
        private void tvModelListing_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (FLAG_DoneDoingInitialLoad == true)
            {
                CustomPreBuiltModel oldSelected = tvModelListing.SelectedNode?.Tag as CustomPreBuiltModel;
                CustomPreBuiltModel newSelected = e.Node?.Tag as CustomPreBuiltModel;
                SupportedHWConfigs oldModel = oldSelected?.Model ?? SupportedHWConfigs.Unknown_Invalid;
                SupportedHWConfigs newModel = newSelected?.Model ?? SupportedHWConfigs.Unknown_Invalid;

                if ((oldModel != SupportedHWConfigs.LC_LiquidCooled) && (newModel == SupportedHWConfigs.LC_LiquidCooled))
                {
                    string theMessage = "\r\n";
                    theMessage += "Selecting a LiquidCooled model will force a default sensor config.\r\n";
                    theMessage += "The settings will need to be corrected before use.\r\n\r\n";
                    theMessage += "Continue?";
                    DialogResult dR = myMsgBox.ShowDialog(this, theMessage, "Sensor Config Change", hasCancel: true, defaultIsOK: true);
                    if (dR == DialogResult.OK)
                    {
                        FillInDummiedUpSensorsTree(newSelected);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                //----------------------------------------------
                else if ((oldModel == SupportedHWConfigs.LC_LiquidCooled) && (newModel != SupportedHWConfigs.LC_LiquidCooled))
                {
                    string theMessage = "\r\n";
                    theMessage += "Leaving the LiquidCooled models will force a disabled sensor config.\r\n";
                    theMessage += "Any existing sensor configurations will be wiped out.\r\n\r\n";
                    theMessage += "Continue?";
                    DialogResult dR = myMsgBox.ShowDialog(this, theMessage, "Sensor Config Change", hasCancel: true, defaultIsOK: true);
                    if (dR == DialogResult.OK)
                    {
                        FillInBlankSensorsTree();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// OK is enabled only for nodes tagged with a model, and it is set before SetUIToMatch so
        /// that call can still disable it when no storage is usable.
        /// </summary>
        private void tvModelListing_AfterSelect(object sender, TreeViewEventArgs e)
        {
            CustomPreBuiltModel clpm = e.Node?.Tag as CustomPreBuiltModel;
            btOK.Enabled = clpm != null;
            SetUIToMatch(clpm);
            if (ChangingLoadbankModelForcesSwitchTab == true)
            {
                colorTabControl1.SelectedTab = tabSwitches;
            }
        }
        #endregion MODELS - Stuff Having To Do With The Model Numbers Tree View

        #region Control Event Handlers

        private void lblMainDivderLine_Paint(object sender, PaintEventArgs e)
        {
            // Draws a solid blue border around the divider label's display rectangle.
            ControlPaint.DrawBorder(e.Graphics, lblMainDivderLine.DisplayRectangle, Color.Blue, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Prompts for the serial number, then the MAC address. Each prompt must return OK before
        /// the next step runs.
        /// </summary>
        private void btQuickInitialSet_Click(object sender, EventArgs e)
        {
            DialogResult dRS = StringPrompt(tbRxSerialNumber, "Set " + strSNTitle, strSNTitle, false, 16);
            if (dRS == DialogResult.OK)
            {
                // These two placeholder MAC values are blanked so the prompt opens empty instead
                // of showing them.
                if (tbMACAddress.Text.Equals("000000000000") || tbMACAddress.Text.Equals("0123456789AB"))
                {
                    tbMACAddress.Text = "";
                }
                DialogResult dRAddr = StringPrompt(tbMACAddress, "Set MAC Address", "MAC Address", false, tbMACAddress.MaxLength);
                if (dRAddr == DialogResult.OK)
                {
                    // Reapplies the currently selected model with an IgnoreTheABS storage, no
                    // power meter and an amp limit of 0, so the tabs reset to that model's
                    // baseline.
                    SupportedHWConfigs model = GetSelectedModelAsENUM();
                    SelectLoadbankModelFrom(new CustomPreBuiltModel(model, new IgnoreTheABS(), PowerMeterTypeEnum.NoPowerMeter_0, 0));
                }
            }
        }

        /// <summary>
        /// This and each handler below recompute the non-default markers from scratch on every
        /// change, so the order of edits doesn't matter.
        /// </summary>
        private void ddlPowerMeter_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void tbZone1MS_Off_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void tbZone1MS_On_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void tbZone2MS_Off_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void tbZone2MS_On_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void ddlZoneCoilCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void tbLogIntervalSeconds_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
            // 300 is passed as TB2UINT's fallback, matching the log interval default checked in
            // ChangeUIForNonDefaultItems.
            lblLogIntervalTime.Text = UITheme.TimeSpanToString(TimeSpan.FromSeconds(TB2UINT(tbLogIntervalSeconds, 300)));
        }

        private void tbMaxCurrentValue_TextChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void ddlBaudRate_COMA_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }

        private void ddlStopBits_COMA_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeUIForNonDefaultItems();
        }
        #endregion Control Event Handlers

        #region Displaying Non Default Values

        /// <summary>
        /// Reads every watched control, compares it with its default, and sets flags for it.
        /// Non-default values get Lime group boxes and tab headers; a bad read of the power meter,
        /// baud rate or stop bits gets Red. A null header color is passed when a tab holds only
        /// defaults. The state is rebuilt whole on every call.
        /// </summary>
        private void ChangeUIForNonDefaultItems()
        {
            Color colorForPowerMeter = default(Color);
            Color colorForBaudRate = default(Color);
            Color colorForStopBit = default(Color);
            Color? tabHeaderColorForOther = null;

            bool hasNonDefaultPowerMeter = false;
            bool hasNonDefaultOther = false;
            bool hasNonDefaultMaxAmps = false;
            bool hasNonDefaultTimings = false;
            bool hasNonDefaultSerialPort = false;
            bool hasNonDefaultCAN = false;

            PowerMeterTypeEnum tPMA = GetVal<PowerMeterTypeEnum>(ddlPowerMeter, badPM);
            if (tPMA != PowerMeterTypeEnum.NoPowerMeter_0) //If PowerMeterTypeEnum.NoPowerMeter_0, no indication
            {
                hasNonDefaultPowerMeter = true;
                colorForPowerMeter = Color.Lime;
            }
            // This runs after the Lime check, so a bad power meter read ends up Red.
            if (tPMA == badPM) { colorForPowerMeter = Color.Red; }

            //--- Check for the Zone 1 and Zone 2 non default values ----------------

            if ((ushort)TB2UINT(tbZone1MS_Off, 0) != 0) { hasNonDefaultTimings = true; }
            // Values are compared after a cast to ushort, so only the low 16 bits count; 65536
            // compares as 0 and reads as default.
            if ((ushort)TB2UINT(tbZone1MS_On, 0) != 0) { hasNonDefaultTimings = true; }
            if ((ushort)TB2UINT(tbZone2MS_Off, 0) != 0) { hasNonDefaultTimings = true; }
            if ((ushort)TB2UINT(tbZone2MS_On, 0) != 0) { hasNonDefaultTimings = true; }
            //--- Check for the coil count non default value ----------------
            if (ddlZoneCoilCount.SelectedIndex != 0) { hasNonDefaultTimings = true; }
            //--- Check for Log Interval non default value ----------------
            if ((ushort)TB2UINT(tbLogIntervalSeconds, 300) != 300) { hasNonDefaultOther = true; }
            // Slave mode and the child serial number raise the same flag as the log interval, and
            // the summary text reports all three as "Log Interval".
            if (ddlSlaveMode.SelectedIndex != 0) { hasNonDefaultOther = true; }

            if (!string.IsNullOrEmpty(tbChildSerialNumber.Text)) { hasNonDefaultOther = true; }
            if ((ushort)TB2UINT(tbMaxCurrentValue, 0) != 0) { hasNonDefaultMaxAmps = true; }
            //--------------------

            UARTBaudRateEnum tBaud_COMA = GetVal<UARTBaudRateEnum>(ddlBaudRate_COMA, badBaud);
            UARTStopBitsEnum tSB_COMA = GetVal<UARTStopBitsEnum>(ddlStopBits_COMA, badStopBits);
            // An enum value of 0 is treated as the default for baud rate and stop bits.
            if (tBaud_COMA != 0) { hasNonDefaultSerialPort = true; colorForBaudRate = Color.Lime; }
            if (tSB_COMA != 0) { hasNonDefaultSerialPort = true; colorForStopBit = Color.Lime; }
            // Red is applied only inside this block and overrides Lime for both the group box and
            // the Other tab header. Stop bits are checked last, so their color wins the header
            // when both reads are bad.
            if (hasNonDefaultOther | hasNonDefaultMaxAmps | hasNonDefaultSerialPort)
            {
                tabHeaderColorForOther = Color.Lime;
                if (tBaud_COMA == badBaud) { colorForBaudRate = Color.Red; tabHeaderColorForOther = colorForBaudRate; }
                if (tSB_COMA == badStopBits) { colorForStopBit = Color.Red; tabHeaderColorForOther = colorForStopBit; }
            }
            //-------------------------------------------------------
            gbPowerMeter.BackColor = colorForPowerMeter;
            gbUARTBaudRate.BackColor = colorForBaudRate;
            gbUARTStopBits.BackColor = colorForStopBit;

            Color? tabHeaderColorForCoilTimings = !hasNonDefaultTimings ? (Color?)null : Color.Lime;
            colorTabControl1.AddTabHeaderColor(tabCoilTimings, tabHeaderColorForCoilTimings);

            colorTabControl1.AddTabHeaderColor(tabOther, tabHeaderColorForOther);

            Color? tabHeaderColorForCAN = !hasNonDefaultCAN ? (Color?)null : Color.Lime;
            colorTabControl1.AddTabHeaderColor(tabCANBus, tabHeaderColorForCAN);

            gbPowerMeter.Refresh();
            colorTabControl1.Refresh();

            //----- Report non default values above the first tab --------
            //--- Should be Lime
            lblNonDefaultValues.Visible = hasNonDefaultPowerMeter | hasNonDefaultOther | hasNonDefaultMaxAmps | hasNonDefaultTimings | hasNonDefaultSerialPort;
            lblNonDefaultValues.BackColor = Color.Lime;

            string finalMess = "Unit has non-default values:\r\n";
            if (hasNonDefaultPowerMeter) { finalMess += "Power Meter\r\n"; }
            if (hasNonDefaultOther) { finalMess += "Log Interval\r\n"; }
            if (hasNonDefaultMaxAmps) { finalMess += "Max Amps\r\n"; }
            if (hasNonDefaultTimings) { finalMess += "Coil Timings\r\n"; }
            if (hasNonDefaultSerialPort) { finalMess += "Serial Port\r\n"; }
            lblNonDefaultValues.Text = finalMess;
        }
        #endregion  Displaying Non Default Values

        #region Sensors Tab - Events Of Original GUI

        private void tvSensors_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double click anywhere on the tree edits whatever lastSelectedLSCI and
            // lastSelectedSensorNode hold, which AfterSelect keeps current.
            EditSensorConfigItem();
        }

        private void tvSensors_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
        }

        private void tvSensors_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Records the node and its sensor item for EditSensorConfigItem. A node without an
            // item tag stores a null item, which makes editing do nothing.
            TreeNode newNode = e.Node;
            LoadbankSensorConfigItem newLSCI = newNode?.Tag as LoadbankSensorConfigItem;
            lastSelectedSensorNode = newNode;
            lastSelectedLSCI = newLSCI;

            if (newLSCI != null)
            {
                SetSensorsUIForItem(newLSCI);
            }
            else
            {
                string detailString = "";
                // Assumes the tree always has a root at index 0. Selecting the root lists each
                // tagged child's text, one per line; any other untagged node clears the detail
                // box.
                TreeNode rootNode = tvSensors.Nodes[0]; //The "ROOT"
                if (rootNode == newNode) //Show all the sensors, one per line.
                {
                    foreach (TreeNode rNode in rootNode.Nodes)
                    {
                        LoadbankSensorConfigItem aLSCI = rNode.Tag as LoadbankSensorConfigItem;
                        if (aLSCI != null)
                        {
                            detailString += aLSCI.ToString() + "\r\n";
                        }
                    }
                }
                SetTextThreadSafe(tbSensorConfigItemDetail, detailString);
            }
        }

        private void EditSensorConfigItem()
        {
            LoadbankSensorConfigItem nLSCI = lastSelectedLSCI;
            TreeNode nNode = lastSelectedSensorNode;
            if ((nLSCI != null) && (nNode != null))
            {
                // The label is the node's index under the root plus one, padded to two digits; for
                // example, index 4 becomes "05", and a node not under the root gives -1 and so
                // "00".
                int nodeNumber = tvSensors.Nodes[0].Nodes.IndexOf(nNode);
                string strNodeNumber = (nodeNumber + 1).ToString().PadLeft(2, '0');
                dlgSensorConfigItem dlg = new dlgSensorConfigItem();
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.LoadedLSCI = nLSCI;
                dlg.SectionText = "Settings: " + strNodeNumber;
                DialogResult dlgResult = dlg.ShowDialog(this);
                if (dlgResult == DialogResult.OK)
                {
                    LoadbankSensorConfigItem liMOK = dlg.GetSensorItemFromUI();
                    // The node text becomes "NN]  [pertype]", with "[sensortype]" appended only
                    // when pertype is non-zero.
                    string alteredDisplayText = string.Format("{0}]  [{1}]", strNodeNumber, liMOK.pertype);
                    if (liMOK.pertype != 0)
                    {
                        alteredDisplayText += string.Format("[{0}]", liMOK.sensortype);
                    }
                    nNode.Tag = liMOK;
                    nNode.Text = alteredDisplayText;
                    SetSensorsUIForItem(liMOK);
                    UpdateUISensorsModified();
                }
                // The dialog is disposed whatever its result. The node is reselected afterwards,
                // so the tree points back at the edited item.
                dlg.Dispose();

                tvSensors.SelectedNode = nNode;
            }
        }

        private void UpdateUISensorsModified()
        {
            // Compares the tree as it now stands against the unit's last sensor config. A
            // difference shows the label and tints the Sensors tab Lime.
            bool isSame = LoadbankSensorConfig.isSame(BuildSensorConfigFromUI(), lttc.LastSensorConfig);
            lblSensorsDifferenceState.Visible = !isSame;
            colorTabControl1.AddTabHeaderColor(tabSensors, isSame ? (Color?)null : Color.Lime);
            colorTabControl1.Refresh();
        }

        private void LoadAConfigByName(string strConfigName)
        {
            LoadbankSensorConfig mlbsc = LoadbankSensorConfig.GetPreBuiltSensorConfig(strConfigName);
            string[] theNames = LoadbankSensorConfig.GetSensorConfigNames(strConfigName);
            string strMess = "";
            strMess += "\r\nLoad the Sensor Config for " + strConfigName + ":\r\n\r\n";
            // Empty names are skipped but numbering follows the slot position, so names in slots 1
            // and 3 show as "1]" and "3]".
            for (int ts = 0; ts < theNames.Length; ts++)
            {
                if (theNames[ts] != "")
                {
                    string strName = (ts + 1).ToString() + "] " + theNames[ts];
                    strMess += "   " + strName + "\r\n";
                }
            }
            strMess += "\r\n";
            // The box's alignment is switched to left for this list and restored right after.
            // Cancel is the default button, and only OK applies the config.
            var panMessWas = myMsgBox.MessageAlignment;
            myMsgBox.MessageAlignment = ContentAlignment.MiddleLeft;
            DialogResult qDR = myMsgBox.ShowDialog(this, strMess, "Load Sensor Config: " + strConfigName, hasCancel: true, defaultIsOK: false);
            myMsgBox.MessageAlignment = panMessWas;
            if (qDR == DialogResult.OK)
            {
                SetSenorsUIFromConfig(mlbsc, theNames);
            }
        }

        private void btSensorsEditConfigItem_Click(object sender, EventArgs e)
        {
            EditSensorConfigItem();
        }


        private void btSensorsSaveConfigTest_Click(object sender, EventArgs e)
        {
            StandAloneSensorConfigSave();
        }

        /// <summary>
        /// Sends the sensor tree to the unit on its own, the way Save sends it with the rest of
        /// the config, and shows the result.
        /// </summary>
        private void StandAloneSensorConfigSave()
        {
            // The send runs between SetSocketStyle(false) and SetSocketStyle(true) using
            // lttc._sockASYNC. The returned status is shown whatever its value.
            LoadbankSensorConfig lsc = BuildSensorConfigFromUI();
            lttc.SetSocketStyle(false);
            ResultStatus rsSensorConfigSave = lttc.SetPeriphSensorConfig(lttc._sockASYNC, lsc);
            lttc.SetSocketStyle(true);
            myMsgBox.ShowDialog(this, string.Format("\r\n(Set SensorConfig Result: {0})\r\n", rsSensorConfigSave), "Saving...", false, false);
        }

        private void btSensorsDefaultLC20_Click(object sender, EventArgs e)
        {
            LoadAConfigByName("LC20");
        }

        private void btSensorsDefaultWC250_Click(object sender, EventArgs e)
        {
            // This button loads the config named "LC10".
            LoadAConfigByName("LC10");
        }

        //--------------------------------------------------------------------------
        private void btSensorsRefreshConfig_Click(object sender, EventArgs e)
        {
            // The button is disabled while the refresh request is posted. Three rounds of DoEvents
            // plus 100 ms sleeps give about 300 ms before lttc.LastSensorConfig is read; if
            // nothing new has arrived by then, the previous config is what gets shown.
            btSensorsRefreshConfig.Enabled = false;
            LoadBank.SetRequest_RefreshPeripheralConfig();
            Application.DoEvents();
            Thread.Sleep(100);
            Application.DoEvents();
            Thread.Sleep(100);
            Application.DoEvents();
            Thread.Sleep(100);
            string[] theNames = new string[0];
            // Slot names come from the unit's last reported hardware config name, not from the
            // model selected in the dialog.
            theNames = LoadbankSensorConfig.GetSensorConfigNames(lttc.LastHardwareConfig.Name);

            SetSenorsUIFromConfig(lttc.LastSensorConfig, theNames);

            btSensorsRefreshConfig.Enabled = true;
        }
        #endregion Sensors Tab - Events Of Original GUI

        #region Sensor Stuff Under Development
        private LoadbankSensorConfig BuildSensorConfigFromUI()
        {
            // Test is set to a fixed marker value. Each tagged child of the root is copied into
            // Sensors at its own index, untagged children leave that slot as the new config had
            // it, and a root with more children than Sensors has slots would index past its end.
            LoadbankSensorConfig final = new LoadbankSensorConfig();
            final.Test = 0x98765432;
            var theConfigText = tvSensors.Nodes[0].Nodes;
            for (int i = 0; i < theConfigText.Count; i++)
            {
                LoadbankSensorConfigItem tTag = theConfigText[i].Tag as LoadbankSensorConfigItem;
                if (tTag != null)
                {
                    final.Sensors[i] = tTag;
                }
            }
            return final;
        }
        #endregion Sensor Stuff Under Development
    }
}
