/*
 * Builds the request for a group dial-pad press, keyed by the group's C9RefNum. It carries the
 * group item and the invoke mode that GroupConnectionStrategy reads to pick members and route the
 * press.
 */
using System;
using DrameNix.Common.DialPadState.InvokeAction;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState;
using C9CallTypes.Group.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{

    public class GroupConnectionRequest : ConnectionRequestBase,
        IConnectionRequest<IGroupDialPadItem, InvokeMode, GroupConnectionResult>
    {
        /// <summary>
        /// A null source fails here, because C9RefNum is read for the base call.
        /// </summary>
        public GroupConnectionRequest(IGroupDialPadItem source, InvokeMode invokeMode, InvokeSource invokeSource) :
            base(invokeSource, source.C9RefNum)
        {
            Source = source;
            InvokeMode = invokeMode;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.GroupConnectionStrategy;
        public Action<GroupConnectionResult> ExecuteResult { get; set; }
        public void PostExecution(GroupConnectionResult result)
        {
            
        }
        /// <summary>
        /// The strategy keeps only those of this item's Members that are selected, state-aware and
        /// online.
        /// </summary>
        public IGroupDialPadItem Source { get; }
        public InvokeMode InvokeMode { get; }
        protected override string GetRequestLogDetails() => string.Empty;
        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
