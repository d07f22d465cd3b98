// ReleaseReason stands in the namespace its callers name (DrameNix.Common.DialPadState.CallConnections),
// with the members after Other added from its callers.
namespace DrameNix.Common.DialPadState.CallConnections
{
    /// <summary>
    /// Reason attached to a call release. No member sets a value, so each takes its position: None
    /// is 0 and Other is 19. Inserting a member anywhere shifts every member after it, which
    /// matters wherever the numbers are stored or compared.
    /// </summary>
    public enum ReleaseReason
    {
        None,
        GlobalReleaseUI,
        GlobalReleaseBB,
        Group,
        Ringdown,
        Shoutdown,
        Intercom,
        Hoot,
        IncomingPbx,
        BargePbx,
        ConnectPbx,
        ResumePbx,
        ResumeRemotePbx,
        ToggleDevicePbx,
        HangUpPbxUI,
        HangUpPbxBB,
        OpenDialPad,
        CloudDialTone,
        CloudDialToneBoxOn,
        Other,
        AcceptSharedLine,
        AdHocAllCalls,
        AlreadyConnected,
        AudioDevice,
        AutoHoldDisabled,
        BBSwitch,
        Barge,
        BoxOn,
        ButtonBoardHangUp,
        C2C,
        C2CIn,
        C9SessionTimeout,
        CallAnswered,
        CallBarged,
        CallHistory,
        CdtBoxOn,
        ConferenceCallOnOtherDevice,
        ConferenceEnded,
        Controller,
        DialTone,
        ErrorCdtConnectionFailure,
        ErrorOnC2CRequest,
        Hold,
        IncomingAnswered,
        IntercomRelease,
        LocalHangUp,
        Micaccess,
        NiceDayGolfClap,
        OutgoingCallReleased,
        OutgoingTrying,
        Release,
        ReplacePin,
        RingDownRelease,
        SetupIntercom,
        ShoutDownRelease,
        SylkPresenceAnswered,
        Unknown,
        User,
        UserButton
    }
}

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Source of a dial tone dial pad toggle, the first argument of
    /// IButtonStore.ToggleDialToneDialPad.
    /// </summary>
    public enum ToggleDialToneDialPadFrom { IdleLineAppearance, Other, CallWell, Dialog,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        CallAppearance }

    /// <summary>
    /// Source of an intercom dial pad toggle, the first argument of
    /// ToggleDynamicGroupIntercomDialPad.
    /// </summary>
    public enum ToggleIntercomDialPadFrom { CallHistory, C9Device, Other, FunctionKey }

    /// <summary>
    /// Source of a recording toggle, passed as a nullable value to
    /// IRecordingOnDemandAware.ToggleRecording.
    /// </summary>
    public enum ToggleRecordingFrom { ContextMenu, Callwell, Cloudhub, Button, RecordingOnDemandButton }
}
