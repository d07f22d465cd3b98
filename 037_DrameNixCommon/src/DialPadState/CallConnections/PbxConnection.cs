/*
 * Wraps a PBX call whose state is read entirely from its invoke mode. The predicates turn that
 * mode into active, hold, connected and busylight answers. The dial-tone and extension lookups
 * reach through to the underlying object as an ICallModeStateHolder.
 */
using MineTra.Contracts;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class PbxConnection : ConnectionBase, IDialToneConnection
    {
        public PbxConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, PbxInvokeMode connectionMode) : base(underlying, device)
        {
            InvokeMode = connectionMode;
        }

        public PbxInvokeMode InvokeMode { get; }

        /// <summary>
        /// Active covers Dim, both hold modes and Error. Connect is not in the list, so a connected
        /// call reports inactive here.
        /// </summary>
        public override bool IsActive => InvokeMode == PbxInvokeMode.Dim || InvokeMode == PbxInvokeMode.TransferHold || InvokeMode == PbxInvokeMode.ConferenceHold ||
                                         InvokeMode == PbxInvokeMode.Error;

        public bool IsExclusiveHold()
        {
            return InvokeMode == PbxInvokeMode.ConferenceHold || InvokeMode == PbxInvokeMode.TransferHold;
        }

        public bool IsConnected()
        {
            return InvokeMode == PbxInvokeMode.Connect;
        }

        /// <summary>
        /// Tone mode is allowed only in Dim, when the request comes from Other and the underlying
        /// call is neither PreRing nor URing. An underlying object that is not a call-state holder
        /// gives false.
        /// </summary>
        public bool CanDoToneMode(ToggleDialToneDialPadFrom toggleFrom)
        {
            if (InvokeMode == PbxInvokeMode.Dim)
            {
                var holderPbxEp = Underlying as ICallModeStateHolder;
                if (holderPbxEp != null)
                {                 
                    return toggleFrom == ToggleDialToneDialPadFrom.Other &&
                           holderPbxEp.CallState != CallUiStates.PreRing &&
                           holderPbxEp.CallState != CallUiStates.URing;
                }
            }
            return false;
        }


        public string GetExtensionNumber()
        {
            // Unlike CanDoToneMode this casts directly, so an underlying object that is not an
            // ICallModeStateHolder throws InvalidCastException.
            return ((ICallModeStateHolder)Underlying).GetExtensionNumber();
        }

        public bool IsConferenceHold()
        {
            return InvokeMode == PbxInvokeMode.ConferenceHold;
        }

        public bool IsTransferHold()
        {
            return InvokeMode == PbxInvokeMode.TransferHold;
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
        }

        public override bool IsBusyOnBusylight()
        {
            // Busy on the busylight needs the base check plus Dim or ConferenceHold. TransferHold
            // and Error stay off.
            return base.IsBusyOnBusylight() && (InvokeMode == PbxInvokeMode.Dim || InvokeMode == PbxInvokeMode.ConferenceHold);
        }
    }
}
