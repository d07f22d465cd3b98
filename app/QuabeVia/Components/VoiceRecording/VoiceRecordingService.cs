/*
 * Starts and stops voice recording around the user's session, based on the cached general
 * preferences. On logon, when recording is enabled, it initializes the uploader with the recording
 * path and then turns recording on with the stereo preference. On shutdown it disposes the
 * uploader and then turns recording off. Folder listing is passed straight through to the
 * uploader.
 */
using System.Collections.Generic;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;

namespace QuabeVia.Components.VoiceRecording
{
    public class VoiceRecordingService : IVoiceRecordingService
    {
        private readonly IAudioControl _audioControl;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IRecordingUploader _recordingUploader;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public VoiceRecordingService(IAudioControl audioControl, IUserPreferenceCacheService userPreferenceCacheService, IRecordingUploader recordingUploader, IRecordingLocationService recordingLocationService)
        {
            _audioControl = audioControl;
            _userPreferenceCacheService = userPreferenceCacheService;
            _recordingUploader = recordingUploader;
            _recordingLocationService = recordingLocationService;
        }

        public void OnLogon()
        {
            if (!_userPreferenceCacheService.General.VoiceRecording)
            {
                return;
            }

            // The uploader is initialized before recording is configured, so its folder and
            // processors are in place before audio is written to that path.
            _recordingUploader.Initialize(_recordingLocationService.RecordingPath);
            _audioControl.ConfigureRecording(true, _recordingLocationService.RecordingPath, _userPreferenceCacheService.General.VoiceRecordingStereo);
        }

        public void OnShutdown()
        {
            // Shutdown does nothing unless a General preference set exists and recording is
            // enabled at the moment of the call.
            if (_userPreferenceCacheService.General == null || !_userPreferenceCacheService.General.VoiceRecording)
            {
                return;
            }

            // Teardown runs in the reverse of OnLogon's order: the uploader is disposed first,
            // then recording is switched off with stereo passed as false.
            _recordingUploader.Dispose();
            _audioControl.ConfigureRecording(false, _recordingLocationService.RecordingPath, false);
        }

        public IEnumerable<string> GetCurrentRecordingFolderContents()
        {
            // Returns an empty sequence if recording was never enabled at logon, since the
            // uploader then has no wave processor.
            return _recordingUploader.GetCurrentRecordingFolderContents();
        }
    }
}
