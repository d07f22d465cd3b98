namespace C9CallTypes.Pbx.Contracts.ActivityRecord
{
    using C9CallTypes.Pbx.Contracts.Services.CallManager;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts;


    /// <summary>
    /// Defines a service to handle call recording.
    /// </summary>
    public partial interface IPbxRecordingService
    {

        /// <summary>
        /// Sends the start activity record.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        void SendStartActivityRecord(ICallModel callModel);

        /// <summary>
        /// Sends the stop activity record.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        void SendStopActivityRecord(ICallModel callModel);
        /// <summary>
        /// Resets the record file counter.
        /// </summary>
        void ResetFileCounter(ICallModel callModel);
        /// <summary>
        /// Prepares the recording service; call it before any of the send methods.
        /// </summary>
        void Setup();

        /// <summary>Sends the toggle activity record.</summary>
        void SendToggleActivityRecord(ICallModel callModel, bool isStop);
        /// <summary>
        /// Switches recording for the call to a new file, for example when a file limit is reached;
        /// CallRecFileCounter on the call tracks how many files there have been.
        /// </summary>
        void RotateRecordingFile(ICallModel callModel, string recordingFile);
    }
}
