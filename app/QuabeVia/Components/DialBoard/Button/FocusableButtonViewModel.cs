using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Models;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using Prism.Events;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Abstract base for ButtonViewModel subclasses that support Focus Mode with a dedicated focus-mode
    /// volume (FocusModeVolume) and its own muted/unmuted state (IsFocusModeVolumeMuted).
    /// </summary>
    public abstract class FocusableButtonViewModel : ButtonViewModel, IFocusModeFocusable
    {
        private bool                _focusMode;
        private int                 _focusModeVolume;
        private bool                _isFocusModeVolumeMuted;
        private int                 _previousFocusableVolume;
        private IList<string>       _currentActiveCallRefs = new List<string>();

        /// <summary>
        /// Constructs the FocusableButtonViewModel base by forwarding all parameters to ButtonViewModel,
        /// then initializes the ToggleMuteFocusableButtonVolumeCommand as a DelegateCommand over
        /// ToggleMuteFocusableButtonVolume.
        /// </summary>
        protected FocusableButtonViewModel(ILogService                                                logService,
                                            IGatewayService                                            gatewayService,
                                            IAudioControl                                             audioControl,
                                            IButtonBoardService                                       buttonBoardService,
                                            IApplicationSettingsCacheService                          applicationSettingsCacheService,
                                            IUserPreferenceCacheService                               userPreferenceCacheService,
                                            IRefreshLoginService                                      refreshLoginService,
                                            IAssemblyService                                          assemblyService,
                                            IButtonStore                                             buttonStore,
                                            IWaveFileExpirationManager                                waveFileExpirationManager,
                                            IAudioDeviceManager                                       audioDeviceManager,
                                            IInvitationService                                        invitationService,
                                            IDispatcherProvider                                       dispatcherProvider,
                                            ITaskFactory                                              taskFactory,
                                            IProtobufService                                          protobufService,
                                            IEventAggregator                                          eventAggregator,
                                            INotificationService                                      notificationService,
                                            IButtonBoardPreferenceCacheService                        buttonBoardPreferenceCacheService,
                                            ICloudHubService                                          cloudHubService,
                                            IPaginationFloatManager                                   paginationFloatManager,
                                            IUIClickModeService                                       uiClickModeService)
            : base(logService,
                gatewayService,
                audioControl,
                buttonBoardService,
                applicationSettingsCacheService,
                userPreferenceCacheService,
                refreshLoginService,
                assemblyService,
                buttonStore,
                waveFileExpirationManager,
                audioDeviceManager,
                invitationService,
                dispatcherProvider,
                taskFactory,
                protobufService,
                eventAggregator,
                notificationService,
                buttonBoardPreferenceCacheService,
                cloudHubService,
                paginationFloatManager,
                uiClickModeService)
        {
            // Created once in the constructor because the property has no setter.
            this.ToggleMuteFocusableButtonVolumeCommand = new DelegateCommand(this.ToggleMuteFocusableButtonVolume);
        }

        /// <summary>
        /// True when Focus Mode is currently active.
        /// </summary>
        public bool FocusMode
        {
            get => this._focusMode;
            set => this.SetProperty(ref this._focusMode, value);
        }

        /// <summary>
        /// True when FocusModeVolume is 0. Read-only from outside; private-set only within this class.
        /// Updated in the FocusModeVolume setter.
        /// </summary>
        public bool IsFocusModeVolumeMuted
        {
            get => this._isFocusModeVolumeMuted;
            private set => this.SetProperty(ref this._isFocusModeVolumeMuted, value);
        }

        /// <summary>
        /// The connection IDs of the currently active calls.
        /// Set by OnFocusChanged. Initialized to an empty List&lt;string&gt;.
        /// </summary>

        public IList<string> CurrentActiveCallRefs
        {
            get => this._currentActiveCallRefs;
            set => this.SetProperty(ref this._currentActiveCallRefs, value);
        }

        /// <summary>
        /// Clamps the value to [0, 30]. On change: stores the previous FocusModeVolume in
        /// _previousFocusableVolume, updates the backing _volume field, calls VolumeChanged(_previousVolume, _volume),
        /// calls SetVolumeOnSettings when the gateway is initialized, raises PropertyChanged on the base
        /// Volume property, dispatches GatewayService.SetChannelVolume keyed on this.Button.C9RefNum, and updates
        /// IsFocusModeVolumeMuted to reflect whether the clamped value is zero.
        /// </summary>
        public int FocusModeVolume
        {
            get => this._focusModeVolume;
            set
            {
                // Clamped to the range 0 to 30, so 45 becomes 30 and -3 becomes 0.
                int clampedFocusableVolume  = Math.Max(0, Math.Min(30, value));
                // Captured before SetProperty overwrites the field, so the toggle command can
                // restore it later.
                int previousFocusableVolume = this._focusModeVolume;
                if (this.SetProperty(ref this._focusModeVolume, clampedFocusableVolume))
                {
                    this._previousFocusableVolume = previousFocusableVolume;
                    // Writes the backing field directly rather than the Volume setter. This skips
                    // that setter's FocusMode and active-call gating and its IsButtonMuted update.
                    // _previousVolume is left as it was.
                    this._volume                  = clampedFocusableVolume;
                    this.VolumeChanged(this._previousVolume, this._volume);

                    if (this.GatewayInitialized)
                    {
                        this.SetVolumeOnSettings();
                    }

                    // Raised by hand because _volume was set without going through the Volume
                    // property.
                    this.RaisePropertyChanged(nameof(this.Volume));

                    // Sent on every change, regardless of FocusMode or the active-call set.
                    this.GatewayService.SetChannelVolume(this.Button.C9RefNum, this.FocusModeVolume);
                    this.IsFocusModeVolumeMuted = clampedFocusableVolume == 0;
                }
            }
        }

        /// <summary>
        /// Command that toggles muting of the focus-mode volume. Dispatches to ToggleMuteFocusableButtonVolume.
        /// </summary>
        public ICommand ToggleMuteFocusableButtonVolumeCommand { get; }

        /// <summary>
        /// Overrides ButtonViewModel.Volume to clamp to [0, 30]. On change
        /// (when the clamped value differs from the current volume): stores the previous value, updates
        /// the backing field, calls VolumeChanged, syncs settings, sets IsButtonMuted to whether clamped is 0,
        /// and dispatches GatewayService.SetChannelVolume when FocusMode is false OR the active-call list
        /// is empty OR contains this button's C9RefNum.
        /// </summary>
        public override int Volume
        {
            get => this._volume;
            set
            {
                var clampedVolume  = Math.Max(0, Math.Min(30, value));
                var previousVolume = this._volume;
                if (this.SetProperty(ref this._volume, clampedVolume))
                {
                    this._previousVolume = previousVolume;
                    this.VolumeChanged(this._previousVolume, this._volume);

                    if (this.GatewayInitialized)
                    {
                        this.SetVolumeOnSettings();
                    }

                    // In focus mode, the gateway is told only when there are no active calls or
                    // this call is one of them. Otherwise the stored volume changes but the audio
                    // level does not.
                    if (this.FocusMode == false || this.CurrentActiveCallRefs.Any() == false ||
                        this.CurrentActiveCallRefs.Contains(this.C9RefNum))
                    {
                        this.GatewayService.SetChannelVolume(this.Button.C9RefNum, this.Volume);
                    }

                    this.IsButtonMuted = clampedVolume == 0;
                }
            }
        }

        /// <summary>
        /// Returns FocusModeVolume when ShowFocusVolume is true, otherwise Volume.
        /// </summary>
        public override int GetVolume()
        {
            // ShowFocusVolume decides which of the two volumes the UI is currently showing.
            if (this.ShowFocusVolume(this.ConnectionState))
            {
                return this.FocusModeVolume;
            }

            return this.Volume;
        }

        /// <summary>
        /// When ShowFocusVolume is true, also writes the volume to FocusModeVolume. Volume is always written.
        /// </summary>
        public override void SetVolume(int volume)
        {
            // FocusModeVolume is written first, then Volume. Each setter sends its own gateway
            // update, so the Volume setter's focus-mode gating decides the final level.
            if (this.ShowFocusVolume(this.ConnectionState))
            {
                var volumeBeforeFocus = this._volume;
                this.FocusModeVolume = volume;
                // The FocusModeVolume setter writes _volume directly; restore it so the Volume
                // setter below sees the change and applies its gating and IsButtonMuted update.
                this._volume = volumeBeforeFocus;
            }

            this.Volume = volume;
        }

        private void ToggleMuteFocusableButtonVolume()
        {
            if (this.IsFocusModeVolumeMuted)
            {
                // Restores the remembered level, or 20 when nothing of at least 1 was remembered.
                // For example, muting at 12 and then unmuting restores 12.
                this.FocusModeVolume = this._previousFocusableVolume < 1 ? 20 : this._previousFocusableVolume;
                this._previousFocusableVolume = 0;

                this._logService.Kpi("Quick unmute used on volume slider in context menu");
            }
            else
            {
                // The level is saved before it drops to 0, because the setter then overwrites
                // _previousFocusableVolume with this pre-zero value too.
                this._previousFocusableVolume = this.FocusModeVolume;
                this.FocusModeVolume          = 0;

                this._logService.Kpi("Quick mute used on volume slider in context menu");
            }
        }

        /// <summary>
        /// Applied when the Focus Mode notification arrives. Sets FocusMode, stores the current volume,
        /// sets CurrentActiveCallRefs. Scenarios:
        ///  1. Transition OFF to ON with active calls: FocusModeVolume is set to the default focus volume; when
        ///     this call is not in the active set, VolumeChanged is called and VolumeChangedFocusModeVolumeSet returned.
        ///  2. Transition ON to OFF: FocusModeVolume is set to the default focus volume; if active calls exist and
        ///     this call is not in the active set, VolumeChanged is called and VolumeChangedFocusModeVolumeReset returned.
        ///  3. No transition and FocusMode is ON: recompute based on whether active set has any, whether it
        ///     contains this call, and whether it previously contained this call.
        /// Otherwise no volume change and NoVolumeChange is returned.
        /// </summary>
        public FocusModeVolumeOutcome OnFocusChanged(bool isFocusMode, IList<string> currentActiveConnectionIds)
        {
            var oldFocusMode                = this.FocusMode;
            // Read before FocusMode changes, because GetVolume can return a different value once
            // ShowFocusVolume changes.
            var currentVolume               = this.GetVolume();
            this.FocusMode                  = isFocusMode;

            // The previous active set is captured before being replaced, so scenario 3 can compare
            // old with new.
            var previousActiveCallExistsInRefList = this.CurrentActiveCallRefs.Any();
            var previousActiveCallRefList         = this.CurrentActiveCallRefs.Contains(this.C9RefNum);
            this.CurrentActiveCallRefs            = currentActiveConnectionIds;
            var activeCallExistsInRefList         = this.CurrentActiveCallRefs.Any();
            var currentActiveCallRefList          = this.CurrentActiveCallRefs.Contains(this.C9RefNum);
            // Scenarios 1 to 3 write the field directly, so none of them sends a gateway update or
            // changes IsFocusModeVolumeMuted.
            var focusVolume = this.ApplicationSettingsCacheService.AudioSettings.DefaultFocusVolume;

            // Scenario 1: FocusMode OFF to ON. With at least one active call, sets FocusModeVolume to the
            // default focus volume and signals a volume change when this call is not active.
            if (oldFocusMode == false &&
                this.FocusMode)
            {
                if (activeCallExistsInRefList)
                {
                    this._focusModeVolume = focusVolume;
                    this.RaisePropertyChanged(nameof(this.FocusModeVolume));

                    // If this call is in the active set, control falls through to NoVolumeChange,
                    // but FocusModeVolume has still been reset.
                    if (currentActiveConnectionIds.Contains(this.C9RefNum) == false)
                    {
                        this.VolumeChanged(currentVolume, this.GetVolume());

                        return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeSet;
                    }
                }
                else
                {
                    return FocusModeVolumeOutcome.NoVolumeChange;
                }
            }
            // Scenario 2: FocusMode ON to OFF. Always resets FocusModeVolume to the default focus volume;
            // only signals VolumeChanged when at least one active call exists AND this call is not in the active set.
            else
            {
                if (oldFocusMode && FocusMode == false)
                {
                    this._focusModeVolume = focusVolume;
                    this.RaisePropertyChanged(nameof(this.FocusModeVolume));

                    if (activeCallExistsInRefList)
                    {
                        if (currentActiveConnectionIds.Contains(this.C9RefNum) == false)
                        {
                            this.VolumeChanged(currentVolume, this.GetVolume());

                            return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeReset;
                        }
                    }
                    else
                    {
                        return FocusModeVolumeOutcome.NoVolumeChange;
                    }
                }
                else if (this.FocusMode)
                {
                    // Scenario 3: FocusMode remains ON. Compares the new active set against the previous one:
                    //  - the active set was empty before and this call is not in it: set FocusModeVolume to the
                    //    default focus volume, signal VolumeChangedFocusModeVolumeSet.
                    //  - this call newly entered the active set: VolumeChanged with stored volume, signal
                    //    VolumeChangedFocusModeVolumeReset.
                    //  - this call left the active set: set FocusModeVolume to the default focus volume, call
                    //    VolumeChanged with stored volume, signal VolumeChangedFocusModeVolumeSet.
                    //  - no active calls any more but there were before: VolumeChanged with stored volume, signal
                    //    VolumeChangedFocusModeVolumeReset.
                    // Otherwise: no outcome.

                    if (activeCallExistsInRefList)
                    {
                        if (previousActiveCallExistsInRefList == false &&
                            currentActiveCallRefList          == false)
                        {
                            this._focusModeVolume = focusVolume;
                            this.RaisePropertyChanged(nameof(this.FocusModeVolume));

                            this.VolumeChanged(currentVolume, this.GetVolume());

                            return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeSet;
                        }

                        if (previousActiveCallRefList == false &&
                            currentActiveCallRefList)
                        {
                            this.VolumeChanged(currentVolume, this.GetVolume());

                            return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeReset;
                        }

                        if (previousActiveCallRefList &&
                            currentActiveCallRefList == false)
                        {
                            this._focusModeVolume = focusVolume;
                            this.RaisePropertyChanged(nameof(this.FocusModeVolume));

                            this.VolumeChanged(currentVolume, this.GetVolume());

                            return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeSet;
                        }
                    }
                    else
                    {
                        if (previousActiveCallExistsInRefList)
                        {
                            this.VolumeChanged(currentVolume, this.GetVolume());

                            return FocusModeVolumeOutcome.VolumeChangedFocusModeVolumeReset;
                        }
                    }
                }
            }

            return FocusModeVolumeOutcome.NoVolumeChange;
        }
    }
}
