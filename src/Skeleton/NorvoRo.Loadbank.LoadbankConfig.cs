// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class LoadbankConfig
{
    public int Model { get; set; }
    public string RxSerialNumber { get; set; }
    public ushort LogInterval { get; set; }
    public byte SlaveMode { get; set; }
    public string SlaveSerialNumber { get; set; }
    public byte MeterChoice { get; set; }
    public ushort Zone1_ON_MS { get; set; }
    public ushort Zone1_OFF_MS { get; set; }
    public ushort Zone2_ON_MS { get; set; }
    public ushort Zone2_OFF_MS { get; set; }
    public byte Zone1_CoilCount { get; set; }
    public ushort AmpLimit { get; set; }
    public ushort UARTBaud { get; set; }
    public ushort UARTStopBits { get; set; }
    public ValidParseEnum ValidParse { get; set; }
    public int ConfigVersion { get; set; }
    public string MAC { get; set; }
    public bool SetMAC(string mac) { throw new NotImplementedException(); }
}
}
