/*
 * Static entry point and shared state for a Windows Forms loadbank control application. Main loads
 * settings, extends the DataSet deserialization allow-list, and loads branding and hardware
 * configuration. It then runs MainForm and, once that form closes, relaunches the program elevated
 * if TriggerRestartAsAdmin set the flag. The version constants name the firmware bundled with the
 * UI; CompareVersionToPackagedVersion and FindFirmware map a BoardRevision to one of them, either
 * to judge a reported version or to find a matching firmware file in an ordered list of folders.
 * The UI helpers route calls to the single MainForm held in frmMainForm, embed pages as child
 * forms linked to side-panel buttons through the buttons' Tag, and gate an administrative mode
 * behind a PBKDF2 password check. The wrapper helpers do nothing until Main has assigned
 * frmMainForm.
 */
using LoadBankUI.LiveCharts;
using LoadBankUI.ModbusServer;
using NorvoRo.Dialogs;
using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using NorvoRo.SimpleCx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace LoadBankUI
{
    public static class Program
    {
        #region Constants
        public const ushort MODBUS_MAP_VERSION = 2;
        #endregion Constants

        #region DoWorkCentral

        #region Strings of version numbers
        /// <summary>
        /// Bundled firmware versions as text. The vLoadbank_*, vGateway_RT1024 and vEmulator
        /// properties parse these through aHardwareConfig.ToVersion, and both
        /// CompareVersionToPackagedVersion and FindFirmware compare against those parsed values.
        /// </summary>
        public const string strRealLB_K64 = "1.1.18";
        public const string strRealLB_RT1024 = "2.0.6";
        public const string strRealGateway_RT1024 = "4.0.0";
        public const string strEmuLB = "3.0.2.13 ";

        /// <summary>
        /// Release lists with the newest entry first. Each entry starts with a version and may be
        /// followed by a build stamp or a placeholder, so compare whole strings only when the stamp
        /// is part of the match.
        /// </summary>
        public static readonly string[] _pastVersionsGateway = new string[]
        {
            "4.0.0",
        };
        public static readonly string[] _pastVersionsRT1024 = new string[]
        {
            "2.0.6 --",
            "2.0.5 --",
            "2.0.4 Nov 07 2024",
            "2.0.3 --",
            "2.0.2 Oct 24 2023 15:41:02",
            "2.0.1 Aug 21 2023 11:27:20",
            "2.0.0 Aug 18 2023 13:48:55",
            "2.0.0x Jul 26 2023 11:53:33",
        };
        public static readonly string[] _pastVersionsK64 = new string[]
        {
            "1.1.18 ---",
            "1.1.17 ---",
            "1.1.16 ---",
            "1.1.15 Oct 24 2023 10:49:01",
            "1.1.14 Aug 17 2023 12:43:02",
            "1.1.12 Jun 29 2023 16:25:00",
            "1.1.11 Sep 15 2022 15:45:38",
            "1.1.10 Aug  1 2022 10:19:42",
            "1.1.9 Mar 30 2022 15:42:44",
            "1.1.8 Aug 10 2020 10:26:29",
            "1.1.7 Aug  3 2020 11:42:49",
            "1.1.7 Jul 23 2020 15:35:27",
            "1.1.6 Jan 30 2020 13:26:00",
            "1.1.5 Feb 22 2019 10:51:23",
            "1.1.4 Oct 16 2018 10:05:07",
            "1.1.3 Sep 27 2018 15:08:25",
            "1.1.2 Sep 11 2018 10:15:33",
            "1.1.1 Jul 30 2018 10:19:43",
            "1.1.0 Jun 29 2018 13:25:11",
            "1.0.4 Aug  1 2017 15:40:00",
            "1.0.3 Jul 25 2017 15:23:22",
            "1.0.2 Jun 27 2017 10:58:24",
            "1.0.1 May  4 2017 15:05:34",
            "1.0.0 Apr 10 2017 11:17:39",
        };
        public static readonly string[] _pastEmulatorVersions = new string[]
        {
            "3.0.2.14",
            "3.0.2.13",
            "3.0.2.12",
            "3.0.2.11",
            "3.0.2.10",
            "3.0.2.9",
            "3.0.2.8 ",
            "3.0.2.7 ",
            "3.0.2.6 ",
            "3.0.2.5 03/12/21 11:27:19",
            "3.0.2.4",
            "3.0.2.3 03/10/21 12:23:28",
            "3.0.2.2 06/ 3/20 11:27:34",
            "3.0.2.1",
            "3.0.2.0 12/20/19 17:13:58",
            "3.0.1.8",
            "3.0.1.7 02/18/19 15:23:04",
            "3.0.1.6",
            "3.0.1.5 09/14/18 14:49:14",
            "3.0.1.4 06/11/18 17:11:51",
            "3.0.1.0 06/15/17 10:39:01",
        };

        /// <summary>
        /// Builds a fresh array on each read, so a caller cannot change the list that
        /// IsThisVersionUnsafe checks. Each entry is a full version string including its build
        /// stamp.
        /// </summary>
        public static string[] DoNotWorkWithTheseVersions
        {
            get
            {
                return new string[]
                {
                    "1.0.0 Apr 10 2017 11:17:39",
                };
            }
        }
        #endregion

        #region UI Version
        /// <summary>
        /// Reads the file version of the executing assembly and parses it with
        /// aHardwareConfig.ToVersion. It falls back to an empty Version only when no assembly is
        /// found.
        /// </summary>
        public static Version vUI   // the assembly version of us.
        {
            get
            {
                Version vAssembly = new Version();
                Assembly A = Assembly.GetExecutingAssembly();
                if (A != null)
                {
                    FileVersionInfo f = FileVersionInfo.GetVersionInfo(A.Location);
                    vAssembly = aHardwareConfig.ToVersion(f?.FileVersion);
                }
                return vAssembly;
            }
        }
        /// <summary>
        /// Each of these re-parses its constant on every read. Nothing is cached.
        /// </summary>
        public static Version vLoadbank_K64 => aHardwareConfig.ToVersion(strRealLB_K64);
        public static Version vLoadbank_RT1024 => aHardwareConfig.ToVersion(strRealLB_RT1024);
        public static Version vGateway_RT1024 => aHardwareConfig.ToVersion(strRealGateway_RT1024);
        public static Version vEmulator => aHardwareConfig.ToVersion(strEmuLB);

        #endregion

        #region Version Checking Stuff

        /// <summary>
        /// Values -1, 0 and 1 match the sign of Version.CompareTo, which is cast directly to this
        /// enum below.
        /// </summary>
        public enum VersionCompare
        {
            Older = -1,
            Same = 0,
            Newer = 1,
        }
        /// <summary>
        /// Compares a reported firmware version with the bundled one for the board family. Null or
        /// empty input, or a parse that yields null, returns Older. RevTwo_1024 and Model17 use the
        /// RT1024 version, RevThree_1024 uses the gateway version, and Model32 and the default
        /// branch use K64. The emulator revision returns Same because CheckVerEmu is false.
        /// Example: lbModel17 reporting "2.0.5", parsed to 2.0.5, against 2.0.6 gives CompareTo -1,
        /// which is Older.
        /// </summary>
        public static Program.VersionCompare CompareVersionToPackagedVersion(string VerStr, BoardRevision whatBoard)
        {
            Program.VersionCompare eCompareV = Program.VersionCompare.Older;

            bool CheckVerEmu = false;
            bool CheckVerK64 = true;
            bool CheckVerRT1024 = true;
            bool CheckVerRT1024_5 = true;

            // Each CheckVer flag picks between a real comparison and a forced Same for its family.
            // With a flag false, any parseable version is accepted.
            if (!string.IsNullOrEmpty(VerStr))
            {
                Version vK64 = vLoadbank_K64;
                Version vRT1024 = vLoadbank_RT1024;
                Version vZUMA = vGateway_RT1024;
                Version vEmu = vEmulator;

                Version vFind = aHardwareConfig.ToVersion(VerStr);
                if (vFind != null)
                {
                    switch (whatBoard)
                    {
                        // The default branch is listed first but still handles only revisions that
                        // match no case label. The emulator revision is singled out inside it.
                        default:

                            if (whatBoard == BoardRevision.lbRxEmuU08050912_Ver111) { eCompareV = CheckVerEmu ? (Program.VersionCompare)vFind.CompareTo(vEmu) : Program.VersionCompare.Same; }
                            else { eCompareV = CheckVerK64 ? (Program.VersionCompare)vFind.CompareTo(vK64) : Program.VersionCompare.Same; }
                            break;
                        case BoardRevision.lbModel17:
                        case BoardRevision.lbRevTwo_1024:
                            eCompareV = CheckVerRT1024 ? (Program.VersionCompare)vFind.CompareTo(vRT1024) : Program.VersionCompare.Same;
                            break;
                        case BoardRevision.lbRevThree_1024:
                            eCompareV = CheckVerRT1024_5 ? (Program.VersionCompare)vFind.CompareTo(vZUMA) : Program.VersionCompare.Same;
                            break;
                        case BoardRevision.lbModel32:
                            eCompareV = CheckVerK64 ? (Program.VersionCompare)vFind.CompareTo(vK64) : Program.VersionCompare.Same;
                            break;
                    }

                }
            }
            return eCompareV;
        }
        /// <summary>
        /// Uses exact, case-sensitive string equality against DoNotWorkWithTheseVersions, so the
        /// build stamp must match too. Example: "1.0.0" alone is not flagged, and a null argument
        /// returns false.
        /// </summary>
        public static bool IsThisVersionUnsafe(string strVer)
        {
            bool bFlagIsBad = false;
            foreach (string vBad in DoNotWorkWithTheseVersions)
            {
                if (vBad.Equals(strVer))
                {
                    bFlagIsBad = true;
                    break;
                }
            }
            return bFlagIsBad;
        }
        /// <summary>
        /// Builds a multi-line report: the linker timestamp in round-trip "o" format, then the UI
        /// and bundled firmware versions. The emulator line is added only on request. The "Bundled"
        /// section is added only when a debugger is attached and the install folder holds firmware
        /// files.
        /// </summary>
        public static string LongVersionToString(bool IncludeEmulator = false)
        {
            StringBuilder sb = new StringBuilder("");
            bool bIsDebug = isDebug;

            DateTime t0 = LinkerTimeStamp;

            sb.AppendLine("BuildCode: ");
            sb.AppendFormat("   {0}", t0.ToString("o")).AppendLine();

            sb.AppendLine("Supports: ");
            sb.AppendFormat("   UI: {0}", vUI).AppendLine();
            sb.AppendFormat("   Firmware K64: {0}", vLoadbank_K64).AppendLine();
            sb.AppendFormat("   Firmware RT1024: {0}", vLoadbank_RT1024).AppendLine();
            sb.AppendFormat("   Firmware RT1024-G: {0}", vGateway_RT1024).AppendLine();
            if (IncludeEmulator)
            {
                sb.AppendFormat("   Emulator: {0}", vEmulator).AppendLine();
            }
            if (bIsDebug)
            {
                FirmwareInfo[] fwi = TryFindingBundledInstalledFirmware();
                if (fwi.Length > 0)
                {
                    sb.AppendLine("Bundled: ");
                    foreach (FirmwareInfo f in fwi)
                    {
                        sb.AppendFormat("   {0}", f.ToString()).AppendLine();
                    }
                }
            }
            return sb.ToString();
        }

        #region Linker Time Stamp
        /// <summary>
        /// DateTime.MinValue marks "not yet read". If retrieval itself returns MinValue, the getter
        /// tries again on the next read.
        /// </summary>
        private static DateTime _LinkerTimerStamp = DateTime.MinValue;
        public static DateTime LinkerTimeStamp
        {
            get
            {
                if (_LinkerTimerStamp.Equals(DateTime.MinValue))
                {
                    // Uses GetCallingAssembly, so the timestamp is read from the assembly that
                    // called this getter.
                    _LinkerTimerStamp = NorvoRo.Loadbank.Utility.RetrieveLinkerTimestamp(Assembly.GetCallingAssembly()?.Location);
                }
                return _LinkerTimerStamp;
            }
        }
        #endregion Linker Time Stamp

        #endregion Version Checking Stuff

        /// <summary>
        /// Both options are read through SettingsHandler on every access, so a settings change
        /// takes effect on the next read.
        /// </summary>
        public static bool OPTION_AllowTemperatureDevices => SettingsHandler.Connection.AllowTemperatureDevices;
        public static bool OPTION_AllowLiveCharts => SettingsHandler.LiveCharts.LiveChartsIsAvailable;

        #region UI Stuff

        #region Syncronization Context

        /// <summary>
        /// Passed to EventSync when ScriptRunningState changes. It defaults to null until some code
        /// assigns it.
        /// </summary>
        public static SynchronizationContext UIContext { get; set; } = null;

        #endregion Syncronization Context

        #region FormForIOwner
        /// <summary>
        /// The first open form, or null before any form is open. It serves as dialog owner and as
        /// event sender.
        /// </summary>
        public static Form FormForIOwner => Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
        #endregion

        #region ReadOnly Things
        private static bool _isUnlocked = false;
        /// <summary>
        /// Debug-only branches depend on whether a debugger is attached at run time, not on the
        /// build configuration.
        /// </summary>
        public static bool isDebug => Debugger.IsAttached;
        public static bool isUnlocked
        {
            get => _isUnlocked;
            // Raises LockStatusSet on every assignment, even when the value is unchanged.
            set { _isUnlocked = value; LockStatusSet?.Invoke(FormForIOwner, new EventArgs()); }
        }
        #endregion ReadOnly Things

        /// <summary>
        /// Only "MainTitle" and "SerialNumber" are recognised; any other field returns an empty
        /// string. Valid branding supplies its own text, otherwise a fixed default is used.
        /// myBranding must already be assigned, which Main does before the form runs.
        /// </summary>
        public static string GetBrandingText(string strField)
        {
            string strValue = "";
            if (strField == "MainTitle") { strValue = myBranding.isValid ? myBranding.TitleText : "Loadbank Control System"; }
            else if (strField == "SerialNumber") { strValue = myBranding.isValid ? myBranding.AlternateSerialNumberText : "Serial#"; }
            return strValue;
        }


        /// <summary>
        /// Same check applied to the first open form.
        /// </summary>
        public static bool OKUSA => bOKUSA(FormForIOwner);

        /// <summary>
        /// False when the form is null, disposing, disposed or disabled, or when the global
        /// Flag_IAmAllowedToUpdateDataRows is cleared. Either condition alone blocks UI updates.
        /// </summary>
        public static bool bOKUSA(Form f)
        {
            bool ok_to_update_ui = true;
            // see if we are in a state to update the UI without Faulting
            if (f == null || f.Disposing || f.IsDisposed || f.Enabled == false) { ok_to_update_ui = false; }
            // now see if we should anyway
            if (Flag_IAmAllowedToUpdateDataRows == false) { ok_to_update_ui = false; }
            return ok_to_update_ui;
        }
        #endregion UI Stuff

        #region ESTOP support

        private static bool _ScriptRunningState = false;
        public static bool ScriptRunningState
        {
            get => _ScriptRunningState;
            // Each assignment hands ScriptStateChanged to EventSync with UIContext, so handlers
            // run through that context whenever one is set.
            set
            {
                _ScriptRunningState = value;
                EventSync.SyncEvent(UIContext, ScriptStateChanged, FormForIOwner, new PropertyChangedEventArgs("ScriptRunningState"));
            }
        }

        #endregion ESTOP support

        #region Debug code - listing AppSession things
        /// <summary>
        /// True when the current Windows principal is in either of two fixed domain groups, the
        /// admins or users group of one domain per the comment below. Any exception, such as no
        /// domain or a lookup failure, returns false.
        /// </summary>
        public static bool AreYouAnRxUser()
        {
            bool bYouAreAnAdmin = false;
            try
            {
                WindowsIdentity userId = WindowsIdentity.GetCurrent();
                WindowsPrincipal userPrincipal = new WindowsPrincipal(userId);

                //The following SID strings are relevant for Active Directory.
                //S-1-5-21–4096– <root domain ID>–512	Domain Admins
                //S-1-5-21–4096– <root domain ID>–513	Domain Users
                SecurityIdentifier sidDomainAdmins = new SecurityIdentifier("S-1-5-21-358911511-2355602558-535453223-512");
                SecurityIdentifier sidDomainUsers = new SecurityIdentifier("S-1-5-21-358911511-2355602558-535453223-513");
                bool isAdminIWantToNote = userPrincipal.IsInRole(sidDomainAdmins.Value);
                bool isUserIWantToNote = userPrincipal.IsInRole(sidDomainUsers.Value);
                bYouAreAnAdmin = isAdminIWantToNote || isUserIWantToNote;
            }
            catch { }
            return bYouAreAnAdmin;
        }
        /// <summary>
        /// Writes each group of the current identity to the console, as SID facts (account, domain
        /// users, domain admins) or as an NTAccount name, whichever form the group reference has.
        /// </summary>
        private static void List_ActiveDirectoryType_SID()
        {
            WindowsIdentity userId = WindowsIdentity.GetCurrent();
            WindowsPrincipal userPrincipal = new WindowsPrincipal(userId);

            //The following SID strings are relevant for Active Directory.
            //S-1-5-21–4096– <root domain ID>–512	Domain Admins
            //S-1-5-21–4096– <root domain ID>–513	Domain Users
            SecurityIdentifier sidDomainAdmins = new SecurityIdentifier("S-1-5-21-3996436560-4238354871-525277497-512");
            SecurityIdentifier sidDomainUsers = new SecurityIdentifier("S-1-5-21-3996436560-4238354871-525277497-513");
            bool isAdminIWantToNote = userPrincipal.IsInRole(sidDomainAdmins.Value);
            bool isUserIWantToNote = userPrincipal.IsInRole(sidDomainUsers.Value);

            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            for (int i = 0; i < wi.Groups.Count; i++)
            {
                IdentityReference n = wi.Groups[i];
                SecurityIdentifier sid = n as SecurityIdentifier;
                NTAccount nta = n as NTAccount;
                if (sid != null)
                {
                    bool bA = sid.IsAccountSid();
                    bool bU = sid.IsWellKnown(WellKnownSidType.AccountDomainUsersSid);
                    bool bG = sid.IsWellKnown(WellKnownSidType.AccountDomainAdminsSid);
                    Console.WriteLine("[{0}] SecurityIdentifier:: {1} => isAccount:{2}, isDomainUser:{3}, isDomainAdmin:{4} ", i, sid.Value, bA, bU, bG);
                }
                if (nta != null)
                {
                    string strA = nta.ToString();
                    string strU = nta.Value;
                    Console.WriteLine("[{0}] NTAccount:: {1} => {2}", i, nta.Value, strA);
                }
            }
        }

        #region Domain & UserName
        /// <summary>
        /// Returns the caller's default if Environment throws.
        /// </summary>
        public static string ___GetDomainName(string strDefault = "")
        {
            string strDomainName = strDefault;
            try { strDomainName = Environment.UserDomainName; } catch { }
            return strDomainName;
        }
        public static string ___GetUserName(string strDefault = "")
        {
            string strUserName = strDefault;
            try { strUserName = Environment.UserName; } catch { }
            return strUserName;
        }
        #endregion Domain & UserName

        #endregion Debug code - listing AppSession things

        #region Am I an Admin?
        /// <summary>
        /// Cached role result. Null means "not yet checked".
        /// </summary>
        private static bool? isAdmin = null;
        /// <summary>
        /// Queries the Administrator role once and caches it. ForceUpdate re-queries, and a failure
        /// caches false. The non-short-circuit | evaluates both operands, which does not change the
        /// result here.
        /// </summary>
        public static bool IsAdministrator(bool ForceUpdate = false)
        {
            if (!isAdmin.HasValue | ForceUpdate)
            {
                try
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
                catch
                {
                    isAdmin = false;
                }
            }
            return isAdmin.Value;
        }
        #endregion Am I an Admin?

        #region Force Admin Restart
        /// <summary>
        /// Read by Main after Application.Run returns. Setting it alone does nothing until the main
        /// form closes.
        /// </summary>
        public static bool Flag_RestartAsAdmin = false;
        /// <summary>
        /// Sets the flag, then closes the first open form. When that form is the main form,
        /// Application.Run in Main returns and Main calls RestartAsAdmin.
        /// </summary>
        public static void TriggerRestartAsAdmin()
        {
            Flag_RestartAsAdmin = true;
            FormForIOwner.Close();
        }
        #endregion Force Admin Restart

        #region Firmware/Logo Locations & Stuff

        /// <summary>
        /// Candidate paths, in priority order: the application base folder, the registry
        /// InstallDir, then fixed vendor subfolders under Program Files (x86) and Program Files.
        /// Callers take the first path that exists, so this order decides which copy wins.
        /// </summary>
        private static List<string> GatherSearchLocations(string strSubDir, string strFilename)
        {
            List<string> lstLocations = new List<string>();
            {
                lstLocations.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strSubDir, strFilename));

                // from Registry
                string strInstallDir = GetInstallDirectory();
                string strPFOverride = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string strPF86Override = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                if (!string.IsNullOrEmpty(strInstallDir)) { lstLocations.Add(Path.Combine(strInstallDir, strSubDir, strFilename)); }
                if (!string.IsNullOrEmpty(strPF86Override)) { lstLocations.Add(Path.Combine(strPF86Override, "Rx Monitoring Services", "Loadbank Systems", strSubDir, strFilename)); }
                if (!string.IsNullOrEmpty(strPFOverride)) { lstLocations.Add(Path.Combine(strPFOverride, "Rx Monitoring Services", "Loadbank Systems", strSubDir, strFilename)); }
            }
            return lstLocations;
        }
        /// <summary>
        /// Passes an empty filename so each candidate is the Brand folder itself. Returns the first
        /// existing folder, or "" if none exists.
        /// </summary>
        public static string LocationToSaveOverrideLogo()
        {
            string strWhere = "";
            List<string> lstLocations = GatherSearchLocations("Brand", "");
            foreach (string l in lstLocations)
            {
                if (Directory.Exists(l)) { strWhere = l; break; }
            }
            return strWhere;
        }
        /// <summary>
        /// Tries each candidate Logo.png in order. A file that fails to load is traced and the next
        /// one is tried. Returns null if none loads.
        /// </summary>
        public static Bitmap FindCustomOverrideLogo()
        {
            Bitmap xbmap = null;
            List<string> lstLocations = GatherSearchLocations("Brand", "Logo.png");
            foreach (string l in lstLocations)
            {
                if (File.Exists(l))
                {
                    try
                    {
                        // The loaded image is cloned and the original disposed, so the caller owns
                        // only the clone.
                        Bitmap btm = (Bitmap)Image.FromFile(l);
                        xbmap = (Bitmap)btm.Clone();
                        btm.Dispose();
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Failed to load Custom Logo => " + ex.Message);
                    }
                }
            }
            return xbmap;
        }
        /// <summary>
        /// Picks the bundled version for the board family, using the same mapping as
        /// CompareVersionToPackagedVersion minus the emulator case. It returns the first
        /// default-named file whose BuildDate, parsed with ToVersion, equals that version, or null
        /// if none matches.
        /// </summary>
        public static FirmwareInfo FindFirmware(BoardRevision whatboard)
        {
            FirmwareInfo finfo = null;
            Version vPack = vLoadbank_K64;
            if (whatboard == BoardRevision.lbRevTwo_1024 || whatboard == BoardRevision.lbModel17)
            {
                vPack = vLoadbank_RT1024;
            }
            else if (whatboard == BoardRevision.lbRevThree_1024)
            {
                vPack = vGateway_RT1024;
            }
            string strDefName = Firmware.DefaultFirmwareName(whatboard);
            List<string> lstLocations = GatherSearchLocations("Firmware", strDefName);
            foreach (string l in lstLocations)
            {
                if (File.Exists(l))
                {
                    FirmwareInfo fi = Firmware.GetInfoForFirmware(l);
                    Version vFind = aHardwareConfig.ToVersion(fi.BuildDate);
                    if (vPack.CompareTo(vFind) == 0)
                    {
                        finfo = fi;
                        break;
                    }
                }
            }
            return finfo;
        }
        /// <summary>
        /// Reads InstallDir from the product's key under HKEY_CURRENT_USER. A missing key, a
        /// missing value or any exception yields "".
        /// </summary>
        public static string GetInstallDirectory()
        {
            string s = "";
            try
            {
                Microsoft.Win32.RegistryKey hKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Rx Monitoring Services\Loadbank Systems");
                if (hKey != null)
                {
                    s = hKey.GetValue("InstallDir")?.ToString() ?? "";
                }
            }
            catch (Exception ex) { Trace.WriteLine("GetInstallDirectory() => " + ex?.ToString()); }
            return s;
        }

        #region QuickEditControlWindow Permission

        /// <summary>
        /// Enabled only when the registry value's text is exactly "True". For example, "true", "1"
        /// or a missing value all give false.
        /// </summary>
        public static bool isAllowedQuickCreateControlsInLoadbankConfig()
        {
            bool bFlag = false;
            try
            {
                Microsoft.Win32.RegistryKey hKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Rx Monitoring Services\Loadbank Systems");
                if (hKey != null)
                {
                    bFlag = hKey.GetValue("QuickCreateControls")?.ToString() == "True" ? true : false;
                }
            }
            catch { }
            return bFlag;
        }
        #endregion QuickEditControlWindow Permission

        /// <summary>
        /// Collects info for every *.bin file in the install folder's Firmware subfolder. The list
        /// is created outside the try, so an exception partway still returns the entries gathered
        /// before it.
        /// </summary>
        public static FirmwareInfo[] TryFindingBundledInstalledFirmware()
        {
            List<FirmwareInfo> firmwareInfos = new List<FirmwareInfo>();
            try
            {
                string strInstallDir = GetInstallDirectory();
                if (!string.IsNullOrEmpty(strInstallDir))
                {
                    DirectoryInfo installedApp = new DirectoryInfo(strInstallDir);
                    DirectoryInfo installedFirmwareOverrideDirectory = new DirectoryInfo(Path.Combine(strInstallDir, "Firmware"));
                    if (installedApp.Exists && installedFirmwareOverrideDirectory.Exists)
                    {

                        FileInfo[] files = installedFirmwareOverrideDirectory.GetFiles("*.bin");
                        foreach (FileInfo file in files)
                        {
                            FirmwareInfo fwi = Firmware.GetInfoForFirmware(file.FullName);
                            firmwareInfos.Add(fwi);
                            
                        }
                    }
                }
            }
            catch (Exception ex) { Trace.WriteLine("TryFindingBundledInstalledFirmware() => " + ex?.ToString()); }
            return firmwareInfos.ToArray();
        }

        #endregion

        #region UI Control Cheaper than Invoking calls

        /// <summary>
        /// These wrappers forward to MainForm and silently do nothing before Main assigns
        /// frmMainForm.
        /// </summary>
        public static void LaunchFeatureControlWindow()
        {
            if (frmMainForm != null) { frmMainForm.LaunchFeatureControlWindow(); }
        }
        public static void CloseFeatureControlWindow()
        {
            if (frmMainForm != null) { frmMainForm.CloseFeatureControlWindow(); }
        }
        public static void LaunchTemperatureProbeWindow(bool ShowDetails)
        {
            if (frmMainForm != null) { frmMainForm.LaunchTemperatureProbeWindow(ShowDetails); }
        }
        public static void CloseTemperatureProbeWindow()
        {
            if (frmMainForm != null) { frmMainForm.CloseTemperatureProbeWindow(); }
        }
        public static void LaunchLiveChartWindow()
        {
            if (frmMainForm != null) { frmMainForm.LaunchLiveChartWindow(); }
        }
        public static void CloseLiveChartWindow()
        {
            if (frmMainForm != null) { frmMainForm.CloseLiveChartWindow(); }
        }
        public static void SetLeftBarLockState(bool isLocked)
        {
            if (frmMainForm != null) { frmMainForm.SetLeftBarLockState(isLocked); }
        }

        #endregion

        #region Events & Stuff

        /// <summary>
        /// Raised by the isUnlocked setter. Handlers are added through
        /// AttachHandlerToLockStatusChangedEvent.
        /// </summary>
        private static event EventHandler LockStatusSet;
        private static event EventHandler<PropertyChangedEventArgs> ScriptStateChanged;

        public static void AttachHandlerToScriptRunningStateChanged(EventHandler<PropertyChangedEventArgs> evtH)
        {
            ScriptStateChanged += evtH;
        }
        /// <summary>
        /// Attaches only when the splash/ESTOP handler exists. Main assigns it just before
        /// Application.Run, so a call made earlier drops the handler.
        /// </summary>
        public static void AttachHandlerToESTOPClickedEvent(EventHandler evtH)
        {
            if (frmHandleSplashEStop != null)
            {
                frmHandleSplashEStop.ESTOPClicked += evtH;
            }
        }
        public static void AttachHandlerToLockStatusChangedEvent(EventHandler evtH)
        {
            LockStatusSet += evtH;
        }

        public static void SetSplash(string strMessage)
        {
            if (frmHandleSplashEStop != null) { frmHandleSplashEStop.SetSplash(strMessage); }
        }

        /// <summary>
        /// These simulate a button click so the page switch runs through the same handler as a user
        /// click.
        /// </summary>
        public static void SelectUIPage_Loadbanks()
        {
            frmMainForm.pbLoadBanks.PerformClick();
        }
        public static void SelectUIPage_Groups()
        {
            frmMainForm.pbGroups.PerformClick();
        }
        public static void SelectUIPage_Connect()
        {
            frmMainForm.pbConnect.PerformClick();
        }

        /// <summary>
        /// Embeds a form as a borderless child that fills cParent. TopLevel must be false before a
        /// Form can be added to a Controls collection. The form starts disabled and sent to back,
        /// and is enabled only if its linked button is selected. The button's Tag keeps the form
        /// for MasterButtons_Click, and the button is disabled when no form is given.
        /// </summary>
        public static void AddFormToSidePanel(Control cParent, Form f, PictureButton pbLinked, bool DoShow = true)
        {
            if (f != null)
            {
                f.FormBorderStyle = FormBorderStyle.None;
                f.TopLevel = false;
                f.Enabled = false;
                cParent.Controls.Add(f);
                f.Dock = DockStyle.Fill;
                if (DoShow) { f.Show(); }
                f.SendToBack();
                if (pbLinked != null) { f.Enabled = pbLinked.Selected; }
            }
            if (pbLinked != null)
            {
                pbLinked.Tag = f;
                pbLinked.Enabled = f != null;
            }
        }
        /// <summary>
        /// For the admin button, clicking while unlocked relocks, because isUnlockedOverall stays
        /// false. Otherwise it prompts and unlocks only on OK with a matching password. For any
        /// other PictureButton it enables the form stored in its Tag and brings it forward.
        /// </summary>
        public static void MasterButtons_Click(object sender, object pbAdmin)
        {
            // Only a salted PBKDF2-SHA256 hash of the password is kept, not the password itself.
            byte[] abMyPasswordSalt = Convert.FromBase64String("V2NFR91mCewd+8vSRSem+V==");
            string strMyPasswordHash = "E0vCV7gvNhg6NR1AOgo2LoEmJrcttmV6WhVZluJhky1=";

            Form fCur = null;
            PictureButton pb = sender as PictureButton;

            if (pb != null)
            {
                Console.WriteLine("Clicked [" + pb.Name + "] pb.Selected=" + pb.Selected.ToString());
            }
            // Reference comparison: pbAdmin must be the same button object that raised the click.
            if (pb == pbAdmin)
            {
                bool wasUnlocked = isUnlocked;
                bool isUnlockedOverall = false;
                if (!wasUnlocked)
                {

                    InputBox ipt = UITheme.InputBox();
                    DialogResult dlgr = ipt.ShowDialog(FormForIOwner, "Enter password to unlock administrative mode.\r\n([Esc] to Cancel)", "Administrator Privileges", "", true);
                    // Derives 32 bytes with PBKDF2-SHA256 at 10000 iterations from the entered
                    // text and the salt, then compares the Base64 string with the stored hash.
                    // Cancel or a mismatch leaves the mode locked.
                    isUnlockedOverall = (dlgr == DialogResult.OK && Convert.ToBase64String(new Rfc2898DeriveBytes(ipt.strResponse, abMyPasswordSalt, 10000, HashAlgorithmName.SHA256).GetBytes(32)).Equals(strMyPasswordHash));
                }
                isUnlocked = isUnlockedOverall;
            }
            else
            {
                if (pb != null)
                {
                    fCur = pb.Tag as Form;

                    #region Switch to the Page
                    // Only the selected page is enabled and raised here. Other pages keep whatever
                    // enabled state they had.
                    if (fCur != null) { fCur.Enabled = true; fCur.BringToFront(); fCur.Select(); }
                    #endregion Switch to the Page
                }
            }
        }
        #endregion

        #region Support Things on Side Panels
        /// <summary>
        /// Returns the Connect selection object itself, so the Loadbanks and Connect pages share
        /// one saved selection.
        /// </summary>
        public static Nodes.UniqueDataRowID oSavedSelectionForLoadbanks { get => oSavedSelectionForConnect; }
        /// <summary>
        /// Saved selections keyed by a column name: "IPAddress" for loadbank rows, "GroupName" for
        /// the groups list.
        /// </summary>
        public static Nodes.UniqueDataRowID oSavedSelectionForConnect = new Nodes.UniqueDataRowID("IPAddress", null);
        public static Nodes.UniqueDataRowID oSavedSelectionForGroupsAvailable = new Nodes.UniqueDataRowID("IPAddress", null);
        public static Nodes.UniqueDataRowID oSavedSelectionForGroupsInGroup = new Nodes.UniqueDataRowID("IPAddress", null);
        public static Nodes.UniqueDataRowID oSavedSelectionForGroupsList = new Nodes.UniqueDataRowID("GroupName", null);

        #endregion

        #region Statup, MainForm, & RxCustomerBrand
        public static DateTime StartupTime = DateTime.Now;
        /// <summary>
        /// Assigned in Main just before Application.Run. Most helpers here check it for null.
        /// </summary>
        public static MainForm frmMainForm = null;
        /// <summary>
        /// Points at the same MainForm object, seen through its splash/ESTOP interface.
        /// </summary>
        private static iSplashESTOP frmHandleSplashEStop = null;

        #region RxCustomerBrand
        public static RxCustomerBrand myBranding = null;
        #endregion RxCustomerBrand
        #endregion

        #region Modbus
        public static ModbusTCPServer MBTCP = null;
        #endregion

        #region Other Flags
        /// <summary>
        /// Global gate read by bOKUSA. Clearing it blocks UI updates for every form.
        /// </summary>
        public static bool Flag_IAmAllowedToUpdateDataRows = true;
        public static bool frmLoadbanks_WantsPayloads = false;
        #endregion Other Flags

        #region LiveChartSettings
        public static _SettingsLiveChart LiveChartSettings = new _SettingsLiveChart();
        #endregion LiveChartSettings

        #endregion

        #region DoWork

        #region Find Best BitSize in tables
        /// <summary>
        /// Lays out x as six ASCII bytes with one decimal: hundreds, tens and units in bytes 1 to
        /// 3, a '.' in byte 4, tenths in byte 5, and spaces elsewhere. It prints the string and
        /// always returns 6, because each of the six increments is unconditional. Example: 12.5f
        /// gives "  12.5" and -3.5f gives "  -3.5". Only three integer digits have room.
        /// </summary>
        public static uint Insert6Point1Float(float x)
        {
            bool bNeg = x < 0.0f;
            int iRight, iLeft;
            if (bNeg)
            {
                // The tenths digit is truncated, not rounded, and taken from the absolute value.
                iRight = (int)(x * -1 * 10) % 10;
                iLeft = (int)(-1 * x);
            }
            else
            {
                iRight = (int)(x * 10) % 10;
                iLeft = (int)x;
            }

            byte[] u = new byte[6] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 };
            uint iIdx = 0;

            bool b100 = iLeft > 99;
            {
                iIdx++; /* 0*/
                // Writing '0' into the tens slot keeps an internal zero. For example, 105 gives
                // iLeft 5 after the modulo, so the output is "105" rather than "1 5".
                if (iLeft > 99) { u[1] = (byte)(iLeft / 100 + 0x30); iLeft %= 100; u[2] = 0x30; }

                iIdx++;  /* 1*/
                if (iLeft > 9) { u[2] = (byte)(iLeft / 10 + 0x30); iLeft %= 10; }

                iIdx++;  /* 2*/
                u[3] = (byte)(iLeft + 0x30);

                iIdx++;  /* 3*/
                u[4] = (byte)0x2E;

                iIdx++;  /* 4*/
                u[5] = (byte)(iRight + 0x30);
            }
            iIdx++; /* 5*/
            // The minus sign goes into the first space left of the leading digit: byte 2 for one
            // digit, byte 1 for two digits, byte 0 for three.
            if (bNeg)
            {
                if (u[2] == 0x20) { u[2] = 0x2D; }
                else if (u[1] == 0x20) { u[1] = 0x2d; }
                else { u[0] = 0x2d; }
            }

            string strFloat = Encoding.ASCII.GetString(u);
            Console.WriteLine("Insert6Point1Float(" + x.ToString() + ") => [" + strFloat + "]");

            return iIdx;
        }
        #endregion

        #region destabilized6

        private static void DoThingsWithRatios(double startKW, double startV, double endV)
        {
            PowerTriangle pt1 = PowerTriangle.CreateFromWAndVAR(startV, Frequencies.AC60, startKW * 1000.0, 0);
            PowerTriangle ptDerated = pt1.DerateValues(endV);

            double n_Ratio = (pt1.SystemVolts / ptDerated.SystemVolts);
            double n_Volts = pt1.SystemVolts / n_Ratio;
            double n_PowerRatio = Math.Pow(2, n_Ratio);
            double n_Watts = (pt1.KW / n_PowerRatio);
            double n_LoadFactor = (pt1.KW / ptDerated.KW);

            double dv1 = ptDerated.SystemVolts / pt1.SystemVolts;
            double dv2 = ptDerated.KW / pt1.KW;

            int iStop = 1;
        }
        /// <summary>
        /// Shows async void behaviour. The caller prints "Returned" as soon as the method reaches
        /// its await, and the "end" lines appear about 3 seconds later, after LongRunningTask
        /// finishes on a pool thread.
        /// </summary>
        private class ExampleAsync
        {
            private void DemoHowAsyncWorks()
            {
                Console.WriteLine(DateTime.Now.ToString() + " ::: Calling the func");
                FunctionThatReturnsRightAwayButWillFinishLater();
                Console.WriteLine(DateTime.Now.ToString() + " ::: Returned from the func");
            }

            private async void FunctionThatReturnsRightAwayButWillFinishLater()
            {
                Console.WriteLine(DateTime.Now.ToString() + " ::: FunctionThatReturnsRightAwayButWillFinishLater() start");
                string ThingIWaitFor = await Task.Run(() => LongRunningTask());
                Console.WriteLine(DateTime.Now.ToString() + " ::: FunctionThatReturnsRightAwayButWillFinishLater() end: (" + ThingIWaitFor + ")");
            }
            private string LongRunningTask()
            {
                Console.WriteLine(DateTime.Now.ToString() + " ::: LongRunningTask() start");
                Thread.Sleep(3000);
                Console.WriteLine(DateTime.Now.ToString() + " ::: LongRunningTask() end");
                return "can return any object type";
            }
        }
        #endregion


        #region XML Rendering
        /// <summary>
        /// Adds a type only once, so repeated or merged types do not duplicate.
        /// </summary>
        private static void TryAdd(List<Type> ary, Type t) { if (!ary.Contains(t)) { ary.Add(t); } }
        /// <summary>
        /// Merges three payload types into the AppDomain's System.Data.DataSetDefaultAllowedTypes
        /// list and keeps any types already there. DataSet and DataTable XML deserialization
        /// consults this list, so Main calls this before any such loading.
        /// </summary>
        private static void AddXMLSerializationSupport()
        {
            List<Type> xmlAllow = new List<Type>();
            TryAdd(xmlAllow, typeof(CxHandler));
            TryAdd(xmlAllow, typeof(EPayload));
            TryAdd(xmlAllow, typeof(EPayload.ePayloadHeader));

            // attempt to find the Default Allow Types
            try
            {
                Type[] v = AppDomain.CurrentDomain.GetData("System.Data.DataSetDefaultAllowedTypes") as Type[];
                if (v != null)
                {
                    foreach (Type t in v) { TryAdd(xmlAllow, t); }
                }
                AppDomain.CurrentDomain.SetData("System.Data.DataSetDefaultAllowedTypes", xmlAllow.ToArray());

                object _thingValue = AppDomain.CurrentDomain.GetData("System.Data.DataSetDefaultAllowedTypes");
                Type[] _thingArray = _thingValue as Type[];
            }
            catch (Exception ex)
            { Trace.WriteLine("Error AddXMLSerializationSupport() => " + ex.ToString()); }
        }
        #endregion XML Rendering

        #region Resources
        /// <summary>
        /// For each manifest resource, strips the extension to get the base name that
        /// ResourceManager expects. It counts the entries for the current UI culture and records a
        /// per-resource error line instead of stopping.
        /// </summary>
        private static string RunThroughResources()
        {
            StringBuilder sb = new StringBuilder("");
            string strResName = "";
            Assembly asm = Assembly.GetEntryAssembly();
            string[] resNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resNames.Length; i++)
            {
                try
                {
                    strResName = Path.GetFileNameWithoutExtension(resNames[i]);
                    ResourceManager rm = new ResourceManager(strResName, asm);
                    DictionaryEntry[] entries = ResourceToArray(rm);
                    sb.AppendFormat("Resource[{0}] has {1} item(s).{2}", strResName, entries.Length, Environment.NewLine);
                }
                catch (Exception ex)
                {
                    sb.AppendFormat("Resource[{0}] has ERROR: {1}{2}", strResName, ex.Message, Environment.NewLine);
                }
            }
            Console.WriteLine(sb.ToString());
            return sb.ToString();
        }
        private static DictionaryEntry[] ResourceToArray(ResourceManager rm)
        {
            // With createIfNotExists and tryParents both true, a missing culture falls back to
            // parent cultures.
            ResourceSet rs = rm != null ? rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true) : null;
            return ResourceToArray(rs);
        }
        private static DictionaryEntry[] ResourceToArray(ResourceSet rs)
        {
            List<DictionaryEntry> lstEntries = new List<DictionaryEntry>();
            if (rs != null)
            {
                foreach (DictionaryEntry de in rs)
                {
                    lstEntries.Add(de);
                }
            }
            return lstEntries.ToArray();
        }
        #endregion Resources

        #region Restart As ADmin
        /// <summary>
        /// Pumps pending messages and pauses so the closed form can finish tearing down. It then
        /// relaunches this executable with the "runas" verb, which requests elevation. A declined
        /// prompt raises Win32Exception, which is traced, and no new process starts.
        /// </summary>
        private static void RestartAsAdmin()
        {
            Application.DoEvents();
            Thread.Sleep(500);
            string strThisExe = Process.GetCurrentProcess().MainModule.FileName;
            ProcessStartInfo psi = new ProcessStartInfo(strThisExe)
            {
                Verb = "runas"
            };
            try
            {
                Process p = Process.Start(psi);
                // Waits up to 5 seconds for the new instance to reach an idle message loop.
                p.WaitForInputIdle(5000);
                p.Refresh();
            }
            catch (Win32Exception ex) { Trace.WriteLine("RestartAsAdmin() => " + ex.Message); }
        }
        #endregion Restart As ADmin

        private static void Program_LockStatusSet(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Forwards to the Loadbanks page only for CloseConnection, ReEnumerateStrategy, and
        /// UpdatedLBData when frmLoadbanks_WantsPayloads is set. Other events, and any event
        /// arriving before frmMainForm exists, are dropped.
        /// </summary>
        public static void lttc_AsyncResult(object sender, LoadbankEventArgs e)
        {
            if (frmMainForm != null)
            {
                if (e.EventType == LoadbankEventType.CloseConnection
                    || e.EventType == LoadbankEventType.ReEnumerateStrategy
                    || (e.EventType == LoadbankEventType.UpdatedLBData && frmLoadbanks_WantsPayloads)
                    )
                { frmMainForm.frmLoadbanks.lttc_AsyncResult(sender, e); }
            }
        }

        #endregion Doing things as the application starts up

        #region Main()
        public static PowerTriangle ptLastScriptStep = null;

        [STAThread]
        static void Main()
        {
            // Both calls must run before any window is created, which is why they come first.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Loads settings first, because the hardware override switches below read
            // SettingsHandler.Main.
            SettingsHandler.RunOnLoadForForce();

            AddXMLSerializationSupport();

            myBranding = new RxCustomerBrand("Owner.resource");
            Nodes.AutoLoadCluster();
            // First refresh uses both override switches on, so the config tables are built from
            // the widest starting state.
            aHardwareConfig.SetOverrideSwitchValues(true, true);
            aHardwareConfig.RefreshDefinedConfigs();

            {   // manually fake something like what the cluster would find
                // A model record with model 0, board generation 2 and a very high version is
                // passed to GetAllowedModelsAndSubModels to fill _MaxConfigsDefined. The override
                // switches from settings are then applied and the configs refreshed again.
                LoadbankModelData lm = new LoadbankModelData
                {
                    iModel = 0,
                    _BoardGeneration = 0x02,
                    Version = "999.999.999.999"
                };
                aHardwareConfig._MaxConfigsDefined = aHardwareConfig.GetAllowedModelsAndSubModels(lm, false, true);
                aHardwareConfig.SetOverrideSwitchValues(SettingsHandler.Main.LVUnitsCanOverrideSwitchValues, SettingsHandler.Main.MVUnitsCanOverrideSwitchValues);
                aHardwareConfig.RefreshDefinedConfigs();
            }


            AttachHandlerToLockStatusChangedEvent(Program_LockStatusSet);
            aHardwareConfig.ForceStaticConstructor();

            // Runs only with a debugger attached. It evaluates PowerTriangle and ColdTest helpers
            // into locals for inspection and does not affect the UI.
            if (isDebug)
            {
                PowerTriangle p0 = PowerTriangle.CreateFromWAndVAR(13600, Frequencies.AC60, 1000000, 0);
                ColdTest.Thruple cCTable = ColdTest.Calculate(44, 44, 44);
                ColdTest.Thruple cWTable = ColdTest.Calculate(35.00, 34.96, 6.13);
                ColdTest.Thruple cVTable = ColdTest.Calculate(double.NaN, double.NaN, 7.06);
                PowerTriangle p1 = PowerTriangle.CreateFromWAndVAR(240, Frequencies.AC60, 50 * 1000, 0);
                PowerTriangle p2 = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 50 * 1000, 0);
                string str_480 = SinglePhase(p1, 120);
                PowerTriangle p3 = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 85 * 1000, 17 * 1000);
                PowerTriangle p5 = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 500 * 1000, 500 * 1000 - 125000);

                double single120 = p2.WhatIfIWereSinglePhase(480);
                PowerTriangle p1_1 = p2.DerateValues(120);
                double single120_1 = p2.WhatIfIWereSinglePhase(120);
                double single120_2 = p1_1.WhatIfIWereSinglePhase(120);
                PowerTriangle p1_2 = p2.DerateValues(240);
                double single120_3 = p2.WhatIfIWereSinglePhase(240);
                double single120_4 = p1_2.WhatIfIWereSinglePhase(240);


                PowerTriangle p1_3 = p1.DerateValues(240);
                double single120_5 = p1.WhatIfIWereSinglePhase(240);
                double single120_6 = p1_3.WhatIfIWereSinglePhase(240);

                uint i2 = uint.MaxValue;
                int di2 = (int)i2;

                PowerTriangle p1000 = PowerTriangle.CreateFromWAndVAR(470, Frequencies.AC60, 50 * 1000, 0);
                PowerTriangle p1000_1 = p1000.DerateValues(480);
                PowerTriangle p333 = new PowerTriangle(p1000.R, p1000.L, 480, 60);

                DateTime t = DateTime.Now.AddDays(-2374);

                PowerTriangle p1002 = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 50 * 1000, 0);
                PowerTriangle p1002_1 = p1002.DerateValues(480);
                PowerTriangle p1002_2 = PowerTriangle.CreateFromWAndVAR(p1002_1.SystemVolts, p1002_1.Frequency, 10 * 1000, 3 * 1000);
                PowerTriangle p1002_3 = PowerTriangle.CreateFromWAndVAR(p1002_1.SystemVolts, p1002_1.Frequency, p1002_1.W + p1002_2.W, p1002_1.VAR + p1002_2.VAR);
                PowerTriangle p1002_2_3 = PowerTriangle.Add(p1002, p1002_2);

                float[] sVals = new float[]
                {
                        0.9f, 9.9f, 99.9f, 101.3f, 111.3f
                };
                PowerTriangle p800 = PowerTriangle.CreateFromWAndVAR(480, Frequencies.AC60, 50 * 1000, 0);
                PowerTriangle p800_1 = PowerTriangle.CreateFromDeltaR(p800.SystemVolts, p800.Frequency, p800.R_In_Delta);
                int ipuht = 1;
            }

            // The same MainForm serves as the splash/ESTOP handler, so ESTOP attachment and
            // SetSplash work only from here on.
            frmMainForm = new MainForm();
            frmHandleSplashEStop = frmMainForm;
            Application.Run(frmMainForm);

            // Reached after the message loop ends. The flag is cleared before relaunching, and the
            // current process then exits from Main.
            if (Flag_RestartAsAdmin)
            {
                Flag_RestartAsAdmin = false;
                RestartAsAdmin();
            }
        }
        #endregion

        #region Singlephase Thing
        /// <summary>
        /// Builds a four-line text report for pt at its own voltage and for its derating to
        /// newVolts. Each line gives KW, as three-phase from the triangle or as the single-phase
        /// figure divided by 1000.
        /// </summary>
        private static string SinglePhase(PowerTriangle pt, double newVolts)
        {
            string str = "";
            PowerTriangle pt2 = pt.DerateValues(newVolts);
            double watts_3P = pt.WhatIfIWereSinglePhase(pt.SystemVolts);
            double watts_1P = pt.WhatIfIWereSinglePhase(newVolts);
            double watts_1P_2 = pt2.WhatIfIWereSinglePhase(newVolts);

            str += "3P Base: " + pt.SystemVolts.ToString() + " => " + pt.KW.ToString() + " KW \r\n";
            str += "1P Base: " + pt.SystemVolts.ToString() + " => " + ((watts_3P) / 1000.0).ToString() + " KW \r\n";
            str += "3P Derated: " + pt2.SystemVolts.ToString() + " => " + pt2.KW.ToString() + " KW \r\n";
            str += "1P Derated: " + pt2.SystemVolts.ToString() + " => " + ((watts_1P_2) / 1000.0).ToString() + " KW \r\n";

            return str;
        }
        #endregion Singlephase Thing
    }
}
