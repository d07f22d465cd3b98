/*
 * Represents a cloud dial tone call that can be a parent and also a child through Parent, as when
 * the send strategy nests leg two under leg one. InvokeMode is fixed at construction, so a change
 * of mode needs a new connection, as the strategies build with CreateFrom. The SFU fields and the
 * conference id can change later through the assign and clear methods.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CloudDialToneConnection : ParentConnectionBase, ICloudDialToneConnection, IChildConnection
    {
        public CloudDialToneInvokeMode InvokeMode { get; }

        public CloudDialToneConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CloudDialToneInvokeMode connectionMode) : base(underlying, device)
        {
            InvokeMode = connectionMode;
        }

        public CloudDialToneConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CloudDialToneInvokeMode connectionMode, string conferenceId, bool isSfu, string socketId) : this(underlying, device, connectionMode)
        {
            ConferenceId = conferenceId;
            IsSfu = isSfu;
            SocketId = socketId;
        }

        /// <summary>
        /// Every mode except Release and Hold is active, so ExclusiveHeld and ConferenceHold count
        /// as active and occupy their device.
        /// </summary>
        public override bool IsActive => InvokeMode != CloudDialToneInvokeMode.Release && InvokeMode != CloudDialToneInvokeMode.Hold;
        public IParentConnection Parent { get; set; }

        private ICdtRequest _confTransferRequest;
        public bool IsSwitching { get; set; }

        public bool IsSfu { get; private set; }
        public string SocketId { get; private set; }
        public string ConferenceId { get; private set; }
        public ICdtRequest ConfTransferRequest
        {
            get => _confTransferRequest;
            private set => _confTransferRequest = value;
        }

        public bool IsExclusiveHold()
        {
            return InvokeMode == CloudDialToneInvokeMode.ExclusiveHeld || InvokeMode == CloudDialToneInvokeMode.ConferenceHold;
        }

        public bool IsConnected()
        {
            return InvokeMode == CloudDialToneInvokeMode.Connected;
        }

        public bool CanDoToneMode(ToggleDialToneDialPadFrom toggleFrom)
        {
            if (InvokeMode == CloudDialToneInvokeMode.Connected)
            {
                if (Underlying is ICdtStateHolder stateHolder)
                {
                    // Tone mode is allowed only for a connected call, toggled from the call well,
                    // whose underlying object is a state holder that is neither IsPreRing nor
                    // IsURing.
                    return toggleFrom == ToggleDialToneDialPadFrom.CallWell && !stateHolder.State.IsPreRing && !stateHolder.State.IsURing;
                }
            }

            return false;
        }

        public string GetExtensionNumber()
        {
            // The direct cast throws if the underlying object is not an ICdtStateHolder.
            return ((ICdtStateHolder) Underlying).GetExtensionNumber();
        }
        public bool IsConferenceHold()
        {
            return InvokeMode == CloudDialToneInvokeMode.ConferenceHold;
        }
        public bool IsTransferHold()
        {
            return InvokeMode == CloudDialToneInvokeMode.ExclusiveHeld;
        }
        /// <summary>
        /// The busylight shows busy only if the base says so and the mode is Connected or
        /// ConferenceHold. ExclusiveHeld does not light it.
        /// </summary>
        public override bool IsBusyOnBusylight() => base.IsBusyOnBusylight() && (InvokeMode == CloudDialToneInvokeMode.Connected || InvokeMode == CloudDialToneInvokeMode.ConferenceHold);

        public void AssignConfTransferRequest(ICdtRequest confTransferRequest)
        {
            ConfTransferRequest = confTransferRequest;
        }

        protected override string LogOwnConnectionInfo() => $"CallType: {ConnectionType}. Device: {Device}. C9Ref: {Id}. InvokeMode: {InvokeMode}"; 
        /// <summary>
        /// Sets all three SFU fields together. ClearSfuInfo resets the same three fields.
        /// </summary>
        public void AssignSfuInfo(string conferenceId, string socketId)
        {
            ConferenceId = conferenceId;
            SocketId = socketId;
            IsSfu = true;
        }

        public void ClearSfuInfo()
        {
            ConferenceId = null;
            SocketId = null;
            IsSfu = false;
        }

        /// <summary>
        /// Marks the connection as SFU and sets the conference id, but leaves any existing SocketId
        /// as it was.
        /// </summary>
        public void AssignUnsupervisedConferenceId(string conferenceId)
        {
            ConferenceId = conferenceId;
            IsSfu = true;
        }
    }
}
