/*
 * Adapts an intercom call-well item to CloudHub. Sync copies readiness, receive-call mode, label
 * and content string from Underlying.Button into the displayed fields. When the button allows
 * mute, it also copies the mute state. It returns RefreshUi if anything changed. ToCloudHubLed
 * reads the IsMuted value cached by Sync, so the LED reflects the last Sync rather than the
 * button's live state. Key presses go straight to the button: release is queued on the dispatcher,
 * mute and device toggles run on the caller's thread. Volume is read from and written to the
 * button, with MaxVolume 30 and VolumeStep 3.
 */
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.CallWell;
using C9CallTypes.Intercom.Contracts;
using C9Logging.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;

namespace C9CloudHub.Elements.CallWells
{
    public class IntercomCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<IntercomCallWellItem>,
		ICloudHubMuteable,
        ICloudHubCallWellToggle
    {
        public IntercomCloudHubCallWell(
			ILogService logService,
            IntercomCallWellItem callWellItem,
            ICloudHubService cloudHubService,
			ITaskFactory taskFactory)
			: base(
				logService,
				callWellItem,
				cloudHubService,
				taskFactory)
        {
        }

		/// <summary>
		/// Cached copy compared in Sync. It starts at the enum's default value, so Info3 is first
		/// written only once the button's mode differs from that default.
		/// </summary>
		private DrameNix.Common.DialPadState.Models.ReceiveCallMode _receiveCallMode;

		public bool IsMuted { get; private set; }

		public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
			// Starts with no flags. Each changed field ORs in RefreshUi, so a zero result means
			// nothing visible changed.
			CloudHubCallWellSyncResult result = 0;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

			if (_receiveCallMode != Underlying.Button.ReceiveCallState)
			{
				_receiveCallMode = Underlying.Button.ReceiveCallState;
				Info3 = _receiveCallMode.ToButtonString();
				result |= CloudHubCallWellSyncResult.RefreshUi;
			}

			if (Label != Underlying.Button.ButtonLabel)
			{
				Label = Underlying.Button.ButtonLabel;
				result |= CloudHubCallWellSyncResult.RefreshUi;
			}

			if (Info1 != Underlying.Button.ButtonContentString)
			{
				Info1 = Underlying.Button.ButtonContentString;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

			// When mute is not allowed, IsMuted and RightIcon are neither read nor updated here.
			if (Underlying.Button.AllowMute)
			{
				var rightIcon = Underlying.Button.IsMuted
					? Icon.RhVolSettingMute
					: Icon.RhVolSettingUnMute;

				// The icon is compared as well as the flag. Both IsMuted and the button start
				// false, so this is what writes RightIcon on the first Sync.
				if (IsMuted != Underlying.Button.IsMuted || RightIcon != rightIcon)
				{
					IsMuted = Underlying.Button.IsMuted;
					RightIcon = rightIcon;
					result |= CloudHubCallWellSyncResult.RefreshUi;
				}
			}

			return result;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // ICM devices do not have privacy.
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Only the press-down edge acts, so one press-and-release toggles mute once.
            if (!isPressed)
            {
                return;
            }

			Underlying.Button.ToggleMuteCommand.Execute(null);
        }

        protected override int VolumeStep => 3;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // BeginInvoke queues the release on the dispatcher, so the KPI line below is usually
            // logged before the release runs.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                Underlying.Button.Invoke(IntercomInvokeMode.ReleaseCall, InvokeSource.User);
            });
            _logService.Kpi("Release key used on ICM call on CloudHub.");
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // IDialPadItem is an interface, so == compares references: true only for this well's
            // own button.
            return Underlying.Button == item;
        }

        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var state = Underlying.Button.ConnectionState;
            // Priority order: not usable gives Idle, muted gives Mute even while busy,
            // IBusy/Ring/AllBusy gives IBusy, anything else stays Idle.
            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];

            if (mode != DeviceUsableMode.Usable)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];
                return led;
            }

			if (IsMuted)
			{
				led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Mute];
				return led;
			}

			if (state.IsConnectionStateIBusy
				|| state.IsConnectionStateRing
				|| state.IsConnectionStateAllBusy)
			{
				led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IBusy];
				return led;
			}

			return led;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            var active = CloudHubDeviceNavigator.Instance;
            var conf = CloudHubBlankNavigator.Instance;
            var transfer = CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(active, conf, transfer);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Reports -1 when there is no button.
            return Underlying.Button?.GetVolume() ?? -1;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            // Null-conditional call: with no button the value is dropped, but the KPI entry is
            // still logged.
            Underlying.Button?.SetVolume(volume);
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in active state on CloudHub");
        }

        protected override int MaxVolume => 30;

        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
		{
			// The target is passed through unchanged, with no check against the currently selected
			// device.
			Underlying.Button.Invoke(IntercomInvokeMode.ToggleDevice, InvokeSource.User, target);
		}
	}
}
