namespace DrameNix.Common.Components.ActivityRecord
{
    /// <summary>
    /// Enums used in the responses from CloudHub after a record (or recording) is uploaded OR
    /// Enums used internally for tracking the state of the call
    /// </summary>
    public enum CallRecordUploadResult
    {
        /// <summary>
        /// The explicit values show these numbers are meant to stay fixed, so keep them when adding
        /// new entries.
        /// </summary>
        Fail = 0,
        /// <summary>
        /// A transient failure, marking the upload as one that may be tried again.
        /// </summary>
        FailTransient = 1,
        Success = 2,
        FailDatabaseQueueNotStarted = 3,
        FailUserInfoUnavailable = 4,
        FailRecordingNotForCurrentUser = 5,
        FailFileBytesNull = 6,
        FailOnAuthentication401 = 7,

        // Members below are added from the callers: the same results under the names they use.
        FailPermanent = Fail,
        FailInvalidAccessCredentials = FailOnAuthentication401
    }
}
