/*
 * Builds global search result items from the objects a search finds, giving each item the injected
 * services its kind needs. CreateGlobalSearchButtonItem tests the underlying object's runtime type
 * against a fixed sequence of model and view model types. It wraps the object in the item for the
 * first type that matches and returns null for anything unrecognised. The other create methods
 * each wrap one known kind of entry: a dynamic intercom user, a contact, or a community user or
 * group. The factory holds only services, so per-search values such as the page, closable, logger
 * and cancellation source come in with each call.
 */
using System.Collections.Generic;
using System.Threading;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using C9CallTypes.AudioBroadcast;
using QuabeVia.Components.Broadcast;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts.Services;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.RequestInvitation;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using CommunitySearchModels = QuabeVia.Components.GlobalSearch.ButtonCreation.Models;
using Group = DrameNix.Common.Models.Groups.Group;

namespace QuabeVia.Components.GlobalSearch;

public class GlobalSearchItemFactory : IGlobalSearchItemFactory
{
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
    private readonly IContactsRepository _contactsRepository;
    private readonly IChainableService _chainableService;
    private readonly IAudioDeviceManager _audioDeviceManager;
    private readonly IButtonConnectionManager _buttonConnectionManager;
    private readonly IRestCallService _restCallService;

    /// <summary>
    /// Unlike the other services, this field is neither readonly nor non-nullable. It is set in the
    /// constructor and handed to both community item kinds.
    /// </summary>
    private INotificationService? _notificationService;

