namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Where an invoke came from.
    /// </summary>
    public enum InvokeSource
    {
        Ui,
        Hardware,
        Auto,
        Remote,
        DiagnosticProcessor,
        Symphony,
        GatewayInstantMessageResponse,
        UnsupervisedConferencePeerRequest,

        // Members below are added from the callers.
        AutoHold,
        ButtonBoardSoftKey,
        CallHistory,
        CallManager,
        Channel,
        Default,
        DialPad,
        MiddleWare,
        OffHook,
        P2P,
        Pbx,
        PbxMenuItem,
        User
    }
}
