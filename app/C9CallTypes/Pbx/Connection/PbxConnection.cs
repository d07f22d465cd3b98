/*
 * Wraps a call's underlying object on an audio device together with the PbxInvokeMode it was
 * created in. It answers every mode question from that mode alone. The mode is fixed at
 * construction, so a change of mode means building a new connection, as C2CConnectionStrategy
 * does.
 */
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.Connection
{
    public class PbxConnection : ConnectionBase, IPbxConnection
    {
        public PbxConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, PbxInvokeMode connectionMode)
            : base(underlying, device)
        {
            InvokeMode = connectionMode;
        }

        public PbxInvokeMode InvokeMode { get; }
        
        /// <summary>
        /// Remain and AddToHold connections are not active, so the device sweep in
        /// C2CConnectionStrategy skips them.
        /// </summary>
        public override bool IsActive => InvokeMode == PbxInvokeMode.Connect || InvokeMode == PbxInvokeMode.Autoanswer || InvokeMode == PbxInvokeMode.Transfer || InvokeMode == PbxInvokeMode.Conference;
        public bool IsExclusiveHold()
        {
            return InvokeMode == PbxInvokeMode.Conference || InvokeMode == PbxInvokeMode.Transfer; 
        }

        public bool IsConnected()
        {
            return InvokeMode == PbxInvokeMode.Connect;
        }

        /// <summary>
        /// Tone mode is allowed only for a Connect connection toggled from the dialog whose call is
        /// neither Ringing nor AutoAnswering. An underlying object that is not an ICallModel gives
        /// false.
        /// </summary>
        public bool CanDoToneMode(ToggleDialToneDialPadFrom toggleFrom)
        {
            if (InvokeMode == PbxInvokeMode.Connect)
            {
                if (Underlying is ICallModel callModel)
                {
                    return toggleFrom == ToggleDialToneDialPadFrom.Dialog &&
                           callModel.CallState != CallUiStates.Ringing &&
                           callModel.CallState != CallUiStates.AutoAnswering;
                }
            }

            return false;
        }

        public string GetExtensionNumber()
        {
            // Casts Underlying to ICallModel, so an underlying object of any other type throws
            // InvalidCastException.
            return ((ICallModel)Underlying).GetExtensionNumber();
        }

        public bool IsConferenceHold()
        {
            return InvokeMode == PbxInvokeMode.Conference;
        }

        public bool IsTransferHold()
        {
            return InvokeMode == PbxInvokeMode.Transfer;
        }
        
        public override string GenerateLog(string identifier) 
        {
            return $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
        }

        public override bool IsBusyOnBusylight()
        {
            // Shows busy only when the base does and the mode is Connect or Conference, so
            // Autoanswer and Transfer connections never show busy.
            return base.IsBusyOnBusylight() &&
                    (InvokeMode == PbxInvokeMode.Connect || 
                    InvokeMode == PbxInvokeMode.Conference);
        }
    }
}
