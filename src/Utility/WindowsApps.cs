/*
 * Opens Windows control panel applets and management consoles by passing their names to
 * Process.Start. The constants name the possible targets, and three of them are used by the Popup
 * methods here. Each Popup method returns null when Process.Start returns normally and the caught
 * exception when it throws, so a caller checks the returned object instead of catching.
 */
using System.Diagnostics;

namespace LoadBankUI.Utility
{
    public static class WindowsApps
    {        
        /// <summary>
        /// The .cpl and .msc values are file names, the SystemProperties values are bare program
        /// names, and strDevicesAndPrinters holds a command followed by an argument in one string.
        /// </summary>
        public const string strNetworkConnections    = "NCPA.CPL";
        public const string strSystemProperties      = "SYSDM.CPL";
        public const string strWindowsFirewall       = "FIREWALL.CPL";
        public const string strWindowsFirewallAdv    = "wf.msc";
        public const string strScreenResolution      = "DESK.CPL";
        public const string strDeviceManager         = "devmgmt.msc";
        public const string strDateAndTime           = "TIMEDATE.CPL";
        public const string strSystemPropertiesPerformance  = "SystemPropertiesPerformance";
        public const string strSystemPropertiesHardware     = "SystemPropertiesHardware";
        public const string strSystemPropertiesAdvanced     = "SystemPropertiesAdvanced";
        public const string strRegionalSettings     = "intl.cpl";
        public const string strDevicesAndPrinters   = "control printers";
        public const string strCertificateManager   = "certmgr.msc";


        /// <summary>
        /// A null result means only that Process.Start did not throw; it does not confirm that a
        /// window appeared.
        /// </summary>
        public static object PopupNetworkConnections()
        {
            object objRetVal = null;
            try
            {
                Process.Start(strNetworkConnections);
            }
            catch(System.Exception ex)
            {
                objRetVal = ex;
            }
            return objRetVal;
        }

        /// <summary>
        /// Same null-or-exception contract as PopupNetworkConnections, for the basic firewall
        /// applet.
        /// </summary>
        public static object PopupWindowsFirewall()
        {
            object objRetVal = null;
            try
            {
                Process.Start(strWindowsFirewall);
            }
            catch (System.Exception ex)
            {
                objRetVal = ex;
            }
            return objRetVal;
        }

        /// <summary>
        /// Same null-or-exception contract, opening the advanced firewall management console.
        /// </summary>
        public static object PopupWindowsFirewallAdvanced()
        {
            object objRetVal = null;
            try
            {
                Process.Start(strWindowsFirewallAdv);
            }
            catch (System.Exception ex)
            {
                objRetVal = ex;
            }
            return objRetVal;
        }
    }
}
