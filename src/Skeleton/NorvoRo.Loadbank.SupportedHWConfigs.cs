// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public enum SupportedHWConfigs
{
    AFC_Pro1 = 0,
    DPSPattern1Mv2 = 1,
    DriveSpeedController_10002 = 2,
    Invalid = 3,
    LC_LiquidCooled = 4,
    Model12_2tap_106_2 = 5,
    Model15_DPS_Single_Tap = 6,
    Model17_2tap_24_2 = 7,
    Model1_2tap_105_2 = 8,
    Model21_2tap_24_1 = 9,
    Model2_2tap_105_2 = 10,
    SVG_DimCabinet_10001 = 11,
    SVG_FanUnit_10000 = 12,
    Unknown_0 = 13,
    Unknown_Invalid = 14,
}
}
