/*
 * Checks which activity records a PBX call recording takes when one call has several recording
 * files. The fake database returns the records whose call id and timestamp match its arguments.
 * The service processes the first file's item against the whole record list.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.ActivityRecord;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using Prism.Events;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class PbxCallRecordTests
    {
        // A call's first recording gets only its own records, not those of its tenth file.
        [Fact]
        public void ARecordingTakesNoRecordsOfALaterFileWhoseCounterStartsWithItsOwn()
        {
            // Each record uses its cr value as its event too, shares the call id "u", and takes
            // its id as TsNow.
            UniversalActivityRecord Record(long id, string file, string cr, string ts) =>
                new UniversalActivityRecord { Id = id, File = file, Cr = cr, CrEvent = cr, UcId = "u", Ts = ts, TsNow = id };
            var records = new[]
            {
                Record(1, "vc-alice-5-1.c9w", "start", "1"), Record(2, "vc-alice-5-1.c9w", "stop", "1"),
                Record(3, "vc-alice-5-10.c9w", "start", "10"), Record(4, "vc-alice-5-10.c9w", "stop", "10")
            };
            var user = Fake.Of<IUserInfoCacheService>((name, args) => new UserInfo { UserName = "alice", LoginInfo = new LoginInfo() });
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_CallAnalytics" ? new CallAnalytics() : null);
            var database = Fake.Of<IDbActivityRecordService>((name, args) => name == "GetUAR" ? records.Where(r => r.UcId == (string)args[0] && r.Ts == (string)args[1]).ToArray() : null);
            var service = Fake.Build<PbxCallRecordService>(user, preferences, database, new EventAggregator());
            var item = new RecordingFileQueueItem { Path = "vc-alice-5-1.opus", FileBytes = new byte[] { 1 } };

            Assert.True(service.Process(item, records.ToList(), out var record));
            Assert.Equal(new[] { "u1" }, record.ActivityRecords.Select(a => a.UcId).Distinct());
        }
    }
}
