/*
 * An abstract base that leaves building a T from a socket object and an M to subclasses.
 */
using MineTra.Contracts.Gateway.Models;

namespace QuabeVia.Components.DialBoard.SoParsing {
    public abstract class StateMachinePreconditionsGeneratorBase<T, M> : IStateMachinePreconditionsGenerator<T, M> {
        public abstract T GeneratePreconditions(SocketObject so, M viewModel);
    }
}
