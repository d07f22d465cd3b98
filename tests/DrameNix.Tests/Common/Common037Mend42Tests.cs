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
    public class Common037Mend42Tests
    {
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
            var manager = new CallRecordManager(null, log, null, records, null, null, null, null, null, null);

            Assert.True(manager.SetCallRecordsUploadSourceToCallRecord("rec1.wav"));
            Assert.Equal(UploadSource.CallRecord, records.TryGetCallRecord("uc1", "ts1").UploadSource);
        }
    }
}
