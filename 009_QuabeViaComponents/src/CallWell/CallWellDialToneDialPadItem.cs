/*
 * Drives the dial pad opened on a dial tone, in either tone mode or speed-dial/extension mode. It
 * composes a button pad and a speed dial search panel and exposes which tabs may be shown. OnOpen
 * resets state through OnClose, then configures the button pad, tabs and active calls from a
 * DialToneDialPadActionResult; OnSync applies a later result without that reset.
 * RefreshActiveCalls and Reset keep the active calls list and the Calls tab consistent.
 * SetDialPadState turns the open position and tone mode into a DialPadState, notifies the button
 * board service when that state changes, and reports dial progress to the cloud hub service.
 */
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Pbx;
using DrameNix.Common.Telemetry;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    /// <inheritdoc cref="ICallWellDialPadItem"/>
    public class CallWellDialToneDialPadItem : BindableBase, ICallWellDialToneDialPadItem
    {
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudHubService _cloudHubService;

        private bool _canShowActiveCalls;
        private ObservableCollection<IConnection> _activeCalls;
        private bool _canShowRecent;
        private bool _canShowSpeedDial;
        private bool _isToneMode;

        private DialPadMode _dialPadState;
        private DialPadTab _dialPadTab;

        /// <summary>
        /// Constructs a new instance of <see cref="CallWellDialToneDialPadItem"/>.
        /// </summary>
        /// <param name="logService">The log service</param>
        /// <param name="speedDialExtensionManagerFactory">The extension manager</param>
        /// <param name="callWellDialPadButtonPadStrategyFactory">A strategy to use when handling the dial pad button pad</param>
        /// <param name="contactsRepository">The contacts manager</param>
        /// <param name="traderDialPadService">The trader dial pad service</param>
        /// <param name="searchHelper">The search helper</param>
        /// <param name="buttonBoardService">The button board service</param>
        /// <param name="dispatcherProvider">The dispatcher provider</param>
        /// <param name="shellVisibilityService">The shell visibility service</param>
        /// <param name="cloudHubService">The cloud hub service</param>
        public CallWellDialToneDialPadItem(
            ILogService logService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory,
            IContactsRepository contactsRepository,
            ITraderDialPadService traderDialPadService,
            ISearchHelper searchHelper,
            IButtonBoardService buttonBoardService,
            IDispatcherProvider dispatcherProvider,
            IShellVisibilityService shellVisibilityService,
            ICloudHubService cloudHubService)
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _shellVisibilityService = shellVisibilityService;
            _buttonBoardService = buttonBoardService;
            _cloudHubService = cloudHubService;

            SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            // The button pad starts in tone mode; OnOpen and OnSync set the mode that actually
            // applies for each result.
            DialPadButtonPad = new CallWellDialPadButtonPad(
                logService,
                callWellDialPadButtonPadStrategyFactory,
                speedDialExtensionManagerFactory,
                traderDialPadService,
                DialPadButtonPadMode.ToneMode,
                null);
            // Shares the factory and dial pad service with the button pad. Its results can only be
            // dialled while the service's current dial pad item is one of these objects.
            SpeedDial = new CallWellDialPadSpeedDial(speedDialExtensionManagerFactory, traderDialPadService, contactsRepository,
                searchHelper);

            CompleteConferenceCommand = new DelegateCommand<IConnectionUnderlying>(CompleteConference);

            ActiveCalls = new ObservableCollection<IConnection>();

            TraderDialPadService = traderDialPadService;
        }

        /// <inheritdoc/>
        public ITraderDialPadService TraderDialPadService { get; }

        /// <inheritdoc/>
        public ObservableCollection<IConnection> ActiveCalls
        {
            get => _activeCalls;
            // The list is always replaced with a new collection rather than cleared, so each
            // change raises a notification for the whole list.
            private set => SetProperty(ref _activeCalls, value);
        }

        /// <inheritdoc/>
        public bool IsToneMode
        {
            get => _isToneMode;
            set => SetProperty(ref _isToneMode, value);
        }

        /// <inheritdoc/>
        public bool CanShowDialPad => true;

        /// <inheritdoc/>
        public bool CanShowRecent
        {
            get => false;
            set => SetProperty(ref _canShowRecent, value);
        }

        /// <inheritdoc/>
        public bool CanShowSpeedDial
        {
            get => _canShowSpeedDial;
            set => SetProperty(ref _canShowSpeedDial, value);
        }

        /// <inheritdoc/>
        public bool CanShowActiveCalls
        {
            get => _canShowActiveCalls;
            set => SetProperty(ref _canShowActiveCalls, value);
        }

        /// <inheritdoc/>
        public ICallWellDialPadSpeedDial SpeedDial { get; }

        /// <inheritdoc/>
        public DialPadTab OpenTab
        {
            get => _dialPadTab;
            set => SetProperty(ref _dialPadTab, value);
        }

        /// <inheritdoc/>
        public DialPadMode DialPadState
        {
            get => _dialPadState;
            private set
            {
                // Unlike the other properties, this setter raises no property-changed event. It
                // only forwards a changed value to the button board service, so setting the same
                // state twice notifies once.
                if (value != _dialPadState)
                {
                    _dialPadState = value;
                    _buttonBoardService.OnDialPadStateChanged(value);
                }
            }
        }

        /// <inheritdoc/>
        public ICallWellDialPadButtonPad DialPadButtonPad { get; }

        /// <inheritdoc/>
        public void OnClose(bool fromCloudhub)
        {
            // Clear the active calls
            ActiveCalls = new ObservableCollection<IConnection>();

            // Together with the fresh calls list, clearing the button pad and the speed dial
            // leaves nothing from the previous session. OnOpen relies on this, because it calls
            // this method first.
            DialPadButtonPad.Clear();

            SpeedDial.Clear();
        }

        /// <inheritdoc/>
        public async Task OnOpen(IDialPadActionResult actionResult, IList<IConnection> allConnections)
        {
            // Other result types skip all configuration, go straight to the dispatcher step, and
            // never receive a character.
            if (actionResult is DialToneDialPadActionResult dialPadActionResult)
            {
                // Resets calls, entered text and search before the new result is applied.
                OnClose(false);
                DialPadButtonPad.IsALineAppearanceSelected = true;
                IsToneMode = dialPadActionResult.IsToneMode;

                // Active calls stay hidden unless the non-tone branch below finds calls for the
                // target device.
                CanShowActiveCalls = false;
                if (dialPadActionResult.IsToneMode)
                {
                    // Show the hold tone tabs.
                    CanShowSpeedDial = false;
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.ToneMode;
                    OpenTab = DialPadTab.DialPad;
                    // In tone mode no line appearance is preferred and box-on is not allowed. The
                    // extension, privacy and recording flags are not set on this path.
                    DialPadButtonPad.PreferredLineAppearance = string.Empty;
                    DialPadButtonPad.AllowBoxOn = false;
                }
                else
                {
                    // Activate the S/D tab.
                    CanShowSpeedDial = true;

                    // Clear the active tone mode
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.TraderCdt;
                    OpenTab = DialPadTab.DialPad;
                    // Set the ext/line appearance if applicable.
                    DialPadButtonPad.SetExtension(dialPadActionResult.Extension);
                    DialPadButtonPad.PreferredLineAppearance = dialPadActionResult.PreferredLineAppearance;

                    // Set the privacy and recording on demand flags.
                    DialPadButtonPad.Privacy = dialPadActionResult.Privacy;
                    DialPadButtonPad.RecordingOnDemand = dialPadActionResult.RecordingOnDemand;
                    DialPadButtonPad.DisableChangingExtension = dialPadActionResult.DisableChangingExtension;
                    // Box-on is allowed only if no cloud dial-tone connection on the target device
                    // is on exclusive hold. With no such connections, All returns true and box-on
                    // is allowed. For example, two connections on the device with one on exclusive
                    // hold gives false.
                    DialPadButtonPad.AllowBoxOn = allConnections.
                        OfType<CloudDialToneConnection>().
                        Where(c => c.Device == dialPadActionResult.TargetDevice).
                        All(c => !c.IsExclusiveHold());

                    if (dialPadActionResult.ShowActiveCalls)
                    {
                        // Replaces the calls list with the factory's connections for the target
                        // device.
                        ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(allConnections, dialPadActionResult.TargetDevice);
                        CanShowActiveCalls = ActiveCalls.Any();

                        // If there are active calls, this becomes the initial tab.
                        if (CanShowActiveCalls)
                        {
                            OpenTab = DialPadTab.Calls;
                        }
                    }
                }

                if (dialPadActionResult.IsOpen)
                {
                    // Only logs a KPI event, and only when the pad's dial-tone connection is a CDT
                    // appearance in the IsIRing or IsGRing state; nothing else changes.
                    if (DialPadButtonPad.GetConnectionForDialTone() is ICdtExtensionAppearanceModel cdt && (cdt.State.IsIRing || cdt.State.IsGRing))
                    {
                        _logService.Kpi("Dialpad opened while ringing");
                    }
                }
            }

            // BeginInvoke queues this work on the dispatcher without waiting. It runs for every
            // result type, including those that skipped configuration.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Opening from the DORBEDEX device leaves the trader window as it is and does not
                // take keyboard focus.
                if (!actionResult.FromC9Device)
                {
                    _shellVisibilityService.LaunchTrader();
                }

                // Focus on load is requested only when the open did not come from the device,
                // which is the same case in which the trader was launched.
                DialPadButtonPad.SetFocusOnLoad(!actionResult.FromC9Device);
            }));
            // A non-empty Character on the result is appended to the entered text after the
            // dispatcher work has been queued.
            if (actionResult is DialToneDialPadActionResult da && !string.IsNullOrEmpty(da.Character))
            {
                DialPadButtonPad.AppendCharacter(da.Character);
            }
        }

        /// <inheritdoc/>
        public void OnSync(IDialPadActionResult actionResult)
        {
            // Unlike OnOpen, this does not call OnClose, so entered text, search and active calls
            // are kept.
            if (actionResult is DialToneDialPadActionResult synctone)
            {
                IsToneMode = synctone.IsToneMode;
                if (synctone.IsToneMode)
                {
                    // Switch to tone mode view
                    if (DialPadButtonPad.DialPadMode == DialPadButtonPadMode.TraderCdt)
                    {
                        DialPadButtonPad.DialPadMode = DialPadButtonPadMode.ToneMode;
                        DialPadButtonPad.PreferredLineAppearance = string.Empty;
                    }

                    return;
                }

                // Switch back to normal view
                DialPadButtonPad.DialPadMode = DialPadButtonPadMode.TraderCdt;

                // Leaving tone mode reapplies the same extension, line appearance, privacy and
                // recording settings as OnOpen, but AllowBoxOn and the active calls are not
                // recomputed.
                DialPadButtonPad.DisableChangingExtension = synctone.DisableChangingExtension;
                DialPadButtonPad.SetExtension(synctone.Extension);
                DialPadButtonPad.PreferredLineAppearance = synctone.PreferredLineAppearance;
                DialPadButtonPad.Privacy = synctone.Privacy;
                DialPadButtonPad.RecordingOnDemand = synctone.RecordingOnDemand;

                CanShowSpeedDial = true;
                OpenTab = DialPadTab.DialPad;

                // Because && binds tighter than ||, this reads as: a PBX extension, or a CDT
                // extension whose preferred line appearance differs from the previous one. Tones
                // for any typed text are then sent, but only if the text is non-empty, so a CDT
                // extension whose appearance did not change sends nothing.
                if (DialPadButtonPad.SelectedExtension is PbxExtensionViewModel || DialPadButtonPad.SelectedExtension is CdtExtensionModel && DialPadButtonPad.PreferredLineAppearance != DialPadButtonPad.PreviousPreferredLineAppearance)
                {
                    if (!string.IsNullOrEmpty(DialPadButtonPad.TextBoxString))
                    {
                        DialPadButtonPad.SendToneOnEntry();
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void Reset()
        {
            // Reset the active calls
            ActiveCalls = new ObservableCollection<IConnection>();
            // Hides the calls and moves off the Calls tab if it is open, so the view is not left
            // on a tab that can no longer be shown; other tabs stay as they are.
            CanShowActiveCalls = false;
            if (OpenTab == DialPadTab.Calls)
            {
                OpenTab = DialPadTab.DialPad;
            }

            // Lets the extension be changed again after a result may have locked it.
            DialPadButtonPad.DisableChangingExtension = false;
        }

        /// <inheritdoc/>
        public void RefreshActiveCalls(IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Same lookup as in OnOpen. If the list comes back empty, the Calls tab is hidden and,
            // if it is open, replaced by the dial pad tab.
            ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(connections, device);
            CanShowActiveCalls = ActiveCalls.Any();

            if (!CanShowActiveCalls && OpenTab == DialPadTab.Calls)
            {
                OpenTab = DialPadTab.DialPad;
            }
        }

        /// <inheritdoc/>
        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        /// <inheritdoc/>
        public ICommand CompleteConferenceCommand { get; }

        private void CompleteConference(IConnectionUnderlying underlying)
        {
            // We need to set the big button to show Active Calls here directly, otherwise it won't show up until the cdt is picked up.
            OpenTab = DialPadTab.Calls;
            SpeedDialExtensionManagerFactory.CompleteConference(underlying);
        }

        /// <inheritdoc/>
        public void SetDialPadState(AudioDeviceTarget openPosition, IDialPadActionResult actionResult)
        {
            // A closed position always yields Closed. Otherwise IsToneMode, set by OnOpen or
            // OnSync, picks the state: an open position with IsToneMode false gives
            // SpeedDialOrExtension.
            if (openPosition == AudioDeviceTarget.None)
            {
                DialPadState = DialPadMode.Closed;
            }
            else
            {
                DialPadState = IsToneMode ? DialPadMode.ToneMode : DialPadMode.SpeedDialOrExtension;
            }

            // The cloud hub is refreshed on every call, even when DialPadState did not change.
            RefreshDialPadProgressCallWell(openPosition);
        }

        /// <inheritdoc/>
        public void RefreshDialPadProgressCallWell(AudioDeviceTarget openPosition)
        {
            // Set the state of the dial pad in the SCVA
            if (DialPadState == DialPadMode.SpeedDialOrExtension)
            {
                // Only speed-dial/extension mode sends the typed text. Tone mode sends the open
                // position with empty text, and Closed sends None with empty text whatever
                // position was passed in.
                _cloudHubService.RefreshDialPadProgressCallWell(openPosition, DialPadButtonPad.TextBoxString);
            }
            else if (DialPadState == DialPadMode.ToneMode)
            {
                _cloudHubService.RefreshDialPadProgressCallWell(openPosition, string.Empty);
            }
            else
            {
                _cloudHubService.RefreshDialPadProgressCallWell(AudioDeviceTarget.None, string.Empty);
            }
        }
    }
}
