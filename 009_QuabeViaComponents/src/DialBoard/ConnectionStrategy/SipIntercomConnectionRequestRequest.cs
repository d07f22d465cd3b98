/*
 * Carries an outgoing SIP intercom request built from an ISipIntercomCallInfo, together with an
 * intercom invoke mode and an optional target device. The base request receives the invoke source,
 * the source's C9RefNum and the target device. PostExecution does nothing. The log names the
 * target room.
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
using C9CallTypes.Intercom.Contracts.Connection;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class SipIntercomConnectionRequestRequest : ConnectionRequestBase, IConnectionRequest<ISipIntercomCallInfo, IntercomInvokeMode, SipIntercomConnectionRequestResult>
    {
        /// <summary>
        /// The source must not be null, because its C9RefNum is read in the base call.
        /// </summary>
        public SipIntercomConnectionRequestRequest(ISipIntercomCallInfo source, IntercomInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource) : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        #region Public Interface

        /// <summary>
        /// A settable callback that receives the result; this class never calls it.
        /// </summary>
        public Action<SipIntercomConnectionRequestResult> ExecuteResult { get; set; }

        public void PostExecution(SipIntercomConnectionRequestResult result)
        {
        }
        #endregion

        public ISipIntercomCallInfo Source { get; }
        public IntercomInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType =>
            ConnectionStrategyType.SipIntercomRequest;

        /// <summary>
        /// Reads Source.TargetSipIntercomRoom.C9RefNum, so logging needs a target room. The output
        /// has the form "TargetRoom: &lt;ref&gt;.".
        /// </summary>
        protected override string GetRequestLogDetails() =>
            $"TargetRoom: {Source.TargetSipIntercomRoom.C9RefNum}.";

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }

}
