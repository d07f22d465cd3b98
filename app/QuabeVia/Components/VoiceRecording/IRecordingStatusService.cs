// Stands in for IRecordingStatusService, which no part holds: what RecordingStatusService offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    public interface IRecordingStatusService
    {
        bool HasPendingRecordings { get; }

        void OnLogin();

        void OnLogOff();
    }
}
