/*
 * Shows the second leg of a PBX transfer or conference as a CloudHub call well row. Sync copies
 * state from the item's Leg2Call model into the label, the info fields and the privacy and mute
 * icons, and returns flags telling the caller what to refresh. The Leg2 state that Sync records
 * then decides which merge navigator GenerateNavigators offers. Privacy, mute and release presses
 * post their PBX actions to the dispatcher with BeginInvoke, while volume reads and writes go
 * straight to Leg2Call. The LED comes from Leg2Call's connection state, and mute wins over busy.
 */
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Utility;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Navigators;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.CallWells
{
    public class PbxCloudHubTransferConferenceCallWell
    : CloudHubCallDurationAwareCallWellBase<PbxTransferConferenceCallWellItem>
    , ICloudHubPbxCallWell
    , ICloudHubPrivacyAware
    , ICloudHubMuteable
    {
        /// <summary>
        /// Leg2 call state seen at the last Sync. A change only triggers a timer refresh, but
        /// GenerateNavigators also reads it, so the navigators reflect the state as of the last
        /// Sync. Until the first Sync it holds the enum's default.
        /// </summary>
        private CallUiStates _lastLeg2State;
        public bool IsPrivate { get; private set; }
        public bool IsMuted { get; private set; }

        public PbxCloudHubTransferConferenceCallWell(ILogService logService, PbxTransferConferenceCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            // IsMuted is still false here, so the row starts with the Mute icon; Sync swaps it
            // once the call model reports muted.
            RightIcon = IsMuted ? CloudHubSettings.Icon.Unmute : CloudHubSettings.Icon.Mute;
        }

        /// <summary>
        /// Each cached display value is compared with the model and a flag is ORed in per change,
        /// so NoRefresh means nothing differed. When Leg2Call is null, or its underlying object is
        /// not an ICallModel, only IsReady is synced and every other field keeps its previous
        /// value.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var retResult = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                retResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            var pbxCallModel = Underlying.Leg2Call?.Underlying as ICallModel;
            if (pbxCallModel != null)
            {
                if (pbxCallModel.CallState != _lastLeg2State)
                {
                    _lastLeg2State = pbxCallModel.CallState;
                    // A state change refreshes the timer only, not the rest of the row.
                    retResult |= CloudHubCallWellSyncResult.RefreshTimer;
                }

                if (Label != pbxCallModel.ContactName)
                {
                    Label = pbxCallModel.ContactName;
                    retResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Privacy is tracked only when storage allows toggling it; otherwise IsPrivate and
                // LeftIcon stay as they were.
                if (cloudHubService.Storage.CanToggleC2CPrivacy)
                {
                    var privacyOn = Underlying.Leg2Call.IsPrivacyOn;
                    LeftIcon = IsPrivate ? CloudHubSettings.Icon.PrivacyOn : CloudHubSettings.Icon.PrivacyOff;
                    // When Leg2's privacy flag differs from the cached one, the cache and icon
                    // follow it and the row is repainted.
                    if (IsPrivate != privacyOn)
                    {
                        IsPrivate = privacyOn;
                        LeftIcon = IsPrivate ? CloudHubSettings.Icon.PrivacyOn : CloudHubSettings.Icon.PrivacyOff;
                        retResult |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                }

                if (IsMuted != pbxCallModel.IsMuted)
                {
                    IsMuted = pbxCallModel.IsMuted;
                    RightIcon = IsMuted ? CloudHubSettings.Icon.Unmute : CloudHubSettings.Icon.Mute;
                    retResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Info1 is the display number chosen from the connected number, the dialed number
                // and the conference flag.
                var newInfo1 = C2CExtensions.CallWellDisplayNumber(pbxCallModel.ConnectedNumber, pbxCallModel.DialedNumber, pbxCallModel.IsConference);
                if (Info1 != newInfo1)
                {
                    Info1 = newInfo1;
                    retResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Info3 stays blank until the well is ready. After that it is the extension
                // followed by the instance text built from the SIP instance fields.
                var newInfo3 = !IsReady
                ? string.Empty
                : pbxCallModel.Extension + C2CExtensions.InstanceConverter(pbxCallModel.ExtendedSipInstances, pbxCallModel.CallInstanceId, pbxCallModel.NonCiscoDisplayInstanceId);
                if (Info3 != newInfo3)
                {
                    Info3 = newInfo3;
                    retResult |= CloudHubCallWellSyncResult.RefreshUi;
                }
            }
            return retResult;
        }

        /// <summary>
        /// Privacy is toggled only on press-down and only when storage reports Cisco. The KPI line
        /// is logged on every call, including the release of the key.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed && cloudHubService.Storage.IsCisco)
            {
                cloudHubService
                .DispatcherProvider
                .Dispatcher
                .BeginInvoke(() =>
                {
                    Underlying.PbxManager.TogglePrivacy();
                });
            }

            _logService.Kpi($"Privacy key used on Pbx call on {nameof(HardwareType.CloudHub)}.");
        }

        /// <summary>
        /// Key release is ignored. CanMute is checked inside the dispatched action, so it is
        /// evaluated when the action runs, not when the key was pressed.
        /// </summary>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            cloudHubService
            .DispatcherProvider
            .Dispatcher
            .BeginInvoke(() =>
            {
                if (Underlying.Leg2Call.CanMute())
                {
                    Underlying.PbxManager.ToggleMute(Underlying.Leg2Call);
                }
            });
            _logService.Kpi($"Mute key used on pbx call on {nameof(HardwareType.CloudHub)}.");
        }

        /// <summary>
        /// Volume step handed to the base class; the matching ceiling is MaxVolume, 100.
        /// </summary>
        protected override int VolumeStep => 9;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService
            .DispatcherProvider
            .Dispatcher
            .BeginInvoke(() =>
            {
                // A OneTouch leg is released without asking the manager. Any other invoke mode
                // needs CanHangUpLeg2 to approve the hang-up of Leg2.
                if (((C9CallTypes.Pbx.Connection.PbxConnection)Underlying.Leg2Connection).InvokeMode == PbxInvokeMode.OneTouch
                    || Underlying.PbxManager.CanHangUpLeg2(Underlying.Leg2Call))
                {
                    Underlying.PbxManager.ReleasePbx(Underlying.Leg2Call, InvokeSource.Hardware);
                }
            });

            _logService.Kpi($"Release key used on Pbx call on {nameof(HardwareType.CloudHub)}.");
        }

        /// <summary>
        /// Matches a dial pad item whose call model is either leg, so dial pad activity on the held
        /// Leg1 also maps to this row.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return item is IPbxDialPadItem pbxDialPadItem
                && (Underlying.Leg2Call == pbxDialPadItem.CallModel
                || Underlying.Leg1Call == pbxDialPadItem.CallModel);
        }

        /// <summary>
        /// The LED starts as IBusy and becomes Offline when the device is not usable. When usable,
        /// Muted takes precedence, then Busy when on a number or in the IBusy, Ring or AllBusy
        /// state. For example, a usable, unmuted, ringing Leg2 gives Busy, and an idle unmuted one
        /// keeps IBusy.
        /// </summary>
        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var newState = Underlying.Leg2Call.ToPbxConnectionState(out var isOnNumber, GetPbxManager().IsRegistered);
            var ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IBusy];
            if (mode != DeviceUsableMode.Usable)
            {
                ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
            }
            else
            {
                if (IsMuted)
                {
                    //your line is muted
                    ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Muted];
                }
                else if (isOnNumber || newState.IsConnectionStateIBusy || newState.IsConnectionStateRing || newState.IsConnectionStateAllBusy)
                {
                    //your line is busy
                    ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Busy];
                }
            }
            return ledToSend;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // If Leg1 is dialing, the transfer merge is offered while Leg2 was Idle or OnHold. If
            // Leg1 is not dialing, the conference merge is offered only while Leg2 was Idle. Every
            // other case gets a blank navigator.
            var volumeUpDown =
            Underlying.Leg1Call.CallState == CallUiStates.Dialing
            ? _lastLeg2State == CallUiStates.Idle || _lastLeg2State == CallUiStates.OnHold
            ? CloudHubMergeTransferNavigator.Instance
            : CloudHubBlankNavigator.Instance
            : _lastLeg2State == CallUiStates.Idle
            ? CloudHubMergeConferenceNavigator.Instance
            : CloudHubBlankNavigator.Instance;

            // Navigator slots in order: resume, the merge choice above, and a blank one.
            return new CloudHubPageNavigators(
            CloudHubResumeNavigator.Instance,
            volumeUpDown,
            CloudHubBlankNavigator.Instance);
        }

        /// <summary>
        /// Volume is read from and written to the Leg2 call directly.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService) => Underlying.Leg2Call.Volume;

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            Underlying.Leg2Call.Volume = volume;
            _logService.Kpi($"Volume {(increasing ? "Up" : "Down")} key pressed in active state on {nameof(HardwareType.CloudHub)}");
        }

        protected override int MaxVolume => 100;

        //Allow DialPad Device to be reset to Telephony
        public override bool AllowGetDialPadDevice => true;

        public IPbxManagerBase GetPbxManager()
        {
            return Underlying.PbxManager;
        }
        /// <summary>
        /// Returns Leg1, the held leg, even though this row displays and matches Leg2.
        /// </summary>
        public ICallModel GetTargetCallModel()
        {
            return Underlying.Leg1Call;
        }
        public bool IsMatched(ICallModel callModel)
        {
            return Underlying.Leg2Call == callModel;
        }
        /// <summary>
        /// Only volume changes on this row's Leg2 call model apply to this well.
        /// </summary>
        public bool CanUpdatePbxCallWellVolume(IConnectionUnderlying connectionUnderlying)
        {
            return connectionUnderlying is ICallModel callModel && IsMatched(callModel);
        }
        /// <summary>
        /// Completes the transfer using the storage's TransferLeg2. Nothing happens when that value
        /// is not a call model or the manager refuses.
        /// </summary>
        public void InvokeMerge(ICloudHubService cloudHubService)
        {
            var pbxManager = GetPbxManager();
            if (cloudHubService.Storage.TransferLeg2 is ICallModel mergeCall && pbxManager.CanCompleteTransfer(mergeCall))
            {
                pbxManager.CompleteTransfer(mergeCall);
            }
        }
    }
}
