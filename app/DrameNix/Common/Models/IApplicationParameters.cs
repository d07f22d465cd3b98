// Stands in for IApplicationParameters, which no part holds: the startup settings that
// ApplicationParameters carries, as its callers read them.
using System.Security;

namespace DrameNix.Common.Models
{
    /// <summary>
    /// Exposes startup settings as get-only properties, so code holding this interface can read
    /// them but never change them. The password is held as a SecureString rather than a plain
    /// string, and ProductType is nullable, so it can report that no product type was given at all.
    /// </summary>
    public interface IApplicationParameters
    {
        string CtiWebSocketUrl { get; }

        bool HideUiOnStartup { get; }

        string UserName { get; }

        SecureString Password { get; }

        int Loopback { get; }

        string RestServer { get; }

        bool DisableSyslog { get; }

        string SsoToken { get; }

        bool IgnoreAutoUpdate { get; }

        bool AutomationMode { get; }

        string BearerServer { get; }

        string TranscriptionUri { get; }

        string SoPrimary { get; }

        bool ForceCdt { get; }

        bool UseLocalCachedData { get; }

        bool DisableCloudHubConnection { get; }

        string SymphonyHost { get; }

        string ProxyServer { get; }

        global::DrameNix.Common.ProductType.ProductType? ProductType { get; }

        string StreetLinxApi { get; }

        string StreetLinxDirectory { get; }
    }
}
