// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class LoadbankSwitchResistance
{
    public PowerTriangle MeasuredAB { get; set; }
    public LoadbankPayloadData lpdOptionalFeedback { get; set; }
    public double Allowed_Resistance_ErrorPerDec { get; set; }
    public double Allowed_Resistance_Unit_Error { get; set; }
    public double Allowed_Watt_ErrorPercentDecimal { get; set; }
    public double Allowed_Watt_Unit_Error { get; set; }
    public PowerTriangle MeasuredBC { get; set; }
    public PowerTriangle MeasuredCA { get; set; }
    public PowerTriangle ptMeasuredTotal { get; set; }
    public bool isNoLoadRelaxStep { get; set; }
    public bool PassedAB { get; set; }
    public bool PassedBC { get; set; }
    public bool PassedCA { get; set; }
    public bool Passed_W { get; set; }
    public SoftIOBitMask WhichSwitch { get; set; }
    public PowerTriangle ptExpected { get; set; }
    public bool is240 { get; set; }
    public void ToResultsString(StringBuilder sb, double a, double b) { throw new NotImplementedException(); }
}
}
