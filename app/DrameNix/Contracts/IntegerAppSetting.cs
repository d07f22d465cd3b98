/*
 * Keys for integer settings, which IAppSettingsService.Get returns as int?.
 */
namespace DrameNix.Contracts
{
    public enum IntegerAppSetting
    {
        TempMaxRpcPort,
        TempMinRpcPort,
        TransferHoldToHoldInSeconds,
        RtpStartPort,
        LocalRecordingFileUploadInterval,
        LocalRecordingFileUploadRetries,
        MaxArchiveFiles,
        RecordingFileExpiryInSeconds,
        CrJanitorSleepIntervalMinutes,
        CrJanitorOldRecordAgeInDays,
        LogHistoryInDays,

        // Members below are added from the callers.
        HoldTimeInSecs,
        SipRTPPortNumber,
        /// <summary>
        /// RtpMax (0), RtpMin (1) and NewHoldRecordExpiryInSeconds (2) reuse the values of the
        /// first three members, so each alias reads the same setting as the member it names.
        /// </summary>
        RtpMax = TempMaxRpcPort,
        RtpMin = TempMinRpcPort,
        NewHoldRecordExpiryInSeconds = TransferHoldToHoldInSeconds
    }
}
