/*
 * Builds the request for a non-multicast hoot press. It is always tagged as coming from the
 * physical button board and carries the hoot item, a composite invoke mode and an optional target
 * device, which HootConnectionStrategy prefers over its default.
 */
using DrameNix.Common.DialPadState.InvokeAction;
using MineTra.Contracts;
using System;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class HootConnectionRequest : ConnectionRequestBase,
        IConnectionRequest<INonMultiCastHootViewModel, CompositeInvokeMode, HootConnectionResult>
    {
        /// <summary>
        /// The invoke source is fixed here rather than taken from callers. A null source fails when
        /// C9RefNum is read.
        /// </summary>
        public HootConnectionRequest(INonMultiCastHootViewModel source, CompositeInvokeMode invokeMode,
            AudioDeviceTarget? targetDevice) : base(
            InvokeSource.PhysicalButtonBoard, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.HootConnectionStrategy;
        public Action<HootConnectionResult> ExecuteResult { get; set; }

        public void PostExecution(HootConnectionResult result)
        {
        }

        public INonMultiCastHootViewModel Source { get; }
        public CompositeInvokeMode InvokeMode { get; }
        protected override string GetRequestLogDetails() => string.Empty;
        protected override string LogInvokeMode() => InvokeMode.ToString();
    }

}
