// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank.Extracted
{
public abstract class aTCPThread
{
    public IPAddress _ipaddress;
    public ushort _port;
    public Socket _sockASYNC;
    public AutoResetEvent mARE;
    public TimeSpan tsLoopSleep;
    public DateTime LastPollTime { get; set; }
    public SynchronizationContext UIContext { get; set; }
    public bool doneWithSetup { get; set; }
    public bool SocketConnected { get; set; }
    public string IPAddressString { get; set; }
    public IPAddress TheIPAddress { get; set; }
    public bool ThreadKeepGoing { get; set; }
    public bool ConnectSocket() { throw new NotImplementedException(); }
    public static void ConsoleWriteLine(IPAddress ip, string msg, bool b = default) { throw new NotImplementedException(); }
    public void DisconnectSocket() { throw new NotImplementedException(); }
    public static void DisconnectSocket(Socket sock, IPAddress ip) { throw new NotImplementedException(); }
    public void QuickStopNoWait() { throw new NotImplementedException(); }
    public void StartThread(object arg) { throw new NotImplementedException(); }
    public void StopThread() { throw new NotImplementedException(); }
    protected virtual void ThreadWorker(object arg) { throw new NotImplementedException(); }
}
}