    /// <summary>
    /// Every dependency is stored exactly as given; none is checked for null here.
    /// </summary>
    public GlobalSearchItemFactory(IButtonStore buttonStore,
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
        IContactsRepository contactsRepository,
        IChainableService chainableService,
        IRestCallService restCallService,
        INotificationService notificationService)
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
        _contactsRepository = contactsRepository;
        _chainableService = chainableService;
        _restCallService = restCallService;
        _notificationService = notificationService;
    }

    /// <summary>
    /// Type tests run in order and the first match wins, so an object that passes more than one
    /// test gets the item for the earlier one. When adding entries, place more specific types above
    /// their base types.
    /// </summary>
    public IGlobalSearchItem? CreateGlobalSearchButtonItem(object underlying,
        IPage page,
        IClosable closable,
        ILogService logService,
        CancellationTokenSource cancellationTokenSource)
    {
        // Shout down, ring down, intercom and hoot items all receive the invitation service and
        // the caller's cancellation source.
        if (underlying is ShoutDownViewModel shoutDownViewModel)
            return new GlobalSearchShoutDownItem(shoutDownViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, logService);

        if (underlying is RingDownViewModel ringDownViewModel)
            return new GlobalSearchRingDownItem(ringDownViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, logService);

        // This test matches any object deriving from IntercomViewModelBase, not only one concrete
        // type.
        if (underlying is IntercomViewModelBase intercomViewModelBase)
            return new GlobalSearchIntercomItem(intercomViewModelBase, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, logService);

        // This item takes the dynamic intercom service instead of the invitation service and
        // cancellation source.
        if (underlying is SipDynamicIntercomSpeedDialModel sipDynamicIntercomSpeedDialModel)
            return new GlobalSearchSipIntercomSpeedDialItem(sipDynamicIntercomSpeedDialModel,
                page,
                _dynamicIntercomService,
                _loginDataManager,
                closable,
                logService);

        if (underlying is NonMultiCastHootViewModel nonMultiCastHootViewModel)
            return new GlobalSearchHootItem(nonMultiCastHootViewModel, page, _invitationService, cancellationTokenSource, _loginDataManager, closable, logService);

        // TV audio, multicast, box-on and pending items need only the page, login data, closable
        // and logger. Broadcast groups also need the preference cache.
        if (underlying is TvAudioViewModel tvAudioViewModel)
            return new GlobalSearchTvAudioItem(tvAudioViewModel, page, _loginDataManager, closable, logService);

        if (underlying is MulticastClient multicastClient)
            return new GlobalSearchMultiCastItem(multicastClient, page, _loginDataManager, closable, logService);

        // The name is qualified because the Group alias in this file refers to the DrameNix groups
        // model used by the community methods.
        if (underlying is DialBoard.Button.Group group)
            return new GlobalSearchBroadcastGroupItem(group, page, _userPreferenceCacheService, _loginDataManager, closable, logService);

        if (underlying is CdtBoxOnExtensionAppearanceModel cdtBoxOnExtensionAppearanceModel)
            return new GlobalSearchBoxOnItem(cdtBoxOnExtensionAppearanceModel, page, _loginDataManager, closable, logService);

        if (underlying is CdtSpeedDialModel cdtSpeedDialModel)
            return new GlobalSearchCdtSpeedDialItem(cdtSpeedDialModel, page, _cdtManager, _loginDataManager, closable, logService);

        if (underlying is PbxSpeedDialViewModel pbxSpeedDialViewModel)
            return new GlobalSearchPbxSpeedDialItem(pbxSpeedDialViewModel, page, _pbxManager, _loginDataManager, closable, logService);

        // Extension items also receive the button store and audio device manager, alongside the
        // matching CDT or PBX manager.
        if (underlying is CdtExtensionModel cdtSpeedDialExtensionModel)
            return new GlobalSearchCdtExtensionItem(cdtSpeedDialExtensionModel,
                page,
                _cdtManager,
                _buttonStore,
                _audioDeviceManager,
                _loginDataManager,
                closable,
                logService);

        if (underlying is PbxExtensionViewModel pbxSpeedDialExtensionModel)
            return new GlobalSearchPbxExtensionItem(pbxSpeedDialExtensionModel,
                page,
                _pbxManager,
                _buttonStore,
                _audioDeviceManager,
                _loginDataManager,
                closable,
                logService);

        if (underlying is PendingButton pendingButton)
            return new GlobalSearchPendingItem(pendingButton, page, _loginDataManager, closable, logService);

        // Within this method, the connection item is the only one built without the page.
        if (underlying is ConnectionViewModel connectionViewModel)
            return new GlobalSearchConnectionItem(connectionViewModel,
                _loginDataManager,
                _invitationService,
                cancellationTokenSource,
                _buttonConnectionManager,
                closable,
                logService);

        // Any other type yields null, so callers must handle a missing item.
        return null;
    }

    /// <summary>
    /// Wraps the user with the dynamic intercom user service; no page or logger is involved.
    /// </summary>
    public IGlobalSearchItem? CreateGlobalSearchDynamicIntercomItem(IDynamicIntercomUser user, IClosable closable, CancellationTokenSource cancellationTokenSource)
    {
        return new GlobalSearchDynamicIntercomItem(user, closable, _dynamicIntercomUserService, cancellationTokenSource);
    }

    /// <summary>
    /// Contact items receive the pagination, community contact, speed dial, audio device and
    /// contacts services; no cancellation source is involved.
    /// </summary>
    public IGlobalSearchItem CreateGlobalSearchContactItem(ContactInfo contact,
        IClosable closable)
    {
        return new GlobalSearchContactItem(contact,
            _paginationService,
            _communityContactService,
            _speedDialExtensionManagerFactory,
            _audioDeviceManager,
            _contactsRepository,
            closable);
    }

    /// <summary>
    /// The caller's own groups and login info are passed through, together with the chain, REST
    /// call and notification services.
    /// </summary>
    public IGlobalSearchItem? CreateGlobalSearchCommunityUserItem(CommunitySearchModels.CommunityUserDto underlying, IClosable closable,
        List<Group> selfGroups, LoginInfo userInfo)
    {
        return new GlobalSearchCommunityUserItem(selfGroups, 
            underlying, 
            _chainableService, 
            _restCallService, 
            _notificationService,
            closable, 
            userInfo);
    }

    /// <summary>
    /// This method uses the same services as the community user item, but its arguments are in a
    /// different order to match the group item's constructor.
    /// </summary>
    public IGlobalSearchItem? CreateGlobalSearchCommunityGroupItem(LoginInfo userInfo, IClosable closable,
        List<Group> selfGroups, CommunitySearchModels.CommunityGroupDto underlying)
    {
        return new GlobalSearchCommunityGroupItem(userInfo, closable, selfGroups,
            underlying, _chainableService, _restCallService, _notificationService);
    }
}
