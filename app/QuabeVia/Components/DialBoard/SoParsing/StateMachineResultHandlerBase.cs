/*
 * Base class for handlers that apply a state-machine result to a button view model.
 * HandleStateMachineResult fixes the order of the steps and subclasses implement each step. State,
 * device and button content are set first and presence is queued on the dispatcher. The popup,
 * call history and activity record steps then run synchronously.
 */
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.DialBoard.Button;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using System.Runtime.CompilerServices;

namespace QuabeVia.Components.DialBoard.SoParsing
{
    public abstract class StateMachineResultHandlerBase<T, M> : IStateMachineResultHandler<T, M> where T : ButtonViewModel

    {
        public IDispatcherProvider DispatcherProvider { get; }

        public virtual void HandleStateMachineResult(T viewModel, M stateMachineResult, SocketObject socketObject)
        {
            SetState(viewModel, stateMachineResult, socketObject);
            SetDevice(viewModel, stateMachineResult, socketObject);
            SetButtonContentString(viewModel, stateMachineResult, socketObject);
            // SetPresence is posted with BeginInvoke, so it runs later on the dispatcher and may
            // finish after the steps below. Those steps should not rely on presence already being
            // updated.
            DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => SetPresence(viewModel, stateMachineResult, socketObject)));

            HandlePopupNotificationBalloon(viewModel, stateMachineResult, socketObject);
            SetCallHistory(viewModel, stateMachineResult, socketObject);
            GenerateActivityRecord(viewModel, stateMachineResult, socketObject);
        }

        protected abstract void SetButtonContentString(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void SetPresence(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void SetDevice(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void SetState(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void SetCallHistory(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void HandlePopupNotificationBalloon(T viewModel, M stateMachineResult, SocketObject socketObject);
        protected abstract void GenerateActivityRecord(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected StateMachineResultHandlerBase(IDispatcherProvider dispatcher)
        {
            DispatcherProvider = dispatcher;
        }

        /// <summary>
        /// By default the display name is the session's Uname, and subclasses can override it to
        /// format names differently.
        /// </summary>
        protected virtual string GetName(T viewModel, Session session)
        {
            return session.Uname;
        }
    }
}
