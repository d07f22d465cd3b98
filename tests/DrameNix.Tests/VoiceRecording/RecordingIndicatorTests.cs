using System.Collections.Generic;
using System.IO;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    // The recording indicator: the files the recording services report as recorded, ready and
    // uploaded, the counts and change event the exit progress view reads, and the logout warning.
    public class RecordingIndicatorTests
    {
        private static readonly string A = Path.Combine(Path.GetTempPath(), "a.c9w"), B = Path.Combine(Path.GetTempPath(), "b.c9w");

        private static ICallRecord Record(string file, bool ready) => Fake.Of<ICallRecord>((name, args) => name switch
        {
            "get_RecordingFile" => file,
            "get_ReadyForUpload" => ready,
            _ => null
        });

        [Fact]
        public void A_recording_goes_from_processing_to_pending_to_finished_and_leaves_when_deleted()
        {
            var indicator = new RecordingIndicatorService();
            var events = new List<Dictionary<string, RecordingIndicatorDataState>>();
            indicator.RecordingIndicatorChanged += events.Add;

            // Logon: two files on disk, the second already has a call record that is ready.
            indicator.InitialiseListOnLogon(new[] { A, B }, new List<ICallRecord> { Record("b.c9w", true) });
            Assert.Equal((1, 1, true), (indicator.ProcessingUploadCount, indicator.PendingUploadCount, indicator.WarnLogout));

            // The call record manager names the same recordings by file name or queue path.
            indicator.SetReadyToUpload("a.c9w");
            indicator.MetadataProcessingFinished(B);
            var last = events[events.Count - 1];
            Assert.Equal((50, false), (last["a"].Percentage, last["a"].IsProcessingFinished));
            Assert.Equal((100, true), (last["b"].Percentage, last["b"].IsProcessingFinished));
            Assert.Equal((0, 1), (indicator.ProcessingUploadCount, indicator.PendingUploadCount));

            indicator.MetadataProcessingFinished(A);
            indicator.RecordFileDeleted(A);
            Assert.False(indicator.WarnLogout);
            Assert.Equal(new[] { "b" }, indicator.GetRecordingFilesInProgress().Keys);
        }

        [Fact]
        public void The_file_list_is_replaced_while_call_records_keep_their_files_and_log_off_clears_all()
        {
            var indicator = new RecordingIndicatorService();
            indicator.SetRecordFileList(new[] { "a.c9w", "b.c9w" });
            indicator.SetCallRecordList(new[] { "c.c9w", null });
            indicator.SetRecordFileFromSo(string.Empty);
            indicator.SetRecordFileList(new[] { "b.c9w" });
            Assert.Equal(2, indicator.ProcessingUploadCount);

            // The exit progress view clears the snapshot it was given; the indicator keeps its own.
            indicator.GetRecordingFilesInProgress().Clear();
            Assert.True(indicator.ShowActivity);

            indicator.LogOff();
            Assert.Empty(indicator.GetRecordingFilesInProgress());
        }
    }
}
