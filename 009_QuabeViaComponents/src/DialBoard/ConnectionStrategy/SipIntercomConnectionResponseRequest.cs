/*
 * Carries the response side of a SIP intercom from an IConnectionUnderlying source, with an
 * intercom invoke mode and an optional target device. The invoke source is always Backend.
 * PostExecution does nothing, and no request-specific details are added to the log.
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
    public class SipIntercomConnectionResponseRequest : ConnectionRequestBase, IConnectionRequest<IConnectionUnderlying, IntercomInvokeMode, SipIntercomConnectionResponseResult>
    {
        /// <summary>
        /// No invoke source can be passed in; InvokeSource.Backend is fixed. The source must not be
        /// null, because its C9RefNum is read here.
        /// </summary>
        public SipIntercomConnectionResponseRequest(IConnectionUnderlying source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice) : base(InvokeSource.Backend, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        #region Public Interface

        /// <summary>
        /// A settable callback that receives the result; this class never calls it.
        /// </summary>
        public Action<SipIntercomConnectionResponseResult> ExecuteResult { get; set; }

        public void PostExecution(SipIntercomConnectionResponseResult result)
        {
        }
        #endregion

        public IConnectionUnderlying Source { get; }
        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType =>
            ConnectionStrategyType.SipIntercomResponse;

        protected override string GetRequestLogDetails() =>
            string.Empty;

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
