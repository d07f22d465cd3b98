/*
 * Drives a CloudHub call well for the second leg of a transfer or conference, mirroring that leg's
 * state onto hardware text, icons, LEDs and page navigators. Sync is polled to copy the underlying
 * item's readiness, leg-two state, far-end name and number, mute flag and extension into the
 * well's own properties, and returns RefreshUi whenever any of them changed. Button presses go the
 * other way: the right button toggles leg-two mute through the CdtManager, and release is queued
 * onto the dispatcher. Once leg one's connection carries a conference/transfer request, the merge
 * flag hides the mute icon and blanks the resume and merge navigators.
 */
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
using C9CloudHub.Elements;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using C9StateMachine;
using Prism.Ioc;
using C9CloudHub.Navigators;

namespace C9CloudHub.Elements.CallWells
{
    public class CloudDialToneCloudHubTransferConferenceCallWell
        : CloudHubCallDurationAwareCallWellBase<CdtTransferConferenceCallWellItem>,
            ICloudHubPrivacyAware,
            ICloudHubMuteable
    {
        /// <summary>
        /// Last leg-two state seen by Sync, kept only so that a state change can raise a UI
        /// refresh.
        /// </summary>
        private CdtState _lastLeg2State;

        /// <summary>
        /// True once leg one's connection holds a ConfTransferRequest; while it is set, mute is no
        /// longer mirrored and the navigators go blank.
        /// </summary>
        private bool _mergeConfInvoked;

        public bool IsPrivate { get; private set; }

        public bool IsMuted { get; private set; }

        public CloudDialToneCloudHubTransferConferenceCallWell(
            ILogService logService,
            CdtTransferConferenceCallWellItem callWellItem,
            ICloudHubService cloudHubService,
            ITaskFactory taskFactory
        )
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            // IsMuted is still false here, so a new well starts with the Unmute icon; Sync
            // replaces it once leg two reports mute.
            RightIcon = IsMuted ? CloudHubSettings.Icon.Mute : CloudHubSettings.Icon.Unmute;
        }

        /// <summary>
        /// Each check below compares a cached value with the underlying item and ORs RefreshUi in
        /// on a difference, so the result is NoRefresh only when nothing changed.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var syncResult = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            // With no leg-two call, only readiness is synced and the other fields keep their
            // previous values.
            if (Underlying.Leg2Call != null)
            {
                if (!Equals(Underlying.Leg2Call.State, _lastLeg2State))
                {
                    _lastLeg2State = Underlying.Leg2Call.State;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                if (Label != Underlying.Leg2Call.FarendName)
                {
                    Label = Underlying.Leg2Call.FarendName;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // If leg one's connection is not a CloudDialToneConnection, the cast yields null
                // and the merge counts as not invoked.
                var mergeConfInvoked =
                    ((Underlying.LegOneConnection as CloudDialToneConnection)?.ConfTransferRequest != null);

                if (_mergeConfInvoked != mergeConfInvoked)
                {
                    _mergeConfInvoked = mergeConfInvoked;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                    // Only entering the merge changes the icon here; after that, the mute block
                    // below is skipped because it requires no merge.
                    if (_mergeConfInvoked)
                    {
                        RightIcon = CloudHubSettings.Icon.None;
                        syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                }

                // Mute is mirrored only outside a merge, so during a merge IsMuted keeps its last
                // value and the icon stays blank.
                if (!_mergeConfInvoked && (IsMuted != Underlying.Leg2Call.IsMuted))
                {
                    IsMuted = Underlying.Leg2Call.IsMuted;
                    RightIcon = IsMuted ? CloudHubSettings.Icon.Mute : CloudHubSettings.Icon.Unmute;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                var info1 = Underlying.Leg2Call.FarendNumber;
                if (Info1 != info1)
                {
                    Info1 = info1;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                var extension = Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber;
                // Example: extension "2001" and InstanceId 4 give Info3 "2001x4"; while the well
                // is not ready, Info3 is empty.
                var instanceId = $"x{Underlying.Leg2Call.InstanceId}";
                var info3 = IsReady ? $"{extension}{instanceId}" : string.Empty;

                if (Info3 != info3)
                {
                    Info3 = info3;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }
            }

            return syncResult;
        }

        public override void CloudHubLeftCallWellPress(
            ICloudHubService cloudHubService,
            bool isPressed
        ) { }

        /// <summary>
        /// Acts only on the press edge, not the release, so one physical press toggles mute once.
        /// </summary>
        public override void CloudHubRightCallWellPress(
            ICloudHubService cloudHubService,
            bool isPressed
        )
        {
            if (!isPressed)
            {
                return;
            }

            Underlying.CdtManager.ToggleMute(Underlying.Leg2Call);
        }

        protected override int VolumeStep => 3;

        /// <summary>
        /// Runs on the dispatcher and releases leg two only when its click handler is in standard
        /// mode; with no leg-two call, nothing happens.
        /// </summary>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                if (Underlying.Leg2Call?.ClickHandlerMode.IsStandard == true)
                {
                    Underlying.Leg2Call.Invoke(CloudDialToneInvokeMode.Release, null, HardwareType.CloudHub);
                }
            });
        }

        /// <summary>
        /// Matches a dial-pad item that is either leg of this transfer or conference, so both legs
        /// resolve to this well.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return (item is ICdtDialPadItem cdt && (Underlying.Leg2Call == cdt || Underlying.Leg1Call == cdt));
        }

