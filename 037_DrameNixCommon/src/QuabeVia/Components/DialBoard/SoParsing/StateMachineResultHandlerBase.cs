/*
 * A template applies one state-machine result to a button view model. HandleStateMachineResult
 * runs a fixed sequence of abstract steps, and each step receives the same view model, result and
 * socket object. Presence is the one step queued through the dispatcher with BeginInvoke. The
 * others run synchronously on the calling thread in their listed order.
 */
using MineTra.Contracts.DataModel;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;

using QuabeVia.Components.DataModel.Repositories.CallHistory;
using QuabeVia.Components.DialBoard.Button;

using Dapper;

using System;

namespace QuabeVia.Components.DialBoard.SoParsing {
    public abstract class StateMachineResultHandlerBase<T, M> : IStateMachineResultHandler<T, M>
        where T : ButtonViewModel
    {
        public IDispatcherProvider DispatcherProvider { get; }

        /// <summary>
        /// The provider is stored as given, and HandleStateMachineResult dereferences
        /// DispatcherProvider.Dispatcher, so it must be non-null before the first result arrives.
        /// </summary>
        protected StateMachineResultHandlerBase(IDispatcherProvider dispatcher) {
            DispatcherProvider = dispatcher;
        }

        protected abstract void SetButtonContentString(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected abstract void SetPresence(T viewModel, M stateMachineResult, SocketObject socketObject);

        public virtual void HandleStateMachineResult(T viewModel, M stateMachineResult, SocketObject socketObject)
        {
            SetState(viewModel, stateMachineResult, socketObject);
            SetDevice(viewModel, stateMachineResult, socketObject);
            SetButtonContentString(viewModel, stateMachineResult, socketObject);
            // Because SetPresence is only queued, it may run before, during or after the balloon,
            // call-history and activity-record steps, depending on which thread is calling and
            // when the dispatcher gets to it.
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { SetPresence(viewModel, stateMachineResult, socketObject); }));
            HandlePopupNotificationBalloon(viewModel, stateMachineResult, socketObject);
            SetCallHistory(viewModel, stateMachineResult, socketObject);
            GenerateActivityRecord(viewModel, stateMachineResult, socketObject);
        }

        protected abstract void SetDevice(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected abstract void SetState(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected abstract void SetCallHistory(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected abstract void HandlePopupNotificationBalloon(T viewModel, M stateMachineResult, SocketObject socketObject);

        protected abstract void GenerateActivityRecord(T viewModel, M stateMachineResult, SocketObject socketObject);

        /// <summary>
        /// By default the name comes from the session's Uname and the view model is ignored.
        /// Subclasses can override this to use the view model.
        /// </summary>
        protected virtual string GetName(T viewModel, Session session) => session.Uname;
    }
}
