/*
 * Lists the ways an intercom button can be invoked, as a plain enum whose values count up from
 * zero in declaration order.
 */
namespace C9CallTypes.Intercom.Contracts
{
    /// <summary>
    /// Ways an intercom button can be invoked.
    /// </summary>
    public enum IntercomInvokeMode
    { 
        /// <summary>
        /// Automatic is 0, so it is the value of an unset IntercomInvokeMode; adding a member
        /// before Shout renumbers every later one.
        /// </summary>
        Automatic,
        AutoDial, 
        Connect,
        Request,
        Release,
        IntercomAutoAnswer,
        IntercomAutoSpeaker,
        IntercomForceDrop,
        Speaker,
        AutoAnswer,
        Normal,
        Toggle,
        DropOrPower,
        Play,
        ConnectAllAvailable,
        DisconnectAll,
        ConnectAll,
        Static,
        ConjugateDevice,
        ReceiveOnly,
        Disconnect,
        Released,
        Click,
        Press,
        Invoke,
        Cancel,
        ReleaseCall,
        ToggleDevice,
        Invite,
        Answer,
        LastAddressed,
        LastUnanswered,
        Shout
    }
}
