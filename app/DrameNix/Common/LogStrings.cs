/*
 * Holds constant log text for VDI setup, device and version info, call record uploads and firmware
 * checks. Many constants are fragments rather than whole messages: they carry leading or trailing
 * spaces, commas, colons, brackets or equals signs, so a caller can concatenate a value straight
 * after them or put a number straight in front of them.
 */
namespace DrameNix.Common
{
    public static class LogStrings
    {
        // VDI info constants
        public const string getVersionJsonOperationsTimedOut = "GetVersion: JSON operations timed out.";
        public const string versionIs = "Version is ";
        public const string pingSetupJsonOperationsTimedOut = "PingSetup: JSON operations timed out.";
        public const string doVdiInMode = "Do VDI in mode";
        /// <summary>
        /// Starts with a comma, so appending 1 after earlier text gives ", _useRpcProxy=1".
        /// </summary>
        public const string useRpcProxyEquals = ", _useRpcProxy=";

        // Device Info constants

        public const string cloud9TraderVersion = "Cloud 9 Trader version ";
        public const string cloud9TraderProductVersion = "product: ";
        public const string cloud9TraderLocalVersion = ", internal: ";
        public const string cloud9TraderNotAProductVersion = "internal only: ";
        /// <summary>
        /// Begins with "%", so a number goes in front: 42 followed by this reads "42% CPU
        /// utilization on thin client".
        /// </summary>
        public const string percentCpuUtilizationOnThinClient = "% CPU utilization on thin client";
        public const string percentMemoryUtilizationOnThinClient = "% memory utilization on thin client";
        public const string percentCpuUtilization = "% CPU utilization";
        public const string mbMemoryAvailable = "MB memory available";
        public const string userPrefsDownloadCompletedVoiceRecording = "User Prefs Download completed , VoiceRecording: ";
        public const string localRecordingEnabled = ", LocalRecording Enabled: ";
        public const string localUri = ", Local URI: ";
        public const string recordingServerUri = ", RecordingServerUri: ";
        public const string recordingStorage = ", RecordingStorage: ";

        // Call Record Uploader constants
        public const string addedRecordingNotificationToTheCallRecordNotificationRetriesDbForFilename = "added recording notification to the Call_Record_Notification_Retries database for filename=";
        /// <summary>
        /// The leading space lets it follow a filename on the same line, as in "filename=a.wav
        /// httpstatusCode=500".
        /// </summary>
        public const string httpStatusCode = " httpstatusCode=";
        public const string httpStatusText = " httpStatusText=";

        // EWC Firmware
        public const string cloudMainCpuVersionIs = "Cloudhub main CPU version is [";
        /// <summary>
        /// Closes the bracket opened by cloudMainCpuVersionIs: with version 1.2 the pair reads
        /// "Cloudhub main CPU version is [1.2] from hardware".
        /// </summary>
        public const string fromHardware = "] from hardware";
        public const string requiredFirmware = "RequiredFirmware";
        public const string unprocessedSqliteRecordingsCloudCount = "Unprocessed sqlite recordings cloud count=";
        public const string unprocessedSqliteRecordingsLocalCount = "Unprocessed sqlite recordings local count=";
        public const string pendingRecordingsCount = "Pending Recordings count=";
    }
}
