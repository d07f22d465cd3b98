/*
 * Mirrors the second leg of a cloud dial tone transfer or conference onto one CloudHub call well,
 * and routes this well's button presses and volume changes to that leg. Sync compares the
 * underlying item with cached values, copies any differences into the display fields and returns
 * flags for what changed. It also caches the leg-two state and whether a merge request is pending.
 * GenerateNavigators reads those cached values, so it reflects the model only as of the latest
 * Sync. The right button toggles mute on leg two. The release press transfers leg two on the
 * dispatcher, and volume reads and writes go to leg two.
 */
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using DrameNix.Common.Concurrency;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    /// <summary>
    /// CloudHub Cloud Dial Tone Transfer Conference Call Well
    /// </summary>
    public class CloudDialToneCloudHubTransferConferenceCallWell : CloudHubCallDurationAwareCallWellBase<CdtTransferConferenceCallWellItem>, ICloudHubPrivacyAware, ICloudHubMuteable
    {
        #region Fields

        /// <summary>
        /// Last leg-two state seen by Sync; any change sets PageSync so the navigators get rebuilt.
        /// </summary>
        private CdtState _lastLeg2State;
        /// <summary>
        /// True while the leg-one connection, if it is a CloudDialToneConnection, holds a
        /// ConfTransferRequest. While it is true the navigators are blanked and mute tracking
        /// stops.
        /// </summary>
        private bool _mergeConfInvoked;

        #endregion

        #region Properties
        
        /// <summary>
        /// Is the call flagged as private
        /// </summary>
        public bool IsPrivate { get; private set; }

        /// <summary>
        /// Is Muted
        /// </summary>
        public bool IsMuted { get; private set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logService">ILogService</param>
        /// <param name="callWellItem">CallWell Item</param>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="taskFactory">ITaskFactory</param>
        public CloudDialToneCloudHubTransferConferenceCallWell(ILogService logService, CdtTransferConferenceCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            // Uses the same icon rule as Sync: Unmute while muted, Mute otherwise. The icon is
            // only corrected when a later Sync sees a different mute state.
            RightIcon = IsMuted ? CloudHubSettings.Icon.Unmute : CloudHubSettings.Icon.Mute;
        }

        /// <summary>
        /// Sync the underlying model change to the CallWell values
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Flags are ORed together as fields change. DataPacket is set when a displayed value
            // changes, PageSync when a value that feeds GenerateNavigators changes, and None means
            // nothing changed.
            CloudHubCallWellSyncResult result = CloudHubCallWellSyncResult.None;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.DataPacket;
            }

            // Without a leg-two call, only IsReady is synced and every other field keeps its
            // previous value.
            if (Underlying.Leg2Call != null)
            {
                if (!Equals(Underlying.Leg2Call.State, _lastLeg2State))
                {
                    _lastLeg2State = Underlying.Leg2Call.State;
                    result |= CloudHubCallWellSyncResult.PageSync;
                }

                if (Label != Underlying.Leg2Call.FarendName)
                {
                    Label = Underlying.Leg2Call.FarendName;
                    result |= CloudHubCallWellSyncResult.DataPacket;
                }

                // The as cast gives null for any other connection type, so such connections never
                // count as a pending merge.
                bool isMergeConfInvoked = (Underlying.LegOneConnection as CloudDialToneConnection)?.ConfTransferRequest != null;
                if (_mergeConfInvoked != isMergeConfInvoked)
                {
                    _mergeConfInvoked = isMergeConfInvoked;
                    result |= CloudHubCallWellSyncResult.PageSync;

                    // Entering a merge hides the right icon. Leaving a merge does not change the
                    // icon in this block.
                    if (_mergeConfInvoked)
                    {
                        RightIcon = CloudHubSettings.Icon.None;
                        result |= CloudHubCallWellSyncResult.DataPacket;
                    }
                }

                // Mute is not tracked while a merge is pending, so a mute change made then is
                // picked up on the first Sync after the merge request clears.
                if (!_mergeConfInvoked && IsMuted != Underlying.Leg2Call.IsMuted)
                {
                    IsMuted = Underlying.Leg2Call.IsMuted;
                    RightIcon = IsMuted ? CloudHubSettings.Icon.Unmute : CloudHubSettings.Icon.Mute;
                    result |= CloudHubCallWellSyncResult.DataPacket;
                }

                string farEndNumber = Underlying.Leg2Call.FarendNumber;
                if (Info1 != farEndNumber)
                {
                    Info1 = farEndNumber;
                    result |= CloudHubCallWellSyncResult.DataPacket;
                }

                string extensionNumber = Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber;
                // For example, extension "2001" with InstanceId 3 gives "2001x3". While the well
                // is not ready, Info3 becomes empty instead.
                string instanceText = $"x{Underlying.Leg2Call.InstanceId}";
                string combinedText = IsReady ? extensionNumber + instanceText : string.Empty;
                if (combinedText != Info3)
                {
                    Info3 = combinedText;
                    result |= CloudHubCallWellSyncResult.DataPacket;
                }

            }

            return result;
        }

        /// <summary>
        /// Left arrow button pressed
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="isPressed">Pressed?</param>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {

        }

        /// <summary>
        /// Right arrow button pressed
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="isPressed">Pressed?</param>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Only the press edge acts; the release edge is ignored.
            if (!isPressed)
            {
                return;
            }

            // This does not update the icon directly. The icon changes when a later Sync sees the
            // new IsMuted value on leg two.
            Underlying.CdtManager.ToggleMute(Underlying.Leg2Call);
        }

        /// <summary>
        /// Increase or decrease volume Step
        /// </summary>
        protected override int VolumeStep => 3;

        /// <summary>
        /// Perform an in all situations press on a CallWell
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Runs later on the dispatcher, so Leg2Call is read again inside the action, and the
            // null-conditional covers a leg that has gone by then.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The transfer is only invoked when leg two's click handler mode is standard.
                if (Underlying.Leg2Call?.ClickHandlerMode.IsStandard == true)
                {
                    Underlying.Leg2Call.Invoke(CloudDialToneInvokeMode.TransferIdleCall);
                }
            }));
        }
        
        /// <summary>
        /// Determine if the item is this call well item
        /// </summary>
        /// <param name="item">IDialPadItem</param>
        /// <returns>True if the item matches, otherwise false</returns>
        public override bool IsMatched(IDialPadItem item)
        {
            // Either leg of the transfer matches, so updates for leg one or leg two both map to
            // this well.
            return item is ICdtDialPadItem dialPadItem && (Underlying.Leg2Call == dialPadItem || Underlying.Leg1Call == dialPadItem);
        }

        /// <summary>
        /// Generate the CloudDialTonePageNavigators for this callwell
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            ICloudHubPageNavigator confComplete;
            
            // Example: no merge pending, leg one not in transfer hold, leg two able to complete a
            // conference and IsUnsupervised true; this gives the unsupervised merge conference
            // navigator.
            if (!_mergeConfInvoked)
            {
                if (Underlying.Leg1Call.State.IsITransferHold == false)
                {
                    confComplete = Underlying.Leg2Call?.State.CanCompleteConference() == true ? Underlying.IsUnsupervised ? CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator.Instance : CloudHubCloudDialToneMergeConferenceNavigator.Instance : CloudHubBlankNavigator.Instance;
                }
                else
                {
                    // In transfer hold, completing is offered only when leg two's state allows a
                    // transfer between the two legs' extension numbers; otherwise the slot stays
                    // blank.
                    confComplete = Underlying.Leg2Call?.State.CanCompleteTransfer(Underlying.Leg1Call.ExtensionViewModel.ExtensionNumber, Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber) == true ? CloudHubCloudDialToneMergeTransferNavigator.Instance : CloudHubBlankNavigator.Instance;
                }
            }
            else
            {
                confComplete = CloudHubBlankNavigator.Instance;
            }


            ICloudHubPageNavigator merged = CloudHubBlankNavigator.Instance;
            // Resume is offered only while no merge is pending, and the merged slot is always
            // blank.
            ICloudHubPageNavigator resume = !_mergeConfInvoked ? CloudHubCloudDialToneResumeNavigator.Instance : (ICloudHubPageNavigator) CloudHubBlankNavigator.Instance;
            // Slots are passed in the order resume, complete, merged.
            return new CloudHubPageNavigators(resume, confComplete, merged);
        }

        /// <summary>
        /// Get the volume
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Volume is read from leg two, on the same call that SetVolume changes.
            return Underlying.Leg2Call.GetVolume();
        }

        /// <summary>
        /// Set the volume
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="volume">Set volume</param>
        /// <param name="increasing">Is increasing</param>
        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            Underlying.Leg2Call.SetVolume(volume);
        }

        /// <summary>
        /// Maximum volume
        /// </summary>
        protected override int MaxVolume => 30;
    }
}
