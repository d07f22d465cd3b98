/*
 * Builds the result items of the global search. Each item class is chosen from the runtime type of
 * the object found, and each item is handed the services it needs. All services arrive through the
 * constructor and are kept only to be passed on, so every item built by one factory shares the
 * same service instances. Buttons, extensions, dynamic intercom users, contacts and directory
 * entries each have their own creation method. Button objects of an unlisted type yield null,
 * while unlisted directory entries throw.
 */
using System.Collections.Generic;
using System.Threading;
using C9CallTypes.TvAudio;
using C9Logging.Contracts;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.GlobalSearch;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Models.Groups;
using Group = DrameNix.Common.Models.Groups.Group;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard.Button;
using IDynamicIntercomService = C9CallTypes.Intercom.Contracts.Services.IDynamicIntercomService;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.RequestInvitation;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.Pbx;
using C9CallTypes.CloudDialTone;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CallTypes.Intercom.Wpf.GlobalSearchView;
using C9CallTypes.CloudDialTone.Wpf.GlobalSearchView;
using C9CallTypes.Group.Wpf.GlobalSearchView;
using QuabeVia.Components.GlobalSearch.SearchResults;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchItemFactory : IGlobalSearchItemFactory
    {
        /// <summary>
        /// Each of these is forwarded unchanged to some of the created items; the factory itself
        /// calls none of them.
        /// </summary>
        private readonly IButtonStore _buttonStore;
        private readonly IPaginationService _paginationService;
        private readonly IInvitationService _invitationService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IPbxManager _pbxManager;
        private readonly ICdtManager _cdtManager;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly ICommunityContactService _communityContactService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IChainableService _chainableService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IButtonConnectionManager _buttonConnectionManager;
        private readonly IRestCallService _restCallService;
        private readonly INotificationService _notificationService;
        private readonly IDirectoryService _directoryService;
        private readonly ILogService _logService;
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        private readonly IButtonPositionViewModel _buttonPositionViewModel;
        private readonly DrameNix.Common.Components.ConnectionAmountControl.IConnectionCountController _connectionCountController;
        private readonly DalbeDex.Common.Components.Services.DirectoryServices.IContactsRepository _contactsRepository;
        private readonly IUserInfoCacheService _userInfoCacheService;


        /// <summary>
        /// Only stores the dependencies, without checking any of them for null. The assignments
        /// follow a different order from the parameters, but each parameter goes to its matching
        /// field.
        /// </summary>
        public GlobalSearchItemFactory(
          IButtonStore buttonStore,
        IPaginationService paginationService,
        IInvitationService invitationService,
        ILoginDataManager loginDataManager,
        IUserPreferenceCacheService userPreferenceCacheService,
        IPbxManager pbxManager,
        ICdtManager cdtManager,
        IDynamicIntercomService dynamicIntercomService,
        IAudioDeviceManager audioDeviceManager,
        IButtonConnectionManager buttonConnectionManager,
        IDynamicIntercomUserService dynamicIntercomUserService,
        ICommunityContactService communityContactService,
        ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
        IChainableService chainableService,
        IRestCallService restCallService,
        INotificationService notificationService,
        IDirectoryService directoryService,
        ILogService logService,
        Prism.Events.IEventAggregator eventAggregator,
        IButtonPositionViewModel buttonPositionViewModel,
        DrameNix.Common.Components.ConnectionAmountControl.IConnectionCountController connectionCountController,
        DalbeDex.Common.Components.Services.DirectoryServices.IContactsRepository contactsRepository,
        IUserInfoCacheService userInfoCacheService)
        {
            _buttonStore = buttonStore;
            _paginationService = paginationService;
            _invitationService = invitationService;
            _loginDataManager = loginDataManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _pbxManager = pbxManager;
            _cdtManager = cdtManager;
            _dynamicIntercomService = dynamicIntercomService;
            _audioDeviceManager = audioDeviceManager;
            _buttonConnectionManager = buttonConnectionManager;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _communityContactService = communityContactService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _chainableService = chainableService;
            _restCallService = restCallService;
            _notificationService = notificationService;
            _directoryService = directoryService;
            _connectionCountController = connectionCountController;
            _logService = logService;
            _eventAggregator = eventAggregator;
            _buttonPositionViewModel = buttonPositionViewModel;
            _contactsRepository = contactsRepository;
            _userInfoCacheService = userInfoCacheService;
        }

        /// <summary>
        /// Uses a switch expression on the runtime type, and the first arm whose type matches wins.
        /// An object matching several listed types gets the earliest arm's item, and any subclass
        /// of IntercomViewModelBase becomes an intercom item. For example, a RingDownViewModel
        /// produces a GlobalSearchRingDownItem holding that view model, the page, the invitation
        /// and login services, the token source, the closable and the log service. A null or
        /// unlisted object matches only the discard arm and yields null.
        /// </summary>
        public IGlobalSearchItem CreateGlobalSearchButtonItem(object underlying, IPage page, IClosable closable, CancellationTokenSource cancellationTokenSource)
        {
            // Every arm receives the page except the connection item. The cancellation token
            // source goes only to the shout, ring, intercom, hoot and connection items. Only the
            // connection item gets the button connection manager and the connection count
            // controller.
            return underlying switch
            {
                ShoutDownViewModel shoutDownViewModel => new GlobalSearchShoutDownItem(shoutDownViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, _logService),
                RingDownViewModel ringViewModel => new GlobalSearchRingDownItem(ringViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, _logService),
                IntercomViewModelBase intercomViewModelBase => new GlobalSearchIntercomItem(intercomViewModelBase, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, _logService),
                SipDynamicIntercomSpeedDialModel dynamicIntercomSpeedDialModel => new GlobalSearchSipIntercomSpeedDialItem(dynamicIntercomSpeedDialModel, page, _dynamicIntercomService, _loginDataManager, closable, _logService),
                NonMultiCastHootViewModel hootViewModel => new GlobalSearchHootItem(hootViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, _logService),
                TvAudioViewModel tvAudioViewModel => new GlobalSearchTvAudioItem(tvAudioViewModel, page, _loginDataManager, closable, _logService),
                C9CallTypes.AudioBroadcast.MulticastClient multicastClient => new GlobalSearchMultiCastItem(multicastClient, page, _loginDataManager, closable, _logService),
                C9CallTypes.Group.GroupModel groupModel => new GlobalSearchBroadcastGroupItem(groupModel, page, _userPreferenceCacheService, _loginDataManager, closable, _logService),
                C9CallTypes.CloudDialTone.CdtBoxOnExtensionAppearanceModel cdtModel => new GlobalSearchBoxOnItem(cdtModel, page, _loginDataManager, closable, _logService),
                C9CallTypes.CloudDialTone.CdtSpeedDialModel cdtSpeedDialModel => new GlobalSearchCdtSpeedDialItem(cdtSpeedDialModel, page, _cdtManager, _loginDataManager, closable, _logService),
                PbxSpeedDialViewModel pbxSpeedDialViewModel => new GlobalSearchPbxSpeedDialItem(pbxSpeedDialViewModel, page, _pbxManager, _loginDataManager, closable, _logService),
                PendingButton pendingButton => new GlobalSearchPendingItem(pendingButton, page, _loginDataManager, closable, _logService),
                ConnectionViewModel connectionViewModel => new GlobalSearchConnectionItem(connectionViewModel, _loginDataManager, _invitationService, cancellationTokenSource, _buttonConnectionManager, _connectionCountController, closable, _logService),
                _ => null
            };
        }

        /// <summary>
        /// Builds the same item class for any appearance type T, giving it the button store, audio
        /// device manager, login data, pagination, log, event aggregator and button position view
        /// model.
        /// </summary>
        public IGlobalSearchItem CreateGlobalSearchExtensionItem<T>(IAppearanceExtension<T> extension, IClosable closable, CancellationTokenSource cancellationTokenSource) where T : IAppearance
        {
            return new GlobalSearchExtensionItem<T>(extension, _buttonStore,_audioDeviceManager,
                _loginDataManager, _paginationService, closable, _logService, _eventAggregator,
                _buttonPositionViewModel);
        }

        /// <summary>
        /// Dynamic intercom users get their own item type, backed by the dynamic intercom user
        /// service and the caller's cancellation token source.
        /// </summary>
        public IGlobalSearchItem CreateGlobalSearchDynamicIntercomItem(IDynamicIntercomUser user, IClosable closable, CancellationTokenSource cancellationTokenSource)
        {
            return new GlobalSearchDynamicIntercomItem(user, closable, _dynamicIntercomUserService, cancellationTokenSource);
        }

        /// <summary>
        /// Contact items take no page and no cancellation token; they receive the pagination,
        /// community contact, speed dial extension, audio, contacts, notification and user info
        /// services.
        /// </summary>
        public IGlobalSearchItem CreateGlobalSearchContactItem(ContactInfo contact, IClosable closable)
        {
            return new GlobalSearchContactItem(contact, _paginationService, _communityContactService, _speedDialExtensionManagerFactory,
                _audioDeviceManager, closable, _contactsRepository, _notificationService, _userInfoCacheService);
        }

        /// <summary>
        /// Chooses by the runtime type of the directory entry: users and groups each get their own
        /// item. Both are built with the caller's own groups, the login info, and the same
        /// chainable service the button creation view models use.
        /// </summary>
        public IGlobalSearchItem CreateCommunityItem(IDirectoryItem underlying, IClosable closable, List<Group> selfGroups, LoginInfo userInfo, List<DirectoryButtonCreationGroup> userGroups = null)
        {
            switch (underlying)
            {
                // Only user items receive userGroups, which stays null when the caller omits it.
                case DirectoryUser item:
                    return new GlobalSearchDirectoryUserItem(selfGroups, item, _chainableService, _restCallService,
                        _notificationService, closable, _directoryService, userInfo, _connectionCountController, _logService, userGroups);
                // Group items get no userGroups; the rest of their services match the user case.
                case DirectoryGroup group:
                    return new GlobalSearchDirectoryGroupItem(userInfo, closable, selfGroups, group,
                        _directoryService, _chainableService, _restCallService, _notificationService, _connectionCountController, _logService);
                // Any other entry type throws ArgumentOutOfRangeException carrying the entry's
                // runtime type. A null entry also lands here, and its GetType call throws
                // NullReferenceException instead.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(underlying), underlying.GetType(), null);
            }
            
        }
    }
}
