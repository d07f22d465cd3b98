/*
 * Tests the cloud and local upload processors against fakes whose behaviour is set by a lambda
 * that receives the member name and its arguments. Queue builds a fake upload queue from fixed
 * items, and Uncountable makes that queue's Count fail. Wait starts a processor on the temp
 * folder, polls the calls made on the queue until a test's condition holds, then disposes the
 * processor. Run wires a CloudUploadProcessor whose call record manager answers every call with
 * one upload result. Each test then checks the queue updates, the upload arguments and what was
 * reported to the reconciliation service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    // The upload processors take recordings from the upload queue, upload the user's own (to the
    // cloud through the call record manager, or to the local analytics service) and report the
    // outcome to the reconciliation service.
    public class UploadProcessorTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class per test, so each test sees only its own
        /// reconciliation and transcription calls.
        /// </summary>
        private readonly ICallRecordReconciliationService _reconciliation = Fake.Of<ICallRecordReconciliationService>();
        private readonly ITranscriptionService _transcription = Fake.Of<ITranscriptionService>();

        // The queue hands out the given items one after the other, then stays empty.
        private static IBlockingFileCollection Queue(params RecordingFileQueueItem[] items)
        {
            var next = new Queue<RecordingFileQueueItem>(items);
            return Fake.Of<IBlockingFileCollection>((name, args) =>
            {
                // Taking and peeking both remove the next item, so each successful call hands out
                // a new entry. Any other member returns null.
                if (name != "TryGetNextRecording" && name != "TryPeek") return null;
                // The lock keeps the dequeue consistent if calls arrive from more than one thread.
                lock (next)
                {
                    if (next.Count == 0) return false;
                    // args[0] is the out parameter that receives the item.
                    args[0] = next.Dequeue();
                    return true;
                }
            });
        }

        // The same queue, whose count query fails as on a database error.
        private static IBlockingFileCollection Uncountable(IBlockingFileCollection queue)
        {
            // Keeps the existing handler, so every member other than Count behaves as before.
            var on = ((Fake)(object)queue).On;
            ((Fake)(object)queue).On = (name, args) => name == "Count" ? throw new InvalidOperationException("database is locked") : on(name, args);
            return queue;
        }

        /// <summary>
        /// Every member returns the file name of its first argument, such as "r-alice-1.opus". The
        /// user is always alice, so paths naming bob are another user's recordings.
        /// </summary>
        private static readonly ISystemIOService Disk = Fake.Of<ISystemIOService>((name, args) => Path.GetFileName((string)args[0]));
        private static readonly IUserInfoCacheService User = Fake.Of<IUserInfoCacheService>((name, args) => new UserInfo { UserName = "alice" });
        private static readonly IDatabaseQueueManager Database = Fake.Of<IDatabaseQueueManager>((name, args) => name == "get_IsStarted" ? (object)true : null);

        private static List<(string Name, object[] Args)> Wait(AbstractFileProcessor processor, IBlockingFileCollection queue, Func<List<(string Name, object[] Args)>, bool> done)
        {
            processor.Initialize(Path.GetTempPath());
            var calls = Fake.CallsOf(queue);
            // Polls every 50 ms for at most 200 rounds, about 10 seconds. If the condition is
            // never met, the processor is still disposed and the assertions fail on the calls made
            // so far instead of hanging.
            for (var i = 0; i < 200 && !done(calls); i++) Thread.Sleep(50);
            processor.Dispose();
            // The copy is taken under the list's lock because the fake may still be recording
            // calls.
            lock (calls) return calls.ToList();
        }

        private List<(string Name, object[] Args)> Run(IBlockingFileCollection queue, CallRecordUploadResult uploadResult, Func<List<(string Name, object[] Args)>, bool> done)
        {
            // The manager answers every call with the given result.
            var manager = Fake.Of<ICallRecordManager>((name, args) => uploadResult);
            return Wait(new CloudUploadProcessor(Fake.Of<ILogService>(), null, Disk, User, Database, queue, _transcription,
                null, new TplTaskFactory(), manager, Fake.Of<ICallRecordingUploadService>(), _reconciliation), queue, done);
        }

        private List<object[]> Reconciled() => Fake.CallsOf(_reconciliation).Select(c => c.Args).ToList();

        [Fact]
        public void TheUsersRecordingIsUploadedMarkedAndSentToTranscription()
        {
            var recording = new RecordingFileQueueItem { Id = 1, Path = "r-alice-1.opus", FileBytes = new byte[] { 1, 2 } };

            var calls = Run(Queue(recording), CallRecordUploadResult.Success, c => Fake.CallsOf(_reconciliation).Any());

            Assert.Contains(calls, c => c.Name == "UpdateCloudUploadStatus" && c.Args[0] == recording);
            // Args[1] is 2, the length of the recording's FileBytes.
            Assert.Contains(Fake.CallsOf(_transcription), c => c.Name == "PrepareTranscriptionRequest" && (int)c.Args[1] == 2);
            var reconciled = Assert.Single(Reconciled());
            Assert.Equal(Event.RecordingUploadCloud, reconciled[0]);
            // reconciled holds the arguments of the single reconciliation call: the event is first
            // and the storage is fourth.
            Assert.Equal(DrariRia.Dto.RecordingStorage.CloudAndLocal, reconciled[3]);
        }

        [Fact]
        public void TheUsersRecordingIsStillUploadedWhenTheQueueCannotBeCountedAtStart()
        {
            var queue = Uncountable(Queue(new RecordingFileQueueItem { Id = 1, Path = "r-alice-1.opus", FileBytes = new byte[] { 1 } }));

            var calls = Run(queue, CallRecordUploadResult.Success, c => Fake.CallsOf(_reconciliation).Any());

            Assert.Contains(calls, c => c.Name == "UpdateCloudUploadStatus");
        }

        [Fact]
        public void AnotherUsersRecordingIsHeldBackADayAndAFailureIsReportedOnceWithAGrowingBackoff()
        {
            var others = new RecordingFileQueueItem { Id = 1, Path = "r-bob-1.opus", FileBytes = new byte[] { 1 } };
            var unreadable = new RecordingFileQueueItem { Id = 2, Path = Path.Combine(Path.GetTempPath(), "r-alice-2.opus") };
            File.WriteAllBytes(unreadable.Path, new byte[] { 1 });

            // The unreadable entry is queued twice so that the retry delay can be observed, and
            // the wait ends after three timestamp updates.
            var calls = Run(Queue(others, unreadable, unreadable), CallRecordUploadResult.Success,
                c => c.Count(x => x.Name == "UpdateQueueTimeStamp") == 3);

            var delays = calls.Where(c => c.Name == "UpdateQueueTimeStamp").Select(c => ((long)c.Args[0], (int)c.Args[1]));
            // Another user's entry is delayed 86400 seconds, one day. The unreadable one waits 60
            // and then 120 seconds, so the delay doubles with each failure, yet only one failure
            // reaches reconciliation.
            Assert.Equal(new[] { (1L, 86400), (2L, 60), (2L, 120) }, delays);
            var reconciled = Assert.Single(Reconciled());
            Assert.Equal(Event.RecordingUploadFailedCloud, reconciled[0]);
            Assert.Contains("failureReason=fileBytesNull", (string)reconciled[1]);
            File.Delete(unreadable.Path);
        }

        [Fact]
        public void TheUsersRecordingIsUploadedToTheLocalServiceUnderItsCallRecordType()
        {
            // The "icm-" prefix becomes CallRecordType.Intercom in the upload arguments.
            var recording = new RecordingFileQueueItem { Id = 1, Path = "icm-alice-1.opus", FileBytes = new byte[] { 1 } };
            var local = Fake.Of<ILocalUploadService>((name, args) => true);
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_CallAnalytics" ? new CallAnalytics { LocalRecordingUri = "http://analytics" } : null);
            var queue = Queue(recording);

            var calls = Wait(new LocalRecordingProcessor(Fake.Of<ILogService>(), preferences, Disk, User, local, Database, queue,
                null, new TplTaskFactory(), _reconciliation), queue, c => c.Any(x => x.Name == "UpdateLocalUploadStatus"));

            // The local upload gets the item, its call record type and the analytics URI from the
            // user's preferences.
            Assert.Equal(new object[] { recording, CallRecordType.Intercom, "http://analytics" }, Assert.Single(Fake.CallsOf(local)).Args);
            var reconciled = Assert.Single(Reconciled());
            Assert.Equal(Event.RecordingUploadLocal, reconciled[0]);
        }

        // Neither entry is handed out again at once: a missing file is marked done locally, another
        // user's recording is held back a day with its entry kept.
        [Fact]
        public void AMissingRecordingIsMarkedDoneLocallyAndAnotherUsersIsHeldBackADay()
        {
            var missing = new RecordingFileQueueItem { Id = 1, Path = Path.Combine(Path.GetTempPath(), "icm-alice-gone.opus") };
            var others = new RecordingFileQueueItem { Id = 2, Path = "icm-bob-1.opus", FileBytes = new byte[] { 1 } };
            var queue = Queue(missing, others);

            // The wait ends after two queue updates whose names start with Update, one for each
            // entry.
            var calls = Wait(new LocalRecordingProcessor(Fake.Of<ILogService>(), null, Disk, User, Fake.Of<ILocalUploadService>(), Database, queue,
                null, new TplTaskFactory(), _reconciliation), queue, c => c.Count(x => x.Name.StartsWith("Update")) == 2);

            Assert.Contains(calls, c => c.Name == "UpdateLocalUploadStatus" && c.Args[0] == missing);
            Assert.Contains(calls, c => c.Name == "UpdateQueueTimeStamp" && (long)c.Args[0] == 2 && (int)c.Args[1] == 86400);
        }

        [Fact]
        public void TheLocalProcessorStillRunsWhenTheQueueCannotBeCountedAtStart()
        {
            var missing = new RecordingFileQueueItem { Id = 1, Path = Path.Combine(Path.GetTempPath(), "icm-alice-gone.opus") };
            // Only the initial count fails; taking items still works, so the missing file must
            // still be marked.
            var queue = Uncountable(Queue(missing));

            var calls = Wait(new LocalRecordingProcessor(Fake.Of<ILogService>(), null, Disk, User, Fake.Of<ILocalUploadService>(), Database, queue,
                null, new TplTaskFactory(), _reconciliation), queue, c => c.Any(x => x.Name == "UpdateLocalUploadStatus"));

            Assert.Contains(calls, c => c.Name == "UpdateLocalUploadStatus" && c.Args[0] == missing);
        }
    }
}
