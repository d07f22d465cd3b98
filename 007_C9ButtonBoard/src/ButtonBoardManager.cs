/*
 * Keeps the button board service in step with PBX registration, call events and contact-list
 * changes. The constructor subscribes to PBX registration, which refreshes the board with the
 * registration state and whether the provider looks like Cisco. Setup resolves the call manager
 * and contacts repository from the container on first use, attaches forwarding handlers and does a
 * full refresh. TearDown detaches them and clears the references, so a later Setup resolves and
 * subscribes again.
 */
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using Prism.Events;
using Prism.Ioc;

namespace C9ButtonBoard;

public class ButtonBoardManager : IButtonBoardManager
{
    private readonly IButtonBoardService _buttonBoardService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IContainerProvider _containerProvider;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Resolved lazily in Setup, not injected; null before Setup and again after TearDown.
    /// </summary>
    private ICallManager? _callManager;
    private IContactsRepository? _contactsRepository;
    private IExtensionService? _extensionsService;

    public ButtonBoardManager(IButtonBoardService buttonBoardService, IUserPreferenceCacheService userPreferenceCacheService, IEventAggregator eventAggregator, IContainerProvider containerProvider)
    {
        _buttonBoardService = buttonBoardService;
        _userPreferenceCacheService = userPreferenceCacheService;
        _eventAggregator = eventAggregator;
        _containerProvider = containerProvider;

        _eventAggregator.GetEvent<PbxRegistrationComplete>().Subscribe(OnRegistration);
    }

    public bool PbxInitialized { get; private set; }

    private void CallManagerOnCallConnected(CallModel callModel)
    {
        CallChanged(callModel);
    }

    private void CallManagerOnCallUpdate(CallModel callModel)
    {
        CallChanged(callModel);
    }

    /// <summary>
    /// Ended calls are the only call event forwarded with isRemove set; connect and update events
    /// both pass false.
    /// </summary>
    private void CallManagerOnEndCall(CallModel callModel)
    {
        CallChanged(callModel, true);
    }

    private void CallChanged(CallModel callModel, bool isRemove = false)
    {
        _buttonBoardService.UpdatePbxItem(callModel, isRemove);
    }

    /// <summary>
    /// Failures go through the text overload of UpdatePbxItem, carrying the failure message along
    /// with the call.
    /// </summary>
    private void CallManagerOnCallFailed(CallModel callModel, string text)
    {
        _buttonBoardService.UpdatePbxItem(callModel, text);
    }

    private void ContactsRepositoryOnContactListChanged(List<IPbxButtonBoardItem> contactInfos)
    {
        // Passes null for the extensions list, where Setup supplies both lists.
        _buttonBoardService.RefreshPbx(contactInfos, null);
    }

    private void OnRegistration(RegistrationStatusInfo registrationStatusInfo)
    {
        var isRegistered = registrationStatusInfo.RegistrationStatusLevel == RegistrationStatusLevel.Complete;
        // Case-insensitive substring test: any provider string containing cisco in any casing
        // gives true, and a null or empty provider gives false before ToLowerInvariant is reached.
        var isCisco = !string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider) &&
                      _userPreferenceCacheService.Pbx.Provider.ToLowerInvariant().Contains("cisco");
        _buttonBoardService.RefreshPbx(isRegistered, isCisco);
    }

    public void Setup(IList<IPbxButtonBoardItem> contacts, IList<IPbxButtonBoardItem> extensions)
    {
        // The null guards keep repeated Setup calls from attaching the same handlers twice.
        if (_callManager == null)
        {
            _callManager = _containerProvider.Resolve<ICallManager>();
            _callManager.CallUpdate += CallManagerOnCallUpdate;
            _callManager.CallFailed += CallManagerOnCallFailed;
            _callManager.CallConnected += CallManagerOnCallConnected;
            _callManager.EndCall += CallManagerOnEndCall;
        }

        if (_contactsRepository == null)
        {
            _contactsRepository = _containerProvider.Resolve<IContactsRepository>();
            _contactsRepository.ContactListChanged += ContactsRepositoryOnContactListChanged;
        }

        PbxInitialized = true;
        _buttonBoardService.RefreshPbx(contacts, extensions);
    }

    public void TearDown()
    {
        // Expects Setup to have run, since it detaches from the resolved call manager and
        // repository; nulling them lets the next Setup resolve fresh instances.
        PbxInitialized = false;

        _callManager.CallUpdate -= CallManagerOnCallUpdate;
        _callManager.CallConnected -= CallManagerOnCallConnected;
        _callManager.EndCall -= CallManagerOnEndCall;
        _callManager.CallFailed -= CallManagerOnCallFailed;
        _contactsRepository.ContactListChanged -= ContactsRepositoryOnContactListChanged;

        _contactsRepository = null;
        _extensionsService = null;
        _callManager = null;
    }
}
