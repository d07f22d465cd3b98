/*
 * Request that carries an intercom button's view model and invoke mode to the strategy keyed
 * IntercomRequest. Its reference number is the source's C9RefNum, and ExecuteResult lets a caller
 * receive the result.
 */
using System;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Services.Json;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Newtonsoft.Json.Linq;

namespace C9CallTypes.Intercom.Connection
{
    public class IntercomConnectionRequest : ConnectionRequestBase, IConnectionRequest<IIntercomViewModel, IntercomInvokeMode, IntercomConnectionResult>
    {
        /// <summary>
        /// The source is dereferenced for C9RefNum before the body runs, so it must not be null; a
        /// null target device leaves the strategy to pick the intercom default.
        /// </summary>
        public IntercomConnectionRequest(InvokeSource invokeSource, IIntercomViewModel source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice = null) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public Action<IntercomConnectionResult> ExecuteResult { get; set; }

        /// <summary>
        /// Does nothing after execution.
        /// </summary>
        public void PostExecution(IntercomConnectionResult result)
        {

        }

        public IIntercomViewModel Source { get; }

        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.IntercomRequest;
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
