// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NetFwTypeLib
{
public interface INetFwRule
{
    NET_FW_ACTION_ Action { get; set; }
    string ApplicationName { get; set; }
    string Description { get; set; }
    bool Enabled { get; set; }
    string LocalPorts { get; set; }
    string Name { get; set; }
    int Profiles { get; set; }
    int Protocol { get; set; }
    string RemoteAddresses { get; }
    string RemotePorts { get; }
    string serviceName { get; }
}
}
