namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Why a call was released; UI and BB tell apart screen and button board requests.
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
        Other
    }

    /// <summary>
    /// Where a dial tone dial pad was opened from.
    /// </summary>
    public enum ToggleDialToneDialPadFrom { IdleLineAppearance, Other }

    /// <summary>
    /// Where an intercom dial pad was opened from.
    /// </summary>
    public enum ToggleIntercomDialPadFrom { CallHistory, C9Device, Other }

    /// <summary>
    /// Where a recording toggle came from.
    /// </summary>
    public enum ToggleRecordingFrom { ContextMenu, Callwell, Cloudhub, Button }
}
