// SKELETON (temporary, compile-only): the HTTP/syslog issues replace these with the real start/stop and delete this file
namespace LoadBankUI
{
    public partial class MainForm
    {
        /// <summary>Starts the HTTP server (per SettingsHandler.HttpServer), the syslog receiver and the temperature-probe beacon listener.</summary>
        public static void StartListeners() { }
        public static void StopListeners() { }
    }
}
