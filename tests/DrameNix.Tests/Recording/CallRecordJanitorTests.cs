/*
 * Tests CallRecordJanitor built directly over DispatchProxy Recorders, which log every call and
 * answer through a Reply function. Preferences report local recording storage and the app settings
 * answer by the setting key passed in. The first test counts calls to ITaskService to see whether
 * Initialize starts the cleanup loop; the second lets that loop run on a real thread against a
 * database that always throws and counts log calls to see how often it retries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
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
        /// <summary>
        /// Every call is added to Calls and answered by Reply; unlike Fake it passes the answer
        /// back unchanged.
        /// </summary>
        public class Recorder : DispatchProxy
        {
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            /// <summary>
            /// The default answers null to every member.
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
            // Only RecordingStorage is set to "Local"; every other preference answers null.
            var preferences = DispatchProxy.Create<IUserPreferenceCacheService, Recorder>();
            ((Recorder)(object)preferences).Reply = (name, _) => name == "get_CallAnalytics" ? new CallAnalytics { RecordingStorage = "Local" } : null;
            var settings = DispatchProxy.Create<IAppSettingsService, Recorder>();
            ((Recorder)(object)settings).Reply = (_, args) => args[0] switch
            {
                StringAppSetting.CrJanitorLocalTimeRange => window,
                IntegerAppSetting.CrJanitorSleepIntervalMinutes => sleep,
                _ => null
            };
            // Its Reply stays null, so nothing is run; the test only counts how often the janitor
            // hands it work.
            var tasks = DispatchProxy.Create<ITaskService, Recorder>();
            var janitor = new CallRecordJanitor(DispatchProxy.Create<ILogService, Recorder>(), preferences, settings,
                DispatchProxy.Create<IDbActivityRecordService, Recorder>(), DispatchProxy.Create<IRefreshLoginService, Recorder>(), tasks);

            // Traced per row: "01:00:00-05:00:00" with 15 gives one task call; "01:00:00" has no
            // "-end" part and null has no interval, and each gives none.
            janitor.Initialize("recordings");

            Assert.Equal(runs, ((Recorder)(object)tasks).Calls.Count);
        }

        // While the database is unavailable every cleanup throws; each failed attempt still waits the
        // sleep interval (one minute here) before the next, so a short wait sees a single logged error.
        [Fact]
        public void A_failed_cleanup_waits_the_interval_before_the_next_attempt()
        {
            var preferences = DispatchProxy.Create<IUserPreferenceCacheService, Recorder>();
            ((Recorder)(object)preferences).Reply = (name, _) => name == "get_CallAnalytics" ? new CallAnalytics { RecordingStorage = "Local" } : null;
            // A window of 00:00:00-23:59:59 takes in any time of day the test runs at, and the
            // interval is one minute.
            var settings = DispatchProxy.Create<IAppSettingsService, Recorder>();
            ((Recorder)(object)settings).Reply = (_, args) => args[0] switch
            {
                StringAppSetting.CrJanitorLocalTimeRange => "00:00:00-23:59:59",
                IntegerAppSetting.CrJanitorSleepIntervalMinutes => 1,
                _ => null
            };
            var database = DispatchProxy.Create<IDbActivityRecordService, Recorder>();
            ((Recorder)(object)database).Reply = (_, _) => throw new InvalidOperationException("database unavailable");
            var tasks = DispatchProxy.Create<ITaskService, Recorder>();
            ((Recorder)(object)tasks).Reply = (_, args) =>
            {
                // Runs the action the janitor passes on a background thread, so the loop really
                // executes and cannot keep the test process alive.
                new Thread(() => ((Action)args[0])()) { IsBackground = true }.Start();
                return null;
            };
            var log = (Recorder)(object)DispatchProxy.Create<ILogService, Recorder>();
            var janitor = new CallRecordJanitor((ILogService)(object)log, preferences, settings, database,
                DispatchProxy.Create<IRefreshLoginService, Recorder>(), tasks);

            janitor.Initialize("recordings");
            // Waits up to 5 seconds for the first failure to be logged.
            SpinWait.SpinUntil(() => log.Calls.Count > 0, TimeSpan.FromSeconds(5));
            // A further 300 ms in which an attempt made without waiting the minute would add a
            // second log call.
            Thread.Sleep(300);

            // One call only: the failed attempt is logged once and the next attempt is still
            // waiting out its interval.
            Assert.Equal(1, log.Calls.Count);
        }
    }
}
