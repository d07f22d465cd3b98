/*
 * Builds the request for an intercom press, keyed by the intercom item's C9RefNum. It carries the
 * invoke source, the intercom invoke mode and an optional target device.
 */
using System;
using DrameNix.Common.DialPadState.InvokeAction;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class IntercomConnectionRequest :
        ConnectionRequestBase,
        IConnectionRequest<IIntercomViewModel, IntercomInvokeMode, IntercomConnectionResult>
    {
        /// <summary>
        /// A null source fails here when C9RefNum is read. Source and InvokeMode are fixed after
        /// construction, while ExecuteResult can be set later.
        /// </summary>
        public IntercomConnectionRequest(InvokeSource invokeSource, IIntercomViewModel source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }
        
        public IIntercomViewModel Source { get; } 
        public IntercomInvokeMode InvokeMode { get; }

        public Action<IntercomConnectionResult> ExecuteResult { get; set; }

        public void PostExecution(IntercomConnectionResult result)
        {
        }

        /// <summary>
        /// Routes this request to the intercom strategy type.
        /// </summary>
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.IntercomConnectionStrategy;
        protected override string GetRequestLogDetails() => string.Empty;
        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
