/*
 * Runs the recording queue and cleanup processors against real temporary folders. The file-system
 * fake forwards only the expected calls and throws NotSupportedException for anything else.
 * Deletions go through a location service whose strategy deletes a path only when the test's
 * predicate allows it, which lets a file behave as locked. Each test starts a processor and waits
 * up to ten seconds for the expected call. It then disposes the processor and inspects the
 * recorded calls and the files left on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.VoiceRecording;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    // The voice recording module's background processors: the queue processor hands the user's
    // finished recordings to the upload queue, the cleanup processor deletes uploaded ones.
    public class RecordingProcessorTests
    {
        private static readonly ILogService Log = Fake.Of<ILogService>();

        // The file calls the processors make, on the real file system.
        private static readonly ISystemIOService Disk = Fake.Of<ISystemIOService>((name, args) => name switch
        {
            "DirectoryEnumerateFiles" => Directory.EnumerateFiles((string)args[0]),
            "PathGetFileNameWithoutExtension" => Path.GetFileNameWithoutExtension((string)args[0]),
            "PathChangeExtension" => Path.ChangeExtension((string)args[0], (string)args[1]),
            "FileExists" => File.Exists((string)args[0]),
            _ => throw new NotSupportedException(name)
        });

        /// <summary>
        /// Every location-service member returns a strategy fake. Every strategy call treats its
        /// first argument as a path and deletes that file when mayDelete allows it. Otherwise the
        /// file is left in place and no error is raised.
        /// </summary>
        private static IRecordingLocationService Location(Func<string, bool> mayDelete) => Fake.Of<IRecordingLocationService>((name, args) =>
            Fake.Of<ILocalServiceIoStrategy>((n, a) =>
            {
                if (mayDelete((string)a[0])) File.Delete((string)a[0]);
                return null;
            }));

        private static string Folder()
        {
            // A GUID-named folder for each test keeps runs from seeing each other's files.
            var folder = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string Write(string folder, string name, TimeSpan age)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, new byte[] { 1 });
            // The write time is set age before now, so an age of zero makes the file look as if it
            // is still being written.
            File.SetLastWriteTime(path, DateTime.Now - age);
            return path;
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls every 50 ms up to 200 times, about ten seconds. On timeout it returns without
            // failing, so the assertions that follow report what went wrong.
            for (var i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
        }

        [Fact]
        public void OnlyTheUsersSettledRecordingsAreQueuedAndARepeatedNameIsDeleted()
        {
            var folder = Folder();
            var ready = Write(folder, "r-alice-1.opus", TimeSpan.FromMinutes(1));
            var repeated = Write(folder, "r-alice-2.mp4", TimeSpan.FromMinutes(1));
            Write(folder, "r-alice-3.opus", TimeSpan.Zero);            // still being written
            Write(folder, "r-bob-4.opus", TimeSpan.FromMinutes(1));    // another user's
            Write(folder, "r-alice-5.wav", TimeSpan.FromMinutes(1));   // not a recording
            // The queue fake reports an existing entry only for the stem of the .mp4 file.
            // IsExists is asked with the name without its extension, and that file is the repeated
            // one the processor must delete rather than queue.
            var queue = Fake.Of<IBlockingFileCollection>((name, args) => name == "IsExists" ? (object)((string)args[0] == "r-alice-2") : null);
            // Every user-info call returns the same user, so only that user's recordings qualify
            // for the queue.
            var user = Fake.Of<IUserInfoCacheService>((name, args) => new UserInfo { UserName = "alice" });
            // The location fake allows every deletion, so the repeated file is really removed from
            // disk.
            var processor = new RecordingQueueProcessor(Log, null, Disk, user, queue, new TplTaskFactory(), Location(p => true));

            processor.Initialize(folder);
            // Waits until the repeated file has gone and an enqueue has been recorded.
            WaitFor(() => !File.Exists(repeated) && Fake.CallsOf(queue).Any(c => c.Name == "Enqueue"));
            processor.Dispose();

            var queued = Fake.CallsOf(queue).Where(c => c.Name == "Enqueue").Select(c => (RecordingFileQueueItem)c.Args[0]).ToList();
            // Of the five files, only this user's settled .opus is queued, marked as stored
            // locally. The fresh file, the other user's file, the .wav and the repeated .mp4 are
            // not queued.
            Assert.Equal((ready, RecordingStorage.Local), (queued.Single().Path, queued.Single().UploadStatus));
            Assert.False(File.Exists(repeated));
        }

        [Fact]
        public void AnUploadedRecordingIsDeletedAndALockedOneRetriedLater()
        {
            var folder = Folder();
            // Three queue items with different upload statuses. The Uploaded one should be
            // removed, b is the one that cannot be deleted, and c has Cloud status.
            var uploaded = new RecordingFileQueueItem { Id = 1, Path = Write(folder, "a.opus", TimeSpan.Zero), UploadStatus = RecordingStorage.Uploaded };
            var wav = Write(folder, "a.wav", TimeSpan.Zero);
            var locked = new RecordingFileQueueItem { Id = 2, Path = Write(folder, "b.opus", TimeSpan.Zero), UploadStatus = RecordingStorage.None };
            var pending = new RecordingFileQueueItem { Id = 3, Path = Write(folder, "c.opus", TimeSpan.Zero), UploadStatus = RecordingStorage.Cloud };
            var handedOut = 0;
            // GetUploadedEntries returns the three items on the first call only.
            // Interlocked.Exchange gives every later call, from any thread, an empty array, so
            // each item is handed out once.
            var queue = Fake.Of<IBlockingFileCollection>((name, args) =>
                name == "GetUploadedEntries" ? (Interlocked.Exchange(ref handedOut, 1) == 0 ? new[] { uploaded, locked, pending } : new RecordingFileQueueItem[0]) : null);
            var indicator = Fake.Of<IRecordingIndicatorService>();
            // The location fake refuses to delete any path that starts with the b file's stem, so
            // that file behaves as locked.
            var processor = new RecordingCleanupProcessor(Log, null, Disk, Fake.Of<IDatabaseQueueManager>(), queue,
                Location(p => !p.StartsWith(Path.Combine(folder, "b"))), indicator, new TplTaskFactory());

            processor.Initialize(folder);
            // Waits until the locked item's retry has been recorded through UpdateQueueTimeStamp.
            WaitFor(() => Fake.CallsOf(queue).Any(c => c.Name == "UpdateQueueTimeStamp"));
            processor.Dispose();

            // Both the uploaded .opus and the .wav that shares its stem are gone from disk.
            Assert.False(File.Exists(uploaded.Path) || File.Exists(wav));
            Assert.Same(uploaded, Fake.CallsOf(queue).Single(c => c.Name == "UpdateDeleteToNoneStatus").Args[0]);
            // The locked item, id 2, is passed to UpdateQueueTimeStamp as a long together with the
            // value 120.
            Assert.Equal(new object[] { 2L, 120 }, Fake.CallsOf(queue).Single(c => c.Name == "UpdateQueueTimeStamp").Args);
            // The recording indicator is called exactly once, with the deleted recording's path.
            Assert.Equal(uploaded.Path, Fake.CallsOf(indicator).Single().Args[0]);
            // The item with Cloud status is left on disk.
            Assert.True(File.Exists(pending.Path));
        }
    }
}
