namespace MineTra.Contracts.Gateway.Models
{
    public enum RecordedWhen
    {
        /// <summary>
        /// Explicit numbers from 0 to 4; add new entries with new values only.
        /// </summary>
        SocketObjectReceived = 0,
        StateMachineResult = 1,
        IdleOfflineIgnore = 2,
        ActivityRecordGenerate = 3,
        UserLogin = 4,

        // Added from the callers: a received socket object under the name the button load step uses.
        Received = SocketObjectReceived,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        After = 5
    }
}
