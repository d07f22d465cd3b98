/*
 * View model for the call well dial pad in its dial-tone and new-call modes. It owns a button pad
 * and a speed-dial search panel, both created in the constructor from the same injected services.
 * OnOpen first resets everything through OnClose and then applies the action result: tone mode
 * hides speed dial and clears the preferred line appearance, while new-call mode applies the
 * extension, privacy and recording settings and may show the target device's active calls. OnSync
 * applies a later result without resetting. SetDialPadState turns the open position and tone flag
 * into a DialPadMode and reports progress to the cloud hub.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx;
using C9CloudHub.Contracts.Services;
using C9ButtonBoard.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Wpf.Services;
using IOutlookService = DrameNix.Common.Wpf.Services.IOutlookService;
using DrameNix.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using C9CallTypes.CloudDialTone;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialToneDialPadItem : BindableBase, ICallWellDialToneDialPadItem
    {
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudHubService _cloudHubService;
        public ITraderDialPadService TraderDialPadService { get; }

        private bool _canShowActiveCalls;
        private ObservableCollection<IConnection> _activeCalls;

        public CallWellDialToneDialPadItem(ILogService logService, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, IOutlookService outlookService, 
                                           ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory, IContactsRepository contactsRepository,
            ITraderDialPadService traderDialPadService, ISearchHelper searchHelper, IButtonBoardService buttonBoardService, IDispatcherProvider dispatcherProvider,
            IShellVisibilityService shellVisibilityService, ICloudHubService cloudHubService)
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _shellVisibilityService = shellVisibilityService;
            _buttonBoardService = buttonBoardService;
            _cloudHubService = cloudHubService;
            SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            // The button pad always starts in DialTone mode. OnOpen and OnSync switch it to
            // NewCall when an action result is not in tone mode.
            DialPadButtonPad = new CallWellDialPadButtonPad(logService, callWellDialPadButtonPadStrategyFactory, speedDialExtensionManagerFactory, traderDialPadService, DialPadButtonPadMode.DialTone);
            // The speed-dial panel gets the same factory, Outlook service and dial pad service as
            // this item. When a search result is invoked, it looks this item up again through the
            // dial pad service.
            SpeedDial = new CallWellDialPadSpeedDial(speedDialExtensionManagerFactory, outlookService, traderDialPadService, contactsRepository, searchHelper, _logService);

            CompleteConferenceCommand = new DelegateCommand<IConnectionUnderlying>(CompleteConference);

            ActiveCalls = new ObservableCollection<IConnection>();
            TraderDialPadService = traderDialPadService;
        }

        public ObservableCollection<IConnection> ActiveCalls
        {
            get => _activeCalls;
            private set => SetProperty(ref _activeCalls, value);
        }

        private bool _isToneMode;
        public bool IsToneMode
        {
            get => _isToneMode;
            set => SetProperty(ref _isToneMode, value);
        }
        /// <summary>
        /// The dial pad tab is always available, whatever the mode.
        /// </summary>
        public bool CanShowDialPad => true;

        private bool _canShowRecent;
        public bool CanShowRecent
        {
            // The getter always returns false, whatever value was stored through the setter.
            get => false;
            set => SetProperty(ref _canShowRecent, value);
        }

        private bool _canShowSpeedDial;
        public bool CanShowSpeedDial
        {
            get => _canShowSpeedDial;
            set => SetProperty(ref _canShowSpeedDial, value);
        }

        public bool CanShowActiveCalls
        {
            get => _canShowActiveCalls;
            set => SetProperty(ref _canShowActiveCalls, value);
        }

        public ICallWellDialPadSpeedDial SpeedDial { get; }

        DialPadTab _dialPadTab;
        public DialPadTab OpenTab
        {
            get => _dialPadTab;
            set => SetProperty(ref _dialPadTab, value);
        }

        private DialPadMode _dialPadState;
        public DialPadMode DialPadState
        {
            get => _dialPadState; 
            // The button board is told only when the mode actually changes. Setting the same value
            // twice sends one notification.
            private set
            {
                if (value != _dialPadState)
                {
                    _dialPadState = value;
                    _buttonBoardService.OnDialPadStateChanged(value);
                }
            }
        }

        /// <summary>
        /// Resets the per-session state: active calls, the button pad and the search panel. The
        /// fromCloudhub flag does not affect what is cleared.
        /// </summary>
        public void OnClose(bool fromCloudhub)
        {
            ActiveCalls = new ObservableCollection<IConnection>();

            DialPadButtonPad.Clear();
            SpeedDial.Clear();
        }

        public async Task OnOpen(IDialPadActionResult actionResult, System.Collections.Generic.IList<IConnection> allConnections)
        {
            if (actionResult is DialToneDialPadActionResult dialPadActionResult)
            {
                // Every open starts from the cleared state, so nothing from a previous session
                // leaks into this one.
                OnClose(false);

                // This is evaluated before SetExtension runs below, so it reflects whichever
                // extension is selected on the button pad at this moment.
                DialPadButtonPad.IsALineAppearanceSelected = DialPadButtonPad.SelectedExtension != null;

                IsToneMode = dialPadActionResult.IsToneMode;

                // Active calls start hidden and are shown again below only in new-call mode with
                // ShowActiveCalls set and at least one connection.
                CanShowActiveCalls = false;
                if (dialPadActionResult.IsToneMode)
                {
                    CanShowSpeedDial = false;
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.DialTone;
                    OpenTab = DialPadTab.DialPad;
                    DialPadButtonPad.PreferredLineAppearance = string.Empty;
                    DialPadButtonPad.AllowBoxOn = false;
                }
                else
                {
                    CanShowSpeedDial = true;
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.NewCall;
                    OpenTab = DialPadTab.DialPad;
                    DialPadButtonPad.SetExtension(dialPadActionResult.Extension);
                    DialPadButtonPad.PreferredLineAppearance = dialPadActionResult.PreferredLineAppearance;
                    DialPadButtonPad.Privacy = dialPadActionResult.Privacy;
                    DialPadButtonPad.RecordingOnDemand = dialPadActionResult.RecordingOnDemand;
                    DialPadButtonPad.DisableChangingExtension = dialPadActionResult.DisableChangingExtension;

                    // Box-on is allowed only if no cloud dial-tone connection on the target device
                    // is on exclusive hold. All returns true for an empty sequence, so a device
                    // with no such connections allows it.
                    DialPadButtonPad.AllowBoxOn = allConnections
                                                      .OfType<CloudDialToneConnection>()
                                                      .Where(c => c.Device == dialPadActionResult.TargetDevice)
                                                      .All(c => !c.IsExclusiveHold()); 

                    if (dialPadActionResult.ShowActiveCalls)
                    {
                        ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(allConnections, dialPadActionResult.TargetDevice);
                        CanShowActiveCalls = ActiveCalls.Any();

                        if (CanShowActiveCalls)
                        {
                            // When there are active calls, this tab replaces the DialPad tab that
                            // was selected a few lines earlier.
                            OpenTab = DialPadTab.ActiveCalls;
                        }                        
                    }
                }

                if (dialPadActionResult.IsOpen)
                {
                    // The ringing KPI is written only when the dial pad is reported open and the
                    // button pad's dial-tone connection is a cloud dial-tone extension appearance
                    // in an IRing or GRing state.
                    if (DialPadButtonPad.GetConnectionForDialTone() is ICdtExtensionAppearanceModel appearance)
                    {
                        if (appearance.State.IsIRing || appearance.State.IsGRing)
                        {
                            _logService.Kpi("Dialpad opened while ringing");
                        }
                    }
                }
            }

            // This runs for every action result, not only dial-tone ones. BeginInvoke queues the
            // work on the dispatcher, so if OnOpen is running on that thread, the launch and focus
            // happen after this method returns and after the character insert below.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The main window is launched only when the request did not come from a C9 device.
                if (!actionResult.FromC9Device)
                    _shellVisibilityService.LaunchTrader();

                DialPadButtonPad.SetFocusOnLoad(!actionResult.FromC9Device);
            }));
            
            // A character carried by the result is inserted at the caret, for example the key that
            // opened the pad.
            if (actionResult is DialToneDialPadActionResult actionResultCharResult && !string.IsNullOrEmpty(actionResultCharResult.Character))
            {
                DialPadButtonPad.InsertAtCaret(actionResultCharResult.Character);
            }
        }

        /// <summary>
        /// In tone mode the pad is switched back to DialTone only if it is currently in NewCall. In
        /// new-call mode all settings are applied again each time, but active calls and the search
        /// panel are left alone.
        /// </summary>
        public void OnSync(IDialPadActionResult actionResult)
        {
            if (actionResult is DialToneDialPadActionResult dialPadActionResult)
            {
                IsToneMode = dialPadActionResult.IsToneMode;

                if (dialPadActionResult.IsToneMode)
                {
                    if (DialPadButtonPad.DialPadMode == DialPadButtonPadMode.NewCall)
                    {
                        DialPadButtonPad.DialPadMode = DialPadButtonPadMode.DialTone;
                        DialPadButtonPad.PreferredLineAppearance = string.Empty;
                        CanShowSpeedDial = false;
                        OpenTab = DialPadTab.DialPad;
                    }
                }
                else
                {
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.NewCall;
                    DialPadButtonPad.DisableChangingExtension = dialPadActionResult.DisableChangingExtension;
                    DialPadButtonPad.SetExtension(dialPadActionResult.Extension);
                    DialPadButtonPad.PreferredLineAppearance = dialPadActionResult.PreferredLineAppearance;
                    DialPadButtonPad.Privacy = dialPadActionResult.Privacy;
                    DialPadButtonPad.RecordingOnDemand = dialPadActionResult.RecordingOnDemand;
                    CanShowSpeedDial = true;
                    OpenTab = DialPadTab.DialPad;

                    // With a PBX extension, any text already typed is sent as tones whenever a
                    // new-call sync arrives.
                    if (DialPadButtonPad.SelectedExtension is PbxExtensionViewModel)
                    {
                        if (!string.IsNullOrEmpty(DialPadButtonPad.TextBoxString))
                        {
                            DialPadButtonPad.SendToneOnEntry();
                        }
                    }
                    else if (DialPadButtonPad.SelectedExtension is CdtExtensionModel && DialPadButtonPad.PreferredLineAppearance != DialPadButtonPad.PreviousPreferredLineAppearance)
                    {
                        if (!string.IsNullOrEmpty(DialPadButtonPad.TextBoxString))
                        {
                            DialPadButtonPad.SendToneOnEntry();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the active calls and moves off their tab if it was open, so the view never shows
        /// an empty active-calls tab. It also allows the extension to be changed again.
        /// </summary>
        public void Reset()
        {
            ActiveCalls = new ObservableCollection<IConnection>();
            CanShowActiveCalls = false;

            if (OpenTab == DialPadTab.ActiveCalls)
            {
                OpenTab = DialPadTab.DialPad;
            }
            DialPadButtonPad.DisableChangingExtension = false;
        }

        /// <summary>
        /// The calls are rebuilt from the full connection list for the given device. The DialPad
        /// tab is shown again only if the active-calls tab was open and no calls remain.
        /// </summary>
        public void RefreshActiveCalls(System.Collections.Generic.IList<IConnection> connections, AudioDeviceTarget device)
        {
            ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(connections, device);
            CanShowActiveCalls = ActiveCalls.Any();

            if (!CanShowActiveCalls && OpenTab == DialPadTab.ActiveCalls)
            {
                OpenTab = DialPadTab.DialPad;
            }
        }

        public ICallWellDialPadButtonPad DialPadButtonPad { get; }
        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }
        public ICommand CompleteConferenceCommand { get; }

        /// <summary>
        /// The tab is switched to ActiveCalls before the factory completes the conference.
        /// </summary>
        private void CompleteConference(IConnectionUnderlying underlying)
        {
            OpenTab = DialPadTab.ActiveCalls;
            SpeedDialExtensionManagerFactory.CompleteConference(underlying);
        }

        /// <summary>
        /// A None position always means Closed. Otherwise the current IsToneMode, set by OnOpen or
        /// OnSync, decides between DialTone and NewCall. Progress is then reported for the position
        /// that was passed in.
        /// </summary>
        public void SetDialPadState(AudioDeviceTarget openPosition, IDialPadActionResult actionResult)
        {
            if (openPosition == AudioDeviceTarget.None)
                DialPadState = DialPadMode.Closed;
            else
                DialPadState = IsToneMode ? DialPadMode.DialTone : DialPadMode.NewCall;

            RefreshDialPadProgressCallWell(openPosition);
        }

        /// <summary>
        /// In new-call mode the typed text is reported. In dial-tone mode the position is reported
        /// with empty text. In any other mode, such as Closed, None is reported with empty text
        /// whatever position was passed.
        /// </summary>
        public void RefreshDialPadProgressCallWell(AudioDeviceTarget openPosition)
        {
            if (DialPadState == DialPadMode.NewCall)
                _cloudHubService.RefreshDialPadProgressCallWell(openPosition, DialPadButtonPad.TextBoxString);
            else if (DialPadState == DialPadMode.DialTone)
                _cloudHubService.RefreshDialPadProgressCallWell(openPosition, string.Empty);
            else
                _cloudHubService.RefreshDialPadProgressCallWell(AudioDeviceTarget.None, string.Empty);
        }
    }
}
