/*
 * Builds the SIP processor that matches the configured PBX provider and exposes it through its
 * properties. For a Cisco provider, Setup creates a Cisco processor; for any other provider it
 * creates a standard processor. Both wrap one CAbtoPhoneClass, which is created on the first Setup
 * and kept afterward. In the Cisco case StandardProcessor and CiscoProcessor refer to the same
 * object, so code that only uses StandardProcessor still reaches it. TearDown, which Dispose also
 * runs, disposes that processor and clears both references; the processor properties are null
 * until Setup runs.
 */
using System;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Common.Components.Audio;
using DrameNix.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.PbxServices;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices
{
    public class ProcessorManager : IProcessorManager, IDisposable
    {
        private readonly ILogService _logService;
        private readonly ISipConfigSettings _sipConfigSettings;
        private readonly IAssemblyService _assemblyService;
        private readonly ICallStore _callStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IPbxErrorService _pbxErrorService;
        private readonly IDialPlanService _dialPlanService;
        /// <summary>
        /// Assigned only on the Cisco path; TearDown sets it back to null.
        /// </summary>
        public ICiscoSipProcessor CiscoProcessor { get; private set; }
        public IStandardSipProcessor StandardProcessor { get; private set; }
        /// <summary>
        /// Created once and never cleared by TearDown, so a later Setup hands the same instance to
        /// the new processor.
        /// </summary>
        public ICAbtoPhoneClass CAbtoPhoneClass { get; private set; }

        /// <summary>
        /// Only stores dependencies; no processor exists until Setup.
        /// </summary>
        public ProcessorManager(ILogService logService, ISipConfigSettings sipConfigSettings, 
            IAssemblyService assemblyService, IUserPreferenceCacheService userPreferenceCacheService,
            INetworkConnectivityService networkConnectivityService, IDialPlanService dialPlanService, 
            IAudioDeviceManager deviceManager, ICallStore callStore, IPbxErrorService pbxErrorService)
        {
            _logService = logService;
            _sipConfigSettings = sipConfigSettings;
            _assemblyService = assemblyService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _networkConnectivityService = networkConnectivityService;
            _dialPlanService = dialPlanService;
            _deviceManager = deviceManager;
            _pbxErrorService = pbxErrorService;
            _callStore = callStore;
        }

        public void Setup()
        {
            // Only Cisco is told apart. Every other provider maps to BroadSoft, which builds the
            // standard processor.
            var pbxType = _sipConfigSettings.PbxProvider == PbxProviders.Cisco
                ? PbxType.Cisco
                : PbxType.BroadSoft;
            if (CAbtoPhoneClass == null)
            {
                CAbtoPhoneClass = new CAbtoPhoneClass();
            }
            if (pbxType == PbxType.Cisco)
            {
                // Unlike the standard processor, the Cisco one also receives the PBX error
                // service.
                CiscoProcessor = new DalbeDex.Common.Components.Services.SipServices.Cisco.AbToPhoneCiscoProcessor(
                                                                                                 _logService,
                                                                                                 CAbtoPhoneClass, 
                                                                                                 _sipConfigSettings, 
                                                                                                 _assemblyService, 
                                                                                                 _userPreferenceCacheService,
                                                                                                 _networkConnectivityService,
                                                                                                 _deviceManager, 
                                                                                                 _callStore,
                                                                                                 _pbxErrorService);                
                // Aliases the Cisco processor so that StandardProcessor is set on both paths.
                StandardProcessor = CiscoProcessor;
                return;
            }

            StandardProcessor = new DalbeDex.Common.Components.Services.SipServices.Standard.AbToPhoneStandardProcessor(_logService,
                                                                                                          CAbtoPhoneClass,
                                                                                                          _sipConfigSettings,
                                                                                                          _assemblyService,
                                                                                                          _userPreferenceCacheService,
                                                                                                          _networkConnectivityService,
                                                                                                          _deviceManager, 
                                                                                                          _callStore);
        }

        /// <summary>
        /// Disposing through StandardProcessor also covers the Cisco case, because both properties
        /// hold the same object there. Before Setup, the null check makes this do nothing.
        /// </summary>
        public void TearDown()
        {
            StandardProcessor?.Dispose();
            StandardProcessor = null;
            CiscoProcessor = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing happens; the managed processor is released only through
        /// TearDown.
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
