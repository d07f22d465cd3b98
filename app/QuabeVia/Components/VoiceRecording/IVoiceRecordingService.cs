// Stands in for IVoiceRecordingService, which no part holds: what VoiceRecordingService offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    using System.Collections.Generic;

    public interface IVoiceRecordingService
    {
        void OnLogon();

        void OnShutdown();

        IEnumerable<string> GetCurrentRecordingFolderContents();
    }
}
