// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
[Flags] public enum SoftIOBitMask : uint
{
    ALARM_SWITCH = 1,
    BlowersOn = 2,
    CallFor3PhaseTest = 4,
    Control3Phase = 8,
    Fans = 16,
    KillLoad = 32,
    MasterPower = 64,
    OUT2 = 128,
    OUT5 = 256,
    OutputDisconnected = 512,
    RemoteMode = 1024,
    ResumeLoad = 2048,
    SoftIO0 = 4096,
    SoftIO1 = 8192,
    SystemInControl = 16384,
    TapBitMask = 32768,
    VoltMode = 65536,
    allValues = 131072,
}
}
