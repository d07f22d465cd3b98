/*
 * Binds a PBX call item to a CloudHub call well and maps CloudHub keys onto the item's PBX
 * manager. Sync copies readiness, then reads the displayed call's state, contact name, privacy,
 * mute, dialed number and extension into the display fields. It flags StateChanged for visible
 * changes and DetailChanged for call-state or hold-capability changes. GenerateNavigators builds
 * the device, conference and transfer pages from those cached capabilities, so it reflects the
 * last Sync. Privacy, mute, hold, release and device keys call the PBX manager, mostly through a
 * UI-thread queue, and volume is held on the displayed call with a range of 0 to 100.
 */
using System;
using MineTra.Contracts;
using DalbeDex.Common;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
	public class PbxCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<PbxCallWellItem>, ICloudHubPrivacyAware, ICloudHubPbxCallWell
	{
		public bool IsPrivate { get; private set; }
		public bool IsMuted { get; private set; }
		
		/// <summary>
		/// Last call state seen by Sync; a change reports DetailChanged rather than StateChanged.
		/// </summary>
		private CallUiStates _lastState;
		
		/// <summary>
		/// The conference and transfer hold capabilities are cached here by Sync and later read by
		/// GenerateNavigators.
		/// </summary>
		private bool _canConfHold;
		private bool _canTransferHold;

		public PbxCloudHubCallWell(ILogService logService, PbxCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, cloudHubService, taskFactory)
		{
			// IsMuted is still false at this point, so a new well starts with the mute icon.
			RightIcon = IsMuted ? CloudHubSettings.Icon.PbxRightUnmute : CloudHubSettings.Icon.PbxRightMute;
		}

		public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
		{
			var syncResult = CloudHubCallWellSyncResult.None;
			
			if (IsReady != Underlying.IsReady)
			{
				IsReady = Underlying.IsReady;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			// When the displayed call is missing or is not an ICallModel, Sync returns early, so
			// only a readiness change is reported and every other field keeps its previous value.
			if (!(Underlying.DisplayedCall?.Underlying is ICallModel callModel))
			{
				return syncResult;
			}

			if (callModel.CallState != _lastState)
			{
				_lastState = callModel.CallState;
				syncResult |= CloudHubCallWellSyncResult.DetailChanged;
			}
			
			if (Label != callModel.ContactName)
			{
				Label = callModel.ContactName;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			var isPrivate = Underlying.DisplayedCall.GetPbxCallWellPrivacy(cloudHubService.Storage.IsCisco);
			// Privacy is shown only when storage allows toggling it. The icon is refreshed from
			// the stored flag on every sync and updated again if the computed privacy differs.
			if (cloudHubService.Storage.CanToggleC2CPrivacy)
			{
				LeftIcon = IsPrivate ? CloudHubSettings.Icon.PbxLeftPrivacyEnable : CloudHubSettings.Icon.PbxLeftPrivacyDisable;
				if (IsPrivate != isPrivate)
				{
					IsPrivate = isPrivate;
					LeftIcon = IsPrivate ? CloudHubSettings.Icon.PbxLeftPrivacyEnable : CloudHubSettings.Icon.PbxLeftPrivacyDisable;
					syncResult |= CloudHubCallWellSyncResult.StateChanged;
				}
			}

			if (IsMuted != callModel.IsMuted)
			{
				IsMuted = callModel.IsMuted;
				RightIcon = IsMuted ? CloudHubSettings.Icon.PbxRightUnmute : CloudHubSettings.Icon.PbxRightMute;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			// Both hold checks use the same conference and transfer first legs from storage; a leg
			// that is not an ICallModel is passed as null.
			var canConfHold = callModel.CanConferenceHold(cloudHubService.Storage.ConferenceLeg1 as ICallModel, cloudHubService.Storage.TransferLeg1 as ICallModel);
			if (_canConfHold != canConfHold)
			{
				_canConfHold = canConfHold;
				syncResult |= CloudHubCallWellSyncResult.DetailChanged;
			}
			
			var canTransferHold = callModel.CanTransferHold(cloudHubService.Storage.ConferenceLeg1 as ICallModel, cloudHubService.Storage.TransferLeg1 as ICallModel);
			if (_canTransferHold != canTransferHold)
			{
				_canTransferHold = canTransferHold;
				syncResult |= CloudHubCallWellSyncResult.DetailChanged;
			}

			var dialed = callModel.ConnectedNumber.CallWellDisplayNumber(callModel.DialedNumber, callModel.IsConference);
			if (Info1 != dialed)
			{
				Info1 = dialed;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			// Info3 is blank while the well is not ready; otherwise it is the extension followed
			// by the converted call instance id.
			var info3 = IsReady ? callModel.Extension + callModel.ExtendedSipInstances.InstanceConverter(callModel.CallInstanceId, callModel.NonCiscoDisplayInstanceId) : string.Empty;
			if (Info3 != info3)
			{
				Info3 = info3;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			return syncResult;
		}

		public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			// Privacy presses are ignored on key release and whenever storage is not Cisco, even
			// if the privacy icon is shown.
			if (!isPressed || !cloudHubService.Storage.IsCisco)
			{
				return;
			}
			
			// toggle privacy for call well
			cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				Underlying.PbxManager.TogglePrivacy();
			}));
			_logService.Kpi("Privacy key used on Pbx call on CloudHub.");
		}

		public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			if (!isPressed)
			{
				return;
			}
			
			// CanMute is checked inside the UI-thread callback, so it sees the call's state when
			// the toggle actually runs.
			Underlying.PbxManager.RunOnUiThreadAsync(() =>
			{
				if (Underlying.DisplayedCall.CanMute())
				{
					Underlying.PbxManager.ToggleMute(Underlying.DisplayedCall);
				}
			});
			_logService.Kpi("Mute key used on pbx call on CloudHub.");
		}

		public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
		{
			var currentDevice = cloudHubService.Storage.SelectedCallWell;
			// Nothing happens when storage's selected call well already equals the requested
			// target.
			if (currentDevice == target)
			{
				return;
			}
			
			// Only one preselect flag is set to true, and no other flag is cleared. Any target
			// other than Microphone or HandsetLeft falls through to the right handset.
			switch (target)
			{
				case AudioDeviceTarget.Microphone:
					Underlying.PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
					break;
				case AudioDeviceTarget.HandsetLeft:
					Underlying.PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
					break;
				default:
					Underlying.PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
					break;
			}
			
			Underlying.PbxManager.ToggleDevice(Underlying.DisplayedCall, InvokeSource.MenuView);
		}

		public void HoldButtonPress(ICloudHubService cloudHubService)
		{
			cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Hold proceeds when the connection's invoke mode is already Hold, or when the
				// manager reports the call can be held.
				if (((PbxConnection)Underlying.UnderlyingConnection).InvokeMode == PbxInvokeMode.Hold || Underlying.PbxManager.CanHold(Underlying.DisplayedCall))
				{
					Underlying.PbxManager.HoldPbx(Underlying.DisplayedCall, InvokeSource.MenuView);
				}
			}));
			_logService.Kpi("Hold key used on pbx call on CloudHub.");
		}

		protected override int VolumeStep => 9;

		public override void ReleaseButtonPress(ICloudHubService cloudHubService)
		{
			cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Release goes ahead only if the manager says the displayed call can be hung up.
				if (Underlying.PbxManager.CanHangUp(Underlying.DisplayedCall))
				{
					Underlying.PbxManager.ReleasePbx(Underlying.DisplayedCall, InvokeSource.MenuView);
				}
			}));
			_logService.Kpi("Release key used on pbx call on CloudHub.");
		}

		public override bool IsMatched(IDialPadItem item)
		{
			// Items that are not PBX dial pad items never match; a PBX item matches when its call
			// model equals the displayed call.
			if (!(item is IPbxDialPadItem pbxItem))
			{
				return false;
			}

			return Underlying.DisplayedCall == pbxItem.CallModel;
		}

		public override ICloudHubPageNavigators GenerateNavigators()
		{
			// The device page is offered only while the call is connected; the conference and
			// transfer pages depend on the flags cached at the last Sync.
			var deviceNavigator = Underlying.DisplayedCall.CallState == CallUiStates.Connected ? CloudHubDeviceNavigator.Instance : CloudHubBlankNavigator.Instance;
			var conferenceNavigator = _canConfHold ? CloudHubConferenceNavigator.Instance : CloudHubBlankNavigator.Instance;
			var transferNavigator = _canTransferHold ? CloudHubTransferNavigator.Instance : CloudHubBlankNavigator.Instance;
			
			return new CloudHubPageNavigators(deviceNavigator, conferenceNavigator, transferNavigator);
		}

		protected override int GetVolume(ICloudHubService cloudHubService)
		{
			return Underlying.DisplayedCall.Volume;
		}

		protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
		{
			Underlying.DisplayedCall.Volume = volume;
			_logService.Kpi($"Volume {(increasing ? "Up" : "Down")} key pressed in active state on CloudHub");
		}

		protected override int MaxVolume => 100;

		public IPbxManager GetPbxManager()
		{
			return Underlying.PbxManager;
		}

		public ICallModel GetTargetCallModel()
		{
			return Underlying.DisplayedCall;
		}

		/// <summary>
		/// Overload used for direct call-model lookups, with the same equality test as the dial pad
		/// version.
		/// </summary>
		public bool IsMatched(ICallModel callModel)
		{
			return Underlying.DisplayedCall == callModel;
		}
	}
}
