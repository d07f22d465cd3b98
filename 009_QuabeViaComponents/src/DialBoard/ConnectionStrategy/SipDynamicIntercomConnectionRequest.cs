/*
 * Carries a dynamic SIP intercom invocation from an IConnectionUnderlying source with an intercom
 * invoke mode and an optional target device. The base request receives the invoke source, the
 * source's C9RefNum and the target device. PostExecution does nothing, and no request-specific
 * details are added to the log.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts;
using DrameNix.Models.UserPreferences;
using System;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class SipDynamicIntercomConnectionRequest : ConnectionRequestBase, IConnectionRequest<IConnectionUnderlying, IntercomInvokeMode, SipDynamicIntercomConnectionResult>
    {
        /// <summary>
        /// The source must not be null, because its C9RefNum is read in the base call. The invoke
        /// source comes last here but is passed first to the base.
        /// </summary>
        public SipDynamicIntercomConnectionRequest(IConnectionUnderlying source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        #region Public Interface

        /// <summary>
        /// A settable callback that receives the result; this class never calls it.
        /// </summary>
        public Action<SipDynamicIntercomConnectionResult> ExecuteResult { get; set; }

        public void PostExecution(SipDynamicIntercomConnectionResult result)
        {
        }
        #endregion

        public IConnectionUnderlying Source { get; }
        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType =>
            ConnectionStrategyType.SipDynamicIntercom;

        protected override string GetRequestLogDetails() =>
            string.Empty;

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }

}
