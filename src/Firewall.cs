using System;
using System.Text;
using System.IO;
using System.Reflection;

using NetFwTypeLib;

namespace LoadBankUI
{
    public static class MyFirewall
    {
        public static string ImageDirectory
        {
            get
            {
                Assembly exeAssembly = Assembly.GetEntryAssembly();
                AppDomain appDomain = AppDomain.CurrentDomain;
                // When Location is available, BaseDirectory and the drive root are never reached.
                string ImageDir = Path.GetDirectoryName(exeAssembly.Location ?? appDomain.BaseDirectory ?? @"C:\");
                return ImageDir;
            }
        }
        public static string ImageExeName
        {
            get
            {
                AppDomain appDomain = AppDomain.CurrentDomain;
                // FriendlyName is the executable's file name with its extension. Debug builds rely
                // on this when they use it as the rule title.
                return appDomain.FriendlyName;
            }
        }
        public static string MyExeName
        {
            get
            {
                // The result is lower-cased. Callers that need the firewall's stored casing must
                // restore it themselves, as AuthRule does.
                return Path.Combine(ImageDirectory, ImageExeName).ToLower();
            }
        }

        /// <summary>
        /// This holds the firewall's answer for one port and image. The Restricted flags mean the
        /// port is allowed only under some limit, such as scope.
        /// </summary>
        public class fwPortInfo
        {
            public string imageFilename = "";
            public UInt16 Port = 0;
            public bool AllowedUDP = false;
            public bool RestrictedUDP = false;
            public bool AllowedTCP = false;
            public bool RestrictedTCP = false;
            public fwPortInfo(string exeName, UInt16 port)
            {
                imageFilename = exeName;
                Port = port;
            }

            public override string ToString()
            {
                return string.Format(
                    "[{5}] Port: {0} => TCP: {1}/[{2}], UDP: {3}/[{4}]",
                    Port, AllowedTCP, RestrictedTCP, AllowedUDP, RestrictedUDP, imageFilename
                );
            }
        }

        /// <summary>
        /// This function returns an instance of the actual managed class that you can use
        /// to customize your firewall manager. It may crash. This is still experimental.
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private static object getInstance(string typeName)
        {
            // The type names are matched exactly, case included.
            if (typeName == "INetFwMgr")
            {
                Type objectType = Type.GetTypeFromCLSID(new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
                return Activator.CreateInstance(objectType);
            }
            else if (typeName == "INetAuthApp")
            {
                Type objectType = Type.GetTypeFromCLSID(new Guid("{EC9846B3-2762-4A6B-A214-6ACB603462D2}"));
                return Activator.CreateInstance(objectType);
            }
            else if (typeName == "INetOpenPort")
            {
                Type objectType = Type.GetTypeFromCLSID(new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}"));
                return Activator.CreateInstance(objectType);
            }
            else if (typeName == "INetFwPolicy2")
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
                return Activator.CreateInstance(objectType);
            }
            else if (typeName == "INetFwRule")
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwRule", false);
                return Activator.CreateInstance(objectType);
            }
            // An unrecognised typeName yields null. Every caller casts the result and uses it at
            // once, so a misspelt name surfaces as a NullReferenceException.
            return null;
        }

        /// <summary>
        /// This method is to authorize the current EXE to the system firewall. It is 
        /// still highly experimental.
        /// Operation: Short-Lock Application => Add to Authorized App List
        /// </summary>
        private static void _AuthMe()
        {
            // EXPERIMENTAL
            try
            {
                string title = System.IO.Path.GetFileNameWithoutExtension(ImageExeName);
                string path = MyExeName;

                INetFwMgr mgr = (INetFwMgr)getInstance("INetFwMgr");
                INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
                INetFwAuthorizedApplications apps = profile.AuthorizedApplications;
                INetFwAuthorizedApplication authApp = (INetFwAuthorizedApplication)getInstance("INetAuthApp");
                string x = authApp.RemoteAddresses;
                authApp.Name = title;
                // The scope is all addresses, so the entry does not limit which remote hosts may
                // connect.
                authApp.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                authApp.ProcessImageFileName = path;
                apps.Add(authApp);
                apps = null;
            }
            catch (Exception exe)
            {
                // Failures are shown to the user instead of being thrown, so the caller never
                // learns that authorisation failed.
                System.Windows.Forms.MessageBox.Show(Program.FormForIOwner, exe.ToString(), "Auth Error");
            }
        }

