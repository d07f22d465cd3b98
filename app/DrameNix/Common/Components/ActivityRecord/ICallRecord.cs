/*
 * Stored call record: identifiers, recording file, upload source and storage, a readiness flag and
 * a failed-attempt counter. ReadyForUpload can only be read here; every other member can also be
 * set.
 */
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface ICallRecord
    {
        bool ReadyForUpload { get; }

        int Id { get; set; }
        string C9RefNum { get; set; }

        string UcId { get; set; }
        string Ts { get; set; }
        /// <summary>
        /// File name of recording associated with call record
        /// </summary>
        string RecordingFile { get; set; }
        UploadSource UploadSource { get; set; }
        RecordingStorage RecordingStorage { get; set; }
        int FailedUploadAttempts { get; set; }
    }
}
