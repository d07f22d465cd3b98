/*
 * Carries a conference-transfer response to CdtConfTransferResponseStrategy. It holds the request
 * id, which is compared with the id of the request pending on leg 1, and the two leg reference
 * strings used to find the legs in the connection store.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferResponseRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtConfTransferResponseResult>
    {
        public CdtConfTransferResponseRequest(string refId, string leg1C9ref, string leg2C9ref,
            CloudDialToneInvokeMode invokeMode, InvokeSource invokeSource) :
            base(invokeSource, string.Empty, null)
        {
            InvokeMode = invokeMode;
            RequestId = refId;
            Leg1C9Ref = leg1C9ref;
            Leg2C9Ref = leg2C9ref;
        }

        public Action<CdtConfTransferResponseResult> ExecuteResult { get; set; }

        /// <summary>
        /// No follow-up work is done after execution.
        /// </summary>
        public void PostExecution(CdtConfTransferResponseResult result)
        {
        }

        protected override string GetRequestLogDetails()
        {
            return $"RequestId: {RequestId} LegOneC9Ref: {Leg1C9Ref}. LegTwoC9Ref: {Leg2C9Ref}";
        }


        public string RequestId { get; set; }

        public string Leg1C9Ref { get; }

        public string Leg2C9Ref { get; }

        /// <summary>
        /// Not set by the constructor, so it stays null unless a caller assigns it.
        /// </summary>
        public ICdtExtensionAppearanceModel Source { get; set; }

        public CloudDialToneInvokeMode InvokeMode { get; set; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtConfTransferResponse;

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
