/*
 * Extends the button view model with a second, focus-mode volume that takes the place of the
 * normal volume while focus mode applies to the button. Both volume setters clamp to 0–30, record
 * the previous value, report the change through VolumeChanged, persist it to settings once the
 * gateway is initialized, and push a channel volume to the gateway. OnFocusChanged is called from
 * outside with the new focus flag and list of active call references. It compares them with the
 * stored state, may reset the focus volume to the configured default, and returns which volume is
 * now in effect.
 */
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using QuabeVia.Components.RequestInvitation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Implements IFocusModeFocusable, so subclasses inherit the focus-mode volume handling.
    /// </summary>
    public abstract class FocusableButtonViewModel : ButtonViewModel, IFocusModeFocusable
    {
        private bool _focusMode;
        private int _focusModeVolume;
        /// <summary>
        /// Starts as an empty list, so the Any and Contains checks in the Volume setter and in
        /// OnFocusChanged can run before the first focus change.
        /// </summary>
        private IList<string> _currentActiveCallRefs = new List<string>();

        protected FocusableButtonViewModel(ILogService logService, 
            IGatewayService gatewayService, 
            IAudioControl audioControl, 
            IButtonBoardService buttonBoardService, 
            IApplicationSettingsCacheService applicationSettingsCacheService, 
            IUserPreferenceCacheService userPreferenceCacheService, 
            IRefreshLoginService refreshLoginService, 
            IAssemblyService assemblyService, 
            IButtonStore buttonStore, 
            IWaveFileExpirationManager waveFileExpirationManager, 
            IAudioDeviceManager audioDeviceManager, 
            IInvitationService invitationService, 
            IDispatcherProvider dispatcherProvider, 
            ITaskFactory taskFactory, 
            IProtobufService protobufService, 
            IEventAggregator eventAggregator, 
            INotificationService notificationService, 
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, 
            ICloudHubService cloudHubService, 
            IPaginationFloatManager paginationFloatManager, 
            IUIClickModeService uiClickModeService) : base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService, userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore, waveFileExpirationManager, audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, eventAggregator, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether in focus mode.
        /// </summary>
        public bool FocusMode
        {
            get => _focusMode; 
            set
            {
                SetProperty(ref _focusMode, value); 
            }
        }

        public IList<string> CurrentActiveCallRefs
        {
            get => _currentActiveCallRefs;
            set
            {
                SetProperty(ref _currentActiveCallRefs, value);
            }
        }

        public int FocusModeVolume
        {
            get => _focusModeVolume;
            set
            {
                // Clamps to 0..30, so 45 becomes 30 and -3 becomes 0; if the clamped value equals
                // the stored one, SetProperty returns false and nothing below runs.
                var appliedSettings = Math.Max(0, Math.Min(30, value));
                int previousVolume = _focusModeVolume;
                if (SetProperty(ref _focusModeVolume, appliedSettings))
                {
                    _previousVolume = previousVolume;
                    // Writes the Volume backing field directly, bypassing the Volume setter and
                    // its gateway condition, so the normal volume ends up equal to the focus
                    // volume.
                    _volume = appliedSettings;

                    VolumeChanged(_previousVolume, _volume);

                    if (GatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }
                    // Raised by hand because _volume changed without going through the Volume
                    // setter.
                    RaisePropertyChanged(nameof(Volume));
                    // Sends the focus volume to the gateway with no condition on the active calls,
                    // unlike the Volume setter.
                    GatewayService.SetChannelVolume(Button.C9RefNum, FocusModeVolume);
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume level of the button.
        /// </summary>
        public override int Volume
        {
            get => _volume;
            set
            {
                var appliedSettings = Math.Max(0, Math.Min(30, value));
                int previousVolume = _volume;
                if (SetProperty(ref _volume, appliedSettings))
                {
                    _previousVolume = previousVolume;

                    VolumeChanged(_previousVolume, _volume);

                    if (GatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }

                    // Pushes to the gateway only when focus mode is off, no calls are active, or
                    // this button's reference is among the active calls; otherwise the value is
                    // stored and persisted but not applied to the channel.
                    if (FocusMode == false || CurrentActiveCallRefs.Any() == false || CurrentActiveCallRefs.Contains(C9RefNum))
                    {
                        GatewayService.SetChannelVolume(Button.C9RefNum, Volume);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override int GetVolume()
        {
            // ShowFocusVolume decides which of the two stored volumes is reported.
            if (this.ShowFocusVolume())
            {
                return FocusModeVolume;
            }
            return Volume;
        }

        /// <inheritdoc/>
        public override void SetVolume(int volume)
        {
            // When the focus volume is shown, both setters run; FocusModeVolume also copies into
            // _volume, so the following Volume assignment finds an equal value and does nothing
            // unless the focus setter itself made no change.
            if (this.ShowFocusVolume())
            {
                FocusModeVolume = volume;
            }

            Volume = volume;
        }

        /// <summary>
        /// Fires when the focus mode changes.
        /// </summary>
        /// <param name="isFocusMode">The focus status indicator.</param>
        /// <param name="currentActiveConnectionIds">Active ConnectionIds in focus mode.</param>
        public FocusModeVolumeOutcome OnFocusChanged(bool isFocusMode, IList<string> currentActiveConnectionIds)
        {
            var prevFocusMode = FocusMode;
            // Read before FocusMode and CurrentActiveCallRefs change, so it reflects the volume in
            // effect under the old state.
            var prevVolume = GetVolume();

            FocusMode = isFocusMode;
            // Captured from the old list before it is replaced two lines below.
            var prevCallIdsEmpty = CurrentActiveCallRefs.Any() == false;
            var prevCallIdIsolated = CurrentActiveCallRefs.Contains(C9RefNum);
            CurrentActiveCallRefs = currentActiveConnectionIds;
            // True when the new list has at least one entry; every branch below that tests it
            // therefore needs active calls.
            var isCallIdsEmpty = CurrentActiveCallRefs.Any();
            var isCallIdIsolated = CurrentActiveCallRefs.Contains(C9RefNum);
            // Read on each call; every reset below uses this value.
            var defaultVolume = ApplicationSettingsCacheService.AudioSettings.DefaultFocusVolume;
            // Branches on the transition: entering, exiting, or staying in focus mode; focus mode
            // staying off falls through to NoChange.
            if (prevFocusMode == false && FocusMode)
            {
                // Entering focus mode.
                if (isCallIdsEmpty)
                {
                    // Writes the field directly, skipping the focus setter's clamping, persistence
                    // and gateway call; only the change notification is raised.
                    _focusModeVolume = defaultVolume;
                    RaisePropertyChanged(nameof(FocusModeVolume));

                    // Tests the passed list, the same instance just stored; if this button is
                    // among the active calls, the method returns NoChange even though the focus
                    // volume was reset.
                    if (currentActiveConnectionIds.Contains(C9RefNum) == false)
                    {
                        VolumeChanged(prevVolume, GetVolume());
                        return FocusModeVolumeOutcome.VolumeChangedToDefaultFocusVolume;
                    }
                }
            }
            else if (prevFocusMode && FocusMode == false)
            {
                // Exiting focus mode.
                _focusModeVolume = defaultVolume;
                // The focus volume is reset on every exit, but the outcome is reported only when
                // calls are active and this button is not among them.
                RaisePropertyChanged(nameof(FocusModeVolume));

                if (isCallIdsEmpty)
                {
                    if (currentActiveConnectionIds.Contains(C9RefNum) == false)
                    {
                        VolumeChanged(prevVolume, GetVolume());
                        return FocusModeVolumeOutcome.VolumeChangedToUiVolume;
                    }
                }
            }
            else if (FocusMode == true)
            {
                // Staying in focus mode.

                if (isCallIdsEmpty)
                {
                    // For example, going from no references to ["A","B"] while this button's
                    // reference is "C" resets to the default and reports DefaultFocusVolume.
                    if (prevCallIdsEmpty == true && isCallIdIsolated == false)
                    {
                        _focusModeVolume = defaultVolume;
                        RaisePropertyChanged(nameof(FocusModeVolume));
                        VolumeChanged(prevVolume, GetVolume());
                        return FocusModeVolumeOutcome.VolumeChangedToDefaultFocusVolume;
                    }
                    else if (prevCallIdIsolated == false && isCallIdIsolated)
                    {
                        // This button has just joined the active calls, so the stored focus volume
                        // is kept.
                        VolumeChanged(prevVolume, GetVolume());
                        return FocusModeVolumeOutcome.VolumeChangedToUiVolume;
                    }
                    else if (prevCallIdIsolated && isCallIdIsolated == false)
                    {
                        // Isolated button has left such that the current view is no longer isolated. Such to reset
                        // To prior to the last time we displayed the isolated action.
                        _focusModeVolume = defaultVolume;
                        // The reset happens here with only a notification, as on entry, not
                        // through the focus setter.
                        RaisePropertyChanged(nameof(FocusModeVolume));
                        VolumeChanged(prevVolume, GetVolume());
                        return FocusModeVolumeOutcome.VolumeChangedToDefaultFocusVolume;
                    }
                }
                else if (prevCallIdsEmpty == false)
                {
                    // Isolated call has ended and current view has latent buttons to display with call length volume.
                    VolumeChanged(prevVolume, GetVolume());
                    // Reached when the new list is empty but the old one had entries.
                    return FocusModeVolumeOutcome.VolumeChangedToUiVolume;
                }
            }

            // Also returned when the list changed without moving this button in or out of the
            // active calls.
            return FocusModeVolumeOutcome.NoChange;
        }
    }
}
