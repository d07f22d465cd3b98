// Stands in for IConnectionStrategyFactory, which no part holds: what ConnectionStrategyFactory offers
// its callers.
namespace QuabeVia.Components.DialBoard
{
    using System.Collections.Generic;

    using DrameNix.Common.DialPadState.CallConnections;

    public interface IConnectionStrategyFactory
    {
        IDictionary<ConnectionStrategyType, IConnectionStrategy> Strategies { get; }
    }
}
