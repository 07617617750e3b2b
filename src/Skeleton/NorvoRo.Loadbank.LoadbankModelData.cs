// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class LoadbankModelData
{
    public string SerialNumber { get; set; }
    public string Version { get; set; }
    public int iModel { get; set; }
    public uint _BoardGeneration { get; set; }
    public ValidParseEnum ValidParse { get; set; }
    public bool UseSetPowerWithSetIO { get; set; }
    public string MACColons { get; set; }
    public bool isGateway { get; set; }
    public bool supportsCANBusPortConfig { get; set; }
    public bool supportsSensorConfig { get; set; }
    public string MAC { get; set; }
    public bool isOhmsMeter { get; set; }
    public string BoardGenerationString { get; set; }
    public bool isEmulator { get; set; }
    public BoardRevision TheBoardGeneration { get; set; }
    public byte[] GetMAC() { throw new NotImplementedException(); }
    public void SetMAC(byte[] mac, int index = default) { throw new NotImplementedException(); }
}
}
