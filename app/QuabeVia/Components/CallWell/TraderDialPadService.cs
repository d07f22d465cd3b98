/*
 * Tracks the single dial pad item shown in the call well and the audio device it is open on;
 * AudioDeviceTarget.Unknown means closed. ExecuteOpenDialPadAction applies an action result. It
 * creates a dial-tone or dynamic group intercom item to match the result's type, replacing the
 * current item when the type differs, then opens or syncs it. It also handles closing and the
 * dial-tone comfort tone. Toggle requests and call-well calculation go to IDialPadStrategy and
 * IButtonDisplayService, which receive this service as an argument. Opening on a device while the
 * app is compact with the call well hidden shows the call well through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Wpf.CallWellDialPad;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Common.Wpf.Services;
using IOutlookService = DrameNix.Common.Wpf.Services.IOutlookService;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using QuabeVia.Wpf.Components.CallWell;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using DynamicGroupIntercomDialPadMode = C9CallTypes.Intercom.Wpf.CallWellDialPad.DynamicGroupIntercomDialPadMode;
using DynamicGroupIntercomDialPadActionResult = C9CallTypes.Intercom.Wpf.CallWellDialPad.DynamicGroupIntercomDialPadActionResult;

namespace QuabeVia.Components.CallWell
{
    public class TraderDialPadService : BindableBase, ITraderDialPadService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IOutlookService _outlookService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ICallWellDialPadButtonPadStrategyFactory _callWellDialPadButtonPadStrategyFactory;
        private ISpeedDialExtensionManagerFactory _extensionManagerFactory;
        private readonly ISearchHelper _searchHelper;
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
        private AudioDeviceTarget _openPosition;
        private ICallWellDialPadItem _dialPadItem;
        private IApplicationParameters _applicationParameters;
        /// <summary>
        /// Resolved from the container on first use of Value: either in the feature check of
        /// ExecuteOpenDialPadAction or when an intercom item is created.
        /// </summary>
        private readonly Lazy<IDynamicIntercomUserService> _dynamicIntercomUserService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IDialPadStrategy _dialPadStrategy;
        private readonly IButtonDisplayService _buttonDisplayService;

        public TraderDialPadService(ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISpeedDialExtensionManagerFactory extensionManagerFactory,
            IOutlookService outlookService,
            ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory,
            IDialPadStrategy dialPadStrategy,
            IButtonDisplayService buttonDisplayService,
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
            IFunctionKeyService functionKeyService,
            ISoundPlayer soundPlayer)
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
            _shellVisibilityService = shellVisibilityService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _outlookService = outlookService;
            _userInfoCacheService = userInfoCacheService;
            _taskFactory = taskFactory;
            _functionKeyService = functionKeyService;
            ExtensionManagerFactory = extensionManagerFactory;
            _callWellDialPadButtonPadStrategyFactory = callWellDialPadButtonPadStrategyFactory;
            _dialPadStrategy = dialPadStrategy;
            _buttonDisplayService = buttonDisplayService;
            _buttonBoardService = buttonBoardService;
            _contactsRepository = contactsRepository;
            _applicationParameters = applicationParameters;
            _dynamicIntercomService = dynamicIntercomService;
            _applicationSizeService = applicationSizeService;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
            _containerProvider = container;
            _soundPlayer = soundPlayer;
            _dynamicIntercomUserService =
                new Lazy<IDynamicIntercomUserService>(
                    () => { return container.Resolve<IDynamicIntercomUserService>(); }
                );

            // Goes through the private setter, which raises change notification; because the value
            // is Unknown, the call-well visibility step is skipped.
            OpenPosition = AudioDeviceTarget.Unknown;
            CloseDialPadCommand = new DelegateCommand(() => { Close(); });
            _searchHelper = searchHelper;
        }

        public ICommand CloseDialPadCommand { get; }

        /// <summary>
        /// Set only in the constructor, through SetProperty so bindings see the value.
        /// </summary>
        public ISpeedDialExtensionManagerFactory ExtensionManagerFactory
        {
            get { return _extensionManagerFactory; }
            private set { SetProperty(ref _extensionManagerFactory, value); }
        }

        public ICallWellDialPadItem DialPadItem
        {
            get { return _dialPadItem; }
            set => SetProperty(ref _dialPadItem, value);
        }

        public AudioDeviceTarget OpenPosition
        {
            get { return _openPosition; }
            private set
            {
                // SetProperty returns true only for a real change, so setting the same device
                // again queues nothing. Only a known device triggers this; going back to Unknown
                // never hides the call well.
                if (SetProperty(ref _openPosition, value) && value != AudioDeviceTarget.Unknown)
                {
                    // Queued with BeginInvoke, so the check runs later on the dispatcher's thread
                    // rather than inside the setter.
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The toggle runs only while the call well is hidden in compact mode,
                            // so a call well that is already visible isn't toggled off.
                            if (_applicationSizeService.IsCompactMode
                                && !_applicationSizeService.ShowCallWell)
                            {
                                _applicationSizeService.ToggleCallWellVisibilityCommand.Execute(null);
                            }
                        }
                    ));
                }
            }
        }

        /// <summary>
        /// Order matters: the tone is stopped on the old position, the item is created or replaced,
        /// OpenPosition is updated, and then the item is opened or synced. SetDialPadState runs
        /// once more at the end with the final position.
        /// </summary>
        public void ExecuteOpenDialPadAction(IDialPadActionResult dialPadActionResult,
            IList<IConnection> allConnections
        )
        {
            // With the dial-tone feature disabled and dynamic intercom off, the result is ignored
            // entirely, including the tone stop and the final state update. Because of &&, the
            // lazy intercom service is resolved here only when the feature is disabled.
            if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.FeatureDisabled
                && !_dynamicIntercomUserService.Value.DynamicIntercomEnabled
            )
            {
                return;
            }

            // Stopped on the position held before this result, since OpenPosition may change
            // below.
            _soundPlayer.StopDtComfortTone(OpenPosition);

            var isDialToneResult = dialPadActionResult is DialToneDialPadActionResult;
            var isDialToneItem = DialPadItem is ICallWellDialToneDialPadItem;
            // With no current item, isDialToneItem is false, so a dial-tone result counts as a
            // type change.
            var isTypeChanged = isDialToneResult != isDialToneItem;
            if (dialPadActionResult.IsOpen)
            {
                if (DialPadItem == null)
                {
                    DialPadItem = CreateDialPadItem(dialPadActionResult);
                }
                else if (isTypeChanged)
                {
                    // The old item is closed before it is dropped, and setting null raises a
                    // change for the removal before the new item is assigned. If CreateDialPadItem
                    // throws for an unknown result type, the old item is already closed and
                    // cleared.
                    DialPadItem.OnClose(dialPadActionResult.FromC9Device);
                    DialPadItem = null;
                    DialPadItem = CreateDialPadItem(dialPadActionResult);
                }

                // OnSync runs only when a dial-tone item stays on the same device without a type
                // change. New items, device changes and intercom items always get OnOpen with the
                // full connection list.
                if (OpenPosition == dialPadActionResult.TargetDevice
                    && !isTypeChanged
                    && DialPadItem is ICallWellDialToneDialPadItem
                )
                {
                    // Same value as before, so the setter queues no visibility work.
                    OpenPosition = dialPadActionResult.TargetDevice;
                    DialPadItem.SetDialPadState(OpenPosition, dialPadActionResult);
                    DialPadItem.OnSync(dialPadActionResult);
                }
                else
                {
                    OpenPosition = dialPadActionResult.TargetDevice;
                    DialPadItem.SetDialPadState(OpenPosition, dialPadActionResult);
                    DialPadItem.OnOpen(dialPadActionResult, allConnections);
                }

                // play cdt tone
                var dialToneDialPadActionResult = dialPadActionResult as DialToneDialPadActionResult;
                // The comfort tone plays only for a dial-tone result that is not in tone mode and
                // carries no character, such as a pad just opened with nothing typed.
                if (dialToneDialPadActionResult != null
                    && !dialToneDialPadActionResult.IsToneMode
                    && string.IsNullOrWhiteSpace(dialToneDialPadActionResult.Character)
                )
                {
                    _soundPlayer.PlayDtComfortTone(OpenPosition);
                }
            }
            else if (dialPadActionResult.IsClose
                     && OpenPosition == dialPadActionResult.TargetDevice
            )
            {
                OpenPosition = AudioDeviceTarget.Unknown;
                DialPadItem?.OnClose(dialPadActionResult.FromC9Device);
            }

            // Runs in every branch, including results that are neither open nor close, so the item
            // sees the final OpenPosition; in the open branch this is its second call.
            DialPadItem?.SetDialPadState(OpenPosition, dialPadActionResult);
        }

        /// <summary>
        /// Picks the item class by the runtime type of the result and passes this service to both;
        /// any other type throws InvalidOperationException.
        /// </summary>
        private ICallWellDialPadItem CreateDialPadItem(
            IDialPadActionResult dialPadActionResult
        )
        {
            if (dialPadActionResult is DialToneDialPadActionResult)
            {
                return new CallWellDialToneDialPadItem(
                    _logService,
                    _extensionManagerFactory,
                    _outlookService,
                    _callWellDialPadButtonPadStrategyFactory,
                    _contactsRepository,
                    this,
                    _searchHelper,
                    _buttonBoardService,
                    _dispatcherProvider,
                    _shellVisibilityService,
                    _cloudHubService
                );
            }

            if (dialPadActionResult is DynamicGroupIntercomDialPadActionResult)
            {
                return new CallWellDynamicGroupIntercomDialPadItem(
                    _logService,
                    this,
                    _dynamicIntercomUserService.Value,
                    _dynamicIntercomService,
                    _searchHelper,
                    _containerProvider,
                    _dynamicIntercomRecentsService,
                    _userInfoCacheService,
                    _dispatcherProvider,
                    _shellVisibilityService,
                    _taskFactory,
                    _functionKeyService
                );
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Stops the tone on the current device before the position is reset. Then it closes the
        /// item with false as the from-device flag and hands SetDialPadState a null result.
        /// CloseDialPadCommand runs this too.
        /// </summary>
        public void Close()
        {
            _soundPlayer.StopDtComfortTone(OpenPosition);
            OpenPosition = AudioDeviceTarget.Unknown;
            DialPadItem?.OnClose(false);
            DialPadItem?.SetDialPadState(OpenPosition, null);
        }

        /// <summary>
        /// Returns null when the current item isn't a dial-tone item or its button pad is null.
        /// </summary>
        public string GetSelectedExtension()
        {
            var dialToneDialPadItem = DialPadItem as ICallWellDialToneDialPadItem;
            if (dialToneDialPadItem != null)
            {
                return dialToneDialPadItem.DialPadButtonPad?.GetExtension();
            }

            return null;
        }

        /// <summary>
        /// Affects only a dial-tone item; does nothing for an intercom item or when no item exists.
        /// </summary>
        public void ClearDialPad(AudioDeviceTarget device)
        {
            var dialToneDialPadItem = DialPadItem as ICallWellDialToneDialPadItem;
            if (dialToneDialPadItem != null)
            {
                dialToneDialPadItem.DialPadButtonPad.Clear();
            }
        }

        /// <summary>
        /// Same rule as ClearDialPad: only a dial-tone item is affected.
        /// </summary>
        public void DialPadBackSpace(AudioDeviceTarget device)
        {
            var dialToneDialPadItem = DialPadItem as ICallWellDialToneDialPadItem;
            if (dialToneDialPadItem != null)
            {
                dialToneDialPadItem.DialPadButtonPad.BackSpace();
            }
        }

        /// <summary>
        /// An open intercom item doesn't count; only a dial-tone item with a known position does.
        /// </summary>
        public bool IsDialPadOpen()
        {
            return DialPadItem is ICallWellDialToneDialPadItem
                   && OpenPosition != AudioDeviceTarget.Unknown;
        }

        public ICallWellDialToneDialPadItem GetCallWellDialToneDialPadItem()
        {
            return DialPadItem as ICallWellDialToneDialPadItem;
        }

        /// <summary>
        /// Passes this service so the strategy can act on its state, and returns the strategy's
        /// result unchanged.
        /// </summary>
        public IConnectionResult OnToggleDialPad(
            ToggleDialToneDialPadFrom toggleFrom,
            AudioDeviceTarget device,
            string extension,
            string preferredLineAppearance,
            bool cdtAutoHold
        )
        {
            return _dialPadStrategy.OnToggleDialPad(
                this,
                toggleFrom,
                device,
                extension,
                preferredLineAppearance,
                cdtAutoHold
            );
        }

        /// <summary>
        /// Intercom counterpart of OnToggleDialPad, delegated the same way with this service.
        /// </summary>
        public IConnectionResult OnToggleDynamicGroupIntercomDialPad(
            ToggleIntercomDialPadFrom toggleFrom,
            AudioDeviceTarget device,
            IEnumerable<string> users,
            bool cdtAutoHold
        )
        {
            return _dialPadStrategy.OnToggleDynamicGroupIntercomDialPad(
                this,
                toggleFrom,
                device,
                users,
                cdtAutoHold
            );
        }

        /// <summary>
        /// The button display service receives this service together with the connections and the
        /// result.
        /// </summary>
        public void CalculateCallWellItems(IList<IConnection> connections,
            IDialPadActionResult dialPadActionResult
        )
        {
            _buttonDisplayService.CalculateCallWellItems(
                this,
                connections,
                dialPadActionResult
            );
        }

        public void NotifyCallWellReady(IConnectionUnderlying underlying)
        {
            _buttonDisplayService.UpdateIsReady(underlying);
        }

        public ICallWellItem GetCallWellItemByDevice(AudioDeviceTarget device)
        {
            return _buttonDisplayService.GetCallWellItemByDevice(device);
        }
    }
}
