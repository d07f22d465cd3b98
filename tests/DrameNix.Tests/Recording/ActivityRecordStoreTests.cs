/*
 * Runs a ring-down call start through the real activity record services into a real per-user
 * database and reads the stored rows back. The database queue is started for a new user name on
 * each run, so earlier runs leave no rows behind. The activity record service logs in first, and
 * the ring-down service then writes through it. Fakes answer the user, preference, clock and
 * assembly lookups the services make and return null for the rest.
 */
using System;
using System.Collections.Generic;
using C9Logging.Contracts;
using C9StateMachine;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class ActivityRecordStoreTests
    {
        // A ring-down call starts for a user who records locally: its activity record is stored in the
        // user's database, and so is the universal record that the local recording services read.
        [Fact]
        public void A_ring_down_start_is_stored_with_its_universal_record()
        {
            // Guid format N gives thirty-two hex digits without hyphens, making a name that no
            // other run shares.
            var user = "test-" + Guid.NewGuid().ToString("N");
            var log = Fake.Of<ILogService>();
            var database = new DatabaseQueueManager(log);
            Assert.True(database.Start(user));
            var store = new DbActivityRecordService(log, database, Fake.Of<ICallRecordReconciliationService>());
            var userInfo = Fake.Of<IUserInfoCacheService>((n, _) => n == "get_Value" ? new UserInfo { UserName = user, SessionId = "s1" } : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, _) => n switch
            {
                "get_General" => new General { VoiceRecording = true },
                "get_CallAnalytics" => new CallAnalytics { RecordingStorage = "Local" },
                _ => null
            });
            // A fixed timestamp string keys the stored rows, so the queries below can name it.
            var clock = Fake.Of<IRefreshLoginService>((n, _) => n == "GenerateTimeStampString" ? "1700000000000" : null);
            var assembly = Fake.Of<IAssemblyService>((n, _) => n == "GetAssemblyVersion" ? "1.0" : null);
            var records = new ActivityRecordService(log, store, preferences, Fake.Of<IRestCallService>(), Fake.Of<ITaskFactory>(), userInfo,
                Fake.Of<IChecksumService>(), clock, assembly);
            records.OnLogin();

            new RingDownActivityRecordService(log, userInfo, Fake.Of<IGatewayService>(), preferences, clock, records, assembly, null)
                .UpdateRingDownActivityRecord(RingDownState.AllBusy, new ButtonArr { C9RefNum = "RD1", ButtonLabel = "Desk" },
                    new[] { RingDownTransitionAction.ArStartInit }, new SocketObject { Sessions = new Session[0] },
                    AudioDeviceTarget.LeftHandset, AudioDeviceTarget.LeftHandset, new List<FarEndUserInformation>(), "uc1", false, true);

            // The rows are looked up by the unified call id and that same timestamp, and exactly
            // one activity record must match.
            var record = Assert.Single(store.GetAllArForCallRecord("uc1", "1700000000000", user));
            Assert.Contains("cr=start,crEvent=Initiated", record.Notes);
            Assert.NotEmpty(store.GetUAR("uc1", "1700000000000"));
        }
    }
}
