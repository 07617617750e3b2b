// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class LoadbankPayloadData
{
    public ValidParseEnum ValidParse { get; set; }
    public uint IO { get; set; }
    public float CurrentA { get; set; }
    public float CurrentB { get; set; }
    public float CurrentC { get; set; }
    public float VoltsAB { get; set; }
    public float VoltsBC { get; set; }
    public float VoltsCA { get; set; }
    public float TotalWatts { get; set; }
    public bool hasLoadStepsEnabled { get; set; }
    public float Frequency { get; set; }
    public double AverageVoltage { get; set; }
    public float TotalPowerFactor { get; set; }
    public double KVA { get; set; }
    public double KW { get; set; }
    public double KVAR { get; set; }
    public double AverageCurrent { get; set; }
    public uint ExtendedOutputsBits { get; set; }
    public uint Alarms { get; set; }
    public uint ExtendedInputsBits { get; set; }
    public float TotalVAR { get; set; }
    public double TemperatureF { get; set; }
    public string IOBinary { get; set; }
    public string AlarmsBinary { get; set; }
    public float TotalVA { get; set; }
    public int Sockets_Active { get; set; }
    public int Sockets_Max { get; set; }
    public bool supportsExtendedInputs { get; set; }
    public int cmdwatts { get; set; }
    public int cmdvars { get; set; }
    public PowerTriangle ToPowerTriangle() { throw new NotImplementedException(); }
}
}
