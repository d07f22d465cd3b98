/*
 * Shows the first, held leg of a PBX transfer or conference as a CloudHub row, which also serves
 * as the dial pad row while digits are entered for its device. Sync tracks readiness, the Leg1
 * call state, and whether the shared dial pad targets this device with a non-empty entry. That
 * dial pad flag then picks the packet layout, makes the right key a backspace and adds the Send
 * navigator. Volume is disabled for this row. The row can also complete a conference with a call
 * on another device, or complete a transfer using the storage's TransferLeg2.
 */
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Navigators;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using System;

namespace C9CloudHub.Elements.CallWells
{
    public class PbxCloudHubTransferConferenceLeg1CallWell
        : CloudHubCallWellBase<PbxTransferConferenceLeg1CallWellItem>
        , ICloudHubPbxCallWell
        , ICloudHubHolding
        , IDialPadProgressAware
        , ICloudHubCallwellToCompleteConferenceWith
    {
        /// <summary>
        /// Leg1 call state seen at the last Sync; a change only triggers a timer refresh.
        /// </summary>
        private CallUiStates _lastLeg1State;

        /// <summary>
        /// Set only in Sync and read by the packet builder, the right key and the navigators, so
        /// all three follow the last Sync.
        /// </summary>
        bool _isDialPad;

        public PbxCloudHubTransferConferenceLeg1CallWell(ILogService logService, PbxTransferConferenceLeg1CallWellItem callWellItem, ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var retResult = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                retResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            if (_lastLeg1State != Underlying.Leg1Call.CallState)
            {
                _lastLeg1State = Underlying.Leg1Call.CallState;
                retResult |= CloudHubCallWellSyncResult.RefreshTimer;
            }

            // Dial pad mode needs two things: the dial pad device must be this well's target, and
            // the entry must be non-empty. Clearing the entry returns the row to the plain label.
            var isDialPad = cloudHubService.Storage.DialPadDevice == DeviceTarget && !string.IsNullOrEmpty(cloudHubService.Storage.DialPadEntry);

            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                // Switching dial pad mode changes the packet layout, the backspace icon and the
                // Send navigator, so both the row and its navigators are repainted.
                retResult |= CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators;
            }

            return retResult;
        }

        /// <summary>
        /// Volume mode takes priority, then the dial pad layout, and otherwise a blank packet
        /// carrying only the progress text.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            if (IsVolumeMode)
            {
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }

