namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    /// <summary>
    /// Every action a line appearance invoke can carry, including request, split, error and timeout
    /// outcomes.
    /// </summary>
    public enum CloudDialToneInvokeMode
    {
        Automatic,

        Connect,

        Release,

        Hold,

        TransferHold,

        ConferenceHold,

        LineAppearanceRequest,

        ConferenceRequest,

        TransferRequest,

        ConferenceSplit,
        
        BoxOnRelease,

        Error,

        Timeout,

        AssignUnsupervisedConferenceId,
    }
}
