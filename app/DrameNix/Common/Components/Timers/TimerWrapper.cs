/*
 * Adapts System.Threading.Timer to the ITimer contract. The timer starts on construction with the
 * given due time and period, and Change and Dispose pass straight through to it.
 */
using System;
using System.Threading;
using DrameNix.Contracts.Common;
using ITimer = DrameNix.Contracts.Common.ITimer;

namespace DrameNix.Common.Components.Timers;

public sealed class TimerWrapper : ITimer
{
    private readonly Timer _timer;

    public TimerWrapper(TimerCallback callback, object state, System.TimeSpan dueTime, System.TimeSpan period)
    {
        _timer = new Timer(callback, state, dueTime, period);
    }
    public void Change(System.TimeSpan dueTime, System.TimeSpan period)
    {
        _timer.Change(dueTime, period);
    }

    public void Dispose() => _timer.Dispose();
}
