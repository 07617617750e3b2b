// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank
{
public class LoadbankTCPThreadConnection : aTCPThread
{
    public LoadbankTCPThreadConnection() { }
    protected override void ThreadWorker(object arg) { throw new NotImplementedException(); }
    public LoadbankTCPThreadConnection(SynchronizationContext context, IPAddress ip) { throw new NotImplementedException(); }
    public bool ModelDataIsDirty { get; set; }
    public TemperatureSetup SelectedTemperatureSetup { get; set; }
    public aHardwareConfig LastHardwareConfig { get; set; }
    public LoadbankModelData LastModel { get; set; }
    public LoadbankPayloadData LastPayload { get; set; }
    public bool isBusy_SetIO { get; set; }
    public LoadbankConfig LastConfig { get; set; }
    public LoadbankSensorConfig LastSensorConfig { get; set; }
    public ArbitraryStorage LastArbitraryStorage { get; set; }
    public DateTime dtLastModelUpdated { get; set; }
    public bool[] arySwitchEnables { get; set; }
    public bool isBusy_SettingLoad { get; set; }
    public double MaxRoundTripMS { get; set; }
    public double AvgRoundTripMS { get; set; }
    public int TotalReconnectCount { get; set; }
    public int MessagesWaiting { get; set; }
    public int TriggerTimeoutCount { get; set; }
    public DateTime LastPayloadResponse { get; set; }
    public DateTime LastReconnectTime { get; set; }
    public int FailedConnectionAttempts { get; set; }
    public LoadbankSensorValues LastSensorValues { get; set; }
    public event EventHandler<LoadbankEventArgs> AsyncResult;
    public event EventHandler<ExceptionEventArgs> DeviceError;
    public event EventHandler<DeviceMessageEventArgs> DeviceMessage;
    public event EventHandler<DeviceIPAndMessageEventArgs> ReconnectedMessage;
    public event EventHandler<DeviceIPAndMessageEventArgs> TimeResetOnRTC;
    public ResultStatus GetArbitraryStorage(out ArbitraryStorage abs) { throw new NotImplementedException(); }
    public ResultStatus GetLoadbankConfig(out LoadbankConfig lc) { throw new NotImplementedException(); }
    public ResultStatus GetModelData(out LoadbankModelData lmd) { throw new NotImplementedException(); }
    public ResultStatus GetPayloadData(out LoadbankPayloadData lpd) { throw new NotImplementedException(); }
    public static LoadbankModelData IsolatedGetLoadbankModelData(IPAddress ip, out int socketErrorCode, int connectTimeoutMS) { throw new NotImplementedException(); }
    public ResultStatus PageUnitQueued(uint seconds) { throw new NotImplementedException(); }
    public ResultStatus SetArbitraryStorage(ArbitraryStorage abs) { throw new NotImplementedException(); }
    public ResultStatus SetIOState(uint ioState, uint delayMS = default, CountdownEvent syncEvent = default) { throw new NotImplementedException(); }
    public ResultStatus SetLoadbankConfig(LoadbankConfig lc) { throw new NotImplementedException(); }
    public void SetLoadPower(int watts, int vars, uint delayMS, CountdownEvent syncEvent) { throw new NotImplementedException(); }
    public ResultStatus SetPeriphSensorConfig(Socket sock, LoadbankSensorConfig lsc) { throw new NotImplementedException(); }
    public void SetRequest_RefreshPeripheralConfig() { throw new NotImplementedException(); }
    public void SetSocketStyle(bool style) { throw new NotImplementedException(); }
}
}
