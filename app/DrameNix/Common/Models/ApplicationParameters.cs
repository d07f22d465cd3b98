/*
 * Holds the application's startup settings in one object read through IApplicationParameters. The
 * constructor copies each argument into a get-only property, so no setting can be reassigned after
 * construction. The password is kept as a SecureString, and the product type is nullable, so
 * readers must handle a missing value.
 */
using System.Security;

namespace DrameNix.Common.Models
{
    public class ApplicationParameters : IApplicationParameters
    {
        /// <summary>
        /// Arguments are stored exactly as given, with no validation or defaults, so null strings
        /// and a null product type pass straight through. The parameter order differs from the
        /// property order below, which makes passing arguments by name the safer way to call this.
        /// </summary>
        public ApplicationParameters(string userName, SecureString password, int loopback, string restServer, bool allowMultipleProcess, bool disableSyslog, bool ignoreposition, string ssoToken, bool ignoreAutoUpdate, bool automationMode, string transcriptionUri, string soPrimary, bool forceCdt, string ctiWebSocketUrl, string bearerServer, bool useLocalCachedData, bool groupDicm, bool disableCloudHubConnection, string symphonyHost, bool hideUiOnStartup, string proxyServer, string streetLinxApi, string streetLinxDirectory, global::DrameNix.Common.ProductType.ProductType? productType)
        {
            this.UserName = userName;
            // Only the reference is stored, so disposing or changing the SecureString elsewhere
            // affects this property too.
            this.Password = password;
            this.Loopback = loopback;
            this.RestServer = restServer;
            this.AllowMultipleProcess = allowMultipleProcess;
            this.DisableSyslog = disableSyslog;
            // The lower-case parameter ignoreposition feeds IgnorePosition.
            this.IgnorePosition = ignoreposition;
            this.SsoToken = ssoToken;
            this.IgnoreAutoUpdate = ignoreAutoUpdate;
            this.AutomationMode = automationMode;
            this.TranscriptionUri = transcriptionUri;
            this.SoPrimary = soPrimary;
            this.ForceCdt = forceCdt;
            this.CtiWebSocketUrl = ctiWebSocketUrl;
            this.BearerServer = bearerServer;
            this.UseLocalCachedData = useLocalCachedData;
            this.GroupDicm = groupDicm;
            this.DisableCloudHubConnection = disableCloudHubConnection;
            this.SymphonyHost = symphonyHost;
            this.HideUiOnStartup = hideUiOnStartup;
            this.ProxyServer = proxyServer;
            StreetLinxApi = streetLinxApi;
            StreetLinxDirectory = streetLinxDirectory;
            ProductType = productType;
        }

        public string CtiWebSocketUrl { get; }

        public bool HideUiOnStartup { get; }

        public string UserName { get; }

        public SecureString Password { get; }

        public int Loopback { get; }

        public string RestServer { get; }

        public bool AllowMultipleProcess { get; }

        public bool DisableSyslog { get; }

        public bool IgnorePosition { get; }

        public string SsoToken { get; }

        public bool IgnoreAutoUpdate { get; }

        public bool AutomationMode { get; }

        public string BearerServer { get; }

        public string TranscriptionUri { get; }

        public string SoPrimary { get; }

        public bool ForceCdt { get; }

        public bool UseLocalCachedData { get; }

        public bool GroupDicm { get; }

        public bool DisableCloudHubConnection { get; }

        public string SymphonyHost { get; }

        public string ProxyServer { get; }

        /// <summary>
        /// The type name is written with global:: because, inside this class, the bare name
        /// ProductType refers to this property rather than to the namespace.
        /// </summary>
        public global::DrameNix.Common.ProductType.ProductType? ProductType { get; }

        public string StreetLinxApi { get; }
         
        public string StreetLinxDirectory { get; }
    }
}