        public override ICloudHubLed ToCloudHubLed(
            DeviceUsableMode mode,
            ICloudHubStorage storage
        )
        {
            // Uses leg two's connection state and falls back to leg one's when there is no leg-two
            // call.
            IConnectionState connectionState =
                Underlying.Leg2Call?.ToCdtConnectionState(Underlying.CdtManager, storage)
                ?? Underlying.Leg1Call?.ToCdtConnectionState(Underlying.CdtManager, storage);

            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];
            // Mute takes priority over busy or ringing, and any mode other than Usable shows
            // Offline regardless of call state.
            if (mode == DeviceUsableMode.Usable)
            {
                if (IsMuted)
                {
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Mute];
                }
                else if (connectionState!.IsConnectionStateIBusy || connectionState.IsConnectionStateRing || connectionState.IsConnectionStateAllBusy)
                {
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ring];
                }
                else
                {
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];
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
            // No merge navigator during a merge. If leg one is in transfer hold, the
            // merge-transfer navigator is used when leg two can complete a transfer between the
            // two legs' extensions. Otherwise the merge-conference navigator is used when leg two
            // can complete a conference, unsupervised or supervised per the item's IsUnsupervised.
            // In all other cases it is blank.
            ICloudHubPageNavigator holdNavigator = _mergeConfInvoked
                ? CloudHubBlankNavigator.Instance
                : Underlying.Leg1Call.State.IsITransferHold
                    ? (Underlying.Leg2Call?.State.CanCompleteTransfer(Underlying.Leg1Call.ExtensionViewModel.ExtensionNumber, Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber) == true
                        ? CloudHubCloudDialToneMergeTransferNavigator.Instance
                        : CloudHubBlankNavigator.Instance)
                    : (Underlying.Leg2Call?.State.CanCompleteConference() == true
                        ? Underlying.IsUnsupervised
                            ? CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator.Instance
                            : CloudHubCloudDialToneMergeConferenceNavigator.Instance
                        : CloudHubBlankNavigator.Instance);

            var singleObject = CloudHubBlankNavigator.Instance;

            // The resume navigator is also replaced by a blank one while a merge is in progress.
            return new CloudHubPageNavigators(
                _mergeConfInvoked ? CloudHubBlankNavigator.Instance : CloudHubCloudDialToneResumeNavigator.Instance,
                holdNavigator,
                singleObject
            );
        }

        /// <summary>
        /// Volume reads and writes go straight to leg two's call with no null check, so leg two
        /// must exist whenever volume is changed.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService) =>
            Underlying.Leg2Call.GetVolume();

        protected override void SetVolume(ICloudHubService cloudHubService, int volume,bool increasing) =>
            Underlying.Leg2Call.SetVolume(volume);

        protected override int MaxVolume => 30;

        public override bool AllowGetDialPadDevice => true;
    }
}
