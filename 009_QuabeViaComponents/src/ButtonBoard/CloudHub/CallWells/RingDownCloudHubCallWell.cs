/*
 * Drives one hub call-well row for a ring-down button, mirroring the button's label, content,
 * recording marker, privacy lock and mute state. Sync compares the button's state and the current
 * hub mode against cached fields and sets repaint flags on any change. The left icon and left key
 * are shared between privacy and recording-on-demand, chosen by the button's services and whether
 * the hub is in record-on-demand mode. Most actions are marshalled through the hub dispatcher and
 * run against the button; the mute toggle runs on the calling thread.
 */
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button;
using System;
using C9Logging.Contracts;
using C9CallTypes.RingDown.Contracts;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
using static QuabeVia.Components.CallWell.RingDownCallWellItem;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class RingDownCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<RingDownCallWellItem>, ICloudHubHoldable, ICloudHubCallWellToggle, ICloudHubMuteable
    {
        private const string REC = "REC";

        /// <summary>
        /// Stored so that SetLeftIcon and GenerateNavigators can reach hub storage and mode without
        /// a service argument.
        /// </summary>
        private readonly ICloudHubService _cloudHubService;

        /// <summary>
        /// Last privacy-lock flag and record-mode flag seen by Sync; a change in either recomputes
        /// the left icon.
        /// </summary>
        private bool _showPrivacyLock;

        private bool _isRecordingOnDemandMode;

        /// <summary>
        /// Tracks whether Info2 currently shows the REC marker.
        /// </summary>
        private bool _showRecText;

        protected override int VolumeStep => 3;

        public bool IsMuted { get; private set; }

        public RingDownCloudHubCallWell(ILogService logService, RingDownCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            // Must be assigned before SetLeftIcon, which reads the current hub mode through this
            // field.
            _cloudHubService = cloudHubService;
            SetLeftIcon();
        }

        #region sync
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var result = CloudHubCallWellSyncResult.Nothing;
            #region state
            var btn = Underlying.Button;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }
            if (Label != btn.ButtonLabel)
            {
                Label = btn.ButtonLabel;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            if (Info1 != btn.ButtonContentString)
            {
                Info1 = btn.ButtonContentString;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            if (_showRecText != btn.RecordingOnDemand)
            {
                string recText = btn.RecordingOnDemand ? REC : string.Empty;
                _showRecText = btn.RecordingOnDemand;
                Info2 = recText;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            // Entering or leaving record-on-demand mode repaints even when the button itself is
            // unchanged, because the left icon depends on the mode.
            var isRecordingMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordOnDemandMode;
            if (_showPrivacyLock != btn.ShowPrivacyLock || _isRecordingOnDemandMode != isRecordingMode)
            {
                _showPrivacyLock = btn.ShowPrivacyLock;
                _isRecordingOnDemandMode = isRecordingMode;
                SetLeftIcon();
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            if (_showRecText != btn.RecordingOnDemand)
            {
                string recText = btn.RecordingOnDemand ? REC : string.Empty;
                _showRecText = btn.RecordingOnDemand;
                Info2 = recText;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            var icon = Underlying.Button.IsMuted ? Icon.MicOff : Icon.MicOn;
            // RightIcon is compared as well as IsMuted, so the first Sync sets the icon even
            // though IsMuted starts false. Here a muted button shows MicOff.
            if (IsMuted != Underlying.Button.IsMuted || RightIcon != icon)
            {
                IsMuted = Underlying.Button.IsMuted;
                RightIcon = icon;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }
            #endregion

            return result;
        }
        #endregion

        private void SetLeftIcon()
        {
            // Recording takes the left slot only when it is enabled for this button and the hub is
            // in record mode; the icon is then hidden. Otherwise: lock shown gives PrivacyOn,
            // privacy available gives PrivacyOff, and anything else gives None.
            if (Underlying.Button.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.Button) && _cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordOnDemandMode)
            {
                LeftIcon = Icon.None;
                return;
            }

            LeftIcon = Underlying.Button.ShowPrivacyLock ? Icon.PrivacyOn :
                       Underlying.Button.PrivacyService.IsPrivacyEnabled ? Icon.PrivacyOff : Icon.None;
        }

        #region navigation
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
                return;
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var privacyEnabled = Underlying.Button.PrivacyService.IsPrivacyEnabled;
                var recEnabled = Underlying.Button.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.Button);
                var isRecordingMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordOnDemandMode;
                // Example: recording enabled, privacy enabled and call mode selected gives false
                // here, so privacy toggles. With privacy disabled, or in record mode, recording
                // toggles instead, and record mode returns to call mode.
                if (recEnabled && (isRecordingMode || !privacyEnabled))
                {
                    Underlying.Button.ToggleRecording(ToggleRecordingFrom.PrivacyWell, true);
                    if (isRecordingMode)
                        cloudHubService.ModeFactory.SwitchMode(CloudHubMode.CallMode);
                    return;
                }
                if (privacyEnabled)
                {
                    Underlying.Button.Privacy = !Underlying.Button.Privacy;
                    _logService.Kpi("Privacy key used on Ringdown call on CloudHub.");
                }
            }));
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
                return;

            // Runs on the caller's thread, unlike the other key handlers, which go through the
            // dispatcher.
            Underlying.Button.ToggleMuteCommand.Execute(null);
        }

        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (Underlying.Button.CanHold)
                {
                    // The HoldRingDown flag is set before the hardware press, so the press is
                    // handled as a hold rather than an ordinary press.
                    Underlying.Button.AudioDeviceManager.HoldRingDown = true;
                    Underlying.Button.HardwarePress(true, HardwareType.Button, false, null, false);
                }
            }));
            
            _logService.Kpi("Hold key used on Ringdown call on CloudHub.");
        }
        #endregion

        #region buttons
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => Underlying.Button.Invoke(RingDownInvokeMode.Release, InvokeSource.Button)));
            _logService.Kpi("Release key used on Ringdown call on CloudHub.");
        }
        #endregion

        #region matching
        public override bool IsMatched(IDialPadItem item)
        {
            // Matching is by reference: only this exact button object matches.
            return item != null && Underlying.Button == item;
        }
        #endregion
        #region navigator
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The middle key offers signalling only when the button's reference number is one of
            // the stored gateway buttons.
            var middle = _cloudHubService.Storage.GatewayButtons.Contains(Underlying.Button.C9RefNum) ? CloudHubSignalNavigator.Instance as ICloudHubPageNavigator : CloudHubBlankNavigator.Instance as ICloudHubPageNavigator;
            return new CloudHubPageNavigators(CloudHubDeviceNavigator.Instance, middle, CloudHubBlankNavigator.Instance);
        }
        #endregion
        #region volume
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            IButtonDialPadItem _dialPad = Underlying.Button;
            // Returns -1 when the well has no button.
            return _dialPad?.GetVolume() ?? -1;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            IButtonDialPadItem _dialPad = Underlying.Button;
            // With no button the volume is not set, but the key press is still logged.
            if (_dialPad != null)
                _dialPad.SetVolume(volume);
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in active state on CloudHub");
        }

        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            Underlying.Button.InvokeCommand.Execute(target);
        }

        /// <summary>
        /// Ring-down volume runs from a ceiling of 30 in steps of 3, unlike the PBX wells' 100 and
        /// 9.
        /// </summary>
        protected override int MaxVolume => 30;
        #endregion
    }
}
