/*
 * Carries a dial-pad request to connect a non-multicast hoot view model, along with the composite
 * invoke mode and an optional audio device. The base receives the dial-pad invoke source, the view
 * model's C9RefNum and the device, while the hoot strategy reads TargetDevice from the request.
 */
using System;
using MineTra.Contracts;
using C9CallTypes.Hoot.Contracts;
using DrameNix.Common.DialPadState;
using C9CallTypes.Composite.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class HootConnectionRequest : ConnectionRequestBase, IConnectionRequest<INonMultiCastHootViewModel, CompositeInvokeMode, HootConnectionResult>
    {
        /// <summary>
        /// The source must not be null, because its C9RefNum is read for the base call before any
        /// assignment runs.
        /// </summary>
        public HootConnectionRequest(INonMultiCastHootViewModel source, CompositeInvokeMode invokeMode, AudioDeviceTarget? targetDevice)
            : base(InvokeSource.DialPad, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Hoot;
        public Action<HootConnectionResult> ExecuteResult { get; set; }

        public void PostExecution(HootConnectionResult result)
        {
        }

        public INonMultiCastHootViewModel Source { get; }
        public CompositeInvokeMode InvokeMode { get; }

        protected override string GetRequestLogDetails()
        {
            // Adds no hoot-specific detail to the request log text.
            return string.Empty;
        }

        protected override string LogInvokeMode()
        {
            // Logs the enum member's name, or its number if the value is not a defined member.
            return InvokeMode.ToString();
        }
    }
}
