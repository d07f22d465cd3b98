/*
 * Checks the retry round of call record uploads. The fake database answers every SELECT EXISTS
 * query with a row and every other query with none. The test counts the statements that set
 * UploadTries back to zero while it keeps marking the recording server available.
 */
using System;
using System.Linq;
using System.Threading;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Tests.Components;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class CallRecordUploadRetryTests
    {
        // Once every queued upload has used up its tries, the next successful upload gives them a new round.
        [Fact]
        public void ExhaustedUploadsAreResetByTheNextSuccessfulUpload()
        {
            var database = Fake.Of<IDatabaseQueueManager>((name, args) =>
                name != "Query" ? null : ((string)args[0]).StartsWith("SELECT EXISTS") ? new[] { 1 } : new int[0]);
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_CallAnalytics" ? new CallAnalytics { RecordingStorage = "Local" } : null);
            var service = Fake.Build<CallRecordUploadRetryService>(database, preferences);
            var calls = Fake.CallsOf(database);
            // Counts under a lock on the recorded calls, since the service adds to them while this
            // loop polls.
            int Resets() { lock (calls) return calls.Count(c => c.Name == "ExecuteNonQuery" && c.Args[0] is string sql && sql.Contains("UploadTries = 0")); }

            service.RecordingServerAvailable = true;
            service.Initialize("recordings");
            // Polls every 50 ms for up to 30 seconds and stops at the second reset.
            for (var end = DateTime.Now.AddSeconds(30); Resets() < 2 && DateTime.Now < end; Thread.Sleep(50))
                service.RecordingServerAvailable = true;
            service.OnLogOff();

            Assert.Equal(2, Resets());
        }
    }
}
