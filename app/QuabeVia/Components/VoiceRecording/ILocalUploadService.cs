// Stands in for ILocalUploadService, which no part holds: what LocalUploadService offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    using DrameNix.Common.Models;

    public interface ILocalUploadService
    {
        bool Upload(RecordingFileQueueItem recordingFile, CallRecordType crType, string uri);
    }
}
