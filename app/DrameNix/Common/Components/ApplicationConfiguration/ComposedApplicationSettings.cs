/*
 * Exposes one settings surface over two stores by forwarding each property get and set straight to
 * either the default store or the override store. It keeps no cache and no state beyond the two
 * references. Nothing is buffered, so a read always reflects what the chosen store holds at that
 * moment, and a write lands in it at once. Only the ProxyInfo and AudioSettings pairs touch the
 * override store. GetDefaultSettings and GetOverrideSettings hand the two stores back so a caller
 * can persist each half on its own.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using MineTra.Contracts;
using System.Collections.Generic;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// Presents one settings object over two stores: ProxyInfo and AudioSettings read and write the
    /// override store, and every other property goes to the default store.
    /// </summary>
    public class ComposedApplicationSettings : IComposedApplicationSettings
    {
        /// <summary>
        /// Setters write through to the wrapped instances, so a change made here is visible through
        /// GetDefaultSettings and GetOverrideSettings without copying.
        /// </summary>
        private readonly IDefaultApplicationSettings _defaultSettings;
        /// <summary>
        /// Read only by ProxyInfo, AudioSettings and GetOverrideSettings; every other member of the
        /// class ignores this field.
        /// </summary>
        private readonly IOverriddenApplicationSettings _overrideSettings;

        /// <summary>
        /// Neither argument is checked for null here. A null store surfaces as a
        /// NullReferenceException on the first property that routes to it, while members backed by
        /// the other store keep working.
        /// </summary>
        public ComposedApplicationSettings(IDefaultApplicationSettings defaultSettings,
            IOverriddenApplicationSettings overrideSettings)
        {
            _defaultSettings = defaultSettings;
            _overrideSettings = overrideSettings;
        }

        #region DefaultSettingsSetter
        /// <summary>
        /// The Temp* properties in this region always go to the default store, never to the
        /// override store.
        /// </summary>
        public bool TempRpcallowpingspike
        {
            // Getter and setter name the same store, so a value written here reads back unchanged
            // unless the default store itself alters it.
            get { return _defaultSettings.TempRpcallowpingspike; }
            set { _defaultSettings.TempRpcallowpingspike = value; }
        }

        public bool TempRpcallowpingalways
        {
            get { return _defaultSettings.TempRpcallowpingalways; }
            set { _defaultSettings.TempRpcallowpingalways = value; }
        }

        public bool TempRpcrestart
        {
            get { return _defaultSettings.TempRpcrestart; }
            set { _defaultSettings.TempRpcrestart = value; }
        }

        public bool TempRpcdebug
        {
            get { return _defaultSettings.TempRpcdebug; }
            set { _defaultSettings.TempRpcdebug = value; }
        }

        /// <summary>
        /// No range check is done at this layer; zero, negative or very large intervals pass to the
        /// default store exactly as given.
        /// </summary>
        public int TempRpcpinginterval
        {
            get { return _defaultSettings.TempRpcpinginterval; }
            set { _defaultSettings.TempRpcpinginterval = value; }
        }

        public int TempVdimode
        {
            get { return _defaultSettings.TempVdimode; }
            set { _defaultSettings.TempVdimode = value; }
        }

        /// <summary>
        /// This property performs no validation, so a null or empty address is passed through as it
        /// is.
        /// </summary>
        public string TempRpcip
        {
            get { return _defaultSettings.TempRpcip; }
            set { _defaultSettings.TempRpcip = value; }
        }


        #endregion

        /// <summary>
        /// From here up to ProxyInfo, each property forwards to the default store; the region above
        /// differs only in grouping, not in routing.
        /// </summary>
        public bool UseUsbRedirect
        {
            get { return _defaultSettings.UseUsbRedirect; }
            set { _defaultSettings.UseUsbRedirect = value; }
        }

        public bool AutoStart
        {
            get { return _defaultSettings.AutoStart; }
            set { _defaultSettings.AutoStart = value; }
        }

        public bool Dnd
        {
            get { return _defaultSettings.Dnd; }
            set { _defaultSettings.Dnd = value; }
        }

        public bool DisableLocalCacheLoad
        {
            get { return _defaultSettings.DisableLocalCacheLoad; }
            set { _defaultSettings.DisableLocalCacheLoad = value; }
        }

        public bool UseDirectConnection
        {
            get { return _defaultSettings.UseDirectConnection; }
            set { _defaultSettings.UseDirectConnection = value; }
        }

        public bool OutlookSearchEnabled
        {
            get { return _defaultSettings.OutlookSearchEnabled; }
            set { _defaultSettings.OutlookSearchEnabled = value; }
        }

        public bool EnableVdiLogging
        {
            get { return _defaultSettings.EnableVdiLogging; }
            set { _defaultSettings.EnableVdiLogging = value; }
        }

        public bool EnableFileIOLogging
        {
            get { return _defaultSettings.EnableFileIOLogging; }
            set { _defaultSettings.EnableFileIOLogging = value; }
        }

        public bool SuppressChangeNeighborSetting
        {
            get { return _defaultSettings.SuppressChangeNeighborSetting; }
            set { _defaultSettings.SuppressChangeNeighborSetting = value; }
        }

        public bool IgnoreVdiAuthenticationFailure
        {
            get { return _defaultSettings.IgnoreVdiAuthenticationFailure; }
            set { _defaultSettings.IgnoreVdiAuthenticationFailure = value; }
        }

        public bool EnableCloudhubKeepAlive
        {
            get { return _defaultSettings.EnableCloudhubKeepAlive; }
            set { _defaultSettings.EnableCloudhubKeepAlive = value; }
        }

        /// <summary>
        /// Nullable, so three states pass through: true, false and null. A null is written to the
        /// default store as null and is not turned into false.
        /// </summary>
        public bool? CloudHubHighSpeedEnabled
        {
            get { return _defaultSettings.CloudHubHighSpeedEnabled; }
            set { _defaultSettings.CloudHubHighSpeedEnabled = value; }
        }

        /// <summary>
        /// This layer does no unit conversion or bounds check on either keep-alive value, so 0 or a
        /// negative number reaches the default store unchanged.
        /// </summary>
        public int RpcKeepAliveTimeMs
        {
            get { return _defaultSettings.RpcKeepAliveTimeMs; }
            set { _defaultSettings.RpcKeepAliveTimeMs = value; }
        }

        public int RpcKeepAliveTimeoutMs
        {
            get { return _defaultSettings.RpcKeepAliveTimeoutMs; }
            set { _defaultSettings.RpcKeepAliveTimeoutMs = value; }
        }

        /// <summary>
        /// Any int is accepted here; a value such as 150 or -1 is stored without clamping to a
        /// percentage range.
        /// </summary>
        public int CpuUsageReportPercentageThreshold
        {
            get { return _defaultSettings.CpuUsageReportPercentageThreshold; }
            set { _defaultSettings.CpuUsageReportPercentageThreshold = value; }
        }

        public int MemoryUsageReportPercentageThreshold
        {
            get { return _defaultSettings.MemoryUsageReportPercentageThreshold; }
            set { _defaultSettings.MemoryUsageReportPercentageThreshold = value; }
        }

        /// <summary>
        /// The getter adds no copy of its own. Whether edits to the returned object's members reach
        /// the default store depends on what that store's getter returns.
        /// </summary>
        public ButtonBoardInfo ButtonBoardInfo
        {
            get { return _defaultSettings.ButtonBoardInfo; }
            set { _defaultSettings.ButtonBoardInfo = value; }
        }

        /// <summary>
        /// ProxyInfo and AudioSettings are the only members routed to the override store. Moving
        /// another property here changes which file it is loaded from and saved to.
        /// </summary>
        public ProxyInfo ProxyInfo
        {
            // Getter and setter both use the override store, so writing ProxyInfo here never
            // changes the default store's value, and GetDefaultSettings will not show it.
            get { return _overrideSettings.ProxyInfo; }
            set { _overrideSettings.ProxyInfo = value; }
        }

        public AudioSettings AudioSettings
        {
            // Same routing as ProxyInfo, so anything that persists only the default half leaves
            // the audio values out.
            get { return _overrideSettings.AudioSettings; }
            set { _overrideSettings.AudioSettings = value; }
        }

        public LoginSettings LoginSettings
        {
            get { return _defaultSettings.LoginSettings; }
            set { _defaultSettings.LoginSettings = value; }
        }

        public WindowSettings WindowSettings
        {
            get { return _defaultSettings.WindowSettings; }
            set { _defaultSettings.WindowSettings = value; }
        }

        /// <summary>
        /// Replacing the list goes through the setter. Adding to the returned list bypasses it, and
        /// since nothing here copies, the effect of that edit depends on the default store's
        /// getter.
        /// </summary>
        public List<ButtonVolume> ButtonVolumes
        {
            get { return _defaultSettings.ButtonVolumes; }
            set { _defaultSettings.ButtonVolumes = value; }
        }

        /// <summary>
        ///     View Management
        /// </summary>
        public List<CategoryDTO> Categories
        {
            get { return _defaultSettings.Categories; }
            set { _defaultSettings.Categories = value; }
        }

        /// <summary>
        /// Set independently of Categories; nothing here checks that DefaultCategory is one of the
        /// items in Categories.
        /// </summary>
        public CategoryDTO DefaultCategory
        {
            get { return _defaultSettings.DefaultCategory; }
            set { _defaultSettings.DefaultCategory = value; }
        }

        public PbxSettings PbxSettings
        {
            get { return _defaultSettings.PbxSettings; }
            set { _defaultSettings.PbxSettings = value; }
        }

        public ThemeSettings ThemeSettings
        {
            get { return _defaultSettings.ThemeSettings; }
            set { _defaultSettings.ThemeSettings = value; }
        }

        public RingtoneSettings RingtoneSettings
        {
            get { return _defaultSettings.RingtoneSettings; }
            set { _defaultSettings.RingtoneSettings = value; }
        }

        public FirmwareSettings FirmwareSettings
        {
            get { return _defaultSettings.FirmwareSettings; }
            set { _defaultSettings.FirmwareSettings = value; }
        }

        public CallRecordServiceInstallation CallRecordServiceInstallation
        {
            get { return _defaultSettings.CallRecordServiceInstallation; }
            set { _defaultSettings.CallRecordServiceInstallation = value; }
        }

        public IntercomRavenSettings IntercomRavenSettings
        {
            get { return _defaultSettings.IntercomRavenSettings; }
            set { _defaultSettings.IntercomRavenSettings = value; }
        }

        public IntercomModeSettings IntercomModeSettings
        {
            get { return _defaultSettings.IntercomModeSettings; }
            set { _defaultSettings.IntercomModeSettings = value; }
        }

        /// <summary>
        /// This layer neither creates the dictionary when it is null nor sets its key comparison.
        /// Lookups follow whatever dictionary instance the default store holds.
        /// </summary>
        public IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings
        {
            get { return _defaultSettings.RingdownAttributeSettings; }
            set { _defaultSettings.RingdownAttributeSettings = value; }
        }

        /// <summary>
        /// Mic, Lhs and Rhs are three separate properties of the same type, each with its own slot
        /// in the default store, alongside the IncomingDynamicIntercoms list below.
        /// </summary>
        public DynamicGroupIntercomRejoin MicDynamicIntercom
        {
            get { return _defaultSettings.MicDynamicIntercom; }
            set { _defaultSettings.MicDynamicIntercom = value; }
        }

        public DynamicGroupIntercomRejoin LhsDynamicIntercom
        {
            get { return _defaultSettings.LhsDynamicIntercom; }
            set { _defaultSettings.LhsDynamicIntercom = value; }
        }

        public DynamicGroupIntercomRejoin RhsDynamicIntercom
        {
            get { return _defaultSettings.RhsDynamicIntercom; }
            set { _defaultSettings.RhsDynamicIntercom = value; }
        }

        public List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms
        {
            get { return _defaultSettings.IncomingDynamicIntercoms; }
            set { _defaultSettings.IncomingDynamicIntercoms = value; }
        }

        /// <summary>
        /// Held as one string; no splitting into separate entries happens at this layer.
        /// </summary>
        public string WfhClientBlackList
        {
            get { return _defaultSettings.WfhClientBlackList; }
            set { _defaultSettings.WfhClientBlackList = value; }
        }

        public string LastFeatureVersionApp
        {
            get { return _defaultSettings.LastFeatureVersionApp; }
            set { _defaultSettings.LastFeatureVersionApp = value; }
        }

        /// <summary>
        /// Paired in name with LastFeatureVersionApp but stored as an int, and the two values are
        /// kept with no cross-check between them.
        /// </summary>
        public int LastFeatureVersionJson
        {
            get { return _defaultSettings.LastFeatureVersionJson; }
            set { _defaultSettings.LastFeatureVersionJson = value; }
        }

        /// <summary>
        /// No cap, ordering rule or de-duplication is applied here; the list is stored as the
        /// caller supplies it.
        /// </summary>
        public List<string> RecentSearches
        {
            get { return _defaultSettings.RecentSearches; }
            set { _defaultSettings.RecentSearches = value; }
        }

        public bool EnableNeighborRec
        {
            get { return _defaultSettings.EnableNeighborRec; }
            set { _defaultSettings.EnableNeighborRec = value; }
        }

        /// <summary>
        /// Lets the file manager save each half to its own file. Both getters return the same
        /// instances passed to the constructor.
        /// </summary>
        public IDefaultApplicationSettings GetDefaultSettings()
        {
            // A caller that saves only this half drops ProxyInfo and AudioSettings, which live
            // solely in the override store.
            return _defaultSettings;
        }

        public IOverriddenApplicationSettings GetOverrideSettings()
        {
            // Returns the instance as given, including null if the constructor received null; this
            // method does not throw in that case.
            return _overrideSettings;
        }
    }
}
