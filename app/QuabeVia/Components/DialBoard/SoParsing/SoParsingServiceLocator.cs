/*
 * Gives callers one parsing service per call type and builds each one only when it is first asked
 * for. The constructor only stores the eighteen dependencies it receives. GetService looks in the
 * cache dictionary, calls MakeNewService on a miss, and stores whatever comes back. MakeNewService
 * picks a parser class by call type and passes it the subset of dependencies that parser takes.
 * Every stored field goes to at least one parser.
 */
namespace QuabeVia.Components.DialBoard.SoParsing
{
    using System.Collections.Generic;
    using C9ButtonBoard.Contracts;
    using C9ButtonBoard.Contracts.Services;
    using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
    using C9CallTypes.Group.Contracts;
    using C9CallTypes.Hoot;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrariRia.Dto;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.RemoteControl;
    using DrameNix.Contracts.Pagination;
    using DrameNix.Contracts.SoParsing;
    using C9StateMachine;
    using C9CallTypes.CloudDialTone.Contracts;

    /// <summary>
    /// Hands out one parsing service per call type, created on first request and reused after that.
    /// </summary>
    public class SoParsingServiceLocator : ISoParsingServiceLocator
    {
        private readonly ILogService _logService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IUserInfoCacheService _userInfoCache;
        private readonly IButtonStore _buttonStore;
        private readonly IGroupStore _groupStore;
        private readonly IPaginationService _paginationService;
        /// <summary>
        /// These two state-machine dependencies go only to the hoot parser, together with the user
        /// info cache and the log service.
        /// </summary>
        private readonly IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel> _nonMultiCastStateMachinePreconditionsGenerator;
        private readonly IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange> _nonMultiCastStateMachineResultHandler;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IRemoteControllerManager _remoteControllerManager;
        /// <summary>
        /// Passed only to the cloud dial tone parser, which takes far more of the stored
        /// dependencies than either other parser.
        /// </summary>
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Not synchronized; concurrent GetService calls for a new call type could race on Add and
        /// throw on a duplicate key.
        /// </summary>
        private readonly Dictionary<CallType, ISoParsingService> _services = new Dictionary<CallType, ISoParsingService>();


        /// <summary>
        /// No parser is built here, so constructing the locator does no parser work until
        /// GetService is first called for a given call type.
        /// </summary>
        public SoParsingServiceLocator(
            ILogService logService,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IUserInfoCacheService userInfoCache, IButtonStore buttonStore, IGroupStore groupStore, IPaginationService paginationService, IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel> nonMultiCastStateMachinePreconditionsGenerator, IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange> nonMultiCastStateMachineResultHandler, IDispatcherProvider dispatcherProvider, IGatewayService gatewayService, INotificationService notificationService, ICloudHubService cloudHubService, IButtonBoardService buttonBoardService, IRemoteControllerManager remoteControllerManager, ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader, IUserPreferenceCacheService userPreferenceCacheService, IButtonBoardPresenter buttonBoardPresenter, IAudioDeviceManager audioDeviceManager)
        {
            _logService = logService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _userInfoCache = userInfoCache;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
            _paginationService = paginationService;
            _nonMultiCastStateMachinePreconditionsGenerator = nonMultiCastStateMachinePreconditionsGenerator;
            _nonMultiCastStateMachineResultHandler = nonMultiCastStateMachineResultHandler;
            _dispatcherProvider = dispatcherProvider;
            _gatewayService = gatewayService;
            _notificationService = notificationService;
            _cloudHubService = cloudHubService;
            _buttonBoardService = buttonBoardService;
            _remoteControllerManager = remoteControllerManager;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardPresenter = buttonBoardPresenter;
            _audioDeviceManager = audioDeviceManager;
        }

        
        /// <summary>
        /// A call type with no parser gets null, and that null is cached too, so callers must check
        /// the result every time.
        /// </summary>
        public ISoParsingService GetService(CallType callType)
        {
            // On a miss, TryGetValue leaves service null before MakeNewService replaces it. For
            // example, the first GetService(CallType.Hoot) misses, builds a HootSoParsingService
            // and stores it. A second call then hits and returns that same instance.
            if (!_services.TryGetValue(callType, out ISoParsingService service))
            {
                service = MakeNewService(callType);
                // The entry is stored only after MakeNewService returns. If a parser constructor
                // throws, nothing is cached and the next call for that type tries again.
                _services.Add(callType, service);
            }

            // Callers share this instance, so any state a parser keeps carries over between calls
            // for the same call type.
            return service;
        }

        /// <summary>
        /// Only cloud dial tone, hoot and TV audio have parsers; the dependencies each parser needs
        /// are passed through from this locator's constructor.
        /// </summary>
        private ISoParsingService MakeNewService(CallType type)
        {
            switch (type)
            {
                // Takes sixteen of the locator's eighteen dependencies: all of them except the two
                // non-multicast hoot state-machine ones.
                case CallType.CloudDialTone:
                    return new C9CallTypes.CloudDialTone.SoParsing.CdtSoParsingService(_logService, _userInfoCache, _cloudDialToneActivityRecordService, _paginationService, _buttonStore, _groupStore, _dispatcherProvider, _gatewayService, _notificationService, _cloudHubService, _buttonBoardService, _remoteControllerManager, _cdtRemoteStatusUploader, _userPreferenceCacheService, _buttonBoardPresenter, _audioDeviceManager);
                // The argument order here is not the field order: user info comes first and the
                // log service last.
                case CallType.Hoot:
                    return new C9CallTypes.Hoot.SoParsing.HootSoParsingService(_userInfoCache, _nonMultiCastStateMachinePreconditionsGenerator, _nonMultiCastStateMachineResultHandler, _logService);
                // The TV audio parser needs only the user info cache.
                case CallType.TvAudio:
                    return new C9CallTypes.TvAudio.SoParsing.TvAudioParsingService(_userInfoCache);

                // Any other call type gets null without a log entry, unlike ButtonFactory's
                // default case, which logs an error for an unsupported type.
                default:
                    return null;
            }
        }
    }
}
