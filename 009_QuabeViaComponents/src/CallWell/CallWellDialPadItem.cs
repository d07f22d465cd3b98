/*
 * Holds the state of a call-well dial pad: a button pad, a speed-dial panel, a list of active
 * calls and which tab is open. OnOpen first clears everything through OnClose, then sets up one of
 * two modes. Tone mode has no speed dial, extension or line appearance. General mode sets the
 * extension, line appearance and privacy, and can add an active-call list. OnSync reapplies the
 * mode while the pad stays open without clearing it, while Reset and RefreshActiveCalls change
 * only the active-call list. Every setter goes through SetProperty so bound views are notified.
 */
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.Pbx;
using NLog;
using DrameNix.Common.DialPadState;


namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadItem : BindableBase, ICallWellDialPadItem
    {
        private DialPadTab _dialPadTab;
        private bool _canShowActiveCalls;
        private ObservableCollection<IConnection> _activeCalls;
        private bool _canShowRecent;
        private bool _canShowSpeedDial;
        private bool _isToneMode;

        /// <summary>
        /// The button pad starts in tone mode until OnOpen or OnSync sets the mode the caller asks
        /// for.
        /// </summary>
        public CallWellDialPadItem(ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory, IContactsRepository contactsRepository, ITraderDialPadService traderDialPadService, ISearchHelper searchHelper )
        {
            SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            DialPadButtonPad = new CallWellDialPadButtonPad(callWellDialPadButtonPadStrategyFactory, speedDialExtensionManagerFactory, traderDialPadService, DialPadButtonPadMode.ToneMode);
            SpeedDial = new CallWellDialPadSpeedDial(speedDialExtensionManagerFactory, traderDialPadService, contactsRepository, searchHelper);
            CompleteConferenceCommand = new DelegateCommand<IConnectionUnderlying>(CompleteConference);
            ActiveCalls = new ObservableCollection<IConnection>();
            this.TraderDialPadService = traderDialPadService;
        }

        public ITraderDialPadService TraderDialPadService { get; }

        public ObservableCollection<IConnection> ActiveCalls
        {
            get => _activeCalls;
            // Callers replace the whole collection instead of editing it, and each new instance
            // raises a change notification through SetProperty.
            private set => SetProperty(ref _activeCalls, value);
        }

        public bool IsToneMode
        {
            get => _isToneMode;
            set => SetProperty(ref _isToneMode, value);
        }

        public bool CanShowDialPad => true;

        public bool CanShowRecent
        {
            // Reads always return false, and the setter only updates the backing field and raises
            // its notification.
            get => false;
            set => SetProperty(ref _canShowRecent, value);
        }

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

        public DialPadTab OpenTab
        {
            get => _dialPadTab;
            set => SetProperty(ref _dialPadTab, value);
        }

        public ICallWellDialPadButtonPad DialPadButtonPad { get; }

        /// <summary>
        /// Swaps in an empty call list and clears the button pad and the speed dial. OnOpen calls
        /// it first so nothing carries over from an earlier opening.
        /// </summary>
        public void OnClose()
        {
            ActiveCalls = new ObservableCollection<IConnection>();
            DialPadButtonPad.Clear();
            SpeedDial.Clear();
        }

        public void OnOpen(bool isToneMode, string @extension, bool showActiveCalls, AudioDeviceTarget target, bool disableChangingExtension, IList<IConnection> allConnections, string preferredLineAppearance, bool? privacy)
        {
            OnClose();
            IsToneMode = isToneMode;
            // Active calls stay hidden unless the general-mode branch below finds some.
            CanShowActiveCalls = false;

            if (isToneMode)
            {
                CanShowSpeedDial = false;
                DialPadButtonPad.DialPadMode = DialPadButtonPadMode.ToneMode;
                OpenTab = DialPadTab.DialPad;
                // Tone mode leaves the line appearance empty and does not touch the extension,
                // privacy or disable flag.
                DialPadButtonPad.PreferredLineAppearance = string.Empty;
            }
            else
            {
                CanShowSpeedDial = true;
                DialPadButtonPad.DialPadMode = DialPadButtonPadMode.GeneralMode;
                OpenTab = DialPadTab.DialPad;

                DialPadButtonPad.SetExtension(extension);
                DialPadButtonPad.PreferredLineAppearance = preferredLineAppearance;
                DialPadButtonPad.Privacy = privacy;
                DialPadButtonPad.DisableChangingExtension = disableChangingExtension;

                if (showActiveCalls)
                {
                    // The factory builds the list from allConnections and the target device. When
                    // it holds at least one call, the view opens on ActiveCalls instead of
                    // DialPad. For example, two returned connections give CanShowActiveCalls true
                    // and OpenTab ActiveCalls.
                    ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(allConnections, target);
                    CanShowActiveCalls = ActiveCalls.Any();
                    if (CanShowActiveCalls)
                    {
                        OpenTab = DialPadTab.ActiveCalls;
                    }
                }
            }
        }

        public void OnSync(bool isToneMode, string @extension, bool disableChangingExtension, string preferredLineAppearance, bool? privacy)
        {
            IsToneMode = isToneMode;

            if (isToneMode)
            {
                // The pad is reconfigured only on a switch from general to tone mode. If it is
                // already in tone mode, only IsToneMode is assigned, so the open tab and
                // speed-dial visibility stay as they are.
                if (DialPadButtonPad.DialPadMode == DialPadButtonPadMode.GeneralMode)
                {
                    DialPadButtonPad.DialPadMode = DialPadButtonPadMode.ToneMode;
                    DialPadButtonPad.PreferredLineAppearance = string.Empty;
                    CanShowSpeedDial = false;
                    OpenTab = DialPadTab.DialPad;
                }
            }
            else
            {
                // General mode is reapplied on every sync, even if nothing changed. OpenTab goes
                // back to DialPad, which leaves the ActiveCalls tab if it was showing, but the
                // active-call list itself is not changed.
                DialPadButtonPad.DialPadMode = DialPadButtonPadMode.GeneralMode;
                DialPadButtonPad.DisableChangingExtension = disableChangingExtension;
                DialPadButtonPad.SetExtension(extension);
                DialPadButtonPad.PreferredLineAppearance = preferredLineAppearance;
                DialPadButtonPad.Privacy = privacy;

                CanShowSpeedDial = true;
                OpenTab = DialPadTab.DialPad;
            }
        }

        /// <summary>
        /// Drops the active calls and, if their tab was showing, falls back to DialPad so the view
        /// is not left on a hidden tab. It also allows the extension to be changed again.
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

        public void RefreshActiveCalls(IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Rebuilds the list for the given device. If it becomes empty while the ActiveCalls
            // tab is open, the view moves to DialPad. A non-empty result does not switch tabs on
            // its own.
            ActiveCalls = SpeedDialExtensionManagerFactory.GetDialPadConnections(connections, device);
            CanShowActiveCalls = ActiveCalls.Any();
            if (!CanShowActiveCalls && OpenTab == DialPadTab.ActiveCalls)
            {
                OpenTab = DialPadTab.DialPad;
            }
        }

        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        public ICommand CompleteConferenceCommand { get; }
        /// <summary>
        /// Switches to the ActiveCalls tab before asking the factory to complete the conference for
        /// the chosen connection.
        /// </summary>
        private void CompleteConference(IConnectionUnderlying underlying)
        {
            OpenTab = DialPadTab.ActiveCalls;
            SpeedDialExtensionManagerFactory.CompleteConference(underlying);
        }
    }
}
