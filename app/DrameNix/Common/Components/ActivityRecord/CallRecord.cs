/*
 * A mutable holder for one call record's identifiers, recording file, storage mode and upload
 * progress. IsComplete has a private setter that nothing here sets, so it stays false.
 */
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class CallRecord : ICallRecord
    {
        public bool ReadyForUpload { get; set; }

        public int Id { get; set; }

        public string C9RefNum { get; set; }

        public string UcId { get; set; }

        public string Ts { get; set; }

        public string RecordingFile { get; set; }

        public UploadSource UploadSource { get; set; }

        public RecordingStorage RecordingStorage { get; set; }

        public int FailedUploadAttempts { get; set; }

        public bool IsComplete { get; private set; }
    }
}
