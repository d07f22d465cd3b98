/*
 * Tests the switch of call record upload, stored activity rows, recording deletion, a session
 * restart during a drain, and the button limit. The database tests run on a real
 * DatabaseQueueManager started under a fresh name. The other services are Fake proxies whose
 * handlers answer calls by member name and record them for inspection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class CallRecordsAndButtonLimitTests
    {
        /// <summary>
        /// A fresh name on each call keeps one test's rows out of another's store, and Start must
        /// succeed before the services use it.
        /// </summary>
        private static DatabaseQueueManager Database(ILogService log)
        {
            var database = new DatabaseQueueManager(log);
            Assert.True(database.Start("test-" + Guid.NewGuid().ToString("N")));
            return database;
        }

        // A recording that cannot be converted: its call records, waiting to go up with the file,
        // are switched to go up on their own.
        [Fact]
        public void Call_records_waiting_for_a_failed_recording_are_switched_to_call_record_upload()
        {
            var log = Fake.Of<ILogService>();
            var records = new DbCallRecordService(log, Database(log));
            Assert.True(records.AddCallRecord("ref1", "uc1", "ts1", true, "rec1.m4a", UploadSource.Recording, RecordingStorage.Local));
            // Only the log and the call record service are given, so
            // SetCallRecordsUploadSourceToCallRecord must run without the other dependencies.
            var manager = new CallRecordManager(null, log, null, records, null, null, null, null, null, null);

            // The record was stored with "rec1.m4a" but is found by "rec1.wav", so the lookup
            // matches the recording by its name without the extension.
            Assert.True(manager.SetCallRecordsUploadSourceToCallRecord("rec1.wav"));
            // The record is read back by the ucid and ts, "uc1" and "ts1", given when it was
            // added.
            Assert.Equal(UploadSource.CallRecord, records.TryGetCallRecord("uc1", "ts1").UploadSource);
        }

        // A call with two stored rows that carry the file gives each of its rows once.
        [Fact]
        public void The_rows_of_a_call_with_two_file_rows_are_given_once()
        {
            var log = Fake.Of<ILogService>();
            var store = new DbActivityRecordService(log, Database(log), Fake.Of<ICallRecordReconciliationService>());
            // The start and stop rows share file, ucid and ts and differ only in cr and tsnow, so
            // a duplicated row would show as a repeated TsNow.
            foreach (var (cr, tsNow) in new[] { ("start", "100"), ("stop", "200") })
            {
                // The record text is comma-separated key=value pairs: ucid and ts name the call,
                // and file names the recording.
                store.AddToUar(CallRecordType.Ringdown, "u", "cr", "src", $"cr={cr},file=rec1.m4a,ucid=uc1,usid=u1,ropt=r,ts=ts1,ver=1,tsnow={tsNow}",
                    null, "c1", "Desk", 0);
            }

            Assert.Equal(new[] { 100L, 200L }, store.GetUarsWithFileName().Select(r => r.TsNow));
        }

        // A recording that is still held open cannot be deleted: the failure is logged and the
        // caller goes on.
        [Fact]
        public void Deleting_a_file_held_open_logs_the_failure()
        {
            var log = Fake.Of<ILogService>();
            // FileExists answers true so the delete is tried, and FileDelete throws IOException as
            // a locked file would. TryDelete must absorb it, because an escaping exception fails
            // the test.
            var io = Fake.Of<ISystemIOService>((name, _) => name == "FileExists" ? true : name == "FileDelete" ? throw new IOException("in use") : null);

            new LocalIoStrategy(log, io).TryDelete("rec1.wav");

            Assert.Contains(Fake.CallsOf(log), call => call.Name == "Error");
        }

        // The user logs off and logs in again while the last session still sends its remaining
        // records: when that ends, the new session goes on running.
        [Fact]
        public void A_log_in_while_the_last_session_drains_keeps_the_new_session_running()
        {
            var draining = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var stopped = new ManualResetEventSlim();
            var log = Fake.Of<ILogService>((_, args) =>
            {
                // stopped is set by the log message the test treats as the end of the old
                // session's run.
                if (args.FirstOrDefault() is string message && message.StartsWith("DORBEDEX")) stopped.Set();
                return null;
            });
            var store = Fake.Of<IDbActivityRecordService>((name, _) =>
            {
                // An empty list gives the session no records to send.
                if (name == "GetLatestActivityRecords") return new List<ActivityRecordEntity>();
                // DeleteShoutDownStarts signals that the drain has begun, then blocks until
                // release is set or ten seconds pass, holding the old session open across the next
                // login.
                if (name == "DeleteShoutDownStarts") { draining.Set(); release.Wait(TimeSpan.FromSeconds(10)); }
                return null;
            });
            var userInfo = Fake.Of<IUserInfoCacheService>((n, _) => n == "get_Value" ? new UserInfo { UserName = "u" } : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, _) => n == "get_General" ? new General() : null);
            var service = new ActivityRecordService(log, store, preferences, Fake.Of<IRestCallService>(), new TplTaskFactory(), userInfo,
                Fake.Of<IChecksumService>(), Fake.Of<IRefreshLoginService>(), Fake.Of<IAssemblyService>());

            service.OnLogin();
            service.OnLogOff();
            Assert.True(draining.Wait(TimeSpan.FromSeconds(10)));
            // The second login happens while the drain is blocked, so the old session ends only
            // after the new one has started.
            service.OnLogin();
            release.Set();
            Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));
            // Gives a wrong stop up to 500 ms to take effect; the spin is expected to time out
            // with the job still running.
            SpinWait.SpinUntil(() => !service.IsJobRunning, TimeSpan.FromMilliseconds(500));

            Assert.True(service.IsJobRunning);
            // Logging off stops the job so it does not outlive the test.
            service.OnLogOff();
        }

        // A user whose saved buttons already reach the maximum cannot add one more.
        [Fact]
        public void No_button_can_be_added_once_the_saved_buttons_reach_the_maximum()
        {
            var userInfo = Fake.Of<IUserInfoCacheService>((n, _) => n == "get_Value"
                ? new UserInfo { LoginInfo = new LoginInfo(), ButtonArr = new List<ButtonArr> { new ButtonArr(), new ButtonArr() } } : null);
            // Two saved buttons against MaxButtons of 2 is exactly the limit, and
            // MaxShoutDownButtons is high, so only the overall limit can apply.
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, _) => n == "get_General" ? new General { MaxButtons = 2, MaxShoutDownButtons = 10 } : null);
            var pagination = Fake.Of<DrameNix.Contracts.Pagination.IPaginationService>((n, _) =>
                n == "CanAddButton" ? true : n == "GetPendingButtons" ? new List<DrameNix.Common.DialPadState.IDialPadItem>() : null);
            var controller = new DrameNix.Common.Components.ConnectionAmountControl.ConnectionCountController(userInfo, preferences, pagination,
                Fake.Of<DrameNix.Common.ProductType.ITraderProductTypeService>((n, _) => n == "get_CurrentProductType" ? Fake.Of<DrameNix.Common.ProductType.ITraderProductType>() : null));

            controller.RefreshStatus();

            Assert.Equal(DrameNix.Common.Components.ConnectionAmountControl.ResultStatus.MaxButtonLimitExceeded,
                controller.GetStatus(MineTra.Contracts.CallType.Intercom, true));
        }
    }
}
