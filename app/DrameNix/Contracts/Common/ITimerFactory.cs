/*
 * Creates an ITimer from a callback, state, due time and period.
 */
using System;
using System.Threading;

namespace DrameNix.Contracts.Common
{
    public interface ITimerFactory
    {
        ITimer Create(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period);
    }
}
