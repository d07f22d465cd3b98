// Stands in for IRecordingUploader, which no part holds: what RecordingUploader offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    using System;
    using System.Collections.Generic;

    public interface IRecordingUploader : IDisposable
    {
        void Initialize(string recordingPath);

        IEnumerable<string> GetCurrentRecordingFolderContents();
    }
}
