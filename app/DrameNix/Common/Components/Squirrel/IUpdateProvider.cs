/*
 * Checks for, applies or forces application updates. It reports each outcome through events with a
 * string, and progress through an int event.
 */
using System;

namespace DrameNix.Common.Components.Squirrel
{
    public interface IUpdateProvider : IDisposable
    {
        void UpdateApplication();

        void ForceUpdate();

        event Action<string> UpdateAvailable;
        event Action<string> NoUpdateAvailable;
        event Action<string> OperationTimedOut;
        event Action<string> UpdateFailed;
        event Action<int> Progress;

        void CheckUpdate();
    }
}
