/*
 * Builds a lookup from strategy type to connection strategy by resolving every IConnectionStrategy
 * registered in the container once, at construction.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.NetStandard;
using Prism.Ioc;
using Unity;

namespace QuabeVia.Components.DialBoard
{
    public class ConnectionStrategyFactory : IConnectionStrategyFactory
    {
        public IDictionary<ConnectionStrategyType, IConnectionStrategy> Strategies { get; }

        public ConnectionStrategyFactory(IContainerProvider containerProvider)
        {
            var container = containerProvider.GetContainer();
            var resolvedStrategies = container.ResolveAll<IConnectionStrategy>();

            // ToDictionary throws if two strategies report the same StrategyType, so construction
            // fails.
            Strategies = resolvedStrategies.ToDictionary(s => s.StrategyType, s => s);
        }
    }
}
