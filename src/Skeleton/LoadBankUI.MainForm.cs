// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace LoadBankUI
{
public partial class MainForm : Form, iSplashESTOP
{
    public PictureButton pbLoadBanks;
    public PictureButton pbGroups;
    public PictureButton pbConnect;
    public frmLoadbanks frmLoadbanks;
    public event EventHandler ESTOPClicked;
    public void CloseFeatureControlWindow() { throw new NotImplementedException(); }
    public void CloseLiveChartWindow() { throw new NotImplementedException(); }
    public void CloseTemperatureProbeWindow() { throw new NotImplementedException(); }
    public static Bitmap DetermineLogo() { throw new NotImplementedException(); }
    public void LaunchFeatureControlWindow() { throw new NotImplementedException(); }
    public void LaunchLiveChartWindow() { throw new NotImplementedException(); }
    public void LaunchTemperatureProbeWindow(bool showDetails) { throw new NotImplementedException(); }
    public void SetLeftBarLockState(bool isLocked) { throw new NotImplementedException(); }
    public void SetSplash(string message) { throw new NotImplementedException(); }
}
}
