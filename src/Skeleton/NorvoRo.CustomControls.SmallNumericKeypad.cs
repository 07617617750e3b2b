// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.CustomControls
{
public class SmallNumericKeypad : UserControl
{
    public Color TextBoxInactiveBackColor { get; set; }
    public bool AllowDash { get; set; }
    public bool AllowDecimal { get; set; }
    public bool AllowLetters { get; set; }
    public bool AllowNumbers { get; set; }
    public bool AllowReturn { get; set; }
    public bool AllowSpace { get; set; }
    public bool AllowUnderbar { get; set; }
    public bool ClearOnShow { get; set; }
    public TextBox TextBoxForUse { get; set; }
    public bool VisibleDecimal { get; set; }
    public bool VisibleEnter { get; set; }
    public bool VisibleEscape { get; set; }
    public void ShowThisKeypad(TextBox tb) { throw new NotImplementedException(); }
}
}
