/*
 * Creates ITimer instances, each a TimerWrapper around a System.Threading.Timer that starts with
 * the given callback, state and timings.
 */
using System.Threading;
using DrameNix.Contracts.Common;
using ITimer = DrameNix.Contracts.Common.ITimer;
using Unity;

namespace DrameNix.Common.Components.Timers;

public sealed class TimerFactory : ITimerFactory
{
    public ITimer Create(TimerCallback callback, object state, System.TimeSpan dueTime, System.TimeSpan period) =>
        new TimerWrapper(callback, state, dueTime, period);
}
