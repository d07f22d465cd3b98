/*
 * Runs the wave file processor over a real temporary folder holding one .c9w file written a minute
 * ago. The codec, queue, call records and reconciliation service are faked. The processor works on
 * a TPL task factory, so the test polls the queue fake until an Enqueue is recorded. It then
 * disposes the processor before checking the queued item and the single reconciliation call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using MineTra.Contracts;
using QuabeVia.Components.VoiceRecording;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    // The wave file processor converts the settled .c9w recordings of the recording folder and
    // queues them for upload, reporting each as ready to the reconciliation service.
    public class C9WavFileProcessorTests
    {
        [Fact]
        public void ASettledRecordingIsConvertedQueuedAndReportedReady()
        {
            var folder = Path.Combine(Path.GetTempPath(), "c9w-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "r-alice-1.c9w");
            File.WriteAllBytes(file, new byte[10]);
            // Setting the write time a minute back makes the file count as settled rather than
            // still being written.
            File.SetLastWriteTime(file, DateTime.Now - TimeSpan.FromMinutes(1));
            // Only directory listing and the file name without extension reach the real file
            // system. Every other member answers with the file name of its first argument.
            var disk = Fake.Of<ISystemIOService>((name, args) => name switch
            {
                "DirectoryEnumerateFiles" => Directory.EnumerateFiles((string)args[0]),
                "PathGetFileNameWithoutExtension" => Path.GetFileNameWithoutExtension((string)args[0]),
                _ => Path.GetFileName((string)args[0])
            });
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_General" ? new DrameNix.Common.Components.UserPreferences.General() : null);
            // Every codec call returns one byte with speech durations 2 and 1. These reappear as 2
            // and 1 in the reconciliation call, beside a media duration of 3000.
            var codec = Fake.Of<ICodecService>((name, args) => new C9ConvertResult { Bytes = new byte[] { 7 }, TransmittedSpeechDuration = 2, ReceivedSpeechDuration = 1 });
            var queue = Fake.Of<IBlockingFileCollection>();
            var records = Fake.Of<ICallRecordManager>((name, args) => new List<ICallRecord>());
            var reconciliation = Fake.Of<ICallRecordReconciliationService>();
            var processor = new C9WavFileProcessor(Fake.Of<ILogService>(), preferences, disk, null, Fake.Of<IVdiModeService>(), new TplTaskFactory(),
                null, null, codec, queue, records, Fake.Of<IRecordingIndicatorService>(), reconciliation);

            processor.Initialize(folder);
            // Polls every 50 ms for up to 200 tries, about ten seconds. If the processor never
            // enqueues, the Single below fails instead of the test hanging.
            for (var i = 0; i < 200 && !Fake.CallsOf(queue).Any(c => c.Name == "Enqueue"); i++) Thread.Sleep(50);
            processor.Dispose();

            var queued = (RecordingFileQueueItem)Fake.CallsOf(queue).Single(c => c.Name == "Enqueue").Args[0];
            Assert.Equal((file, 3000L), (queued.Path, queued.MediaDurationMilliseconds));
            var reconciled = Fake.CallsOf(reconciliation).Single().Args;
            // The argument at index 1 is left out of the comparison. The rest are the event, the
            // file name, Unknown storage, the 3000 media duration and the two speech durations.
            Assert.Equal(new object[] { Event.RecordingReady, "r-alice-1.c9w", DrariRia.Dto.RecordingStorage.Unknown, 3000L, 2L, 1L },
                reconciled.Where((a, i) => i != 1));
            // The folder is deleted only when every assertion above has passed.
            Directory.Delete(folder, true);
        }
    }
}