        private static INetFwRule GetRule(string strNiceName, string imageFilename, string strPort, int CurrentProfiles, NET_FW_IP_PROTOCOL_ proto)
        {
            int val = (int)proto;
            INetFwRule firewallRule = (INetFwRule)getInstance("INetFwRule");
            firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            firewallRule.ApplicationName = imageFilename;
            firewallRule.Description = strNiceName;
            firewallRule.Enabled = true;
            // A null or empty strPort leaves LocalPorts unset, so the rule covers every local port
            // for this program.
            if (! string.IsNullOrEmpty(strPort))
            {
                // If the strPort is empty, then simply ignore it. If we are provided a port then limit the rule to it.
                firewallRule.LocalPorts = strPort;
            }
            firewallRule.Name = strNiceName;
            object pr = firewallRule.Profiles;
            // The rule is limited to the profiles active at call time, for example domain only. If
            // the machine later moves to another profile, this rule does not cover it.
            firewallRule.Profiles = CurrentProfiles;
            firewallRule.Protocol = val;
            object x0 = firewallRule.RemoteAddresses;
            object x1 = firewallRule.RemotePorts;
            object x2 = firewallRule.serviceName;

            return firewallRule;
        }

        /// <summary>
        /// This method searches for the current exe's rules; and creates
        /// them or updates them to allow traffic.
        /// 
        /// At all cost, we want to prevent this exe from doing an alert message to allow another port.  Doing this removes many issues
        /// where the user could be asked multiple times for new ports to open.
        /// </summary>
        /// <param name="RulesChanged"></param>
        /// <param name="RulesAdded"></param>
        public static void AuthRule(out int RulesChanged, out int RulesAdded)
        {
            // The theory here is that the exe is the actual name of the program to the firewall.
            string title = System.IO.Path.GetFileNameWithoutExtension(ImageExeName);
            // In debug runs the rule title is the lower-cased file name with its extension, so the
            // name differs between debug and release builds.
            if (Program.isDebug)
            {
                // Windows will display the rule with the .EXE appended to the end so we'll just use it.
                title = ImageExeName.ToLower();
            }

            // The first character of the path is capitalized to match the way the firewall stores it.
            // For the below, ensure that this works: PATH IS relevant. BASE FILENAME is not.
            // This will return this: H:\LoadBankUI\bin\Debug\LoadBankUI.exe
            string path = MyExeName;
            // MyExeName is lower-cased, so only the first character is raised again, turning
            // "h:\app\loadbankui.exe" into "H:\app\loadbankui.exe". An empty path would throw on
            // the [0] index.
            path = path.ToUpper()[0] + path.Substring(1);

            // Left null on purpose so the created rules are not tied to particular ports.
            string strPort = null; // This is how you say your port info. To be complete it should be 4000,4001,5000/udp

            INetFwPolicy2 mgr = (INetFwPolicy2)getInstance("INetFwPolicy2");
            INetFwRules FirewallRules = mgr.Rules;
            int CurrentProfiles = mgr.CurrentProfileTypes;

            System.Collections.Generic.List<INetFwRule> matchingRules = new System.Collections.Generic.List<INetFwRule>();

            System.Collections.IEnumerator enumerator = FirewallRules.GetEnumerator();
            while (enumerator.MoveNext())
            {
                INetFwRule rule = (NetFwTypeLib.INetFwRule)enumerator.Current;
                string AppName = rule.ApplicationName;
                if (! string.IsNullOrEmpty(AppName))
                {
                    // GetFullPath normalises the stored path before comparing, and the comparison
                    // ignores case, so a rule matches on the full path and not just the file name.
                    // A stored path that GetFullPath rejects throws out of this method.
                    AppName = Path.GetFullPath(AppName); // Windows capitalizes inconsistently - this fixes it.
                    if (AppName.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        matchingRules.Add(rule);
                    }
                }
            }

            // RulesChanged counts every matching rule, including ones that were already set to
            // allow, not only rules whose action actually changed.
            RulesChanged = matchingRules.Count;
            RulesAdded = 0;

            // New rules are only created when no rule names this executable at all. Otherwise the
            // existing rules are forced to allow and are not otherwise touched, so their ports,
            // profiles and enabled state stay as they are.
            if (matchingRules.Count == 0)
            {
                // One rule is created per protocol, UDP and TCP, because a single rule carries
                // only one protocol value. That is why RulesAdded is 2.
                INetFwRule rule_u = GetRule( title, path, strPort, CurrentProfiles, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);
                INetFwRule rule_t = GetRule(title, path, strPort, CurrentProfiles, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
                FirewallRules.Add(rule_u);
                FirewallRules.Add(rule_t);
                RulesAdded = 2;

            }
            else
            {
                foreach (INetFwRule rule in matchingRules)
                {
                    rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                }
            }

            var local = mgr.LocalPolicyModifyState;
        }
        public static void InvestigateFirewall()
        {
            INetFwMgr mgr = (INetFwMgr)getInstance("INetFwMgr");
            INetFwPolicy2 mgr2 = (INetFwPolicy2)getInstance("INetFwPolicy2");

            var theseRules = mgr2.Rules;
            int rulesCount = theseRules.Count;
            INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
            var authorizedApps = profile.AuthorizedApplications;
            INetFwOpenPorts globallyOpenPorts = profile.GloballyOpenPorts;

            // These values are read only to be inspected in a debugger. Nothing here changes
            // firewall state.
            var CurrentProfileTypes = mgr.CurrentProfileType;
            bool exemptions = profile.ExceptionsNotAllowed;
            bool isenabled = profile.FirewallEnabled;
            bool remoteAdminEnabled = profile.RemoteAdminSettings.Enabled;
            var remoteAdminIpVersion = profile.RemoteAdminSettings.IpVersion;
            var remoteAddresses = profile.RemoteAdminSettings.RemoteAddresses;
            var remoteAdminScope = profile.RemoteAdminSettings.Scope;
            var type = profile.Type;

            // I really want to know:
            // 1. Exe Name
            // 2. Port Number
            // 3. Port Microsoft Status (Allowed/NotAllowed, TCP/UDP, v4/v6, Scope/RemoteAddr)
            fwPortInfo pi1 = GetPortInfo(6606, mgr);
            fwPortInfo pi2 = GetPortInfo(5767, mgr);
            fwPortInfo pi3 = GetPortInfo(5770, mgr);
            fwPortInfo pi4 = GetPortInfo(514, mgr);
        }

        private static void Fill_In_PortInfo(INetFwMgr mgr, fwPortInfo pi)
        {
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ff953652%28v=vs.85%29.aspx
            if (mgr != null && pi != null)
            {
                int port = pi.Port;
                // Since we can't pass a "Missing" value here, we'll just set each of these
                // vars to NULL.
                string serviceName = null;
                object RestrictedU = null;
                object AllowedU = null;
                object RestrictedT = null;
                object AllowedT = null;

                mgr.IsPortAllowed(pi.imageFilename,
                    NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY,
                    port, serviceName,
                    NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                    out AllowedU, out RestrictedU);

                mgr.IsPortAllowed(pi.imageFilename,
                    NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY,
                    port, serviceName,
                    NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                    out AllowedT, out RestrictedT);

                // IsPortAllowed fills these out values. The casts throw if any of them comes back
                // null or not a boolean.
                pi.AllowedUDP = (bool)AllowedU;
                pi.RestrictedUDP = (bool)RestrictedU;
                pi.AllowedTCP = (bool)AllowedT;
                pi.RestrictedTCP = (bool)RestrictedT;
            }
        }

        private static fwPortInfo GetPortInfo(UInt16 port, INetFwMgr mgr)
        {
            string path = MyExeName;
            path = path.ToUpper()[0] + path.Substring(1);

            fwPortInfo pi = new fwPortInfo(path, port);

            // Passing null makes the method create its own manager, so the same manager can be
            // reused across several port lookups.
            if (mgr == null)
            {
                mgr = (INetFwMgr)getInstance("INetFwMgr");
            }

            Fill_In_PortInfo(mgr, pi);

            return pi;
        }

        private static void __GetPortInfo(
            UInt16 port,
            out bool AllowedUDP,
            out bool RestrictedUDP,
            out bool AllowedTCP,
            out bool RestrictedTCP
            )
        {
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ff955586(v=vs.85).aspx
            // NET_FW_IP_PROTOCOL_TCP|UDP
            // NET_FW_IP_VERSION_ANY|NET_FW_IP_VERSION_V4|NET_FW_IP_VERSION_V6
            INetFwMgr mgr = (INetFwMgr)getInstance("INetFwMgr");
            string path = MyExeName;
            path = path.ToUpper()[0] + path.Substring(1);
            string targetApplication = path;
            int portNumber = port;
            string serviceName = null;
            object RestrictedU = null;
            object AllowedU = null;
            object RestrictedT = null;
            object AllowedT = null;
            mgr.IsPortAllowed(targetApplication, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY, portNumber, serviceName, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                out AllowedU, out RestrictedU);
            mgr.IsPortAllowed(targetApplication, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY, portNumber, serviceName, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                out AllowedT, out RestrictedT);

            AllowedUDP = (bool)AllowedU;
            RestrictedUDP = (bool)RestrictedU;
            AllowedTCP = (bool)AllowedT;
            RestrictedTCP = (bool)RestrictedT;
        }

        public static bool isPortAllowedUDP(UInt16 port)
        {
            bool bDesired = false;
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ff955586(v=vs.85).aspx
            // NET_FW_IP_PROTOCOL_TCP|UDP
            // NET_FW_IP_VERSION_ANY|NET_FW_IP_VERSION_V4|NET_FW_IP_VERSION_V6
            INetFwMgr mgr = (INetFwMgr)getInstance("INetFwMgr");

            // The title computed here is not used in the query, which runs only against the path
            // and port.
            string title = System.IO.Path.GetFileNameWithoutExtension(ImageExeName);
            if (Program.isDebug)
            {
                title = ImageExeName.ToLower();
            }
            string path = MyExeName;
            path = path.ToUpper()[0] + path.Substring(1);
            string targetApplication = path;
            int portNumber = port;
            string serviceName = null;
            object RestrictedU = null;
            object AllowedU = null;
            mgr.IsPortAllowed(targetApplication, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY, portNumber, serviceName, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                out AllowedU, out RestrictedU);

            bool bAllowed = ((bool)AllowedU);
            bool bRestrict = ((bool)RestrictedU);
            // A port counts as usable only when it is allowed and not restricted. Allowed but
            // restricted returns false.
            bDesired = bAllowed && !bRestrict;
            return bDesired;
        }

        /// <summary>
        /// Returns the applications authorized by the current firewall profile.
        /// </summary>
        /// <param name="AnyException"></param>
        /// <returns></returns>
        public static FirewallAuthApp[] GetFirewallApplicationRules(out Exception AnyException)
        {
            System.Collections.Generic.List<FirewallAuthApp> Results = new System.Collections.Generic.List<FirewallAuthApp>();
            // On failure the exception is handed back through AnyException, and the applications
            // read before the error are still returned.
            AnyException = null;
            try
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                INetFwMgr x = (INetFwMgr)Activator.CreateInstance(objectType);
                INetFwAuthorizedApplications authorizedApps = x.LocalPolicy.CurrentProfile.AuthorizedApplications;
                System.Collections.IEnumerator a = authorizedApps.GetEnumerator();
                while (a.MoveNext())
                {
                    NetFwTypeLib.INetFwAuthorizedApplication o = (INetFwAuthorizedApplication)a.Current;
                    FirewallAuthApp res = FirewallAuthApp.From(o);
                    Results.Add(res);
                }
            }
            catch (Exception exc)
            {
                AnyException = exc;
            }
            // An empty array means either there are no entries or enumeration failed at once.
            // Check AnyException to tell the two apart.
            return Results.ToArray();
        }

