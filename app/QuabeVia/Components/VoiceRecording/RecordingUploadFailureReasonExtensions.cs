/*
 * Maps a call-record upload result to a short camelCase reason string. Five specific failures get
 * their own names, and every other value of the enum falls back to "uploadRejected".
 */
using DrameNix.Common.Components.ActivityRecord;

namespace QuabeVia.Components.VoiceRecording
{
    public static class RecordingUploadFailureReasonExtensions
    {
        public static string ToFailureReason(this CallRecordUploadResult result)
        {
            switch (result)
            {
                case CallRecordUploadResult.FailDatabaseQueueNotStarted:
                    return "databaseQueueNotStarted";
                case CallRecordUploadResult.FailUserInfoUnavailable:
                    return "userInfoUnavailable";
                case CallRecordUploadResult.FailRecordingNotForCurrentUser:
                    return "recordingNotForCurrentUser";
                case CallRecordUploadResult.FailFileBytesNull:
                    return "fileBytesNull";
                case CallRecordUploadResult.FailOnAuthentication401:
                    return "authenticationFailed401";
                // Any result not listed above lands here, including values added to the enum
                // later, so they are reported as "uploadRejected" until they get their own case.
                default:
                    return "uploadRejected";
            }
        }
    }
}
