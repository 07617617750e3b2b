// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace Velterex.SigmaAPI
{
public class SigmaReadings
{
    public double AvailableWatts { get; set; }
    public double AvailableVARl { get; set; }
    public double AvailableVARc { get; set; }
    public double MinimumStepWatts { get; set; }
    public double MinimumStepVARl { get; set; }
    public double MinimumStepVARc { get; set; }
    public uint Alarms { get; set; }
    public double AverageVoltage { get; set; }
    public double Frequency { get; set; }
    public double AverageCurrent { get; set; }
    public double TotalWatts { get; set; }
    public double TotalVAR { get; set; }
    public double KW { get; set; }
    public double KVAR { get; set; }
    public ValidParseEnum ValidParse { get; set; }
    public string AlarmsBinary { get; set; }
    public double VoltsAB { get; set; }
    public double VoltsBC { get; set; }
    public double VoltsCA { get; set; }
    public double CurrentA { get; set; }
    public double CurrentB { get; set; }
    public double CurrentC { get; set; }
    public double TotalVA { get; set; }
    public double TotalPowerFactor { get; set; }
    public double AppliedWatts { get; set; }
    public double AppliedVAR { get; set; }
    public int Status { get; set; }
    public double MinimumStepVAR { get; set; }
    public double KVA { get; set; }
    public bool StatusCheck(SigmaStatusFlags flag) { throw new NotImplementedException(); }
    public LoadbankPayloadData To_iLBPayload() { throw new NotImplementedException(); }
}
}
