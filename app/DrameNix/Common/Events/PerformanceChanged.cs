/*
 * Declares a Prism pub/sub event that carries a PerformanceGauge payload.
 */
using DrameNix.Common.Components.Performance;
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class PerformanceChanged : PubSubEvent<PerformanceGauge> { }
}
