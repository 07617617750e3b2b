// SKELETON (temporary, compile-only): the Modbus issue replaces these with the real start/stop and deletes this file
namespace LoadBankUI
{
    public partial class MainForm
    {
        /// <summary>Creates Program.MBTCP, hooks its request handler and starts it when SettingsHandler.ModbusServer.TCPServerOnStartup.</summary>
        public static void StartModbusServer() { }
        public static void StopModbusServer() { }
    }
}