        /// <summary>
        /// Like everything else this function might fail due to weirdness going on in the Windows firewall. Supposedly
        /// "GloballyOpenPorts" refers to the firewall global policy (it could be a server policy or a combination, I believe).
        /// </summary>
        /// <returns></returns>
        public static string GetFirewallGloballyOpenPorts()
        {
            StringBuilder res = new StringBuilder("");
            try
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                INetFwMgr x = (INetFwMgr)Activator.CreateInstance(objectType);
                INetFwOpenPorts ports = x.LocalPolicy.CurrentProfile.GloballyOpenPorts;
                System.Collections.IEnumerator a = ports.GetEnumerator();
                // When the count is zero, both this line and "Found 0 entries." are written.
                if (ports.Count == 0)
                {
                    res.AppendLine("No Entries?");
                }
                int cnt = 0;
                while (a.MoveNext())
                {
                    cnt++;
                    INetFwOpenPort p = (INetFwOpenPort)a.Current;
                    res.AppendFormat("Port[{0}] for \"{1}\" ", p.Port, p.Name);
                    res.AppendFormat("Allowed={0} for {1} ", p.Enabled, p.Protocol);
                    res.AppendFormat("Scope={0}", p.Scope);
                    res.AppendLine();
                    var version = p.IpVersion;
                    var remoteAddr = p.RemoteAddresses;
                }
                res.AppendFormat("Found {0} entries.", cnt).AppendLine();
            }
            catch (Exception x)
            {
                // Errors are put into the returned text rather than thrown, so callers always get
                // a string back.
                res.AppendFormat("Exception: {0}", x).AppendLine();
            }
            return res.ToString();
        }

