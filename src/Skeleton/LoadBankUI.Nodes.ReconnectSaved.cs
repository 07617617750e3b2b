// SKELETON (temporary, compile-only): the connection issue replaces this with the real reconnect and deletes this file
namespace LoadBankUI
{
    public static partial class Nodes
    {
        /// <summary>At start, when SettingsHandler.Connection.ReconnectToLoadbanksOnStartup, connects to every unit in dtSavedIPs.</summary>
        public static void ReconnectSavedLoadbanks() { }
    }
}
