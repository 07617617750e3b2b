// Stand-in for NetFwTypeLib, the COM interop of the Windows Firewall (hnetcfg.dll / FirewallAPI.dll).
// Declarations only, so that src/Firewall.cs compiles: the firewall host is Windows-only, and on Mono
// creating its COM objects aborts the runtime, so nothing here is ever run (no start path or test
// calls MyFirewall). Only the members Firewall.cs calls are declared.
using System.Collections;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_ { NET_FW_ACTION_ALLOW }
    /// <summary>Values are the IP protocol numbers: Firewall.cs passes them to INetFwRule.Protocol as int.</summary>
    public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17 }
    public enum NET_FW_IP_VERSION_ { NET_FW_IP_VERSION_ANY }
    public enum NET_FW_MODIFY_STATE_ { }
    public enum NET_FW_PROFILE_TYPE_ { }
    public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
        NET_FW_PROFILE_TYPE_ CurrentProfileType { get; }
        void IsPortAllowed(string imageFileName, NET_FW_IP_VERSION_ IpVersion, int portNumber, string localAddress, NET_FW_IP_PROTOCOL_ ipProtocol, out object allowed, out object restricted);
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
        int CurrentProfileTypes { get; }
        NET_FW_MODIFY_STATE_ LocalPolicyModifyState { get; }
    }

    public interface INetFwProfile
    {
        INetFwAuthorizedApplications AuthorizedApplications { get; }
        INetFwOpenPorts GloballyOpenPorts { get; }
        bool ExceptionsNotAllowed { get; }
        bool FirewallEnabled { get; }
        INetFwRemoteAdminSettings RemoteAdminSettings { get; }
        NET_FW_PROFILE_TYPE_ Type { get; }
    }

    public interface INetFwRemoteAdminSettings
    {
        bool Enabled { get; }
        NET_FW_IP_VERSION_ IpVersion { get; }
        string RemoteAddresses { get; }
        NET_FW_SCOPE_ Scope { get; }
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        string ProcessImageFileName { get; set; }
        string RemoteAddresses { get; }
        bool Enabled { get; }
        NET_FW_IP_VERSION_ IpVersion { get; }
    }

    public interface INetFwAuthorizedApplications : IEnumerable
    {
        void Add(INetFwAuthorizedApplication app);
    }

    public interface INetFwOpenPort
    {
        int Port { get; }
        string Name { get; }
        bool Enabled { get; }
        NET_FW_IP_PROTOCOL_ Protocol { get; }
        NET_FW_SCOPE_ Scope { get; }
        NET_FW_IP_VERSION_ IpVersion { get; }
        string RemoteAddresses { get; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        int Count { get; }
    }

    public interface INetFwRule
    {
        NET_FW_ACTION_ Action { get; set; }
        string ApplicationName { get; set; }
        string Description { get; set; }
        bool Enabled { get; set; }
        string LocalPorts { get; set; }
        string Name { get; set; }
        int Profiles { get; set; }
        int Protocol { get; set; }
        string RemoteAddresses { get; }
        string RemotePorts { get; }
        string serviceName { get; }
    }

    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
    }
}
