/*
 * Keeps one settings object in memory, loaded and saved through an injected file manager, and
 * exposes each setting as a property that reads or writes that object directly. Load replaces the
 * held object with whatever the file manager returns. Every getter and setter, LogSettings, Save
 * and SaveAsync then work on that same instance, so Load has to run first or they dereference
 * null. Setters change memory only; nothing reaches storage until Save or SaveAsync hands the
 * whole object back to the file manager. The Temp-prefixed values and EnableNeighborRec are
 * get-only here, so they can be read but not changed through this service.
 */
using System.Threading.Tasks;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// Holds no copy of any value: each property passes straight through to _applicationSettings,
    /// so every caller sees every other caller's writes at once.
    /// </summary>
    public class ApplicationSettingsCacheService : IApplicationSettingsCacheService
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingFileManager _applicationSettingFileManager;

        /// <summary>
        /// The single shared settings instance. It is null until Load assigns it and is replaced
        /// wholesale by each later Load, so objects fetched from getters before that Load still
        /// belong to the old instance and are not written by later Save calls.
        /// </summary>
        private IApplicationSettings _applicationSettings;

        /// <summary>
        /// Only stores its dependencies and reads nothing from storage, so a newly built service
        /// has no settings until Load is called.
        /// </summary>
        public ApplicationSettingsCacheService(ILogService logService, IApplicationSettingFileManager applicationSettingFileManager, IApplicationParameters applicationParameters)
        {
            _logService = logService;
            ApplicationParameters = applicationParameters;
            _applicationSettingFileManager = applicationSettingFileManager;
        }

        public IApplicationParameters ApplicationParameters { get; }

        /// <summary>
        /// Passes the current instance (null on the first call) to the file manager and adopts
        /// whatever it returns. Whether unsaved in-memory changes survive a second call depends on
        /// what the manager returns for the instance it is given.
        /// </summary>
        public void Load()
        {
            _applicationSettings = _applicationSettingFileManager.Load(_applicationSettings);
        }

        /// <summary>
        /// Writes one info line about the proxy that records only whether an address and a user
        /// name are non-empty, never their values. For example, auto-detection on, an address set
        /// and no user name gives "description=ProxySettings autoDetect=True usingUrl=True
        /// usingUsername=False".
        /// </summary>
        public void LogSettings()
        {
            // Needs a loaded settings object with a non-null ProxyInfo; if either is null, this
            // line or the first Append throws.
            ProxyInfo proxyInfo = _applicationSettings.ProxyInfo;
            var logMessage = new System.Text.StringBuilder($"description=ProxySettings");
            logMessage.Append($" autoDetect={proxyInfo.EnableAutoProxyDetection}");
            logMessage.Append($" usingUrl={!string.IsNullOrEmpty(proxyInfo.ProxyAddress)}");
            logMessage.Append($" usingUsername={!string.IsNullOrEmpty(proxyInfo.ProxyUserName)}");
            _logService.Info(logMessage.ToString());
        }

        /// <summary>
        /// Like every read-write property below, the setter changes only the in-memory object; a
        /// restart without Save loses the change.
        /// </summary>
        public bool UseUsbRedirect
        {
            get { return _applicationSettings.UseUsbRedirect; }
            set { _applicationSettings.UseUsbRedirect = value; }
        }

        /// <summary>
        /// Returns the file manager's success flag unchanged; the whole settings object is handed
        /// over, not just the fields that changed.
        /// </summary>
        public bool Save()
        {
            return _applicationSettingFileManager.Save(_applicationSettings);
        }

        /// <summary>
        /// Returns the manager's task without awaiting it, so the caller must await it to learn the
        /// result. The object being written is the same live instance the setters modify.
        /// </summary>
        public Task<bool> SaveAsync()
        {
            return _applicationSettingFileManager.SaveAsync(_applicationSettings);
        }

        public ProxyInfo ProxyInfo
        {
            get { return _applicationSettings.ProxyInfo; }
            set { _applicationSettings.ProxyInfo = value; }
        }

        public ButtonBoardInfo ButtonBoardInfo
        {
            get { return _applicationSettings.ButtonBoardInfo; }
            set { _applicationSettings.ButtonBoardInfo = value; }
        }

        public LoginSettings LoginSettings
        {
            get { return _applicationSettings.LoginSettings; }
            set { _applicationSettings.LoginSettings = value; }
        }


        public AudioSettings AudioSettings
        {
            get
            {
                return _applicationSettings.AudioSettings;
            }
            set
            {
                _applicationSettings.AudioSettings = value;
            }
        }

        public WindowSettings WindowSettings
        {
            get { return _applicationSettings.WindowSettings; }
            set { _applicationSettings.WindowSettings = value; }
        }

        /// <summary>
        /// Returns the stored list itself, so adding or removing items changes the cached settings
        /// without going through the setter. Categories and RecentSearches behave the same way;
        /// such changes are still persisted only by Save.
        /// </summary>
        public List<ButtonVolume> ButtonVolumes
        {
            get { return _applicationSettings.ButtonVolumes; }
            set { _applicationSettings.ButtonVolumes = value; }
        }

        public List<CategoryDTO> Categories
        {
            get { return _applicationSettings.Categories; }
            set { _applicationSettings.Categories = value; }
        }

        public CategoryDTO DefaultCategory
        {
            get { return _applicationSettings.DefaultCategory; }
            set { _applicationSettings.DefaultCategory = value; }
        }

        public PbxSettings PbxSettings
        {
            get { return _applicationSettings.PbxSettings; }
            set { _applicationSettings.PbxSettings = value; }
        }

        public bool AutoStart
        {
            get { return _applicationSettings.AutoStart; }
            set { _applicationSettings.AutoStart = value; }
        }

        public bool Dnd
        {
            get { return _applicationSettings.Dnd; }
            set { _applicationSettings.Dnd = value; }
        }

        public bool UseDirectConnection
        {
            get { return _applicationSettings.UseDirectConnection; }
            set { _applicationSettings.UseDirectConnection = value; }
        }

        public bool DisableLocalCacheLoad
        {
            get { return _applicationSettings.DisableLocalCacheLoad; }
            set { _applicationSettings.DisableLocalCacheLoad = value; }
        }

        public bool OutlookSearchEnabled
        {
            get { return _applicationSettings.OutlookSearchEnabled; }
            set { _applicationSettings.OutlookSearchEnabled = value; }
        }

        public bool EnableVdiLogging
        {
            get { return _applicationSettings.EnableVdiLogging; }
            set { _applicationSettings.EnableVdiLogging = value; }
        }

        public bool EnableFileIOLogging
        {
            get { return _applicationSettings.EnableFileIOLogging; }
            set { _applicationSettings.EnableFileIOLogging = value; }
        }

        public bool IgnoreVdiAuthenticationFailure
        {
            get { return _applicationSettings.IgnoreVdiAuthenticationFailure; }
            set { _applicationSettings.IgnoreVdiAuthenticationFailure = value; }
        }
        public bool EnableCloudhubKeepAlive
        {
            get { return _applicationSettings.EnableCloudhubKeepAlive; }
            set { _applicationSettings.EnableCloudhubKeepAlive = value; }
        }

        /// <summary>
        /// Nullable, so callers have three states to handle: true, false and null.
        /// </summary>
        public bool? CloudHubHighSpeedEnabled
        {
            get
            {
                return _applicationSettings.CloudHubHighSpeedEnabled;
            }
            set
            {
                _applicationSettings.CloudHubHighSpeedEnabled = value;
            }
        }

        /// <summary>
        /// A raw integer passed through with no range check or unit conversion; the same holds for
        /// RpcKeepAliveTimeoutMs.
        /// </summary>
        public int RpcKeepAliveTimeMs
        {
            get { return _applicationSettings.RpcKeepAliveTimeMs; }
            set { _applicationSettings.RpcKeepAliveTimeMs = value; }
        }

        public int RpcKeepAliveTimeoutMs
        {
            get { return _applicationSettings.RpcKeepAliveTimeoutMs; }
            set { _applicationSettings.RpcKeepAliveTimeoutMs = value; }
        }

        /// <summary>
        /// Both usage thresholds are stored exactly as given; nothing here rejects values below 0
        /// or above 100.
        /// </summary>
        public int CpuUsageReportPercentageThreshold
        {
            get { return _applicationSettings.CpuUsageReportPercentageThreshold; }
            set { _applicationSettings.CpuUsageReportPercentageThreshold = value; }
        }

        public int MemoryUsageReportPercentageThreshold
        {
            get { return _applicationSettings.MemoryUsageReportPercentageThreshold; }
            set { _applicationSettings.MemoryUsageReportPercentageThreshold = value; }
        }

        public bool SuppressChangeNeighborSetting
        {
            get { return _applicationSettings.SuppressChangeNeighborSetting; }
            set { _applicationSettings.SuppressChangeNeighborSetting = value; }
        }

        public ThemeSettings ThemeSettings
        {
            get { return _applicationSettings.ThemeSettings; }
            set { _applicationSettings.ThemeSettings = value; }
        }

        public FirmwareSettings FirmwareSettings
        {
            get { return _applicationSettings.FirmwareSettings; }
            set { _applicationSettings.FirmwareSettings = value; }
        }

        public RingtoneSettings RingtoneSettings
        {
            get { return _applicationSettings.RingtoneSettings; }
            set { _applicationSettings.RingtoneSettings = value; }
        }

        public CallRecordServiceInstallation CallRecordServiceInstallation
        {
            get
            {
                return _applicationSettings.CallRecordServiceInstallation;
            }
            set
            {
                _applicationSettings.CallRecordServiceInstallation = value;
            }
        }

        public IntercomRavenSettings IntercomRavenSettings
        {
            get
            {
                return _applicationSettings.IntercomRavenSettings;
            }
            set
            {
                _applicationSettings.IntercomRavenSettings = value;
            }
        }

        public IntercomModeSettings IntercomModeSettings
        {
            get
            {
                return _applicationSettings.IntercomModeSettings;
            }
            set
            {
                _applicationSettings.IntercomModeSettings = value;
            }
        }

        /// <summary>
        /// Returns the dictionary itself, so entries added or removed by callers change the cached
        /// settings directly. Reading a missing key through the indexer throws KeyNotFoundException
        /// rather than returning null.
        /// </summary>
        public IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings
        {
            get { return _applicationSettings.RingdownAttributeSettings; }
            set { _applicationSettings.RingdownAttributeSettings = value; }
        }

        public DynamicGroupIntercomRejoin MicDynamicIntercom
        {
            get
            {
                return _applicationSettings.MicDynamicIntercom;
            }
            set
            {
                _applicationSettings.MicDynamicIntercom = value;
            }
        }

        public DynamicGroupIntercomRejoin LhsDynamicIntercom
        {
            get
            {
                return _applicationSettings.LhsDynamicIntercom;
            }
            set
            {
                _applicationSettings.LhsDynamicIntercom = value;
            }
        }

        public DynamicGroupIntercomRejoin RhsDynamicIntercom
        {
            get
            {
                return _applicationSettings.RhsDynamicIntercom;
            }
            set
            {
                _applicationSettings.RhsDynamicIntercom = value;
            }
        }

        public List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms
        {
            get
            {
                return _applicationSettings.IncomingDynamicIntercoms;
            }
            set
            {
                _applicationSettings.IncomingDynamicIntercoms = value;
            }
        }

        public string WfhClientBlackList
        {
            get
            {
                return _applicationSettings.WfhClientBlackList;
            }
            set
            {
                _applicationSettings.WfhClientBlackList = value;
            }
        }

        /// <summary>
        /// Get-only: this and the other Temp values can be read from the loaded object, but no
        /// member of this service changes them.
        /// </summary>
        public bool TempRpcallowpingspike
        {
            get
            {
                return _applicationSettings.TempRpcallowpingspike;
            }
        }

        public bool TempRpcallowpingalways
        {
            get
            {
                return _applicationSettings.TempRpcallowpingalways;
            }
        }

        public bool TempRpcrestart
        {
            get
            {
                return _applicationSettings.TempRpcrestart;
            }
        }

        public bool TempRpcdebug
        {
            get
            {
                return _applicationSettings.TempRpcdebug;
            }
        }

        public int TempRpcpinginterval
        {
            get
            {
                return _applicationSettings.TempRpcpinginterval;
            }
        }

        public int TempVdimode
        {
            get
            {
                return _applicationSettings.TempVdimode;
            }
        }

        public string TempRpcip
        {
            get
            {
                return _applicationSettings.TempRpcip;
            }
        }

        public string LastFeatureVersionApp
        {
            get { return _applicationSettings.LastFeatureVersionApp; }
            set { _applicationSettings.LastFeatureVersionApp = value; }
        }

        public int LastFeatureVersionJson
        {
            get { return _applicationSettings.LastFeatureVersionJson; }
            set { _applicationSettings.LastFeatureVersionJson = value; }
        }

        public List<string> RecentSearches
        {
            get { return _applicationSettings.RecentSearches; }
            set { _applicationSettings.RecentSearches = value; }
        }

        /// <summary>
        /// Read-only through this service, like the Temp values above.
        /// </summary>
        public bool EnableNeighborRec
        {
            get { return _applicationSettings.EnableNeighborRec; }
        }
    }
}
