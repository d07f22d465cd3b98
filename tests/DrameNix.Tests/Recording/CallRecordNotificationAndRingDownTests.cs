/*
 * Tests two recording services over Fake services. CallRecordNotificationService runs over a Fake
 * database queue that imitates a notice table with a counter, to check that notices added after
 * log-off are still posted. ShoutRingDownCallRecordService is built by Fake.Build over Fakes for
 * alice's user info, an activity database holding given rows and preferences; its Process is fed
 * those rows for file "svc-alice-1". Those tests check how start, connect and stop rows become
 * records and uploads.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using Prism.Events;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class CallRecordNotificationAndRingDownTests
    {
        // A notice added after log-off is sent, and so is the next one.
        [Fact]
        public async Task NoticesAddedAfterLogOffAreStillSent()
        {
            var pending = 0;
            // pending counts stored notices: an INSERT raises it and returns the new count, a
            // DELETE lowers it and returns the old one, other commands answer 1; Query gives one
            // notice "a" while pending is above zero, else none.
            var database = Fake.Of<IDatabaseQueueManager>((name, args) =>
                name == "CreateCommand" ? new SQLiteCommand((string)args[0])
                : name == "ExecuteNonQuery" && args[0] is SQLiteCommand c ? (c.CommandText.Contains("INSERT") ? ++pending : c.CommandText.Contains("DELETE") ? pending-- : 1)
                : name == "Query" ? (pending > 0 ? new[] { new CallRecordNotification { FileName = "a" } } : new CallRecordNotification[0])
                : null);
            // Every post gets a StatusResponse with status 200.
            var rest = Fake.Of<IRestCallService>((name, args) => name == "PostAsync" ? Task.FromResult(new StatusResponse<CrnResponse> { Status = 200 }) : null);
            var service = new CallRecordNotificationService(Fake.Of<ILogService>(), database, rest, new EventAggregator(), Fake.Of<ITaskFactory>());

            // Logging in and straight off first, so both notices below are added after log-off.
            service.OnLogin(null);
            service.OnLogOff();
            await service.AddRecordingNotification("a", "md5", 200, "OK", "http://127.0.0.1");
            await service.AddRecordingNotification("b", "md5", 200, "OK", "http://127.0.0.1");

            // Two posts: one for each notice.
            Assert.Equal(2, Fake.CallsOf(rest).Count(c => c.Name == "PostAsync"));
        }

        /// <summary>
        /// A new one-byte item is built on each read, so no test sees another's.
        /// </summary>
        private static RecordingFileQueueItem RingDownFile => new RecordingFileQueueItem { Path = "svc-alice-1.opus", FileBytes = new byte[] { 1 } };

        // The service for alice's recording "svc-alice-1", whose activity database holds the rows.
        private static ShoutRingDownCallRecordService RingDown(List<UniversalActivityRecord> rows, params object[] given)
        {
            // Every member is answered with a UserInfo for alice, whatever its name.
            var user = Fake.Of<IUserInfoCacheService>((name, args) => new UserInfo { UserName = "alice", LoginInfo = new LoginInfo() });
            // GetUAR returns only the rows whose UcId and Ts equal its two arguments, so a lookup
            // sees just that call's rows.
            var records = Fake.Of<IDbActivityRecordService>((name, args) => name == "GetUAR" ? rows.Where(r => r.UcId == (string)args[0] && r.Ts == (string)args[1]).ToList() : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_CallAnalytics" ? new CallAnalytics { EnableEnhancedMetadata = 1 } : null);
            // Given services come first, and Fake.Build takes the first instance matching each
            // constructor parameter, so a passed ICallRecordHttpClient is the one used.
            return Fake.Build<ShoutRingDownCallRecordService>(given.Concat(new object[] { user, records, preferences, new EventAggregator() }).ToArray());
        }

        // A ring-down call whose start row is missing gives no record instead of throwing.
        [Fact]
        public void ARingDownCallWithAStopButNoStartGivesNoRecord()
        {
            // Only the stop row of the call exists; its start row is absent.
            var rows = new List<UniversalActivityRecord> { new UniversalActivityRecord { Id = 2, CrType = "Ringdown", Cr = "stop", CrEvent = "UserRelease", UcId = "u", Ts = "1", File = "svc-alice-1" } };

            // Process still answers true, but the out record is null.
            Assert.True(RingDown(rows).Process(RingDownFile, rows, out var record));
            Assert.Null(record);
        }

        // A ring-down call logged as several rows of one UcId and Ts gives one activity, holding
        // the far-end users of every row.
        [Fact]
        public void ARingDownCallLoggedAsSeveralRowsGivesOneActivityWithTheFarEndUsersOfEach()
        {
            // One call, UcId "u" and Ts "1", at TsNow 10, 20 and 30; only the connect row names a
            // far-end user, bob.
            var rows = new List<UniversalActivityRecord>
            {
                new UniversalActivityRecord { Id = 1, CrType = "Ringdown", Cr = "start", CrEvent = "Initiated", UcId = "u", Ts = "1", TsNow = 10, File = "svc-alice-1", FarEndUsers = "[]" },
                new UniversalActivityRecord { Id = 2, CrType = "Ringdown", Cr = "connect", UcId = "u", Ts = "1", TsNow = 20, File = "svc-alice-1", FarEndUsers = "[{\"Name\":\"bob\"}]" },
                new UniversalActivityRecord { Id = 3, CrType = "Ringdown", Cr = "stop", CrEvent = "PeerRelease", UcId = "u", Ts = "1", TsNow = 30, File = "svc-alice-1", FarEndUsers = "[]" },
            };

            Assert.True(RingDown(rows).Process(RingDownFile, rows, out var record));
            // The three rows merge into one activity; the empty far-end lists of the start and
            // stop rows add no one, leaving bob.
            var activity = Assert.Single(record.ActivityRecords);
            Assert.Equal("bob", Assert.Single(activity.FarEndUsers).Name);
        }

        // Two direct-line calls recorded into one file are uploaded once, as one ring-down record.
        [Fact]
        public void TwoRingDownCallsInOneFileAreUploadedOnceAsARingDownRecord()
        {
            // Two calls with different UcId and Ts, both recorded into the same file.
            var rows = new List<UniversalActivityRecord>
            {
                new UniversalActivityRecord { Id = 1, CrType = "Ringdown", Cr = "start", UcId = "u1", Ts = "1", TsNow = 10, File = "svc-alice-1", FarEndUsers = "[]" },
                new UniversalActivityRecord { Id = 2, CrType = "Ringdown", Cr = "start", UcId = "u2", Ts = "2", TsNow = 20, File = "svc-alice-1", FarEndUsers = "[]" },
            };
            // Records the upload call so its argument can be checked.
            var http = Fake.Of<ICallRecordHttpClient>();

            Assert.True(RingDown(rows, http).Process(RingDownFile, rows, out var record));
            var upload = Assert.Single(Fake.CallsOf(http), c => c.Name == "PostAsync");
            // That upload's first argument is a RingDownCallRecord holding two activity records,
            // one for each call.
            Assert.Equal(2, Assert.IsType<RingDownCallRecord>(upload.Args[0]).ActivityRecords.Count());
        }
    }
}
