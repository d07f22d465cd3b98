// Stands in for IRecordingInitializer, which no part holds: a recording processor that RecordingUploader
// starts on the recording folder and stops.
namespace QuabeVia.Components.VoiceRecording
{
    using System;

    public interface IRecordingInitializer : IDisposable
    {
        void Initialize(string recordingPath);
    }
}
