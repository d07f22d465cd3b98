// Stands in for IRecordingFileConvertedEventSubscriber, which no part holds: a worker that
// RecordingUploader wakes when a recording file is converted.
namespace QuabeVia.Components.VoiceRecording
{
    public interface IRecordingFileConvertedEventSubscriber
    {
        void WakeUpWorker();
    }
}
