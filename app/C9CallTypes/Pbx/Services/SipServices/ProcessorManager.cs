/*
 * Builds the SIP call processors that the rest of the PBX layer uses, choosing the implementation
 * from the provider in the SIP config settings. Setup creates one shared phone object and either a
 * Cisco processor, which also fills StandardProcessor, or a standard processor. TearDown and
 * Dispose release the current processor and clear both processor properties so Setup can build a
 * fresh one. Setup must run before either processor property is read, since both start out null.
 */
using System;
using C9Logging.Contracts;
using DrameNix.Common.Pbx;

namespace C9CallTypes.Pbx.Services.SipServices
{
    public class ProcessorManager : IProcessorManager, IDisposable
    {
        private readonly ILogService _logService;
        private readonly C9CallTypes.Pbx.Contracts.Services.SipServices.ISipConfigSettings _sipConfigSettings;
        private readonly DrameNix.Common.Components.Core.IAssemblyService _assemblyService;
        private readonly DrameNix.Contracts.IAppSettingsService _appSettingsService;
        private readonly C9CallTypes.Pbx.Contracts.Services.CallManager.ICallStore _callStore;
        private readonly DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly DrameNix.Common.Components.Core.INetworkConnectivityService _networkConnectivityService;
        private readonly DrameNix.Common.Components.Audio.IAudioDeviceManager _deviceManager;
        private readonly C9CallTypes.Pbx.Contracts.Services.PbxServices.IPbxErrorService _pbxErrorService;
        private readonly DalbeDex.Common.Components.Services.DialPlanServices.IDialPlanService _dialPlanService;
        /// <summary>
        /// Set only when Setup takes the no-provider branch; in that case StandardProcessor points
        /// to this same object.
        /// </summary>
        public C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco.ICiscoSipProcessor CiscoProcessor { get; private set; }
        public C9CallTypes.Pbx.Contracts.Services.SipServices.Standard.IStandardSipProcessor StandardProcessor { get; private set;  }
        /// <summary>
        /// Created on the first Setup and reused by later Setup calls. TearDown does not clear it,
        /// so a rebuilt processor gets the same phone instance.
        /// </summary>
        public ICAbtoPhoneClass CAbtoPhoneClass { get; private set; }

        public ProcessorManager(ILogService logService,
            C9CallTypes.Pbx.Contracts.Services.SipServices.ISipConfigSettings sipConfigSettings,
            DrameNix.Common.Components.Core.IAssemblyService assemblyService,
            DrameNix.Contracts.IAppSettingsService appSettingsService,
            DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService userPreferenceCacheService,
            DrameNix.Common.Components.Core.INetworkConnectivityService networkConnectivityService,
            DalbeDex.Common.Components.Services.DialPlanServices.IDialPlanService dialPlanService,
            DrameNix.Common.Components.Audio.IAudioDeviceManager deviceManager,
            C9CallTypes.Pbx.Contracts.Services.CallManager.ICallStore callStore,
            C9CallTypes.Pbx.Contracts.Services.PbxServices.IPbxErrorService pbxErrorService)
        {
            _logService = logService;
            _sipConfigSettings = sipConfigSettings;
            _assemblyService = assemblyService;
            _appSettingsService = appSettingsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _networkConnectivityService = networkConnectivityService;
            _dialPlanService = dialPlanService;
            _deviceManager = deviceManager;
            _pbxErrorService = pbxErrorService;
            _callStore = callStore;
        }

        public void Setup()
        {
            // Maps the provider to a flag: any real provider gives 1, NoPbxProvider gives 2. Only
            // the value 2 selects the Cisco processor.
            var hasPbxProvider = _sipConfigSettings.PbxProvider != C9CallTypes.Pbx.Contracts.Services.SipServices.PbxProviders.NoPbxProvider ? 1 : 2;
            if (CAbtoPhoneClass == null) CAbtoPhoneClass = new CAbtoPhoneClass();
            if (hasPbxProvider == 2)
            {
                CiscoProcessor = new Cisco.AbToPhoneCiscoProcessor(_logService, CAbtoPhoneClass, _sipConfigSettings, _assemblyService, _appSettingsService, _userPreferenceCacheService, _networkConnectivityService, _deviceManager, _callStore, _pbxErrorService);
                // The Cisco processor is also exposed through the standard interface, so callers
                // of StandardProcessor work with either branch.
                StandardProcessor = CiscoProcessor;
                return;
            }
            // This branch leaves CiscoProcessor unchanged, so it stays null after a TearDown.
            StandardProcessor = new Standard.AbToPhoneStandardProcessor(_logService, CAbtoPhoneClass, _sipConfigSettings, _assemblyService, _appSettingsService, _userPreferenceCacheService, _networkConnectivityService, _deviceManager, _callStore);
        }

        /// <summary>
        /// Disposing StandardProcessor also covers the Cisco branch, because both properties hold
        /// the same object there. The explicit cast requires a non-null processor to implement
        /// IDisposable, and a null one is skipped.
        /// </summary>
        public void TearDown()
        {
            ((IDisposable)StandardProcessor)?.Dispose();
            StandardProcessor = null;
            CiscoProcessor = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is false only on a finalizer path. In that case nothing is torn down.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                TearDown();
            }
        }
    }
}
