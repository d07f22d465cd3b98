/*
 * Prism publish/subscribe event whose subscribers receive a PerformanceGauge payload.
 */
using DrameNix.Common.Components.Performance;
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class PerformanceChanged : PubSubEvent<PerformanceGauge>
    {
    }
}
