using System.Collections.Generic;

using MineTra.Contracts;

using DrameNix.Common.Components.Pagination;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// Full set of application settings. The Temp settings hold RPC and VDI options.
    /// </summary>
    public interface IApplicationSettings
    {
        bool TempRpcallowpingspike { get; set; }
        bool TempRpcallowpingalways { get; set; }
        bool TempRpcrestart { get; set; }
        bool TempRpcdebug { get; set; }
        int TempRpcpinginterval { get; set; }
        int TempVdimode { get; set; }
        string TempRpcip { get; set; }

        // App settings

        /// <summary>
        /// This can only be set by USB virtual driver.
        /// Unless, you are working on headphone jack feature, do not set it anywhere else.
        /// Setting its value in itself doesn't work to use USB Redirect as well.
        /// If you need to set it, there is a setter in UsbRedirectManager class.
        /// But it is CloudHub driver's use only.
        /// </summary>
        bool UseUsbRedirect { get; set; }

        bool AutoStart { get; set; }

        /// <summary>
        /// Persisted to disk between Trader application shutdown
        /// </summary>
        bool Dnd { get; set; }

        bool DisableLocalCacheLoad { get; set; }

        bool UseDirectConnection { get; set; }
        bool OutlookSearchEnabled { get; set; }
        bool EnableVdiLogging { get; set; }
        bool EnableFileIOLogging { get; set; }
        bool SuppressChangeNeighborSetting { get; set; }
        bool IgnoreVdiAuthenticationFailure { get; set; }

        // Specifically when CloudHub is connected over the WAN, enabling this setting will send gateway control packets to ask the server to
        // keep the TCP connection alive - by default it is disabled as this was added to assist with unreliable cell data connections
        // Should be disabled when connected to main CPU internally to not break backwards compatibility with devices lacking the required firmware
        bool EnableCloudhubKeepAlive { get; set; }

        // If enabled, allow CloudHub to enter High-speed mode when connected to main CPU via EoIP
        // If disabled, Trader will send a request to exit High-speed mode upon entering continuous mode
        bool? CloudHubHighSpeedEnabled { get; set; }

        /// <summary>
        /// Time between RPC keep-alive probes and the time to wait for a reply, both in
        /// milliseconds.
        /// </summary>
        int RpcKeepAliveTimeMs { get; set; }
        int RpcKeepAliveTimeoutMs { get; set; }

        /// <summary>
        /// Thresholds in percent, for example 80 to report usage at 80 percent or above.
        /// </summary>
        int CpuUsageReportPercentageThreshold { get; set; }
        int MemoryUsageReportPercentageThreshold { get; set; }

        ButtonBoardInfo ButtonBoardInfo { get; set; }
        ProxyInfo ProxyInfo { get; set; }
        AudioSettings AudioSettings { get; set; }
        LoginSettings LoginSettings { get; set; }
        WindowSettings WindowSettings { get; set; }
        List<ButtonVolume> ButtonVolumes { get; set; }
        List<CategoryDTO> Categories { get; set; }
        CategoryDTO DefaultCategory { get; set; }
        PbxSettings PbxSettings { get; set; }
        ThemeSettings ThemeSettings { get; set; }
        RingtoneSettings RingtoneSettings { get; set; }

        FirmwareSettings FirmwareSettings { get; set; }

        CallRecordServiceInstallation CallRecordServiceInstallation { get; set; }

        IntercomRavenSettings IntercomRavenSettings { get; set; }
        IntercomModeSettings IntercomModeSettings { get; set; }
        /// <summary>
        /// Keyed by a string identifier, one entry per ringdown.
        /// </summary>
        IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings { get; set; }
        /// <summary>
        /// Dynamic intercom rejoin state for the microphone, the left and right sides, and incoming
        /// intercoms.
        /// </summary>
        DynamicGroupIntercomRejoin MicDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin LhsDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin RhsDynamicIntercom { get; set; }
        List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms { get; set; }

        // saved in App settings because we want compatibility between VDI and thin clients
        string WfhClientBlackList { get; set; }

        string LastFeatureVersionApp { get; set; }
        int LastFeatureVersionJson { get; set; }

        List<string> RecentSearches { get; set; }

        bool EnableNeighborRec { get; set; }
    }

    /// <summary>
    /// Settings built from defaults with overrides applied on top, each of which can be read
    /// separately.
    /// </summary>
    public interface IComposedApplicationSettings : IApplicationSettings
    {
        IDefaultApplicationSettings GetDefaultSettings();
        IOverriddenApplicationSettings GetOverrideSettings();
    }
}
