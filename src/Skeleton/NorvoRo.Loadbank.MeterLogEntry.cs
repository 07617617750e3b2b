// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class MeterLogEntry
{
    public MMAVal voltsAB;
    public MMAVal thdVA;
    public MMAVal voltsBC;
    public MMAVal thdVB;
    public MMAVal voltsCA;
    public MMAVal thdVC;
    public MMAVal ampsA;
    public MMAVal thdIA;
    public MMAVal ampsB;
    public MMAVal thdIB;
    public MMAVal ampsC;
    public MMAVal thdIC;
    public MMAVal freq;
    public MMAVal totalVA;
    public MMAVal totalWatts;
    public MMAVal totalVAR;
    public MMAVal pf;
    public bool isLogInterval { get; set; }
    public DateTime Timestamp { get; set; }
    public int OptionalLogIntervalSecs { get; set; }
    public bool isLogInterval2 { get; set; }
    public int OptionalLogIntervalSecs2 { get; set; }
}
}
