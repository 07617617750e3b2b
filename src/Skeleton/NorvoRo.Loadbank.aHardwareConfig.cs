// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public abstract class aHardwareConfig
{
    public static object _MaxConfigsDefined;
    public SupportedHWConfigs HWConfig { get; set; }
    public TapAndNameStorage tnsDefaultType { get; set; }
    public string Name { get; set; }
    public ValueComesFrom SwitchValuesComesFrom { get; set; }
    public bool BaseModelCannotBeSelected { get; set; }
    public ValueComesFrom TapPositionComesFrom { get; set; }
    public uint AlarmsEnabledMask { get; set; }
    public ValueComesFrom BlowersComesFrom { get; set; }
    public ValueComesFrom RemoteModeComesFrom { get; set; }
    public ValueComesFrom FaultClearComesFrom { get; set; }
    public ValueComesFrom MasterContactorControlComesFrom { get; set; }
    public ValueComesFrom LouverControlComesFrom { get; set; }
    public static bool CanUseThisFeature(LoadbankModelData lmd, FeatureEnum feature) { throw new NotImplementedException(); }
    public string DecodeExtendedInputsToJSON() { throw new NotImplementedException(); }
    public static PowerTriangle[] DerateSwitchValues(PowerTriangle[] values, double volts) { throw new NotImplementedException(); }
    public static void ForceStaticConstructor() { throw new NotImplementedException(); }
    public static aHardwareConfig GetAConfigFromModelIndex(int model) { throw new NotImplementedException(); }
    public static DataTable GetAllowedLoadbankModels(LoadbankModelData lm, bool b = default) { throw new NotImplementedException(); }
    public static object GetAllowedModelsAndSubModels(LoadbankModelData lm, bool a, bool b) { throw new NotImplementedException(); }
    public static IEqualityComparer<aHardwareConfig> GetConfigENUMCompare() { throw new NotImplementedException(); }
    public static IEqualityComparer<aHardwareConfig> GetConfigGenericUnitCompare() { throw new NotImplementedException(); }
    public uint GetExtendedOutputsMaskForFeature(ModelSpecificActionEnum feature) { throw new NotImplementedException(); }
    public static string GetModelNameFromSupportedHWConfigs(SupportedHWConfigs hw) { throw new NotImplementedException(); }
    public static string GetNameFromModel(int model) { throw new NotImplementedException(); }
    public PowerTriangle GetPowerValuesFromIO(int tapPosition, uint io, double volts, bool[] switchEnables) { throw new NotImplementedException(); }
    public LoadbankSwitchResistance[] GetSwitchResistances(bool IgnoreBadParse, uint BitMaskInclusion480, uint BitMaskInclusion240, bool SwapCA_BC, bool SwapCA_BC_2W) { throw new NotImplementedException(); }
    public PowerTriangle GetTapPositionCapacity(int tapPosition, bool[] switchEnables = default) { throw new NotImplementedException(); }
    public PowerTriangle[] GetTapPositionPowerValues(int tapPosition, bool[] switchEnables = default) { throw new NotImplementedException(); }
    public static void RefreshDefinedConfigs() { throw new NotImplementedException(); }
    public static void SetOverrideSwitchValues(bool a, bool b) { throw new NotImplementedException(); }
    public static Version ToVersion(string ver) { throw new NotImplementedException(); }
    public enum FeatureEnum
    {
        RepeaterStorage = 0,
        sixeen_sensors = 1,
    }
    public enum ModelSpecificActionEnum
    {
    
    }
}
}
