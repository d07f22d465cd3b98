/*
 * Runs the recording upload queue against real per-user SQLite stores and the real file system.
 * The tests check three things: an entry stays due for each upload target until both have taken
 * it, duplicate and missing files are not queued, and a delayed entry is held back. Each test
 * builds its own queue through Queue, which starts both database managers for a new user and
 * returns the folder beside their database file. Recording writes the audio files into that
 * folder, and the queue later reads them back through Disk.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    public class RecordingQueueTests
    {
        // The queue only logs through this; every call answers its default.
        public class Silent : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        // The file calls the queue makes, on the real file system.
        public class Disk : DispatchProxy
        {
            /// <summary>
            /// Every call the queue makes here takes the path as its first argument, and any other
            /// file call throws NotSupportedException, so a test fails at once if the queue starts
            /// using one.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var path = (string)args[0];
                switch (targetMethod.Name)
                {
                    case nameof(ISystemIOService.FileExists): return File.Exists(path);
                    case nameof(ISystemIOService.FileReadAllBytes): return File.ReadAllBytes(path);
                    case nameof(ISystemIOService.FileCreationTimeUtc): return File.GetCreationTimeUtc(path);
                    // Last write time comes back in local time and creation time in UTC, as the
                    // File methods return them.
                    case nameof(ISystemIOService.FileGetLastWriteTime): return File.GetLastWriteTime(path);
                    default: throw new NotSupportedException(targetMethod.Name);
                }
            }
        }

        private static readonly ILogService Log = DispatchProxy.Create<ILogService, Silent>();

        private static IBlockingFileCollection Queue(out string folder)
        {
            // Each call starts both managers for a user name that no other call has used.
            var user = "test-" + Guid.NewGuid().ToString("N");
            var recordings = new RecordingQueueDatabaseManager(Log);
            var database = new DatabaseQueueManager(Log);
            // Both managers must start for the same user before the collection is built, and a
            // failed start ends the test here.
            Assert.True(recordings.Start(user));
            Assert.True(database.Start(user));
            folder = Path.GetDirectoryName(recordings.SqliteDbFilePath);
            return new BlockingFileCollection(Log, recordings, database, DispatchProxy.Create<ISystemIOService, Disk>());
        }

        private static RecordingFileQueueItem Recording(string folder, string name, RecordingStorage target)
        {
            var path = Path.Combine(folder, name);
            // Three bytes make FileExists true and give FileReadAllBytes content to compare
            // against in the first test.
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return new RecordingFileQueueItem { Path = path, UploadStatus = target };
        }

        [Fact]
        public void QueuedRecordingIsHandedToEachTargetUntilBothHaveIt()
        {
            var queue = Queue(out var folder);
            queue.Enqueue(Recording(folder, "a.wav", RecordingStorage.Both));

            // Peeking for the Azure target loads the file's bytes into the item, here {1, 2, 3}.
            Assert.True(queue.TryPeek(out var item, CancellationToken.None, RecordingStorage.Azure));
            Assert.Equal(new byte[] { 1, 2, 3 }, item.FileBytes);
            queue.UpdateCloudUploadStatus(item);
            Assert.False(queue.TryGetNextRecording(out _, CancellationToken.None));   // the cloud has it
            Assert.True(queue.TryPeek(out item, CancellationToken.None, RecordingStorage.Local));
            // Only after the local target also reports does the entry count as Uploaded and become
            // the single entry from GetUploadedEntries.
            queue.UpdateLocalUploadStatus(item);

            Assert.Equal(RecordingStorage.Uploaded, queue.GetRecordingQueueItemById(item).UploadStatus);
            Assert.Single(queue.GetUploadedEntries(CancellationToken.None));
        }

        [Fact]
        public void AFileIsQueuedOnceAndAMissingFileNotAtAll()
        {
            var queue = Queue(out var folder);
            var recording = Recording(folder, "b.wav", RecordingStorage.Local);
            queue.Enqueue(recording);
            // Enqueuing the same path a second time, and a path whose file was never written, both
            // leave the count at one.
            queue.Enqueue(Recording(folder, "b.wav", RecordingStorage.Local));
            queue.Enqueue(new RecordingFileQueueItem { Path = Path.Combine(folder, "gone.wav") });

            Assert.Equal(1, queue.Count());
            Assert.True(queue.IsExists("b.wav"));
            Assert.False(queue.IsExists("gone.wav"));
        }

        [Fact]
        public void ADelayedRecordingIsNotDueUntilItsTime()
        {
            var queue = Queue(out var folder);
            queue.Enqueue(Recording(folder, "c.wav", RecordingStorage.Azure));
            Assert.True(queue.TryGetNextRecording(out var item, CancellationToken.None));

            // A delay of 60 pushes the entry's time stamp ahead so it is not handed out, and
            // calling again without a delay makes it due at once.
            queue.UpdateQueueTimeStamp(item.Id, 60);
            Assert.False(queue.TryGetNextRecording(out _, CancellationToken.None));
            queue.UpdateQueueTimeStamp(item.Id);
            Assert.True(queue.TryGetNextRecording(out _, CancellationToken.None));
        }
    }
}