        /// <summary>
        /// Removes quotes (and, unless allowed, whitespace) so a value cannot add arguments to the netsh command line.
        /// </summary>
        private static string NetshValue(string value, bool allowSpaces)
        {
            StringBuilder sb = new StringBuilder();
            // Null is treated as an empty string, so a null argument becomes an empty value in the
            // netsh command instead of throwing.
            foreach (char ch in value ?? "")
            {
                // Removing quotes keeps a value from closing the quoted name or program field
                // early. With allowSpaces false, whitespace is removed as well, so "80 90" becomes
                // "8090".
                if (ch == '"' || (!allowSpaces && char.IsWhiteSpace(ch)))
                {
                    continue;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Open the firewall for a specific port number. This is necessary to uniquely allow traffic via the LoadBank to the server.
        /// </summary>
        /// <param name="strPort"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public static int OpenFirewallForPort(string strPort, string displayName)
        {
            // The port value is written unquoted, so whitespace must be removed, or it would split
            // into extra netsh arguments. Display names are quoted, so they keep their spaces.
            string op = string.Format(
                "advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=TCP localport={1}",
                NetshValue(displayName, true), NetshValue(strPort, false));

            System.Diagnostics.ProcessStartInfo p = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = "netsh",
                Arguments = op,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
            };

            // This blocks the calling thread until netsh exits. Called from the UI thread, the
            // form stops responding for that time.
            System.Diagnostics.Process x = System.Diagnostics.Process.Start(p);
            x.WaitForExit();

            // This is netsh's own exit code. Zero means the rule was added. A nonzero value is
            // returned, not thrown.
            return x.ExitCode;
        }

        /// <summary>
        /// Open the firewall for a specific application. We do not support any parameters, or define the protocol/local port. You will need to
        /// manually delete the firewall entries if you want to kill this authorization.
        /// </summary>
        /// <param name="exeFileName"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public static int OpenFirewallForProgram(string exeFileName, string displayName)
        {
            // The program path is quoted so paths with spaces survive. Any quotes inside the path
            // are stripped first.
            string op = string.Format(
                "advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\" enable=yes",
                NetshValue(displayName, true), NetshValue(exeFileName, true));

            System.Diagnostics.ProcessStartInfo p = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = "netsh",
                Arguments = op,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
            };

            System.Diagnostics.Process x = System.Diagnostics.Process.Start(p);
            x.WaitForExit();

            return x.ExitCode;
        }
    }

