// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace LoadBankUI.Properties
{
public static class Resources
{
    public static Bitmap Warning3D { get; set; }
    public static Icon LogoIcon { get; set; }
    public static Bitmap LED_STATE_RED_128 { get; set; }
    public static Bitmap LED_STATE_GREEN_128 { get; set; }
    public static Bitmap Options1 { get; set; }
    public static Bitmap Shields_Preview_Icon { get; set; }
    public static Bitmap Background_100x50 { get; set; }
    public static Bitmap LED_STATE_RED_64 { get; set; }
    public static Bitmap LED_STATE_GREEN_64 { get; set; }
}
}
