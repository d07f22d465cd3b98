using System.Collections.Generic;
using System.Threading.Tasks;

using MineTra.Contracts;

using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// In-memory view of the application settings, with load and save operations.
    /// </summary>
    public interface IApplicationSettingsCacheService
    {
        // VDI settings
        bool EnableCloudhubKeepAlive { get; set; }

        bool? CloudHubHighSpeedEnabled { get; set; }

        // These settings might be set by JSON or build specific parameters.

        // These parameters are used to determine desired mode (thin client vs thick), etc.
        IApplicationParameters ApplicationParameters { get; }

        // From config or user's profile
        ProxyInfo ProxyInfo { get; set; }
        ButtonBoardInfo ButtonBoardInfo { get; set; }
        // Audio and video
        AudioSettings AudioSettings { get; set; }

        // App setting
        bool AutoStart { get; set; }
        bool UseDirectConnection { get; set; }
        bool DisableLocalCacheLoad { get; set; }

        bool OutlookSearchEnabled { get; set; }

        // Button label & volume control
        List<ButtonVolume> ButtonVolumes { get; set; }

        List<CategoryDTO> Categories { get; set; }
        CategoryDTO DefaultCategory { get; set; }

        // From CloudHub
        LoginSettings LoginSettings { get; set; }
        WindowSettings WindowSettings { get; set; }
        PbxSettings PbxSettings { get; set; }
        ThemeSettings ThemeSettings { get; set; }
        FirmwareSettings FirmwareSettings { get; set; }
        RingtoneSettings RingtoneSettings { get; set; }

        /// <summary>
        /// Hello December will be turned off as Call Record Service is being used.
        /// Synchronise Trader with Call Record Service
        /// </summary>
        CallRecordServiceInstallation CallRecordServiceInstallation { get; set; }

        // Radio feature
        IntercomRavenSettings IntercomRavenSettings { get; set; }
        IntercomModeSettings IntercomModeSettings { get; set; }
        IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings { get; set; }

        // Misc
        bool Dnd { get; set; }
        bool EnableVdiLogging { get; set; }
        bool EnableFileIOLogging { get; set; }
        bool IgnoreVdiAuthenticationFailure { get; set; }

        /// <summary>
        /// Fills the cache from the stored settings.
        /// </summary>
        void Load();
        bool Save();
        Task<bool> SaveAsync();
        void LogSettings();

        bool UseUsbRedirect { get; set; }
        int RpcKeepAliveTimeMs { get; set; }
        int RpcKeepAliveTimeoutMs { get; set; }

        int CpuUsageReportPercentageThreshold { get; set; }
        int MemoryUsageReportPercentageThreshold { get; set; }

        bool SuppressChangeNeighborSetting { get; set; }
        DynamicGroupIntercomRejoin MicDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin LhsDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin RhsDynamicIntercom { get; set; }
        List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms { get; set; }
        string WfhClientBlackList { get; set; }
        string LastFeatureVersionApp { get; set; }
        int LastFeatureVersionJson { get; set; }

        List<string> RecentSearches { get; set; }
        /// <summary>
        /// These settings are read-only here, unlike in IApplicationSettings, so they cannot be
        /// changed through the cache.
        /// </summary>
        bool TempRpcallowpingspike { get; }
        bool TempRpcallowpingalways { get; }
        bool TempRpcrestart { get; }
        bool TempRpcdebug { get; }
        int TempRpcpinginterval { get; }
        int TempVdimode { get; }
        string TempRpcip { get; }
        bool EnableNeighborRec { get; }
    }
}
