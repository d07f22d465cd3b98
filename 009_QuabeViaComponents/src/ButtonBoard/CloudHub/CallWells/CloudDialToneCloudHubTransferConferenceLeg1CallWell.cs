using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using MineTra.Contracts;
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
    /// CloudHub Cloud Dial Tone Transfer Conference Leg1 Call Well
    /// </summary>
    public class CloudDialToneCloudHubTransferConferenceLeg1CallWell : CloudHubCallWellBase<CdtTransferConferenceLeg1CallWellItem>, ICloudHubHolding, IDialPadProgressAware
    {
        #region Fields

        /// <summary>
        /// Last seen Leg1 state; a change triggers a page rebuild.
        /// </summary>
        private CdtState _lastLeg1State;
        /// <summary>
        /// True when this device owns the dial pad and has at least one digit entered; it switches
        /// the row to digit entry with backspace and send.
        /// </summary>
        private bool _isDialPad;
        private bool _mergeConfInvoked;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logService">ILogService</param>
        /// <param name="callWellItem">CallWell Item</param>
        /// <param name="taskFactory">ITaskFactory</param>
        public CloudDialToneCloudHubTransferConferenceLeg1CallWell(ILogService logService, CdtTransferConferenceLeg1CallWellItem callWellItem, ITaskFactory taskFactory) : base(logService, callWellItem, taskFactory)
        {
        }

        /// <summary>
        /// Sync the underlying model change to the CallWell values
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            CloudHubCallWellSyncResult result = CloudHubCallWellSyncResult.None;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.DataPacket;
            }

            if (!Equals(_lastLeg1State, Underlying.Leg1Call.State))
            {
                _lastLeg1State = Underlying.Leg1Call.State;
                result |= CloudHubCallWellSyncResult.PageSync;
            }
            
            // An empty entry counts as not dialing, so clearing the last digit returns the row to
            // its plain progress text.
            bool isDialPad = cloudHubService.Storage.DialPadDevice == DeviceTarget && !string.IsNullOrEmpty(cloudHubService.Storage.DialPadEntry);
            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                result |= CloudHubCallWellSyncResult.PageSync;
            }

            // Read from Leg1Connection, the same request the consulted row reads from
            // LegOneConnection, so both rows hide their options together.
            bool isMergeConfInvoked = (Underlying.Leg1Connection as CloudDialToneConnection)?.ConfTransferRequest != null;
            if (_mergeConfInvoked != isMergeConfInvoked)
            {
                _mergeConfInvoked = isMergeConfInvoked;
                result |= CloudHubCallWellSyncResult.PageSync;
            }

            return result;
        }
        

        /// <summary>
        /// To Cloud Hub Packet
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="rowNumber">Row Number</param>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            // Volume mode takes priority over dial pad display, though CanChangeVolume returning
            // false should keep this row out of it.
            if (IsVolumeMode)
            {
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }


            if (_isDialPad)
            {
                ICallWellDialToneDialPadItem dialToneDialPad = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                
                //Generate them so we can add values
                var item = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);

                // Dial progress is cut to 20 bytes for the info line here but gets 50 bytes as the
                // main label below; the last argument's meaning follows GetBytes.
                item.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, ButtonBoardTextTranslations.CONF_TRANSFER_CALLWELL_TEXT).GetBytes(20, true);
                // Without a dial tone pad item, an empty byte array is sent so the info line is
                // blank rather than null.
                item.Info3 = dialToneDialPad?.DialPadButtonPad.GetExtension().GetBytes(12, true) ?? System.Array.Empty<byte>();
                item.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.SoftKeyText]; //Give the text color a slightly different color when progress is sending
                item.RightIcon = (byte) CloudHubSettings.Icon.Backspace;
                return item;
            }

            var genericItem = GenerateBlankCallWellPacket(cloudHubService, rowNumber);
            genericItem.Label = cloudHubService.GetDialPadProgress(DeviceTarget, ButtonBoardTextTranslations.CONF_TRANSFER_CALLWELL_TEXT).GetBytes(50, true);
            genericItem.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.SoftKeyText]; //Give the text color a slightly different color when progress is sending
            return genericItem;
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
            if (!isPressed)
            {
                return;
            }

            // The right key works as backspace only while digits are entered; otherwise it does
            // nothing.
            if (_isDialPad)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _logService.Kpi("Backspace key used on CloudHub.");
                    cloudHubService.DialPadDelete(DeviceTarget);
                }));
            }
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
            // Releasing this row discards any digits entered for its device.
            cloudHubService.ClearDialPad(Underlying.DeviceTarget);
        }
        
        /// <summary>
        /// A Device button is joining a hold call well
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="target">AudioDeviceTarget</param>
        public void DeviceButtonPressJoin(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            // A press from this row's own device cannot join it to itself.
            if (target == DeviceTarget) { return; }

            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var peerConnectedCall = Underlying.CdtManager.GetActiveConnectionForDevice(target);

                // Joins only a connected call on the other device with both box states off;
                // anything else is ignored without feedback.
                if (peerConnectedCall == null ||
                    peerConnectedCall.StateMachine != CdtState.Connected ||
                    peerConnectedCall.PeerBoxOnState != SoftPhoneBoxState.Off ||
                    peerConnectedCall.SelfBoxOnState != SoftPhoneBoxState.Off)
                {
                    return;
                }

                // The manager setting, not the item's IsUnsupervised flag, chooses the conference
                // kind here.
                if (Underlying.CdtManager.UseUnsupervisedConference)
                {
                    Underlying.CdtManager.CompleteUnsupervisedConference(peerConnectedCall);
                }
                else
                {
                    Underlying.CdtManager.CompleteConference(peerConnectedCall);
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
            return item is ICdtDialPadItem dialPadItem && Underlying.Leg1Call == dialPadItem;
        }

        /// <summary>
        /// Generate the CloudHubPageNavigators for this callwell
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // Send appears only with digits entered and no merge pending.
            ICloudHubPageNavigator send = _isDialPad && !_mergeConfInvoked ? CloudHubSendNavigator.Instance : (ICloudHubPageNavigator) CloudHubBlankNavigator.Instance;
            ICloudHubPageNavigator blank = CloudHubBlankNavigator.Instance;
            
            return new CloudHubPageNavigators(blank, !_mergeConfInvoked ? CloudHubCloudDialToneResumeNavigator.Instance : (ICloudHubPageNavigator) CloudHubBlankNavigator.Instance, send);
        }
        
        /// <summary>
        /// Get the volume
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // CanChangeVolume returns false, so volume reads and writes are not expected on this
            // row.
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Set the volume
        /// </summary>
        /// <param name="cloudHubService">CloudHubService</param>
        /// <param name="volume">Set volume</param>
        /// <param name="increasing">Is increasing</param>
        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Maximum volume
        /// </summary>
        protected override int MaxVolume => 30;

        /// <summary>
        /// Can we Volume?
        /// </summary>
        protected override bool CanChangeVolume() => false;

        #region ICloudHubHolding

        /// <summary>
        /// We are forever holding
        /// </summary>
        public bool IsHolding => true;

        #endregion
    }
}
