/*
 * Strategies execute a request into a result. The generic form narrows both types, with T
 * contravariant and TK covariant.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IConnectionStrategy
    {
        ConnectionStrategyType StrategyType { get; }
        IConnectionResult Execute(IConnectionRequest request);
    }

    public interface IConnectionStrategy<in T, out TK> : IConnectionStrategy
        where T : IConnectionRequest
        where TK : IConnectionResult
    {
        TK Execute(T request);
    }
}
