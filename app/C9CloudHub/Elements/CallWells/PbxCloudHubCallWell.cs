/*
 * Shows a PBX call on CloudHub, driven by Underlying.DisplayedCall. Sync reads the displayed
 * ICallModel and caches its call state, privacy, mute, and whether conference or transfer hold is
 * possible given the storage's first legs. It returns RefreshUi for visible fields and
 * RefreshNavigators when the call state or a hold ability changes. GenerateNavigators reads those
 * cached hold flags, so its pages follow the last Sync. Privacy, mute, hold and release presses
 * queue PBX manager actions on the dispatcher or UI thread and log a KPI entry. Volume lives on
 * the call model (MaxVolume 100, step 9), and InvokeMerge completes a transfer with the storage's
 * second transfer leg.
 */
using C9CallTypes.Pbx;
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.Pbx.Utility;
using C9Logging.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Navigators;
using C9CloudHub.Navigators;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.CallWells
{
    public class PbxCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<PbxCallWellItem>, 
		ICloudHubPrivacyAware, 
        ICloudHubPbxCallWell,
		ICloudHubMuteable,
	    ICloudHubCallWellToggle
    {
        /// <summary>
        /// Updated only when storage allows toggling C2C privacy; otherwise it keeps its last
        /// value.
        /// </summary>
        public bool IsPrivate { get; private set; }

		public bool IsMuted { get; private set; }

        public PbxCloudHubCallWell(
            ILogService logService,
            PbxCallWellItem callWellItem,
            ICloudHubService cloudHubService,
			ITaskFactory taskFactory)
            : base(
                logService,
                callWellItem,
                cloudHubService,
				taskFactory)
        {
			// IsMuted is still false during construction, so the well always starts with the
			// unmuted icon.
			RightIcon = IsMuted
				? Icon.RhVolSettingMute
				: Icon.RhVolSettingUnMute;
        }

		/// <summary>
		/// Values from the previous Sync; a difference raises RefreshNavigators rather than
		/// RefreshUi.
		/// </summary>
		private CallUiStates _lastState;
		private bool _canConfHold;
		private bool _canTransferHold;

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            CloudHubCallWellSyncResult result = 0;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

			// With no displayed call, or an underlying object that is not an ICallModel, only
			// readiness is synced.
			if (Underlying.DisplayedCall?.Underlying is ICallModel { } callModel)
			{
				if (callModel.CallState != _lastState)
				{
					_lastState = callModel.CallState;
					result |= CloudHubCallWellSyncResult.RefreshNavigators;
				}

				if (Label != callModel.ContactName)
				{
					Label = callModel.ContactName;
					result |= CloudHubCallWellSyncResult.RefreshUi;
				}

				// Privacy is computed every Sync but applied only when C2C privacy toggling is
				// allowed.
				var privacy = Underlying.DisplayedCall.GetPbxCallWellPrivacy(cloudHubService.Storage.IsCisco);

				if (cloudHubService.Storage.CanToggleC2CPrivacy)
                {
					// The icon is refreshed from the current IsPrivate even when privacy is
					// unchanged, so it is set from the first Sync onward.
					LeftIcon = IsPrivate ? Icon.RhVolSettingPrivacy : Icon.RhVolSettingNoPrivacy;

					if (IsPrivate != privacy)
					{
						IsPrivate = privacy;
						LeftIcon = IsPrivate ? Icon.RhVolSettingPrivacy : Icon.RhVolSettingNoPrivacy;
						result |= CloudHubCallWellSyncResult.RefreshUi;
					}
				}

				if (IsMuted != callModel.IsMuted)
				{
					IsMuted = callModel.IsMuted;
					RightIcon = IsMuted ? Icon.RhVolSettingMute : Icon.RhVolSettingUnMute;
					result |= CloudHubCallWellSyncResult.RefreshUi;
				}

				// Both legs are cast with as, so a leg that is not an ICallModel reaches the check
				// as null.
				var canConfHold = callModel.CanConferenceHold(
					cloudHubService.Storage.ConferenceLeg1 as ICallModel,
					cloudHubService.Storage.TransferLeg1 as ICallModel);

				if (_canConfHold != canConfHold)
				{
					_canConfHold = canConfHold;
					result |= CloudHubCallWellSyncResult.RefreshNavigators;
				}

				var canTransferHold = callModel.CanTransferHold(
					cloudHubService.Storage.ConferenceLeg1 as ICallModel,
					cloudHubService.Storage.TransferLeg1 as ICallModel);

				if (_canTransferHold != canTransferHold)
				{
					_canTransferHold = canTransferHold;
					result |= CloudHubCallWellSyncResult.RefreshNavigators;
				}

				var info1 = C2CExtensions.CallWellDisplayNumber(callModel.ConnectedNumber, callModel.DialedNumber, callModel.IsConference);

				if (Info1 != info1)
				{
					Info1 = info1;
					result |= CloudHubCallWellSyncResult.RefreshUi;
				}

				// Uses IsReady as updated above. While the call is not ready Info3 is empty;
				// otherwise it is the extension followed by the converted instance text.
				var info3 = IsReady
					? callModel.Extension + C2CExtensions.InstanceConverter(callModel.ExtendedSipInstances, callModel.CallInstanceId, callModel.NonCiscoDisplayInstanceId)
					: string.Empty;

				if (Info3 != info3)
				{
					Info3 = info3;
					result |= CloudHubCallWellSyncResult.RefreshUi;
				}
			}

			return result;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Acts only on press-down and only on Cisco storage; the KPI entry is logged only in
            // that case.
            if (isPressed && cloudHubService.Storage.IsCisco)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    Underlying.PbxManager.TogglePrivacy();
                });
                _logService.Kpi("Privacy key used on Pbx call on CloudHub.");
            }
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            // CanMute is checked on the UI thread when the action runs, not at press time. The KPI
            // entry is logged on every press, even if mute is then refused.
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
		    // Pressing the target that is already selected does nothing, and no preselection flag
		    // is set.
		    if (cloudHubService.Storage.SelectedCallWell == target)
		    {
				return;
		    }

		    // Exactly one device is marked preselected before the toggle; any target other than
		    // Microphone or Left falls to the right handset.
		    switch (target)
		    {
			    case AudioDeviceTarget.Microphone:
				    Underlying.PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
					break;

			    case AudioDeviceTarget.Left:
				    Underlying.PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
					break;

			    default:
				    Underlying.PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
					break;
		    }

		    // Runs after the preselection flag above is set.
		    Underlying.PbxManager.ToggleDevice(Underlying.DisplayedCall, InvokeSource.User);
	    }


		public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // In Conference invoke mode, hold is sent without asking CanHold; otherwise
                // CanHold must allow it.
                if (((PbxConnection)(object)Underlying.UnderlyingConnection).InvokeMode == PbxInvokeMode.Conference
                    || Underlying.PbxManager.CanHold(Underlying.DisplayedCall))
                {
                    Underlying.PbxManager.HoldPbx(Underlying.DisplayedCall, InvokeSource.User);
                }
            });
            _logService.Kpi("Hold key used on pbx call on CloudHub.");
        }


        protected override int VolumeStep => 9;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // CanHangUp is checked when the queued action runs, so a call that changed state
                // meanwhile is left alone.
                if (Underlying.PbxManager.CanHangUp(Underlying.DisplayedCall))
                {
                    Underlying.PbxManager.ReleasePbx(Underlying.DisplayedCall, InvokeSource.User);
                }
            });
            _logService.Kpi("Release key used on pbx call on CloudHub.");
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // Non-PBX dial-pad items never match; PBX items match only if they carry this well's
            // displayed call model.
            return item is IPbxDialPadItem connection && Underlying.DisplayedCall == connection.CallModel;
        }

        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            // The out value supportCodeBlueIr also forces the IBusy LED below, even when no busy
            // or ring state is set.
            var calStates = Underlying.DisplayedCall.ToPbxConnectionState(out var supportCodeBlueIr, GetPbxManager().IsRegistered);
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

			if (calStates.IsConnectionStateIBusy
                || calStates.IsConnectionStateRing
                || calStates.IsConnectionStateAllBusy
				|| supportCodeBlueIr)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IBusy];
                return led;
            }

			return led;
		}

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The device navigator appears only in Conversation. The conference and transfer pages
            // use the hold flags cached by Sync.
            var active = Underlying.DisplayedCall.CallState == CallUiStates.Conversation
                ? CloudHubDeviceNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            var conf = _canConfHold
                ? CloudHubConferenceNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            var transfer = _canTransferHold
                ? CloudHubTransferNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            return new CloudHubPageNavigators(active, conf, transfer);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return Underlying.DisplayedCall.Volume;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            Underlying.DisplayedCall.Volume = volume;
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in active state on CloudHub");
        }

        protected override int MaxVolume => 100;

		public override bool AllowGetDialPadDevice => true;

        public IPbxManagerBase GetPbxManager()
        {
            return Underlying.PbxManager;
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides: a call made through the base type
        /// reaches the base implementation.
        /// </summary>
        public new ICallModel GetTargetCallModel()
        {
            return Underlying.DisplayedCall;
        }

		public bool IsMatched(ICallModel callModel)
        {
            return Underlying.DisplayedCall == callModel;
        }

        public bool CanUpdatePbxCallWellVolume(IConnectionUnderlying connectionUnderlying)
        {
            // True only when the connection is an ICallModel and is this well's displayed call.
            return connectionUnderlying is ICallModel callModel && IsMatched(callModel);
        }

        public void InvokeMerge(ICloudHubService cloudHubService)
		{
			var manager = GetPbxManager();

			// Runs on the caller's thread. Nothing happens unless TransferLeg2 is an ICallModel
			// and the manager reports the transfer can complete.
			if (cloudHubService.Storage.TransferLeg2 is ICallModel callModel
			    && manager.CanCompleteTransfer(callModel))
			{
				manager.CompleteTransfer(callModel);
			}
		}
    }
}
