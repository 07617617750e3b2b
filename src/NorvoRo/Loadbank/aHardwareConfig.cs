using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using NorvoRo.Loadbank.HardwareConfigs;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// What the program knows of a model: where its switch values and tap position come from, the
    /// layout of its tap/name block, and the power of its taps and switches. The code gives no
    /// model's switch values: a config made for a unit (GetAConfigFromModelIndex with the block
    /// the unit stores) takes its taps from that block, and has none without it.
    /// </summary>
    public abstract class aHardwareConfig
    {
        public enum FeatureEnum
        {
            RepeaterStorage,
            sixeen_sensors,
        }

        /// <summary>Actions a model drives through its extended outputs: no model the code defines has any.</summary>
        public enum ModelSpecificActionEnum
        {
        }

        #region Switch bits
        /// <summary>Switches a tap holds at most (the config dialog's boxes per tap).</summary>
        internal const int MaxSwitches = 16;

        /// <summary>Switch i is IO bit i + 4 (Nodes.Groups.GroupObject.cs, UITheme.UpdateSwitchVisuals).</summary>
        internal static uint SwitchBit(int i)
        {
            return 1u << (i + 4);
        }

        internal static uint AllSwitchBits { get { return ((1u << MaxSwitches) - 1) << 4; } }
        #endregion

        #region Catalogue
        /// <summary>The manufacturer the config dialog files every model under.</summary>
        private const string Manufacturer = "NorvoRo";

        /// <summary>Whether low-voltage (up to 1000 V) and medium-voltage models take switch values typed on their base model.</summary>
        private static bool LVUnitsCanOverride, MVUnitsCanOverride;

        /// <summary>One config per model number, as the overrides stood at the last refresh.</summary>
        private static aHardwareConfig[] DefinedConfigs;

        /// <summary>The widest model table (Program.Main fills it with both overrides on).</summary>
        public static object _MaxConfigsDefined;

        static aHardwareConfig()
        {
            RefreshDefinedConfigs();
        }

        /// <summary>Runs the static constructor, which defines the configs.</summary>
        public static void ForceStaticConstructor()
        {
        }

        public static void SetOverrideSwitchValues(bool LVUnits, bool MVUnits)
        {
            LVUnitsCanOverride = LVUnits;
            MVUnitsCanOverride = MVUnits;
        }

        public static void RefreshDefinedConfigs()
        {
            DefinedConfigs = Enum.GetValues(typeof(SupportedHWConfigs)).Cast<SupportedHWConfigs>().Where(m => m > SupportedHWConfigs.Unknown_0)
                .Select(m => GetAConfigFromModelIndex((int)m)).ToArray();
        }

        /// <summary>
        /// The models a unit may be set to: Manufacturer, ModelName and HWConfig per row. With
        /// IncludeUnitsModel the unit's own model is listed even when no config defines it, with
        /// IncludeLockedModels those whose base model cannot be selected too.
        /// </summary>
        public static DataTable GetAllowedModelsAndSubModels(LoadbankModelData lm, bool IncludeUnitsModel, bool IncludeLockedModels)
        {
            DataTable dt = new DataTable("Models");
            dt.Columns.Add("Manufacturer", typeof(string));
            dt.Columns.Add("ModelName", typeof(string));
            dt.Columns.Add("HWConfig", typeof(SupportedHWConfigs));
            List<aHardwareConfig> configs = DefinedConfigs.Where(c => IncludeLockedModels || !c.BaseModelCannotBeSelected).ToList();
            if (IncludeUnitsModel && lm != null && !configs.Any(c => (int)c.HWConfig == lm.iModel))
            {
                configs.Add(GetAConfigFromModelIndex(lm.iModel));
            }
            foreach (aHardwareConfig c in configs)
            {
                dt.Rows.Add(Manufacturer, c.Name, c.HWConfig);
            }
            return dt;
        }

        /// <summary>The table the config dialog fills its model tree from.</summary>
        public static DataTable GetAllowedLoadbankModels(LoadbankModelData lm, bool IncludeUnitsModel)
        {
            return GetAllowedModelsAndSubModels(lm, IncludeUnitsModel, true);
        }

        /// <summary>
        /// A new config for a model number; stored is the unit's tap/name block (none for the bare
        /// model). A number no config defines gets one without switches.
        /// </summary>
        public static aHardwareConfig GetAConfigFromModelIndex(int model, ArbitraryStorage stored = null)
        {
            SupportedHWConfigs hw = (SupportedHWConfigs)model;
            switch (hw)
            {
                case SupportedHWConfigs.DPSPattern1Mv2:
                    return new DPSPattern1MConfig(stored);
                case SupportedHWConfigs.Model15_DPS_Single_Tap:
                    return new DPSPatternSingleTapConfig(stored);
                case SupportedHWConfigs.Model1_2tap_105_2:
                case SupportedHWConfigs.Model2_2tap_105_2:
                case SupportedHWConfigs.Model12_2tap_106_2:
                case SupportedHWConfigs.Model17_2tap_24_2:
                case SupportedHWConfigs.Model21_2tap_24_1:
                case SupportedHWConfigs.LC_LiquidCooled:
                case SupportedHWConfigs.AFC_Pro1:
                    return new GenericUnitConfig(hw, stored);
                default:
                    return new NoSwitchesConfig(hw);
            }
        }

        public static string GetModelNameFromSupportedHWConfigs(SupportedHWConfigs hw)
        {
            return hw.ToString();
        }

        public static string GetNameFromModel(int model)
        {
            return GetModelNameFromSupportedHWConfigs((SupportedHWConfigs)model);
        }

        /// <summary>
        /// sixeen_sensors: the unit takes a sensor config. RepeaterStorage: the model keeps its
        /// sensor readings for graphs (the liquid-cooled models, which the config dialog gives
        /// sensor sets).
        /// </summary>
        public static bool CanUseThisFeature(LoadbankModelData lmd, FeatureEnum feature)
        {
            bool can = false;
            if (lmd != null)
            {
                if (feature == FeatureEnum.sixeen_sensors)
                {
                    can = lmd.supportsSensorConfig;
                }
                else if (feature == FeatureEnum.RepeaterStorage)
                {
                    can = lmd.iModel == (int)SupportedHWConfigs.LC_LiquidCooled || lmd.iModel == (int)SupportedHWConfigs.AFC_Pro1;
                }
            }
            return can;
        }

        /// <summary>The version a string starts with: "2.0.0x Jul 26 2023" and "3.0.2.13 " give 2.0.0 and 3.0.2.13; null if none.</summary>
        public static Version ToVersion(string ver)
        {
            Version v;
            Match m = Regex.Match(ver ?? "", @"^\s*\d+(\.\d+){1,3}");
            return Version.TryParse(m.Value, out v) ? v : null;
        }
        #endregion

        #region Comparers
        private class ConfigComparer : IEqualityComparer<aHardwareConfig>
        {
            private readonly Func<aHardwareConfig, string> Key;

            public ConfigComparer(Func<aHardwareConfig, string> key)
            {
                Key = key;
            }

            public bool Equals(aHardwareConfig a, aHardwareConfig b)
            {
                return (a == null || b == null) ? a == b : Key(a) == Key(b);
            }

            public int GetHashCode(aHardwareConfig c)
            {
                return Key(c).GetHashCode();
            }
        }

        /// <summary>Configs of one model number are the same.</summary>
        public static IEqualityComparer<aHardwareConfig> GetConfigENUMCompare()
        {
            return new ConfigComparer(c => ((int)c.HWConfig).ToString());
        }

        /// <summary>Configs of one model number are the same only with the same stored block: units of one model may hold different switches.</summary>
        public static IEqualityComparer<aHardwareConfig> GetConfigGenericUnitCompare()
        {
            return new ConfigComparer(c => (int)c.HWConfig + ":" + (c.Stored == null ? "" : Convert.ToBase64String(c.Stored.ToBytes())));
        }
        #endregion

        /// <summary>
        /// switchValues: Arbitrary for a model whose switches its unit stores, None for one
        /// without. stored: the unit's block, taken when its layout is the model's.
        /// </summary>
        protected aHardwareConfig(SupportedHWConfigs hw, TapAndNameStorage defaultType, ValueComesFrom switchValues, ValueComesFrom tapPosition, ArbitraryStorage stored)
        {
            HWConfig = hw;
            tnsDefaultType = defaultType;
            SwitchValuesComesFrom = switchValues;
            TapPositionComesFrom = tapPosition;
            Stored = TapAndNameStorage.FromArbitraryStorage(stored);
            if (Stored != null && Stored.StoredInBytesType != defaultType.StorageType)
            {
                Stored = null;
            }
            bool isLoadbank = switchValues != ValueComesFrom.None;
            bool isMV = defaultType.TheTaps.Any(t => t.Voltage > 1000);
            BaseModelCannotBeSelected = isLoadbank && !(isMV ? MVUnitsCanOverride : LVUnitsCanOverride);
            BlowersComesFrom = isLoadbank ? ValueComesFrom.HardWarePayload : ValueComesFrom.None;
            RemoteModeComesFrom = BlowersComesFrom;
            string storedName = StoredIsGood ? Stored.LoadbankModelName : "";
            Name = string.IsNullOrEmpty(storedName) ? GetModelNameFromSupportedHWConfigs(hw) : storedName;
        }

        /// <summary>The unit's block in the model's layout, whether or not its marker and checksum hold.</summary>
        private readonly TapAndNameStorage Stored;

        private bool StoredIsGood { get { return Stored != null && Stored.MarkerAndChecksumGood; } }

        /// <summary>The taps of a good stored block; none without one.</summary>
        private List<TapDefinitionDouble> Taps { get { return StoredIsGood ? Stored.TheTaps : new List<TapDefinitionDouble>(); } }

        public SupportedHWConfigs HWConfig { get; }
        /// <summary>The model's block layout, with the dialog's default taps (480 V and 240 V at 60 Hz) and switches at zero.</summary>
        public TapAndNameStorage tnsDefaultType { get; }
        /// <summary>The name the unit stores, else the model's.</summary>
        public string Name { get; protected set; }
        public ValueComesFrom SwitchValuesComesFrom { get; }
        public ValueComesFrom TapPositionComesFrom { get; }
        /// <summary>Switch values may not be typed on the bare model (the override for its voltage class is off).</summary>
        public bool BaseModelCannotBeSelected { get; }
        /// <summary>Every alarm the unit reports counts.</summary>
        public uint AlarmsEnabledMask { get { return uint.MaxValue; } }
        /// <summary>Blowers and remote mode show in the IO word of a load bank.</summary>
        public ValueComesFrom BlowersComesFrom { get; }
        public ValueComesFrom RemoteModeComesFrom { get; }
        public ValueComesFrom FaultClearComesFrom { get { return ValueComesFrom.None; } }
        public ValueComesFrom MasterContactorControlComesFrom { get { return ValueComesFrom.None; } }
        public ValueComesFrom LouverControlComesFrom { get { return ValueComesFrom.None; } }

        public uint GetExtendedOutputsMaskForFeature(ModelSpecificActionEnum feature)
        {
            return 0;
        }

        /// <summary>The model's extended inputs as JSON: none is defined, so empty.</summary>
        public string DecodeExtendedInputsToJSON()
        {
            return "";
        }

        #region Tap maths
        private static bool IsEnabled(bool[] switchEnables, int i)
        {
            return switchEnables == null || i >= switchEnables.Length || switchEnables[i];
        }

        /// <summary>One triangle per switch of the tap at its volts and Hz, zero for a disabled switch; none for a tap the unit lacks.</summary>
        public PowerTriangle[] GetTapPositionPowerValues(int tapPosition, bool[] switchEnables = null)
        {
            PowerTriangle[] values = new PowerTriangle[0];
            if (tapPosition >= 0 && tapPosition < Taps.Count)
            {
                TapDefinitionDouble tap = Taps[tapPosition];
                values = tap.Values.Select((v, i) => IsEnabled(switchEnables, i)
                    ? PowerTriangle.CreateFromWAndVAR(tap.Voltage, tap.Frequency, v.W_Value, v.VAR_Value)
                    : PowerTriangle.CreateFromWAndVAR(tap.Voltage, tap.Frequency, 0, 0)).ToArray();
            }
            return values;
        }

        /// <summary>The enabled switches whose IO bit is on, summed at the tap's volts; zero for a tap the unit lacks.</summary>
        private PowerTriangle SumOfSwitches(int tapPosition, uint io, bool[] switchEnables)
        {
            PowerTriangle pt = PowerTriangle.CreateFromWAndVAR(0, 0, 0, 0);
            if (tapPosition >= 0 && tapPosition < Taps.Count)
            {
                TapDefinitionDouble tap = Taps[tapPosition];
                double w = 0, var = 0;
                for (int i = 0; i < tap.Values.Count; i++)
                {
                    if ((io & SwitchBit(i)) != 0 && IsEnabled(switchEnables, i))
                    {
                        w += tap.Values[i].W_Value;
                        var += tap.Values[i].VAR_Value;
                    }
                }
                pt = PowerTriangle.CreateFromWAndVAR(tap.Voltage, tap.Frequency, w, var);
            }
            return pt;
        }

        /// <summary>The sum of the tap's enabled switches.</summary>
        public PowerTriangle GetTapPositionCapacity(int tapPosition, bool[] switchEnables = null)
        {
            return SumOfSwitches(tapPosition, uint.MaxValue, switchEnables);
        }

        /// <summary>The sum of the tap's enabled switches whose bit is on in io, derated to volts.</summary>
        public PowerTriangle GetPowerValuesFromIO(int tapPosition, uint io, double volts, bool[] switchEnables)
        {
            return SumOfSwitches(tapPosition, io, switchEnables).DerateValues(volts);
        }

        public static PowerTriangle[] DerateSwitchValues(PowerTriangle[] values, double volts)
        {
            return values.Select(v => v.DerateValues(volts)).ToArray();
        }

        /// <summary>
        /// The steps of a three-phase test: for each switch of tap 0 (480) picked by bit i of
        /// BitMaskInclusion480, then of tap 1 (240) by BitMaskInclusion240, a no-load relax step
        /// and the switch's step. Switches without watts are left out. IgnoreBadParse takes the
        /// stored block even when its marker or checksum is wrong; either swap flag swaps the BC
        /// and CA readings of every step.
        /// </summary>
        public LoadbankSwitchResistance[] GetSwitchResistances(bool IgnoreBadParse, uint BitMaskInclusion480, uint BitMaskInclusion240, bool SwapCA_BC, bool SwapCA_BC_2W)
        {
            List<LoadbankSwitchResistance> steps = new List<LoadbankSwitchResistance>();
            List<TapDefinitionDouble> taps = (IgnoreBadParse && Stored != null) ? Stored.TheTaps : Taps;
            uint[] masks = { BitMaskInclusion480, BitMaskInclusion240 };
            for (int t = 0; t < Math.Min(taps.Count, masks.Length); t++)
            {
                TapDefinitionDouble tap = taps[t];
                for (int i = 0; i < tap.Values.Count; i++)
                {
                    if ((masks[t] & (1u << i)) != 0 && tap.Values[i].W_Value > 0)
                    {
                        PowerTriangle noLoad = PowerTriangle.CreateFromWAndVAR(tap.Voltage, tap.Frequency, 0, 0);
                        PowerTriangle expected = PowerTriangle.CreateFromWAndVAR(tap.Voltage, tap.Frequency, tap.Values[i].W_Value, tap.Values[i].VAR_Value);
                        steps.Add(new LoadbankSwitchResistance(0, t == 1, noLoad, true, SwapCA_BC || SwapCA_BC_2W));
                        steps.Add(new LoadbankSwitchResistance((SoftIOBitMask)SwitchBit(i), t == 1, expected, false, SwapCA_BC || SwapCA_BC_2W));
                    }
                }
            }
            return steps.ToArray();
        }
        #endregion
    }
}