            if (_isDialPad)
            {
                var innerService = cloudHubService.ButtonStore.GetTraderDialPadService();

                var dialPadState = innerService.GetCallWellDialToneDialPadItem();

                var packet = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);
                // Info1 holds the dial progress text for this device, limited to the Info1
                // character maximum.
                packet.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(Constants.CALLWELL_INFO1_MAX_CHARS, true);
                // Info3 shows the selected extension number, or an empty byte array when there is
                // no dial tone dial pad item.
                packet.Info3 = dialPadState?.DialPadButtonPad.SelectedExtension.ExtensionNumber.GetBytes(Constants.CALLWELL_INFO3_MAX_CHARS, true) ?? (new byte[] { });
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.LtGreen];
                packet.RightIcon = (byte)CloudHubSettings.Icon.Backspace;
                return packet;
            }
            else
            {
                // Outside dial pad mode the same progress text goes into the label, using the
                // shorter simple-label limit.
                var retObj = GenerateBlankCallWellPacket(cloudHubService, rowNumber);
                retObj.Label = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(Constants.CALLWELL_SIMPLE_LABEL_MAX_CHARS, true);
                retObj.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.LtGreen];
                return retObj;
            }
        }

        /// <summary>
        /// Only logs the KPI line, on press and on release alike; this leg has no privacy action.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            _logService.Kpi($"Privacy key used on Pbx call on {nameof(HardwareType.CloudHub)}.");
        }

        /// <summary>
        /// The right key acts only on press-down and only in dial pad mode, where it deletes the
        /// last dial pad character on the dispatcher.
        /// </summary>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }
            if (_isDialPad)
            {
                cloudHubService
                .DispatcherProvider
                .Dispatcher
                .BeginInvoke(() =>
                {
                    _logService.Kpi($"Backspace key used on {nameof(HardwareType.CloudHub)}.");
                    cloudHubService.DialPadDelete(DeviceTarget);
                });
            }
        }

        /// <summary>
        /// Release clears the dial pad for this device and hangs up no call.
        /// </summary>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.ClearDialPad(Underlying.DeviceTarget);

            _logService.Kpi($"Release key used on Pbx call on {nameof(HardwareType.CloudHub)}.");
        }

        protected override int VolumeStep => 9;

        /// <summary>
        /// Pressing another device's button conferences that device's call with this one, while
        /// pressing this row's own device is ignored. The lookup and the CanCompleteConference
        /// check both run inside the dispatched action.
        /// </summary>
        public void DeviceButtonPressJoin(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            if (target == DeviceTarget)
            {
                return;
            }
            cloudHubService
            .DispatcherProvider
            .Dispatcher
            .BeginInvoke(() =>
            {
                var secondCallModel = Underlying.PbxManager.GetCallModelForDevice(target);
                if (Underlying.PbxManager.CanCompleteConference(secondCallModel))
                {
                    Underlying.PbxManager.CompleteConference(secondCallModel, InvokeSource.Hardware);
                }
            });
        }

        /// <summary>
        /// Matches only dial pad items that belong to Leg1.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return item is IPbxDialPadItem pbxDialPadItem && Underlying.Leg1Call == pbxDialPadItem.CallModel;
        }

        /// <summary>
        /// The LED defaults to IHold and becomes Offline when the device is unusable. When usable,
        /// it shows Busy under the same conditions as the Leg2 row, with no muted state.
        /// </summary>
        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var newState = Underlying.Leg1Call.ToPbxConnectionState(out var isOnNumber, GetPbxManager().IsRegistered);
            var ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IHold];
            if (mode != DeviceUsableMode.Usable)
            {
                ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
            }
            else
            {
                if (isOnNumber || newState.IsConnectionStateIBusy || newState.IsConnectionStateRing || newState.IsConnectionStateAllBusy)
                {
                    //your line is busy
                    ledToSend = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Busy];
                }
            }
            return ledToSend;
        }

        /// <summary>
        /// No swap action is offered here. Send appears only in dial pad mode.
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            var swapNavigator = CloudHubBlankNavigator.Instance;
            var sendNavigator = _isDialPad ? CloudHubSendNavigator.Instance : CloudHubBlankNavigator.Instance;

            return new CloudHubPageNavigators(
                CloudHubResumeNavigator.Instance,
                swapNavigator,
                sendNavigator);
        }

        /// <summary>
        /// Volume access is unsupported for this leg and throws; CanChangeVolume below returns
        /// false.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService) => throw new InvalidOperationException();

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing) => throw new InvalidOperationException();

        protected override int MaxVolume => 100;

        //Allow DialPad Device to be reset to Telephony
        public override bool AllowGetDialPadDevice => true;

        //prevent volume from being updated.
        protected override bool CanChangeVolume() => false;

        public IPbxManagerBase GetPbxManager()
        {
            return Underlying.PbxManager;
        }
        public ICallModel GetTargetCallModel()
        {
            return Underlying.Leg1Call;
        }
        public bool IsMatched(ICallModel callModel)
        {
            return Underlying.Leg1Call == callModel;
        }

        /// <summary>
        /// True when Leg1 was invoked in Leg mode, or when this well's underlying item equals the
        /// storage's ConferenceLeg1.
        /// </summary>
        public bool CanCompleteConference(ICloudHubStorage storage)
        {
            return Underlying.Leg1InvokeMode == PbxInvokeMode.Leg
                || GetUnderlying() == storage.ConferenceLeg1;
        }

        //most visible call will be illuminated leg2 call
        public bool IsHolding => true;

        /// <summary>
        /// Only volume changes on this row's Leg1 call model apply to this well.
        /// </summary>
        public bool CanUpdatePbxCallWellVolume(IConnectionUnderlying connectionUnderlying)
        {
            return connectionUnderlying is ICallModel callModel && IsMatched(callModel);
        }

        /// <summary>
        /// Same transfer completion as the Leg2 row: it uses the storage's TransferLeg2 and does
        /// nothing unless that is a call model the manager can transfer.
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
