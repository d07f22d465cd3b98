/*
 * Mirrors an intercom call well item onto a CloudHub call well and sends CloudHub key presses back
 * to the underlying intercom button. Sync copies the item's readiness, receive mode, label,
 * content string and mute state into the well's display fields, and returns StateChanged if any of
 * them differed. A right-side press toggles mute, release and push-to-talk go through the button's
 * Invoke, and volume is read and written on the same button. Release is queued on the CloudHub
 * dispatcher rather than run on the calling thread.
 */
using System;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
	public class IntercomCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<IntercomCallWellItem>, ICloudHubMuteable, ICloudHubCallWellToggle
	{
		/// <summary>
		/// Last receive mode copied in Sync, kept so Info3 is rebuilt only when the button's mode
		/// changes; it starts at the enum's default value.
		/// </summary>
		private ReceiveCallMode _receiveCallMode;

		public IntercomCloudHubCallWell(ILogService logService, IntercomCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, cloudHubService, taskFactory)
		{
		}

		public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
		{
			var syncResult = CloudHubCallWellSyncResult.None;

			if (IsReady != Underlying.IsReady)
			{
				IsReady = Underlying.IsReady;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}
			
			if (_receiveCallMode != Underlying.Button.ReceiveCallState)
			{
				_receiveCallMode = Underlying.Button.ReceiveCallState;
				Info3 = _receiveCallMode.ToButtonString();
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}
			
			if (Label != Underlying.Button.ButtonLabel)
			{
				Label = Underlying.Button.ButtonLabel;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			if (Info1 != Underlying.Button.ButtonContentString)
			{
				Info1 = Underlying.Button.ButtonContentString;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}
			
			// When the button does not allow mute, this block is skipped and IsMuted and RightIcon
			// keep their last values.
			if (Underlying.Button.AllowMute)
			{
				// The icon shows the action the next press will take: a muted button gets the
				// unmute icon, an unmuted one gets the mute icon.
				var icon = Underlying.Button.IsMuted ? CloudHubSettings.Icon.PbxRightUnmute : CloudHubSettings.Icon.PbxRightMute;
				// Checking the icon as well as the flag corrects a mismatched icon even when
				// IsMuted already agrees, for example on a first sync where both are false.
				if (IsMuted != Underlying.Button.IsMuted || RightIcon != icon)
				{
					IsMuted = Underlying.Button.IsMuted;
					RightIcon = icon;
					syncResult |= CloudHubCallWellSyncResult.StateChanged;
				}
			}

			return syncResult;
		}

		public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			// left button doesn't matter
		}

		public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			// Only the press-down event acts, so one physical press toggles mute once and its
			// release is ignored.
			if (!isPressed)
			{
				return;
			}
			
			// right button will become mute or unmute depends on device mute state
			Underlying.Button.ToggleMuteCommand.Execute(null);
		}

		protected override int VolumeStep => 3;

		public override void ReleaseButtonPress(ICloudHubService cloudHubService)
		{
			// BeginInvoke only queues the work and returns, so the KPI entry below is written
			// before the release actually runs.
			cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				Underlying.Button.Invoke(IntercomInvokeMode.Release, InvokeSource.MenuView);
			}));
			_logService.Kpi("Release key used on ICM call on CloudHub.");
		}

		public override bool IsMatched(IDialPadItem item)
		{
			return Underlying.Button == item;
		}

		public override ICloudHubPageNavigators GenerateNavigators()
		{
			return new CloudHubPageNavigators(CloudHubDeviceNavigator.Instance, CloudHubBlankNavigator.Instance, CloudHubBlankNavigator.Instance);
		}

		protected override int GetVolume(ICloudHubService cloudHubService)
		{
			// Returns -1 when the button is null; SetVolume does nothing in that case.
			return Underlying.Button?.GetVolume() ?? -1;
		}

		protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
		{
			Underlying.Button?.SetVolume(volume);
			_logService.Kpi($"Volume {(increasing ? "Up" : "Down")} key pressed in active state on CloudHub");
		}

		protected override int MaxVolume => 30;
		public bool IsMuted { get; private set; }
		/// <summary>
		/// Unlike the PBX well, this does not compare the target with the current device; it always
		/// sends a push-to-talk invoke carrying the target.
		/// </summary>
		public void ToggleDevice(ICloudHubService cloudHubService, MineTra.Contracts.AudioDeviceTarget target)
		{
			Underlying.Button.Invoke(IntercomInvokeMode.Ptt, InvokeSource.MenuView, target);
		}
	}
}
