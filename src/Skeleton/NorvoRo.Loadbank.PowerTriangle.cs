// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class PowerTriangle
{
    public PowerTriangle() { }
    public PowerTriangle(double r, double l, double systemVolts, double frequency) { throw new NotImplementedException(); }
    public double R_In_Delta { get; set; }
    public double SystemVolts { get; set; }
    public double Frequency { get; set; }
    public double W { get; set; }
    public double RForPP { get; set; }
    public double VA { get; set; }
    public double VAR { get; set; }
    public double KW { get; set; }
    public double KVAR { get; set; }
    public bool hasW { get; set; }
    public double PF { get; set; }
    public double SinglePhaseForKVA { get; set; }
    public double SinglePhaseForKW { get; set; }
    public double SinglePhaseForKVAR { get; set; }
    public double SinglePhaseForAmps { get; set; }
    public double KVA { get; set; }
    public double SystemAmps { get; set; }
    public bool hasVAR { get; set; }
    public double R { get; set; }
    public double L { get; set; }
    public double ImpedanceZ { get; set; }
    public static PowerTriangle Add(PowerTriangle a, PowerTriangle b) { throw new NotImplementedException(); }
    public static PowerTriangle CreateFakeTriangleFromNaNVolts(double watts, double vars) { throw new NotImplementedException(); }
    public static PowerTriangle CreateFromDeltaR(double systemVolts, double frequency, double rInDelta) { throw new NotImplementedException(); }
    public static PowerTriangle CreateFromWAndVAR(double systemVolts, double frequency, double watts, double vars) { throw new NotImplementedException(); }
    public PowerTriangle DerateValues(double volts) { throw new NotImplementedException(); }
    public static PowerTriangle Subtract(PowerTriangle a, PowerTriangle b) { throw new NotImplementedException(); }
    public double WhatIfIWereSinglePhase(double volts) { throw new NotImplementedException(); }
    public static PowerTriangle operator +(PowerTriangle a, PowerTriangle b) { throw new NotImplementedException(); }
}
}
