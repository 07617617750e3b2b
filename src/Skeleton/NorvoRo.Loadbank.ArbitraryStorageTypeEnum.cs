// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public enum ArbitraryStorageTypeEnum
{
    DPSPattern_Seperate = 0,
    DPSPattern_Seperate_U24 = 1,
    DPSPattern_SingleWithFreq = 2,
    DPSPattern_SingleWithFreq_U24 = 3,
    DoubleKW_TapPositionAndNameStorage = 4,
    DoubleWKVAR_TapPositionAndNameStorage = 5,
    DoubleWKW_TapPositionAndNameStorage = 6,
    NoVoltage_SingleTap = 7,
    ResolutionW_DoubleKW_TapPositionAndNameStorage = 8,
    Resolution_DoubleKW_TapPositionAndNameStorage = 9,
    SingleKW_TapPositionAndNameStorage = 10,
    SingleWKVAR_TapPositionAndNameStorage = 11,
    SingleWKW_TapPositionAndNameStorage = 12,
    VoltageAndFreq_DualTaps = 13,
    VoltageAndFreq_DualTaps_U24 = 14,
    VoltageFreqAndType_DualTaps = 15,
}
}
