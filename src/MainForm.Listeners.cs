using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LoadBankUI.Http;
using NorvoRo.Loadbank;

namespace LoadBankUI
{
    public partial class MainForm
    {
        #region Listeners: HTTP server, SysLog receiver, temperature-probe beacons
        /// <summary> How many of the newest SysLog lines /syslog.txt keeps </summary>
        public const int SysLogLinesKept = 1000;
        /// <summary> The lines the SysLog receiver collected, oldest first; also the lock </summary>
        private static readonly List<string> arySysLogLines = new List<string>();

        /// <summary>
        /// Starts the HTTP server (when SettingsHandler.HttpServer.HTTPServerOnStartup, on its
        /// ServerPort), the SysLog receiver on UDP 514 and the temperature-probe beacon listener.
        /// </summary>
        public static void StartListeners()
        {
            TheHTTPServer.GetSysLog = GetSysLogText;
            if (SettingsHandler.HttpServer.HTTPServerOnStartup)
            {
                TheHTTPServer.StartUp(SettingsHandler.HttpServer.ServerPort);
            }
            SysLogger.IncomingMessage -= CollectSysLogLine;
            SysLogger.IncomingMessage += CollectSysLogLine;
            SysLogger.StartSysLogServer();
            UDPLBNetworkScan.StartTHBeaconListener();
        }

        public static void StopListeners()
        {
            TheHTTPServer.Stop();
            SysLogger.StopSysLogServer();
            SysLogger.IncomingMessage -= CollectSysLogLine;
            UDPLBNetworkScan.StopTHBeaconListener();
        }

        private static void CollectSysLogLine(DateTime dt, IPAddress sender, string msg)
        {
            lock (arySysLogLines)
            {
                arySysLogLines.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}", dt, sender, msg));
                if (arySysLogLines.Count > SysLogLinesKept) { arySysLogLines.RemoveAt(0); }
            }
        }

        /// <summary> TheHTTPServer.GetSysLog: the collected lines, one a line </summary>
        private static byte[] GetSysLogText(string pathstr)
        {
            lock (arySysLogLines)
            {
                return Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, arySysLogLines));
            }
        }
        #endregion
    }
}
