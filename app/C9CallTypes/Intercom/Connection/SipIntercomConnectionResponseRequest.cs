/*
 * Wraps a SIP intercom answer as a connection request for the dial pad connection pipeline. The
 * constructor fixes the invoke source to automatic and reads the reference number from the source,
 * so a null source throws before Source is ever set. StrategyType ties the request to the strategy
 * that runs it, and PostExecution adds no follow-up work.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.Intercom.Connection
{
    /// <summary>
    /// Request raised when a SIP intercom answers; the invoke source is always auto-answer.
    /// </summary>
    public class SipIntercomConnectionResponseRequest : ConnectionRequestBase, IConnectionRequest<IConnectionUnderlying, IntercomInvokeMode, SipIntercomConnectionResponseResult>
    {
        /// <summary>
        /// The target device defaults to null, meaning this request names no device of its own.
        /// </summary>
        public SipIntercomConnectionResponseRequest(IConnectionUnderlying source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice = null)
            : base(InvokeSource.Auto, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public Action<SipIntercomConnectionResponseResult> ExecuteResult { get; set; }

        /// <summary>
        /// Intentionally does nothing after execution.
        /// </summary>
        public void PostExecution(SipIntercomConnectionResponseResult result)
        {

        }

        public IConnectionUnderlying Source { get; }

        public IntercomInvokeMode InvokeMode { get; }

        /// <summary>
        /// Must equal the StrategyType of SipIntercomConnectionResponseStrategy.
        /// </summary>
        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.SipIntercomResponseRequest;
            }
        }

        protected override string GetRequestLogDetails()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gives the enum member name, so AutoAnswer is logged as "AutoAnswer".
        /// </summary>
        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
