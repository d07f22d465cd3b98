/*
 * Keeps server time alongside local time, with round-trip figures and timestamp string builders,
 * across a log-on and log-off cycle.
 */
using System;
using System.Threading;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IRefreshLoginService : IDisposable
    {
        long LocalTimeEpochMs { get; }
        DateTime ServerTime { get; }
        long ServerTimeEpochMs { get; }
        long ServerRoundtripMs { get; }

        string GenerateTimeStampString(int addOffsetSec = 0);
        string GenerateUniqueTimeStampString();

		DateTime GetDateTimeNow();
        void OnLogOn(string socketId);
        void OnLogOff();

        CancellationTokenSource RefreshTaskCancellationTokenSource { get; }

        /// <summary>
        /// Its (object, EventArgs) signature matches EventHandler, so it can be subscribed to such
        /// an event directly.
        /// </summary>
        void OnSystemTimeChanged(object sender, EventArgs args);
    }
}
