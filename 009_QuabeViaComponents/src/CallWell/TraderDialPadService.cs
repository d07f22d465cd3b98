/*
 * Keeps the one dial pad that the call well shows, either a dial-tone pad or a dynamic group
 * intercom pad, and the audio device it is open on. ExecuteOpenDialPadAction takes open and close
 * actions and creates or swaps the pad item to match the action's type. It then opens, syncs or
 * closes that item, and ends by passing OpenPosition and the action to whatever item is current.
 * Moving OpenPosition to a real device also queues a check that shows the call well in compact
 * mode. The other methods read or edit the dial-tone pad only, and for other pad types they do
 * nothing or return null or false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Polly;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.Events;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.FunctionKeys;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using DrameNix.Common;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class TraderDialPadService : BindableBase, ITraderDialPadService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ICallWellDialPadButtonPadStrategyFactory _callWellDialPadButtonPadStrategyFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
        private readonly IContainerProvider _containerProvider;
        private ISpeedDialExtensionManagerFactory _extensionManagerFactory;
        private readonly ISearchHelper _searchHelper;
        /// <summary>
        /// AudioDeviceTarget.Invalid means no pad is open.
        /// </summary>
        private AudioDeviceTarget _openPosition;
        /// <summary>
        /// The single current pad item; when an open action of the other pad type arrives, it is
        /// replaced rather than reused.
        /// </summary>
        private ICallWellDialPadItem _dialPadItem;
        private readonly Lazy<IDynamicIntercomUserService> _dynamicIntercomUserService;
        private IApplicationParameters _applicationParameters;

        public TraderDialPadService(ILogService logService, 
            IUserPreferenceCacheService userPreferenceCacheService,
            ISpeedDialExtensionManagerFactory extensionManagerFactory,            
            ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory,
            IButtonBoardService buttonBoardService,
            IContactsRepository contactsRepository,
            ISearchHelper searchHelper,
            IShellVisibilityService shellVisibilityService,
            IDispatcherProvider dispatcherProvider, 
            ICloudHubService cloudHubService,
            IContainerProvider container,
            IApplicationParameters applicationParameters,
            IDynamicIntercomService dynamicIntercomService,
            IApplicationSizeService applicationSizeService,
            IDynamicIntercomRecentsService dynamicIntercomRecentsService,
            IUserInfoCacheService userInfoCacheService,
            ITaskFactory taskFactory,
            IFunctionKeyService functionKeyService)
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
            _shellVisibilityService = shellVisibilityService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _taskFactory = taskFactory;
            _functionKeyService = functionKeyService;
            ExtensionManagerFactory = extensionManagerFactory;
            _callWellDialPadButtonPadStrategyFactory = callWellDialPadButtonPadStrategyFactory;
            _buttonBoardService = buttonBoardService;
            _contactsRepository = contactsRepository;
            _applicationParameters = applicationParameters;
            _dynamicIntercomService = dynamicIntercomService;
            _applicationSizeService = applicationSizeService;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
            _containerProvider = container;
            // Resolved from the container on first use of Value, in ExecuteOpenDialPadAction or
            // when a group intercom item is created, not at construction.
            _dynamicIntercomUserService = new Lazy<IDynamicIntercomUserService>(() =>
            {
                return container.Resolve<IDynamicIntercomUserService>();
            });
            // Starts closed; setting Invalid never queues the visibility check in the setter.
            OpenPosition = AudioDeviceTarget.Invalid;
            // The command and direct callers share Close, so both reset the same state.
            CloseDialPadCommand = new DelegateCommand(() =>
            {
                Close();
            });
            _searchHelper = searchHelper;
            // Registration comes last, after every field is assigned, so the hub receives a fully
            // set-up service.
            _cloudHubService.RegisterTraderDialPadService(this);
        }

        public ICommand CloseDialPadCommand { get; }
        public ISpeedDialExtensionManagerFactory ExtensionManagerFactory { get => _extensionManagerFactory; private set => SetProperty(ref _extensionManagerFactory, value); }
        public ICallWellDialPadItem DialPadItem { get => _dialPadItem; set => SetProperty(ref _dialPadItem, value); }

        public AudioDeviceTarget OpenPosition
        {
            get => _openPosition;
            private set
            {
                // SetProperty returns false when the value is unchanged, so reopening on the same
                // device does not queue the check again, and moving to Invalid never does.
                if (SetProperty(ref _openPosition, value) && value != AudioDeviceTarget.Invalid)
                {
                    // Queued on the dispatcher rather than run inline.
                    _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The toggle runs only in compact mode with the call well hidden;
                        // otherwise nothing changes.
                        if (_applicationSizeService.IsCompactMode && !_applicationSizeService.ShowCallWell)
                        {
                            _applicationSizeService.ToggleCallWellVisibilityCommand.Execute(null);
                        }
                    }));
                }                
            }
        }
        
        public void ExecuteOpenDialPadAction(IDialPadActionResult dialPadActionResult, IList<IConnection> allConnections)
        {
            // Nothing happens when no dial-tone product is set and dynamic intercom is off. The
            // second condition, and with it the lazy intercom user service, is evaluated only when
            // the product is None.
            if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.None && !_dynamicIntercomUserService.Value.DynamicIntercomEnabled)
            {
                return;
            }

            var isDialTone = dialPadActionResult is DialToneDialPadActionResult;
            var isCurrentDialTone = DialPadItem is CallWellDialToneDialPadItem;
            // Compares the action's kind with the current item's; with no item, a dial-tone action
            // counts as a change and a group intercom action does not.
            var hasTypeChanged = isDialTone != isCurrentDialTone;
            
            if (dialPadActionResult.IsOpen)
            {
                if (DialPadItem == null)
                {
                    DialPadItem = CreateDialPadItem(dialPadActionResult);
                }
                else if(hasTypeChanged)
                {
                    // The old item is closed and the property set to null before the new item is
                    // created, so anything bound to DialPadItem sees the old one removed first.
                    DialPadItem.OnClose(dialPadActionResult.FromC9Device);
                    DialPadItem = null;
                    DialPadItem = CreateDialPadItem(dialPadActionResult);
                }

                // Same device, same type and a dial-tone item: the open pad is synced instead of
                // reopened, and reassigning OpenPosition changes nothing. E.g. a dial-tone pad
                // open on LeftHandset gets OnSync for another LeftHandset dial-tone open, while
                // the same action for RightHandset takes the else branch and OnOpen.
                if (OpenPosition == dialPadActionResult.TargetDevice && !hasTypeChanged && DialPadItem is CallWellDialToneDialPadItem)
                {
                    DialPadItem.OnSync(dialPadActionResult);
                    OpenPosition = dialPadActionResult.TargetDevice;
                }
                else
                {
                    // OpenPosition changes, and any visibility check is queued, before the item's
                    // OnOpen runs.
                    OpenPosition = dialPadActionResult.TargetDevice;
                    DialPadItem.OnOpen(dialPadActionResult, allConnections);
                }
            }
            else if (dialPadActionResult.IsClose)
            {
                // A close acts only when it targets the device the pad is open on; a close for
                // another device reaches only the SetDialPadState call below.
                if (OpenPosition == dialPadActionResult.TargetDevice)
                {
                    OpenPosition = AudioDeviceTarget.Invalid;
                    DialPadItem?.OnClose(dialPadActionResult.FromC9Device);
                }
            }
            
            // Runs for open, close and any other action, using OpenPosition as it stands after the
            // branches above.
            DialPadItem?.SetDialPadState(OpenPosition, dialPadActionResult);
        }
        
        /// <summary>
        /// Picks the item class from the action's runtime type; an open action of any other type
        /// throws InvalidOperationException whenever a new item is needed.
        /// </summary>
        private ICallWellDialPadItem CreateDialPadItem(IDialPadActionResult dialPadActionResult)
        {
            if (dialPadActionResult is DialToneDialPadActionResult)
            {
                return new CallWellDialToneDialPadItem(_logService, 
                        _extensionManagerFactory,
                        _callWellDialPadButtonPadStrategyFactory, _contactsRepository, this, _searchHelper,
                        _buttonBoardService, 
                        _dispatcherProvider, _shellVisibilityService, _cloudHubService);
            }
            
            if (dialPadActionResult is DynamicGroupIntercomDialPadActionResult)
            {
                return new CallWellDynamicGroupIntercomDialPadItem(_logService, this, _dynamicIntercomUserService.Value, _dynamicIntercomService, _searchHelper, _containerProvider, _dynamicIntercomRecentsService, _userInfoCacheService, _dispatcherProvider, _shellVisibilityService, _taskFactory, _functionKeyService);                
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Closes on whichever device is open; the item gets false for the DORBEDEX device flag and
        /// a null action result.
        /// </summary>
        public void Close()
        {
            // OpenPosition is cleared before OnClose and SetDialPadState, so the item is given
            // Invalid; this runs even when nothing is open.
            OpenPosition = AudioDeviceTarget.Invalid;
            DialPadItem?.OnClose(false);
            DialPadItem?.SetDialPadState(OpenPosition, null);
        }

        public string GetSelectedExtension()
        {
            if (DialPadItem is CallWellDialToneDialPadItem item)
            {
                // Null when the current pad is not a dial-tone pad or has no button pad.
                return item.DialPadButtonPad?.GetExtension();
            }

            return null;
        }

        public void ClearDialPad(AudioDeviceTarget device)
        {
            // Only a dial-tone pad has a button pad to edit; other pad types are left as they are.
            if (DialPadItem is CallWellDialToneDialPadItem item)
            {
                item.DialPadButtonPad.Clear();
            }
        }

        public void DialPadBackSpace(AudioDeviceTarget device)
        {
            if (DialPadItem is CallWellDialToneDialPadItem item)
            {
                item.DialPadButtonPad.BackSpace();
            }
        }

        public bool IsDialPadOpen()
        {
            // An open group intercom pad counts as closed here; only a dial-tone pad on a real
            // device is open.
            return DialPadItem is CallWellDialToneDialPadItem && OpenPosition != AudioDeviceTarget.Invalid;
        }

        public ICallWellDialToneDialPadItem GetCallWellDialToneDialPadItem()
        {
            // Null unless the current pad is a dial-tone pad.
            return DialPadItem as CallWellDialToneDialPadItem;
        }
    }
}
