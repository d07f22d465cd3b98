/*
 * Checks when the call record janitor starts its cleanup loop. Every dependency is a Recorder
 * proxy that logs each call and answers through its Reply function. The preferences answer local
 * recording storage, and the app settings answer the time window and sleep interval of each case.
 * The number of calls the janitor makes on the task service then tells whether it started the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class CallRecordJanitorTests
    {
        public class Recorder : DispatchProxy
        {
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            /// <summary>
            /// Answers null for every call until a test replaces it.
            /// </summary>
            public Func<string, object[], object> Reply = (_, _) => null;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add((targetMethod.Name, args));
                return Reply(targetMethod.Name, args);
            }
        }

        // With local recording on, the janitor reads its window, sleep interval and record age from the app
        // settings and starts its cleanup loop only for a "start-end" window with an interval set.
        [Theory]
        [InlineData("01:00:00-05:00:00", 15, 1)]
        [InlineData("01:00:00", 15, 0)]
        [InlineData("01:00:00-05:00:00", null, 0)]
        public void Initialize_starts_the_cleanup_only_for_a_window_and_an_interval(string window, int? sleep, int runs)
        {
            var preferences = DispatchProxy.Create<IUserPreferenceCacheService, Recorder>();
            ((Recorder)(object)preferences).Reply = (name, _) => name == "get_CallAnalytics" ? new CallAnalytics { RecordingStorage = "Local" } : null;
            var settings = DispatchProxy.Create<IAppSettingsService, Recorder>();
            ((Recorder)(object)settings).Reply = (_, args) => args[0] switch
            {
                StringAppSetting.CrJanitorLocalTimeRange => window,
                IntegerAppSetting.CrJanitorSleepIntervalMinutes => sleep,
                _ => null
            };
            var tasks = DispatchProxy.Create<ITaskService, Recorder>();
            var janitor = new CallRecordJanitor(DispatchProxy.Create<ILogService, Recorder>(), preferences, settings,
                DispatchProxy.Create<IDbActivityRecordService, Recorder>(), DispatchProxy.Create<IRefreshLoginService, Recorder>(), tasks);

            janitor.Initialize("recordings");

            // Any call on the task service counts, so a started loop must make exactly one call
            // and the other two cases none.
            Assert.Equal(runs, ((Recorder)(object)tasks).Calls.Count);
        }
    }
}
