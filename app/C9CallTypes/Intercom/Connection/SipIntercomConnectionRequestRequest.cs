/*
 * Request that carries a SIP intercom call and its invoke mode to the strategy keyed
 * SipIntercomRequestRequest, which opens the call's connection.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.Intercom.Connection
{
    public class SipIntercomConnectionRequestRequest : ConnectionRequestBase, IConnectionRequest<ISipIntercomCallInfo, IntercomInvokeMode, SipIntercomConnectionRequestResult>
    {
        /// <summary>
        /// The invoke source and target device have no defaults here and must be passed; the source
        /// must be non-null because C9RefNum is read before the body.
        /// </summary>
        public SipIntercomConnectionRequestRequest(ISipIntercomCallInfo source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public Action<SipIntercomConnectionRequestResult> ExecuteResult { get; set; }

        /// <summary>
        /// Does nothing after execution.
        /// </summary>
        public void PostExecution(SipIntercomConnectionRequestResult result)
        {

        }

        public ISipIntercomCallInfo Source { get; }

        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.SipIntercomRequestRequest;
            }
        }

        /// <summary>
        /// Names the call's target room by reference number, so TargetSipIntercomRoom must be set
        /// whenever the request is logged.
        /// </summary>
        protected override string GetRequestLogDetails()
        {
            return $"TargetRoom: {Source.TargetSipIntercomRoom.C9RefNum}.";
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
