// Stands in for RecordingFolderSetupResult, which no part holds: what RecordingServiceManager
// answers when it sets up the user's recording folder (success, whether the folder is the app's
// local one, and its path), written from it and from RecordingLocationService.
namespace DrameNix.Common.Components.OS
{
    public class RecordingFolderSetupResult
    {
        public RecordingFolderSetupResult(bool isSuccess, bool isLocal, string recordingPath)
        {
            IsSuccess = isSuccess;
            IsLocal = isLocal;
            RecordingPath = recordingPath;
        }

        public bool IsSuccess { get; }

        public bool IsLocal { get; }

        public string RecordingPath { get; }
    }
}
