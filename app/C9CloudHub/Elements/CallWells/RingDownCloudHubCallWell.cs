/*
 * Connects a ring-down call well to the CloudHub's call well controls. Sync copies the button's
 * label, content, recording flag, privacy and mute state into the well, and asks for a UI and
 * navigator refresh when any of them changes. Left presses toggle recording-on-demand or privacy,
 * right presses toggle mute, and hold and release act on the button. Hold, release and left
 * presses run through the dispatcher. The LED follows usability, mute and connection state, and
 * volume is passed to the button with a step of 3 up to 30.
 */
using C9CallTypes.RingDown.CallWell;
using C9CallTypes.RingDown.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.Button;

namespace C9CloudHub.Elements.CallWells
{
    public class RingDownCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<RingDownCallWellItem>, ICloudHubHoldable, ICloudHubCallWellToggle, ICloudHubMuteable
    {
        private const string REC = "REC";
        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// The last privacy lock and recording-on-demand mode seen by Sync. A change to either of
        /// them recomputes the left icon.
        /// </summary>
        private bool _showPrivacyLock;
        private bool _isRecordingOnDemandMode;
        /// <summary>
        /// Whether "REC" is currently shown in Info2.
        /// </summary>
        private bool _showRecText;

        protected override int VolumeStep
        {
            get
            {
                return 3;
            }
        }

        public RingDownCloudHubCallWell(ILogService logService, RingDownCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            _cloudHubService = cloudHubService;
            // Sets the left icon from the live state when the well is created, before any Sync has
            // run.
            SetLeftIcon();
        }

        /// <summary>
        /// Each branch assigns the same combined flags, so any change at all gives RefreshUi |
        /// RefreshNavigators. With no change the result stays NoRefresh.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var result = CloudHubCallWellSyncResult.NoRefresh;
            var button = Underlying.Button;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            if (Label != button.ButtonLabel)
            {
                Label = button.ButtonLabel;
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            if (Info1 != button.ButtonContentString)
            {
                Info1 = button.ButtonContentString;
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            if (_showRecText != button.RecordingOnDemand)
            {
                var rec = button.RecordingOnDemand ? REC : string.Empty;
                _showRecText = button.RecordingOnDemand;
                Info2 = rec;
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            // The mode is checked on every Sync because the left icon depends on it even when the
            // button itself is unchanged.
            var isOnDemandMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;

            if (_showPrivacyLock != button.ShowPrivacyLock
                || _isRecordingOnDemandMode != isOnDemandMode)
            {
                _showPrivacyLock = button.ShowPrivacyLock;
                _isRecordingOnDemandMode = isOnDemandMode;
                SetLeftIcon();
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            // The right icon is computed first, so a right icon that differs from the mute state
            // is corrected even when IsMuted itself has not changed.
            var rightIcon = Underlying.Button.IsMuted ? Icon.Microphone_Muted : Icon.Microphone_On;

            if (IsMuted != Underlying.Button.IsMuted
                || RightIcon != rightIcon)
            {
                IsMuted = Underlying.Button.IsMuted;
                RightIcon = rightIcon;
                result = (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            return result;
        }

        /// <summary>
        /// Order of precedence: recording-on-demand enabled for the button while the hub is in that
        /// mode hides the icon; otherwise a privacy lock, then privacy enabled, then no icon.
        /// </summary>
        private void SetLeftIcon()
        {
            if (Underlying.Button.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.Button)
                && _cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand)
            {
                LeftIcon = Icon.None;
            }
            else if (Underlying.Button.ShowPrivacyLock)
            {
                LeftIcon = Icon.Privacy_Locked;
            }
            else if (Underlying.Button.PrivacyService.IsPrivacyEnabled)
            {
                LeftIcon = Icon.Privacy_Enabled;
            }
            else
            {
                LeftIcon = Icon.None;
            }
        }

        /// <summary>
        /// Only presses act; releases are ignored. The checks run inside the dispatcher callback,
        /// so they read the state at the time of execution.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    var isUsingPrivacyKey = Underlying.Button.PrivacyService.IsPrivacyEnabled;
                    var isInRecordingOnDemand = Underlying.Button.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.Button);
                    var isInRecordingOnDemandMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;

                    // With recording-on-demand enabled for the button, the press toggles recording
                    // unless privacy is in use outside that mode. For example, privacy on and mode
                    // Normal falls through to the privacy toggle, while privacy off toggles
                    // recording. When in that mode, the hub then switches back to Normal.
                    if (isInRecordingOnDemand && (isInRecordingOnDemandMode || !isUsingPrivacyKey))
                    {
                        Underlying.Button.ToggleRecording(ToggleRecordingFrom.Cloudhub, true);

                        if (isInRecordingOnDemandMode)
                        {
                            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Normal);
                        }

                        return;
                    }

                    if (isUsingPrivacyKey)
                    {
                        Underlying.Button.Privacy = !Underlying.Button.Privacy;
                        _logService.Kpi("Privacy key used on Ringdown call on CloudHub.");
                    }
                });
            }
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            Underlying.Button.ToggleMuteCommand.Execute(null);
        }

        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                if (Underlying.Button.CanHold)
                {
                    Underlying.Button.AudioDeviceManager.HoldRingDown = true;
                    Underlying.Button.HardwarePress(true, HardwareType.ButtonPressTerminate);
                }
            });

            // The KPI is logged outside the dispatcher callback, so it is recorded even when
            // CanHold turns out to be false.
            _logService.Kpi("Hold key used on Ringdown call on CloudHub.");
        }

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() => { Underlying.Button.Invoke(RingDownInvokeMode.Release, InvokeSource.Hardware); });
            _logService.Kpi("Release key used on Ringdown call on CloudHub.");
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // Matches by reference against the underlying button, and a null item never matches.
            return item != null && Underlying.Button == item;
        }

        /// <summary>
        /// Precedence: Offline when the device is not usable, then Mute using IsMuted as cached by
        /// Sync, then Ring for IBusy, Ring, AllBusy or a previous IHold state, and Idle otherwise.
        /// </summary>
        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var state = Underlying.Button.ConnectionState;

            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];

            if (mode != DeviceUsableMode.Usable)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];

                return led;
            }

            if (IsMuted)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Mute];

                return led;
            }

            if (state.IsConnectionStateIBusy || state.IsConnectionStateRing || state.IsConnectionStateAllBusy
                || Underlying.Button.PreviousState.IsIHold)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ring];

                return led;
            }

            return led;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The middle navigator is the signal navigator only when the button's C9RefNum is one
            // of the storage's gateway buttons.
            var pageNavigator = _cloudHubService.Storage.GatewayButtons.Contains(Underlying.Button.C9RefNum)
                ? CloudHubSignalNavigator.Instance
                : CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(CloudHubDeviceNavigator.Instance, pageNavigator,
                CloudHubBlankNavigator.Instance);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Returns -1 when there is no button.
            return Underlying.Button?.GetVolume() ?? -1;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            Underlying.Button?.SetVolume(volume);
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in active state on CloudHub");
        }

        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            Underlying.Button.InvokeCommand.Execute(target);
        }

        protected override int MaxVolume
        {
            get { return 30; }
        }

        public bool IsMuted { get; private set; }
    }
}
