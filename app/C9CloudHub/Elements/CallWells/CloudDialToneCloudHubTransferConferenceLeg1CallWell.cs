/*
 * Drives a CloudHub call well for the held first leg of a transfer or conference, which also shows
 * the dial-pad entry being typed for the other party. Sync caches readiness, leg-one state,
 * whether this device owns a non-empty dial-pad entry and whether a conference/transfer request is
 * pending, and asks for a UI refresh on any change. ToCloudHubPacket then renders a volume packet,
 * a dial-pad packet with backspace, or a plain progress label, based on that cached state.
 * Pressing another device's button joins that device's active connection into a conference, and
 * volume control is switched off for this well.
 */
using System;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Utility;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using C9StateMachine;
using C9CloudHub.Navigators;

namespace C9CloudHub.Elements.CallWells
{
    public class CloudDialToneCloudHubTransferConferenceLeg1CallWell
        : CloudHubCallWellBase<CdtTransferConferenceLeg1CallWellItem>,
            ICloudHubHolding,
            IDialPadProgressAware,
            ICloudHubCallwellToCompleteConferenceWith
    {
        /// <summary>
        /// Last leg-one state seen by Sync, compared with Equals so that a state change forces a
        /// redraw.
        /// </summary>
        private CdtState _lastLeg1State;

        /// <summary>
        /// True only when this well's device is the dial-pad device and the entry is non-empty; it
        /// drives the packet layout, the backspace button and the send navigator.
        /// </summary>
        private bool _isDialPad;

        /// <summary>
        /// Mirrors whether leg one's connection holds a ConfTransferRequest; while it is set, send
        /// and resume are blanked.
        /// </summary>
        private bool _mergeConfInvoked;

        public CloudDialToneCloudHubTransferConferenceLeg1CallWell(
            ILogService logService,
            CdtTransferConferenceLeg1CallWellItem callWellItem,
            ITaskFactory taskFactory
        )
            : base(logService, callWellItem, taskFactory) { }

        /// <summary>
        /// Each of the four checks ORs RefreshUi into the result when a cached value differs, so
        /// NoRefresh means all four stayed the same.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var syncResult = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            if (!Equals(_lastLeg1State, Underlying.Leg1Call.State))
            {
                _lastLeg1State = Underlying.Leg1Call.State;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            // Example: the dial-pad device equals DeviceTarget but the entry is "", so isDialPad
            // is false and the well shows the plain progress label.
            var isDialPad = cloudHubService.Storage.DialPadDevice == DeviceTarget &&
                            !string.IsNullOrEmpty(cloudHubService.Storage.DialPadEntry);

            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            var mergeConfInvoked =
                    ((Underlying.Leg1Connection as CloudDialToneConnection)?.ConfTransferRequest != null);

            if (_mergeConfInvoked != mergeConfInvoked)
            {
                _mergeConfInvoked = mergeConfInvoked;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            return syncResult;
        }

        /// <summary>
        /// Volume mode takes precedence; otherwise the layout follows _isDialPad as cached by the
        /// last Sync, not the current storage.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            if (IsVolumeMode)
            {
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }

            if (_isDialPad)
            {
                var dialTonePadItem = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                var dialPadPacket = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);
                // Progress text and extension are converted to bytes and cut to the Info1 and
                // Info3 character limits; with no dial-tone pad item, Info3 is an empty byte
                // array.
                dialPadPacket.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(Constants.CALLWELL_INFO1_MAX_CHARS, true);

                dialPadPacket.Info3 = dialTonePadItem?.DialPadButtonPad.GetExtension().GetBytes(Constants.CALLWELL_INFO3_MAX_CHARS, true) ?? Array.Empty<byte>();

                dialPadPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
                // Backspace icon pairs with CloudHubRightCallWellPress, which deletes a dial-pad
                // character in this mode.
                dialPadPacket.RightIcon = (int)CloudHubSettings.Icon.Backspace;
                return dialPadPacket;
            }
            else
            {
                // With no dial-pad entry, the progress text goes into the label instead, limited
                // to the simple-label length.
                var loopbackPacket = GenerateBlankCallWellPacket(cloudHubService, rowNumber);
                loopbackPacket.Label = (cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT)).GetBytes(Constants.CALLWELL_SIMPLE_LABEL_MAX_CHARS, true);
                loopbackPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
                return loopbackPacket;
            }
        }

        public override void CloudHubLeftCallWellPress(
            ICloudHubService cloudHubService,
            bool isPressed
        ) { }

        public override void CloudHubRightCallWellPress(
            ICloudHubService cloudHubService,
            bool isPressed
        )
        {
            if (!isPressed)
            {
                return;
            }

            // Deletion is logged as a KPI and run on the dispatcher only while _isDialPad is set;
            // otherwise the right button does nothing.
            if (_isDialPad)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    _logService.Kpi("Backspace key used on CloudHub.");
                    cloudHubService.DialPadDelete(DeviceTarget);
                });
            }
        }

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Clears the dial pad for the item's own device target directly, without going through
            // the dispatcher.
            cloudHubService.ClearDialPad(Underlying.DeviceTarget);
        }

        protected override int VolumeStep => 3;

        /// <summary>
        /// Receives the device whose button was pressed; a press on this well's own device is
        /// ignored.
        /// </summary>
        public void DeviceButtonPressJoin(
            ICloudHubService cloudHubService,
            AudioDeviceTarget target
        )
        {
            if (target == DeviceTarget)
            {
                return;
            }

            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // The target's active connection must exist, be in the Normal state machine and
                // have both box states Standard; otherwise the press is dropped silently.
                var appModel = Underlying.CdtManager.GetActiveConnectionForDevice(target);
                if (
                    appModel != null
                    && appModel.StateMachine == CloudDialToneStateMachine.Normal
                    && appModel.PeerBoxOnState == CdtBoxState.Standard
                    && appModel.SelfBoxOnState == CdtBoxState.Standard
                )
                {
                    // The manager-wide UseUnsupervisedConference setting picks which conference
                    // path runs; both are tagged as hardware-invoked.
                    if (Underlying.CdtManager.UseUnsupervisedConference)
                    {
                        Underlying.CdtManager.CompleteUnsupervisedConference(
                            appModel,
                            InvokeSource.Hardware
                        );
                    }
                    else
                    {
                        Underlying.CdtManager.CompleteConference(appModel, InvokeSource.Hardware);
                    }
                }
            });
        }

        public override bool IsMatched(IDialPadItem item)
        {
            return (item is ICdtDialPadItem itemInner && Underlying.Leg1Call == itemInner);
        }

        public override ICloudHubLed ToCloudHubLed(
            DeviceUsableMode mode,
            ICloudHubStorage storage
        )
        {
            // Only leg one's state is used, and unlike the leg-two well there is no mute case.
            var connectionState = Underlying.Leg1Call.ToCdtConnectionState(Underlying.CdtManager, storage);

            // The held leg shows IHold unless it is busy or ringing, and Offline whenever the mode
            // is not Usable.
            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IHold];
            if (mode == DeviceUsableMode.Usable)
            {
                if (connectionState!.IsConnectionStateIBusy || connectionState.IsConnectionStateRing || connectionState.IsConnectionStateAllBusy)
                {
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ring];
                }
                else
                {
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IHold];
                }
            }
            else
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
            }

            return led;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // Send is offered only while a dial-pad entry is pending and no merge has started.
            var singleObject = _isDialPad && !_mergeConfInvoked
                ? CloudHubSendNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            ICloudHubPageNavigator multiObject = CloudHubBlankNavigator.Instance;

            // Resume is replaced by a blank navigator while a merge is in progress.
            return new CloudHubPageNavigators(
                multiObject,
                _mergeConfInvoked ? CloudHubBlankNavigator.Instance : CloudHubCloudDialToneResumeNavigator.Instance,
                singleObject
            );
        }

        /// <summary>
        /// Volume is disabled through CanChangeVolume returning false; these accessors throw
        /// InvalidOperationException if they are reached anyway.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService) =>
            throw new InvalidOperationException();

        protected override void SetVolume(ICloudHubService cloudHubService, int volume,bool increasing) =>
            throw new InvalidOperationException();

        protected override int MaxVolume => 30;

        protected override bool CanChangeVolume() => false;

        /// <summary>
        /// True when leg one was invoked as TransferOfferNew, or when storage's ConferenceLeg1 is
        /// this well's underlying item; casting to object makes this a reference comparison.
        /// </summary>
        public bool CanCompleteConference(ICloudHubStorage storage) =>
            (Underlying.Leg1InvokeMode == CloudDialToneInvokeMode.TransferOfferNew)
            || (GetUnderlying() == (object)storage.ConferenceLeg1);

        /// <summary>
        /// Constant true, so this well is reported as holding in every state.
        /// </summary>
        public bool IsHolding => true;

        public override bool AllowGetDialPadDevice => true;
    }
}
