// The file came empty: IDefaultApplicationSettings written from its callers (ComposedApplicationSettings,
// ApplicationSettingfileManager), the settings kept in the default settings file, which
// ApplicationSettings implements.
using System.Collections.Generic;
using DrameNix.Common.Components.Pagination;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// Every implementation must supply all members of IApplicationSettings and IDictionarySettings
    /// as well as the properties below, and each property here must be both readable and writable.
    /// </summary>
    public interface IDefaultApplicationSettings : IApplicationSettings, IDictionarySettings
    {
        /// <summary>
        /// These Temp-prefixed members are interface members, so renaming any of them forces a
        /// matching change in every implementation and caller.
        /// </summary>
        bool TempRpcallowpingspike { get; set; }
        bool TempRpcrestart { get; set; }
        bool TempRpcallowpingalways { get; set; }
        bool TempRpcdebug { get; set; }
        int TempRpcpinginterval { get; set; }
        int TempVdimode { get; set; }
        string TempRpcip { get; set; }
        /// <summary>
        /// Nothing here requires DefaultCategory to be one of the entries in Categories, because
        /// the two are independent properties.
        /// </summary>
        List<CategoryDTO> Categories { get; set; }
        List<string> RecentSearches { get; set; }
        bool Dnd { get; set; }
        bool EnableVdiLogging { get; set; }
        bool SuppressChangeNeighborSetting { get; set; }
        bool EnableFileIOLogging { get; set; }
        bool IgnoreVdiAuthenticationFailure { get; set; }
        LoginSettings LoginSettings { get; set; }
        WindowSettings WindowSettings { get; set; }
        PbxSettings PbxSettings { get; set; }
        List<ButtonVolume> ButtonVolumes { get; set; }
        /// <summary>
        /// Incoming intercoms are held as a list, while the Mic, Lhs and Rhs slots each hold a
        /// single DynamicGroupIntercomRejoin.
        /// </summary>
        List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms { get; set; }
        DynamicGroupIntercomRejoin MicDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin LhsDynamicIntercom { get; set; }
        DynamicGroupIntercomRejoin RhsDynamicIntercom { get; set; }
        CategoryDTO DefaultCategory { get; set; }
        ButtonBoardInfo ButtonBoardInfo { get; set; }
        ThemeSettings ThemeSettings { get; set; }
        FirmwareSettings FirmwareSettings { get; set; }
        RingtoneSettings RingtoneSettings { get; set; }
        CallRecordServiceInstallation CallRecordServiceInstallation { get; set; }
        bool AutoStart { get; set; }
        bool UseDirectConnection { get; set; }
        bool DisableLocalCacheLoad { get; set; }
        bool OutlookSearchEnabled { get; set; }
        bool EnableCloudhubKeepAlive { get; set; }
        /// <summary>
        /// As a bool?, this setting can stay null (unset), which is distinct from an explicit
        /// false, unlike the plain bool flags around it.
        /// </summary>
        bool? CloudHubHighSpeedEnabled { get; set; }
        IntercomRavenSettings IntercomRavenSettings { get; set; }
        IntercomModeSettings IntercomModeSettings { get; set; }
        /// <summary>
        /// Typed as IDictionary with string keys, so an implementation may return any dictionary
        /// type.
        /// </summary>
        IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings { get; set; }
        int LastFeatureVersionJson { get; set; }
        bool UseUsbRedirect { get; set; }
        /// <summary>
        /// Nothing in this interface bounds these ints, so zero or negative values can be stored.
        /// </summary>
        int RpcKeepAliveTimeMs { get; set; }
        int RpcKeepAliveTimeoutMs { get; set; }
        /// <summary>
        /// These thresholds are plain ints, so nothing here limits them to the range 0 to 100.
        /// </summary>
        int CpuUsageReportPercentageThreshold { get; set; }
        int MemoryUsageReportPercentageThreshold { get; set; }
        /// <summary>
        /// This is held as one string rather than a list, and this interface does not define its
        /// format.
        /// </summary>
        string WfhClientBlackList { get; set; }
        string LastFeatureVersionApp { get; set; }
        bool EnableNeighborRec { get; set; }
    }
}