    /// <summary>
    /// This is a serializable equivalent to the INetFwAuthorizedApplication, so we can auto-detect the name of the EXE.
    /// </summary>
    public class FirewallAuthApp
    {
        public override string ToString()
        {
            // Shown as "[Name] Allowed (path)" or "[Name] Blocked (path)", depending on Enabled.
            string result = string.Format("[{0}] {1} ({2})", Name, Enabled ? "Allowed" : "Blocked", ProcessImageFileName);
            return result;
        }

        /// <summary>
        /// This copies the values out of the firewall object into plain fields, so the result can
        /// be kept after the firewall object is released.
        /// </summary>
        public static FirewallAuthApp From(NetFwTypeLib.INetFwAuthorizedApplication o)
        {
            FirewallAuthApp res = new FirewallAuthApp();
            res.Enabled = o.Enabled;
            res.Name = o.Name;
            res.ProcessImageFileName = o.ProcessImageFileName;
            res.RemoteAddresses = o.RemoteAddresses;
            res.IpVersion = o.IpVersion;
            res.Scope = o.Scope;
            return res;
        }
        public bool Enabled = false;
        public string Name = "";
        public string ProcessImageFileName = "";
        public string RemoteAddresses = "";
        /// <summary>
        /// The defaults mean any IP version and all scopes until From overwrites them.
        /// </summary>
        public NET_FW_IP_VERSION_ IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
        public NET_FW_SCOPE_ Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
    }
}
