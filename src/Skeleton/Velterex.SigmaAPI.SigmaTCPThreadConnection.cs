// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace Velterex.SigmaAPI
{
public class SigmaTCPThreadConnection : aTCPThread
{
    public SigmaTCPThreadConnection() { }
    public SigmaTCPThreadConnection(SynchronizationContext context, IPAddress ip, int port) { throw new NotImplementedException(); }
    protected override void ThreadWorker(object arg) { throw new NotImplementedException(); }
    public string ModelName { get; set; }
    public string SerialNumber { get; set; }
    public string Version { get; set; }
    public string MAC { get; set; }
    public DateTime LastReconnectTime { get; set; }
    public SigmaReadings LastPayload { get; set; }
    public DateTime LastPayloadResponse { get; set; }
    public SigmaSetup LastSetup { get; set; }
    public SigmaVersion LastVersion { get; set; }
    public SigmaPrimaryLB LastPrimaryLB { get; set; }
    public int TotalReconnectCount { get; set; }
    public int FailedConnectionAttempts { get; set; }
    public event EventHandler<ExceptionEventArgs> DeviceError;
    public event EventHandler<DeviceMessageEventArgs> DeviceMessage;
    public event EventHandler<DeviceIPAndMessageEventArgs> ReconnectedMessage;
    public static void IsolatedTestForSigmaGateway(SigmaGatewayTestPayload payload) { throw new NotImplementedException(); }
    public PowerTriangle ProduceApplied(double systemVolts) { throw new NotImplementedException(); }
    public PowerTriangle ProduceOperatingCapacity() { throw new NotImplementedException(); }
    public PowerTriangle[] ProduceWattSteps() { throw new NotImplementedException(); }
    public void SetOperatingTAP(double volts, double frequency) { throw new NotImplementedException(); }
    public void TriggerRejectLoad() { throw new NotImplementedException(); }
    public void TriggerSetLoad(double kw, double kvar, double kvarCap) { throw new NotImplementedException(); }
    public class SigmaGatewayTestPayload
    {
        public IPAddress ip;
        public int ConnectTimeoutMS;
        public int SocketErrorCode;
        public bool IsASigmaGateway;
    }
}
}
