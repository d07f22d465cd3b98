/*
 * Request for the SIP dynamic intercom strategy, keyed SipDynamicIntercomRequest. Unlike the
 * button request, its source is any connection underlying rather than a view model, and the invoke
 * source defaults to Unknown.
 */
using System;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Intercom.Connection
{
    public class SipDynamicIntercomConnectionRequest : ConnectionRequestBase, IConnectionRequest<IConnectionUnderlying, IntercomInvokeMode, SipDynamicIntercomConnectionResult>
    {
        /// <summary>
        /// The source is read for C9RefNum before the body runs, so it must not be null; a null
        /// target device lets the strategy fall back to the intercom default device.
        /// </summary>
        public SipDynamicIntercomConnectionRequest(IConnectionUnderlying source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice = null, InvokeSource invokeSource = InvokeSource.Unknown)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public Action<SipDynamicIntercomConnectionResult> ExecuteResult { get; set; }

        /// <summary>
        /// Does nothing after execution.
        /// </summary>
        public void PostExecution(SipDynamicIntercomConnectionResult result)
        {

        }

        public IConnectionUnderlying Source { get; }

        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.SipDynamicIntercomRequest;
            }
        }

        protected override string GetRequestLogDetails()
        {
            // Adds no extra details to the request log.
            return string.Empty;
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
