using C9CallTypes.Group.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.Group.Connection
{
    public class GroupConnectionRequest : ConnectionRequestBase, IConnectionRequest<IGroupDialPadItem, InvokeMode, GroupConnectionResult>
    {
        /// <summary>
        /// The request id is taken from the source's C9RefNum, so source must not be null.
        /// </summary>
        public GroupConnectionRequest(IGroupDialPadItem source, InvokeMode invokeMode, InvokeSource invokeSource) : base(invokeSource, source.C9RefNum, null)
        {
            Source = source; //This links this object to the IGroupDialPadItem whose request it is.
            InvokeMode = invokeMode;
        }

        /// <summary>
        /// Matches the strategy's Search type.
        /// </summary>
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Search;

        public Action<GroupConnectionResult> ExecuteResult { get; set; }
        /// <summary>
        /// Nothing is done after execution.
        /// </summary>
        public void PostExecution(GroupConnectionResult result)
        {
        }

        //And here are its additional members (in addition to those required by the interface):
        public IGroupDialPadItem Source { get; }
        public InvokeMode InvokeMode { get; }

        //And finally, we implement its abstract methods.
        protected override string GetRequestLogDetails()
        {
            // No extra details are logged for a group request.
            return string.Empty;
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
       
    }
}
