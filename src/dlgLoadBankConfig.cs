/*
 * Implements a Windows Forms dialog that shows a load bank's stored configuration and a tree of
 * allowed load bank models to pick from. The configuration covers identity fields, switch step
 * values, coil timings, the power meter, serial port settings and sensors. The caller assigns the
 * connection through LoadBank before the form loads. The Load handler then wires input handlers,
 * fills the drop-down lists and the model tree, and copies the connection's last parsed
 * configuration into the controls. The current model is found by building a CustomPreBuiltModel
 * from that configuration and searching the tree from the strictest match to the loosest. Tabs for
 * CAN bus and sensors are added or removed according to what the connected model supports.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using CustomControls = NorvoRo.CustomControls;
using Dlgs = NorvoRo.Dialogs;
using Loadbank = NorvoRo.Loadbank;
using vLB = NorvoRo.Loadbank.Extracted;

using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

using LoadBankUI.Dialogs;
using System.Data;

namespace LoadBankUI
{
    public partial class dlgLoadBankConfig : dlgRxBase
    {
        #region Controls
        private CustomControls.BorderedGroupBox gbRxSerialNumber;
        private TextBox tbRxSerialNumber;
        private CustomControls.BorderedGroupBox gbMACAddress;
        private TextBox tbMACAddress;
        private Label lbLoadbankConfig;
        private Button btOK;
        private Button btCancel;
        private Label lbIPAddress;
        private Button btEditMAC;
        private CustomControls.BorderedGroupBox gbSwitch1;
        private TextBox tbSwitchValue1;
        private CustomControls.BorderedGroupBox gbSwitch2;
        private TextBox tbSwitchValue2;
        private CustomControls.BorderedGroupBox gbSwitch4;
        private TextBox tbSwitchValue4;
        private CustomControls.BorderedGroupBox gbSwitch3;
        private TextBox tbSwitchValue3;
        private CustomControls.BorderedGroupBox gbSwitch6;
        private TextBox tbSwitchValue6;
        private CustomControls.BorderedGroupBox gbSwitch5;
        private TextBox tbSwitchValue5;
        private CustomControls.BorderedGroupBox gbSwitch7;
        private TextBox tbSwitchValue7;
        private CustomControls.BorderedGroupBox gbSwitchSettings;
        private CustomControls.BorderedGroupBox gbSwitch16;
        private TextBox tbSwitchValue16;
        private CustomControls.BorderedGroupBox gbSwitch9;
        private TextBox tbSwitchValue9;
        private CustomControls.BorderedGroupBox gbSwitch15;
        private TextBox tbSwitchValue15;
        private CustomControls.BorderedGroupBox gbSwitch11;
        private TextBox tbSwitchValue11;
        private CustomControls.BorderedGroupBox gbSwitch14;
        private TextBox tbSwitchValue14;
        private CustomControls.BorderedGroupBox gbSwitch10;
        private TextBox tbSwitchValue10;
        private CustomControls.BorderedGroupBox gbSwitch12;
        private TextBox tbSwitchValue12;
        private CustomControls.BorderedGroupBox gbSwitch13;
        private TextBox tbSwitchValue13;
        private CustomControls.BorderedGroupBox gbSwitch8;
        private TextBox tbSwitchValue8;
        private CustomControls.BorderedGroupBox gbLoadbankModelName;
        private TextBox tbLoadbankModelName;
        private CustomControls.BorderedGroupBox gbTapRatingsUnit;
        private Label lblHorizontalLine;
        private Label lblSwitchSettingsUnit;
        private TreeView tvModelListing;
        private Label lblSwitchWarning;
        private Label lblModelName;
        private Label lblModelInfo;
        private PictureBox pbWarning;
        private Label lblIncorrectSelectionWarning;
        private CustomControls.BorderedGroupBox gbSwitchB16;
        private TextBox tbSwitchBValue16;
        private CustomControls.BorderedGroupBox gbSwitchB9;
        private TextBox tbSwitchBValue9;
        private CustomControls.BorderedGroupBox gbSwitchB15;
        private TextBox tbSwitchBValue15;
        private CustomControls.BorderedGroupBox gbSwitchB11;
        private TextBox tbSwitchBValue11;
        private CustomControls.BorderedGroupBox gbSwitchB14;
        private TextBox tbSwitchBValue14;
        private CustomControls.BorderedGroupBox gbSwitchB10;
        private TextBox tbSwitchBValue10;
        private CustomControls.BorderedGroupBox gbSwitchB12;
        private TextBox tbSwitchBValue12;
        private CustomControls.BorderedGroupBox gbSwitchB13;
        private TextBox tbSwitchBValue13;
        private CustomControls.BorderedGroupBox gbSwitchB8;
        private TextBox tbSwitchBValue8;
        private CustomControls.BorderedGroupBox gbSwitchB1;
        private TextBox tbSwitchBValue1;
        private CustomControls.BorderedGroupBox gbSwitchB7;
        private TextBox tbSwitchBValue7;
        private CustomControls.BorderedGroupBox gbSwitchB3;
        private TextBox tbSwitchBValue3;
        private CustomControls.BorderedGroupBox gbSwitchB6;
        private TextBox tbSwitchBValue6;
        private CustomControls.BorderedGroupBox gbSwitchB2;
        private TextBox tbSwitchBValue2;
        private CustomControls.BorderedGroupBox gbSwitchB4;
        private TextBox tbSwitchBValue4;
        private CustomControls.BorderedGroupBox gbSwitchB5;
        private TextBox tbSwitchBValue5;
        private CustomControls.BorderedGroupBox gbUserSerialNumber;
        private TextBox tbUserSerialNumber;
        private CustomControls.BorderedGroupBox gbChildSerialNumber;
        private TextBox tbChildSerialNumber;
        private ComboBox ddlSlaveMode;
        private CustomControls.BorderedGroupBox gbSlaveMode;
        private CustomControls.BorderedGroupBox gbPowerMeter;
        private ComboBox ddlPowerMeter;
        private CustomControls.BorderedGroupBox gbCoilTimings;
        private CustomControls.BorderedGroupBox gbZoneCoilCount;
        private ComboBox ddlZoneCoilCount;
        private CustomControls.BorderedGroupBox gbZone1MS_Off;
        private TextBox tbZone1MS_Off;
        private CustomControls.BorderedGroupBox gbZone2MS_Off;
        private TextBox tbZone2MS_Off;
        private CustomControls.BorderedGroupBox gbZone2MS_On;
        private TextBox tbZone2MS_On;
        private CustomControls.BorderedGroupBox gbZone1MS_On;
        private TextBox tbZone1MS_On;
        private CustomControls.BorderedGroupBox gbSlaveSettings;
        private CustomControls.ColorTabControl colorTabControl1;
        private TabPage tabSwitches;
        private TabPage tabOther;
        private TabPage tabCoilTimings;
        private Label lblNonDefaultValues;
        private Label lblMainDivderLine;
        private Label lblRatingDivider;
        private Label lblTap0Voltage;
        private TextBox tbTap0Voltage;
        private Label lblTap0Frequency;
        private TextBox tbTap0Frequency;
        private Label lblTap1Frequency;
        private TextBox tbTap1Frequency;
        private Label lblTap1Voltage;
        private TextBox tbTap1Voltage;
        private Panel pnTap1;
        private Label lblCapacity;
        private Button btQuickInitialSet;
        private CustomControls.BorderedGroupBox gbLogInterval;
        private Label lblLogIntervalTime;
        private TextBox tbLogIntervalSeconds;
        private CustomControls.BorderedGroupBox gbMaxcurrentValue;
        private Label lblMaxCurrentValue;
        private TextBox tbMaxCurrentValue;
        private TabPage tabCANBus;
        private CustomControls.BorderedGroupBox gbSerialPort;
        private ComboBox ddlStopBits_COMA;
        private ComboBox ddlBaudRate_COMA;
        private CustomControls.BorderedGroupBox gbCANBus;
        private Label label6;
        private ComboBox ddlBaudRate_COMB;
        private Label label5;
        private CustomControls.BorderedGroupBox gbUARTStopBits;
        private CustomControls.BorderedGroupBox gbUARTBaudRate;
        private TabPage tabSensors;
        private TreeView tvSensors;
        private TextBox tbSensorConfigItemDetail;
        private Button btSensorsEditConfigItem;
        private Button btSensorsSaveConfigTest;
        private Label lblSensorConfigNotice;
        private Button btSensorsDefaultLC20;
        private Button btSensorsDefaultWC250;
        private Label lblSensorsDifferenceState;
        private Button btSensorsRefreshConfig;
        /// <summary>
        /// Starts as null and is only created in the Load handler if the designer code did not
        /// create it, so the shared dialogs always have a container to join.
        /// </summary>
        private IContainer components = null;
        #endregion

        /// <summary>
        /// The group box caption for the serial number comes from branding text and is restored in
        /// LoadUI_From_LoadBank whenever the user serial number box is hidden.
        /// </summary>
        private string strSNTitle = Program.GetBrandingText("SerialNumber");
        /// <summary>
        /// The message box, numeric input box and text input box are built once per dialog through
        /// UITheme and are added to the component container during Load.
        /// </summary>
        private Dlgs.MsgBox myMsgBox = UITheme.MessageBox();
        private Dlgs.NumericInputBox myNIB = UITheme.NumericInputBox();
        private Dlgs.InputBox myIB = UITheme.InputBox();
        /// <summary>
        /// Stays null until the LoadBank property is set; the Load handler and LoadUI_From_LoadBank
        /// both check for null and fall back to default values.
        /// </summary>
        private Loadbank.LoadbankTCPThreadConnection lttc = null;

        //Must assign this before Form Load.
        public Loadbank.LoadbankTCPThreadConnection LoadBank
        {
            get { return lttc; }
            set { lttc = value; }
        }

        #region Constructor Stuff
        /// <summary>
        /// InitializeComponent must run first so that the controls exist before UITheme applies the
        /// theme to them.
        /// </summary>
        public dlgLoadBankConfig()
        {
            InitializeComponent();
            UITheme.ThemeControlDialog(this);
        }

        /// <summary>
        /// These start as empty arrays and are filled in Load with the sixteen A-bank and sixteen
        /// B-bank switch text boxes, ordered from step 1 to step 16, so an array index i maps to
        /// switch i+1.
        /// </summary>
        private TextBox[] tbStepsA = new TextBox[0];
        private TextBox[] tbStepsB = new TextBox[0];
        /// <summary>
        /// The order of steps matters here: the handlers are attached and the drop-down lists and
        /// model tree are filled before LoadUI_From_LoadBank runs, because that method selects
        /// items in those lists and searches that tree.
        /// </summary>
        private void dlgLoadBankConfig_Load(object sender, EventArgs e)
        {
            // The designer may not create a container when the form has no designer components, so
            // one is created here before the dialogs are added.
            if (components == null) { components = new Container(); }
            if (components != null)
            {
                components.Add(myMsgBox);
                components.Add(myNIB);
                components.Add(myIB);
            }

            tbStepsA = new TextBox[] { tbSwitchValue1, tbSwitchValue2, tbSwitchValue3, tbSwitchValue4, tbSwitchValue5, tbSwitchValue6, tbSwitchValue7, tbSwitchValue8, tbSwitchValue9, tbSwitchValue10, tbSwitchValue11, tbSwitchValue12, tbSwitchValue13, tbSwitchValue14, tbSwitchValue15, tbSwitchValue16 };
            tbStepsB = new TextBox[] { tbSwitchBValue1, tbSwitchBValue2, tbSwitchBValue3, tbSwitchBValue4, tbSwitchBValue5, tbSwitchBValue6, tbSwitchBValue7, tbSwitchBValue8, tbSwitchBValue9, tbSwitchBValue10, tbSwitchBValue11, tbSwitchBValue12, tbSwitchBValue13, tbSwitchBValue14, tbSwitchBValue15, tbSwitchBValue16 };
            // Both banks share the same mouse and text-change handlers, so any behaviour change in
            // those handlers affects all 32 switch boxes alike.
            foreach (var s in tbStepsA)
            {
                s.MouseDown += SwitchSetting_MouseDown_KW;
                s.TextChanged += SwitchSetting_TextChanged;
            }
            foreach (var x in tbStepsB)
            {
                x.MouseDown += SwitchSetting_MouseDown_KW;
                x.TextChanged += SwitchSetting_TextChanged;
            }

            // AllowShowingOfTheMasterSlave is only read here, so it has to be set before the form
            // loads to have any effect.
            if (!AllowShowingOfTheMasterSlave)
            {
                gbSlaveSettings.Visible = false;
            }
            // The CAN bus group is hidden whenever the form loads, whatever the connected model
            // supports.
            gbCANBus.Visible = false;

            // The enum lists are filled before LoadUI_From_LoadBank calls SetVal on these same
            // combo boxes, so the stored values have items to select.
            FillDDL(ddlBaudRate_COMA, typeof(Loadbank.UARTBaudRateEnum));
            FillDDL(ddlStopBits_COMA, typeof(Loadbank.UARTStopBitsEnum));
            FillDDL(ddlPowerMeter, typeof(Loadbank.PowerMeterTypeEnum));
            
            // Starts with an empty sensor configuration; LoadUI_From_LoadBank replaces it with the
            // connection's sensor configuration when a valid config has been parsed.
            FillInBlankSensorsTree();

            tbZone1MS_On.MouseDown += new MouseEventHandler(ZoneCoilMS_MouseDown_KW);
            tbZone1MS_Off.MouseDown += new MouseEventHandler(ZoneCoilMS_MouseDown_KW);
            tbZone2MS_On.MouseDown += new MouseEventHandler(ZoneCoilMS_MouseDown_KW);
            tbZone2MS_Off.MouseDown += new MouseEventHandler(ZoneCoilMS_MouseDown_KW);
            tbLogIntervalSeconds.MouseDown += new MouseEventHandler(tbLogIntervalSeconds_MouseDown);
            tbMaxCurrentValue.MouseDown += new MouseEventHandler(tbMaxCurrentValue_MouseDown);

            // The four tap voltage and frequency boxes get the back colour of their parent so they
            // blend into it, and they share one pair of mouse and text-change handlers.
            Control[] CL = new Control[] { tbTap0Voltage, tbTap0Frequency, tbTap1Voltage, tbTap1Frequency };
            foreach (Control C in CL)
            {
                C.BackColor = C.Parent.BackColor;
                C.MouseDown += new MouseEventHandler(TapVoltageFrequency_MouseDown);
                C.TextChanged += new EventHandler(TapVoltageFrequency_TextChanged);
            }


            // A default LoadbankModelData is used when no connection is assigned, so the model
            // tree is still built from the allowed models for that default.
            Loadbank.LoadbankModelData lmd = new Loadbank.LoadbankModelData();
            if (lttc != null) { lmd = lttc.LastModel; }
            FillModelTypes(lmd);
            
            // Loading the values comes before ChangeUIForNonDefaultItems so that the non-default
            // highlighting compares against the values just loaded.
            LoadUI_From_LoadBank();
            ChangeUIForNonDefaultItems();

            if (Program.isAllowedQuickCreateControlsInLoadbankConfig()) { btQuickInitialSet.Visible = true; }
            // Set only at the very end, so it is still false while LoadUI_From_LoadBank assigns
            // text and raises TextChanged on the switch and tap boxes.
            FLAG_DoneDoingInitialLoad = true;
        }
        private bool FLAG_DoneDoingInitialLoad = false;

        private uint MaxCoilTimingsValue = 200;
        public bool AllowShowingOfTheMasterSlave = false;

        public bool ChangingLoadbankModelForcesSwitchTab = true;

        /// <summary>
        /// Runs after Load; it gives the model tree keyboard focus if that tree is visible and
        /// repeats the non-default check now that the form is on screen.
        /// </summary>
        private void dlgLoadBankConfig_Shown(object sender, EventArgs e)
        {
            if (tvModelListing.Visible) { tvModelListing.Focus(); }
            ChangeUIForNonDefaultItems();
        }

        Loadbank.PowerMeterTypeEnum badPM = (Loadbank.PowerMeterTypeEnum)(-1);
        Loadbank.UARTBaudRateEnum badBaud = (Loadbank.UARTBaudRateEnum)(-1);
        Loadbank.UARTStopBitsEnum badStopBits = (Loadbank.UARTStopBitsEnum)(-1);
        /// <summary>
        /// Selects IndexToSelect when it is a valid position and otherwise falls back to the first
        /// item, or to no selection when NullOnInvalid is true. The comparison with Count - 1 is
        /// done as long, so no unsigned wraparound occurs. With 3 items, an index of 2 selects item
        /// 2, while an index of 5 selects item 0, or -1 with NullOnInvalid. It returns the index
        /// that ends up selected.
        /// </summary>
        static int UINT2DDL(ComboBox ddl, uint IndexToSelect, bool NullOnInvalid = false)
        {
            if (IndexToSelect <= ddl.Items.Count - 1) { ddl.SelectedIndex = (int)IndexToSelect; }
            else
            {
                if (NullOnInvalid) { ddl.SelectedIndex = -1; }
                else { ddl.SelectedIndex = 0; }
            }
            return ddl.SelectedIndex;
        }
        /// <summary>
        /// Parses the trimmed text as an unsigned integer and returns DefaultValue when the box is
        /// null or the text does not parse: " 42 " gives 42, while "abc", "" or "-1" give
        /// DefaultValue.
        /// </summary>
        public static uint TB2UINT(TextBox tb, uint DefaultValue)
        {
            uint result = DefaultValue;
            if (tb != null)
            {
                if (!uint.TryParse(tb.Text.Trim(), out result)) { result = DefaultValue; }
            }
            return result;
        }
        #endregion

        #region TreeView Stuff

        /// <summary>
        /// Clears the tree and rebuilds it from the allowed-models table for the given model data,
        /// so any existing selection is lost.
        /// </summary>
        void FillModelTypes(Loadbank.LoadbankModelData lmd)
        {
            DataTable dt = Loadbank.aHardwareConfig.GetAllowedLoadbankModels(lmd, true);
            tvModelListing.Nodes.Clear();
            tvModelListing.Nodes.AddRange(CreateTree(dt, true).ToArray());
        }
        /// <summary>
        /// Builds a two-level tree from the allowed-models table: one node per distinct
        /// manufacturer, sorted by name, with a child node for each model row of that manufacturer.
        /// When SplitUpSubModels is true, each model also gets third-level nodes from whichever of
        /// the optional sub-model columns the table contains.
        /// </summary>
        private static List<TreeNode> CreateTree(DataTable dtAllowedModels, bool SplitUpSubModels)
        {
            DataView dvm = new DataView(dtAllowedModels);
            dvm.Sort = "Manufacturer";
            // ToTable with distinct set to true keeps one row per manufacturer, and the sort from
            // the view carries over, so manufacturers appear alphabetically.
            DataTable dt = dvm.ToTable(true, "Manufacturer");
            List<TreeNode> lT = new List<TreeNode>();

            foreach (DataRow dr in dt.Rows)
            {
                string sManu = dr["Manufacturer"]?.ToString() ?? "";
                TreeNode tn = new TreeNode(sManu);
                // Single quotes are doubled for the DataTable filter syntax, so a manufacturer
                // named A'B becomes the filter Manufacturer='A''B' instead of breaking the
                // expression.
                DataRow[] drs = dtAllowedModels.Select("Manufacturer='" + sManu.Replace("'", "''") + "'");
                foreach (DataRow ds in drs)
                {
                    string sModel = ds["ModelName"]?.ToString() ?? "";
                    TreeNode tnm = tn.Nodes.Add(sModel);

                    Loadbank.SupportedHWConfigs shwc = (Loadbank.SupportedHWConfigs)ds["HWConfig"];
                    tnm.Tag = shwc;
                    tnm.Tag = new object[] { shwc, null };
                    // Only this last assignment remains on the model node: a CustomPreBuiltModel
                    // with no tap storage, no power meter and 0 as its final argument, which is
                    // the object FindNodeFrom compares against.
                    tnm.Tag = new Loadbank.CustomPreBuiltModel(shwc, (Loadbank.TapAndNameStorage)null, Loadbank.PowerMeterTypeEnum.NoPowerMeter_0, (UInt16)0);
                    if (SplitUpSubModels)
                    {
                        if (dtAllowedModels.Columns.Contains("CommonModelNames"))
                        {
                            TreeNodeCollection tnc = tnm.Nodes;
                            string[] sa_cns = ds["CommonModelNames"] as string[];
                            if (sa_cns != null && sa_cns.Length > 0)
                            {
                                foreach (string s_cn in sa_cns)
                                {
                                    // Common-name nodes are tagged with the bare
                                    // SupportedHWConfigs value, not a CustomPreBuiltModel or an
                                    // object array.
                                    tnc.Add(s_cn).Tag = shwc;
                                }
                            }
                        }

                        if (dtAllowedModels.Columns.Contains("PreBuiltSubModels"))
                        {
                            TreeNodeCollection tnc = tnm.Nodes;
                            Loadbank.TapAndNameStorage[] tans_pbsm = ds["PreBuiltSubModels"] as Loadbank.TapAndNameStorage[];
                            if (tans_pbsm != null && tans_pbsm.Length > 0)
                            {
                                foreach (Loadbank.TapAndNameStorage tans_pbsm_item in tans_pbsm)
                                {
                                    // Pre-built sub-model nodes carry an object array of the
                                    // hardware config and its tap storage; GetSelectedModelAsENUM
                                    // reads element 0 of such arrays.
                                    tnc.Add(tans_pbsm_item.LoadbankModelName).Tag = new object[] { shwc, tans_pbsm_item };
                                }
                            }
                        }

                        if (dtAllowedModels.Columns.Contains("FullPreBuiltSubModels"))
                        {
                            TreeNodeCollection tnc = tnm.Nodes;
                            Loadbank.CustomPreBuiltModel[] cms_pbsm = ds["FullPreBuiltSubModels"] as Loadbank.CustomPreBuiltModel[];
                            if (cms_pbsm != null && cms_pbsm.Length > 0)
                            {
                                foreach (Loadbank.CustomPreBuiltModel cms_pbsm_item in cms_pbsm)
                                {
                                    // Full pre-built sub-models are tagged with the
                                    // CustomPreBuiltModel itself, and a null item or a null ABS
                                    // gives an empty node label.
                                    tnc.Add(cms_pbsm_item?.ABS?.LoadbankModelName ?? "").Tag = cms_pbsm_item;
                                }
                            }
                        }
                    }
                }
                lT.Add(tn);
            }
            return lT;
        }

        /// <summary>
        /// Tries matches from strictest to loosest: power meter and max current first, then power
        /// meter only, then neither. The last attempt uses only the hardware model paired with
        /// IgnoreTheABS. If every search fails, SelectedNode is set to null, which clears the
        /// selection.
        /// </summary>
        void SelectLoadbankModelFrom(Loadbank.CustomPreBuiltModel CM)
        {
            TreeNode tn = FindNodeFrom(tvModelListing.Nodes, CM, true, true);
            if (tn == null)
            {
                tn = FindNodeFrom(tvModelListing.Nodes, CM, true, false);
                if (tn == null)
                {
                    tn = FindNodeFrom(tvModelListing.Nodes, CM, false, false);
                    if (tn == null)
                    {
                        if (tn == null)
                        {
                            Loadbank.CustomPreBuiltModel finder = new Loadbank.CustomPreBuiltModel(CM.Model, new Loadbank.IgnoreTheABS());
                            tn = FindNodeFrom(tvModelListing.Nodes, finder, false, false);
                        }
                    }
                }
            }

            tvModelListing.SelectedNode = tn;
            // A selected node that has sub-model children is fully expanded so those children are
            // visible.
            if (tn != null && tn.Nodes.Count > 0)
            {
                tn.ExpandAll();
            }
        }

        /// <summary>
        /// Searches depth first: each node is tested before its children, and its children are
        /// searched before its later siblings, so the first match in that order is returned. Nodes
        /// whose Tag is not a CustomPreBuiltModel are passed to TestMatch as null. It returns null
        /// when nothing matches.
        /// </summary>
        static TreeNode FindNodeFrom(TreeNodeCollection Nodes, Loadbank.CustomPreBuiltModel CMWant, bool CheckPowerMeter, bool CheckMaxCurrentAmps)
        {
            TreeNode result = null;
            foreach (TreeNode N in Nodes)
            {
                if (Loadbank.CustomPreBuiltModel.TestMatch(CMWant, N.Tag as Loadbank.CustomPreBuiltModel, CheckPowerMeter, CheckMaxCurrentAmps))
                {
                    result = N;
                }
                if (result != null) { break; }

                if (result == null && N.Nodes.Count > 0)
                {
                    result = FindNodeFrom(N.Nodes, CMWant, CheckPowerMeter, CheckMaxCurrentAmps);
                    if (result != null) { break; }
                }
            }

            return result;
        }

        bool AlreadyUpdating = false;
        bool AllowedToUpdateCap = true;
        /// <summary>
        /// Reads the hardware config from the selected node's Tag: from a CustomPreBuiltModel it
        /// takes Model, and from an object array it takes element 0. With no selection, or a Tag of
        /// any other type, such as a common-name node's bare enum, it returns the value cast from
        /// -1.
        /// </summary>
        private Loadbank.SupportedHWConfigs GetSelectedModelAsENUM()
        {
            Loadbank.SupportedHWConfigs result = (Loadbank.SupportedHWConfigs)(-1);
            TreeNode tn = tvModelListing.SelectedNode;

            Loadbank.CustomPreBuiltModel cpm = tn?.Tag as Loadbank.CustomPreBuiltModel;
            if (cpm != null) { result = cpm.Model; }

            object[] oa_lmco = tn?.Tag as object[];
            if (oa_lmco != null) { result = (Loadbank.SupportedHWConfigs)oa_lmco[0]; }

            return result;
        }



        #endregion
    }
    
    public partial class dlgLoadBankConfig: dlgRxBase
    {
        Loadbank.LoadbankSensorConfigItem lastSelectedLSCI = null;
        TreeNode lastSelectedSensorNode = null;

        /// <summary>
        /// Shows an empty sensor configuration with no selectable config names.
        /// </summary>
        private void FillInBlankSensorsTree()
        {
            SetSenorsUIFromConfig(new Loadbank.LoadbankSensorConfig(), new string[] { });
        }
        /// <summary>
        /// Builds a display-only sensor configuration for a chosen model. The name is "LC20" for
        /// AFC_Pro1 and empty otherwise, and the model's ABS name replaces it when ABS is present.
        /// If the pre-built config's first sensor has no type, the LC20 config is used instead.
        /// </summary>
        private void FillInDummiedUpSensorsTree(Loadbank.CustomPreBuiltModel CM)
        {
            Loadbank.LoadbankSensorConfig lsc = new Loadbank.LoadbankSensorConfig();
            string[] sconfignames=new string[] { };

            if (CM != null)
            {
                string dn = CM.Model == Loadbank.SupportedHWConfigs.AFC_Pro1 ? "LC20" : "";
                if (CM.ABS != null) { dn = CM.ABS.LoadbankModelName; }
                lsc = Loadbank.LoadbankSensorConfig.GetPreBuiltSensorConfig(dn);
                if (lsc != null && lsc.Sensors[0].pertype == Loadbank.SupportedSensorType.None)
                {
                    lsc = Loadbank.LoadbankSensorConfig.GetPreBuiltSensorConfig("LC20");
                }

                if (lsc != null)
                {
                    // Every sensor that has a type gets alarm thresholds just above its range
                    // floor, for example RangeLow 4 gives AlarmLow 14 and AlarmHigh 15, while
                    // untyped sensors keep their values.
                    for (int i = 0; i < lsc.Sensors.Length; i++)
                    {
                        if (lsc.Sensors[i].pertype != Loadbank.SupportedSensorType.None)
                        {
                            lsc.Sensors[i].AlarmLow = lsc.Sensors[i].RangeLow + 10;
                            lsc.Sensors[i].AlarmHigh = lsc.Sensors[i].RangeLow + 11;
                        }
                    }
                }

            }
            // The config-name list stays empty here, unlike LoadUI_From_LoadBank, which asks for
            // names by hardware config.
            SetSenorsUIFromConfig(lsc, sconfignames);
        }

    }

    public partial class dlgLoadBankConfig : dlgRxBase
    {
        private bool FLAG_LoadedIntoUIAlready = false;

        //sets up UI.
        public void LoadUI_From_LoadBank()
        {
            // The IP address is shown only when the connection is a vLB.aTCPThread; any other
            // connection type, or none, gives an empty string.
            string s_ip = (lttc as vLB.aTCPThread)?.IPAddressString ?? "";
            string s_vers = "";
            string s_rx = "";
            string s_mac = "";
            UInt16 u_LogInterval = 300;

            bool FLAG_VERS_MasterSlave = false;
            uint u_slvmode = 0;
            string s_child = "";

            bool FLAG_VERS_Meter = false;
            uint meterEnum = 0;

            uint u_zone1rateon = 0, u_zone1rateoff = 0, u_zone2rateon = 0, u_zone2rateoff = 0;
            bool FLAG_VERS_ZoneCoilCount = false;
            uint u_zonecoil = 0;
            uint u_MaxCurrentValue = 0;

            UInt16 ubaud = 0;
            UInt16 ustopbit = 0;

            bool isGateway = false;
            bool FLAG_VERS_CAN = false;
            bool FLAG_VERS_SENSOR = false;
            bool FLAG_VERS_SN = false;
            string s_user = "";
            bool FLAG_VERS_ISUSER = false;

            if (lttc != null && lttc.LastConfig != null && lttc.LastConfig.ValidParse == Loadbank.ValidParseEnum.Valid)
            {
                Loadbank.LoadbankConfig lc = lttc.LastConfig;
                Loadbank.LoadbankModelData lmd = lttc.LastModel;
                isGateway = lmd.isGateway;
                FLAG_VERS_CAN = lmd.supportsCANBusPortConfig;
                FLAG_VERS_SENSOR = lmd.supportsSensorConfig;

                // Feature groups depend on the config version: 3 or higher enables slave settings,
                // 4 or higher the meter and coil timings, 6 or higher the max current, and 7 or
                // higher the zone coil count. For example, version 5 enables slave, meter and coil
                // timing settings but leaves max current and zone coil count disabled.
                FLAG_VERS_MasterSlave = lc.ConfigVersion >= 3;

                FLAG_VERS_Meter = lc.ConfigVersion >= 4;

                FLAG_VERS_ZoneCoilCount = lc.ConfigVersion >= 6;

                FLAG_VERS_SN = lc.ConfigVersion >= 7;

                s_vers = lc.ConfigVersion.ToString();
                s_rx = lc.RxSerialNumber;
                s_mac = lc.MAC;
                u_LogInterval = lc.LogInterval;

                u_slvmode = lc.SlaveMode;
                s_child = lc.SlaveSerialNumber;

                meterEnum = lc.MeterChoice;

                u_zone1rateon = lc.Zone1_ON_MS;
                u_zone1rateoff = lc.Zone1_OFF_MS;
                u_zone2rateon = lc.Zone2_ON_MS;
                u_zone2rateoff = lc.Zone2_OFF_MS;
                u_zonecoil = lc.Zone1_CoilCount;
                u_MaxCurrentValue = lc.AmpLimit;

                ubaud = lc.UARTBaud;
                ustopbit = lc.UARTStopBits;
                s_user = "";
                FLAG_VERS_ISUSER = false;

                string[] sconfignames = new string[] { };
                // Config names come from the last hardware config's name, and the connection's
                // last sensor config is shown with them.
                sconfignames = Loadbank.LoadbankSensorConfig.GetSensorConfigNames(lttc.LastHardwareConfig.Name);
                SetSenorsUIFromConfig(lttc.LastSensorConfig, sconfignames);
                
                // Tap storage comes from the last arbitrary storage when the hardware config says
                // switch values are arbitrary; otherwise it is an IgnoreTheABS built from the
                // hardware config name.
                Loadbank.TapAndNameStorage tansArbeitrary = lttc.LastHardwareConfig.SwitchValuesComesFrom == Loadbank.ValueComesFrom.Arbitrary ? Loadbank.TapAndNameStorage.FromArbitraryStorage(lttc.LastArbitraryStorage) : new Loadbank.IgnoreTheABS(lttc.LastHardwareConfig.Name);
                Loadbank.CustomPreBuiltModel cpm = new Loadbank.CustomPreBuiltModel((Loadbank.SupportedHWConfigs)lc.Model, tansArbeitrary, (Loadbank.PowerMeterTypeEnum)lc.MeterChoice);
                // The amp limit is copied onto the search key so that the strictest pass in
                // SelectLoadbankModelFrom can also compare max current.
                cpm.AmpLimit = lc.AmpLimit;
                SelectLoadbankModelFrom(cpm);

                Loadbank.TapAndNameStorage tans_mat = null;
                SetUIToMatch(new Loadbank.CustomPreBuiltModel((Loadbank.SupportedHWConfigs)lc.Model, tans_mat));
                
            }

            lbIPAddress.Text = "IP Address: " + s_ip;
            lbLoadbankConfig.Text = "Loadbank Config Version: " + s_vers;
            tbRxSerialNumber.Text = s_rx;
            tbMACAddress.Text = s_mac;
            tbLogIntervalSeconds.Text = u_LogInterval.ToString();

            // Slave mode and zone coil count are stored as positions in their lists, so an
            // out-of-range stored value selects the first item through UINT2DDL.
            UINT2DDL(ddlSlaveMode, u_slvmode);
            tbChildSerialNumber.Text = s_child;

            // Enum values are selected through SetVal on the lists filled by FillDDL in the Load
            // handler, so this method must run after those lists are filled.
            SetVal<Loadbank.PowerMeterTypeEnum>(ddlPowerMeter, (Loadbank.PowerMeterTypeEnum)meterEnum);

            tbZone1MS_On.Text = u_zone1rateon.ToString();
            tbZone1MS_Off.Text = u_zone1rateoff.ToString();
            tbZone2MS_On.Text = u_zone2rateon.ToString();
            tbZone2MS_Off.Text = u_zone2rateoff.ToString();
            UINT2DDL(ddlZoneCoilCount, u_zonecoil);
            tbMaxCurrentValue.Text = u_MaxCurrentValue.ToString();

            SetVal<Loadbank.UARTBaudRateEnum>(ddlBaudRate_COMA, (Loadbank.UARTBaudRateEnum)ubaud);
            SetVal<Loadbank.UARTStopBitsEnum>(ddlStopBits_COMA, (Loadbank.UARTStopBitsEnum)ustopbit);

            tbUserSerialNumber.Text = s_user;
            if (FLAG_VERS_ISUSER)
            {
                gbRxSerialNumber.Text = "Rx Serial#";
                gbRxSerialNumber.Enabled = false;
                gbUserSerialNumber.Visible = true;
            }
            else
            {
                gbRxSerialNumber.Text = strSNTitle;
                gbRxSerialNumber.Enabled = true;
                gbUserSerialNumber.Visible = false;
            }

            // Each feature group is enabled or disabled on every call, so calling this again after
            // a reconnect with a different config version updates their states.
            gbSlaveSettings.Enabled = FLAG_VERS_MasterSlave;
            gbCoilTimings.Enabled = FLAG_VERS_Meter;

            gbPowerMeter.Enabled = FLAG_VERS_Meter;
            gbMaxcurrentValue.Enabled = FLAG_VERS_ZoneCoilCount;

            gbZoneCoilCount.Enabled = FLAG_VERS_SN;

            gbSerialPort.Enabled = FLAG_VERS_CAN;

            // Tabs are physically added or removed instead of just disabled, so an unsupported tab
            // does not appear at all.
            DecideTabState(tabCANBus, FLAG_VERS_CAN);
            DecideTabState(tabSensors, FLAG_VERS_SENSOR);
        }

        /// <summary>
        /// Changes the tab collection only when the page's presence differs from CanIHaveIt, so
        /// repeated calls with the same flag do nothing. TabPages.Add appends, so a re-added page
        /// appears after all the other tabs.
        /// </summary>
        void DecideTabState(TabPage theTAB, bool CanIHaveIt)
        {
            var ctps = colorTabControl1.TabPages.Contains(theTAB);
            if (CanIHaveIt != ctps)
            {
                if (ctps) { colorTabControl1.TabPages.Remove(theTAB); }
                else { colorTabControl1.TabPages.Add(theTAB); }
            }
        }
    }
}
