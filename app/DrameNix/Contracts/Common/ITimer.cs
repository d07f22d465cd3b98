/*
 * A disposable timer whose due time and period can be changed.
 */
using System;

namespace DrameNix.Contracts.Common
{
    public interface ITimer : IDisposable
    {
        void Change(TimeSpan dueTime, TimeSpan period);
    }
}
