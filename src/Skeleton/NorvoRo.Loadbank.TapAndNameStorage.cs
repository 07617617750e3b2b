// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class TapAndNameStorage : ArbitraryStorage
{
    public string LoadbankModelName { get; set; }
    public ArbitraryStorageTypeEnum StorageType { get; set; }
    public List<TapDefinitionDouble> TheTaps { get; set; }
    public bool storeKVAR { get; set; }
    public bool storeKW { get; set; }
    public int SwitchesPerTap { get; set; }
    public bool MarkerAndChecksumGood { get; set; }
    public static TapAndNameStorage Create_DoubleKVARTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1) { throw new NotImplementedException(); }
    public static TapAndNameStorage Create_DoubleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1) { throw new NotImplementedException(); }
    public static TapAndNameStorage Create_ResolutionDoubleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double res, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1) { throw new NotImplementedException(); }
    public static TapAndNameStorage Create_SingleKVARTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0) { throw new NotImplementedException(); }
    public static TapAndNameStorage Create_SingleKWTapAndNameStorage(string modelName, SupportedHWConfigs hw, double v0, double f0, double[] steps0) { throw new NotImplementedException(); }
    public static TapAndNameStorage FromArbitraryStorage(ArbitraryStorage abs) { throw new NotImplementedException(); }
    public static TapAndNameStorage FromDefinedDoubleTapKWSwitches(string modelName, double v0, double f0, double[] steps0, double v1, double f1, double[] steps1, ValueStorageFormatEnum fmt) { throw new NotImplementedException(); }
    public static TapAndNameStorage FromSingleTapKWSwitches(string modelName, double v0, double f0, double[] steps0, ValueStorageFormatEnum fmt) { throw new NotImplementedException(); }
}
}
