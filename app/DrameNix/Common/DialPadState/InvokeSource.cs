/*
 * Where an invoke came from, passed to IInvokable.Invoke. No member sets a value, so Ui is 0 and
 * each later member is one more than the one before it. Adding or reordering members changes the
 * numbers of the members after it.
 */
namespace DrameNix.Common.DialPadState
{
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
        ActiveLineMenu,
        AppearanceResponse,
        CallHistory,
        CallWell,
        CallWellDialPad,
        LeftPanel,
        Local,
        LocalRingset,
        PB,
        Unknown,
        AutoHold,
        ButtonBoardSoftKey,
        CallManager,
        Channel,
        Default,
        DialPad,
        MiddleWare,
        OffHook,
        P2P,
        Pbx,
        PbxMenuItem,
        User,

        // Added from the callers: the dynamic intercom service tells a redial apart.
        Redial
    }
}
