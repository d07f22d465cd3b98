namespace C9CallTypes.Intercom.Contracts
{
    /// <summary>
    /// Ways an intercom button can be invoked.
    /// </summary>
    public enum IntercomInvokeMode
    { 
        Automatic,
        AutoDial, 
        Connect,
        Request,
        Release,
        IntercomAutoAnswer,
        IntercomAutoSpeaker,
        IntercomForceDrop
    }
}
