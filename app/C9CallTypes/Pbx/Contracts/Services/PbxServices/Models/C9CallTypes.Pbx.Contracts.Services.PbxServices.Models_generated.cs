namespace C9CallTypes.Pbx.Contracts.Services.PbxServices.Models
{
    using System;


    /// <summary>
    /// Model class for Call state.
    /// </summary>
    public partial interface ICallIdentity
    {
        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        /// <value>
        ///   The display text.
        /// </value>
        string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        ///   The number.
        /// </value>
        string Number { get; set; }
    }

    /// <summary>
    /// Model class for Call replaces parameter.
    /// </summary>
    public partial interface ICallReplacesInfo
    {
        /// <summary>
        /// Gets or sets the call ld.
        /// </summary>
        /// <value>
        /// The call ld.
        /// </value>
        string CallId { get; set; }

        /// <summary>
        /// Gets or sets the local tag.
        /// </summary>
        /// <value>
        /// The local tag.
        /// </value>
        string LocalTag { get; set; }

        /// <summary>
        /// Gets or sets the remote tag.
        /// </summary>
        /// <value>
        /// The remote tag.
        /// </value>
        string RemoteTag { get; set; }
    }

    /// <summary>
    /// Model class for Extended Sip Instance parameter.
    /// </summary>
    public partial interface IExtendedSipInstance
    {
        /// <summary>
        /// Gets or sets the value that is being used to uniquely identify a call which is p2p.
        /// For session with user in it, it will be same as remote tag. For session with device
        /// it will be CallId with #long session_id field.
        /// </summary>
        /// <value>
        /// The call instance identifier.
        /// </value>
        string CallInstanceId { get; set; }

        /// <summary>
        /// Gets or sets the remote tag.
        /// </summary>
        /// <value>
        /// The remote tag.
        /// </value>
        string RemoteTag { get; set; }

        /// <summary>
        /// Gets or sets the local tag.
        /// </summary>
        /// <value>
        /// The local tag.
        /// </value>
        string LocalTag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is privacy on].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is privacy on]; otherwise, <c>false</c>.
        /// </value>
        bool IsPrivacyOn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IExtendedSipInstance"/> is held.
        /// </summary>
        /// <value>
        ///   <c>true</c> if held; otherwise, <c>false</c>.
        /// </value>
        bool IsHeld { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IExtendedSipInstance"/> is self.
        /// </summary>
        /// <value>
        ///   <c>true</c> if self; otherwise, <c>false</c>.
        /// </value>
        bool IsSelf { get; set; }
    }

    /// <summary>
    /// How a call began; it is stored in ICallModel.CallStartAction.
    /// </summary>
    public enum CallStartAction
    {
        /// <summary>
        /// None means no start action has been recorded.
        /// </summary>
        None,
        Initiated,
        /// <summary>
        /// BargeIn means the call was joined via barge.
        /// </summary>
        BargeIn,
        /// <summary>
        /// AcceptIHold and AcceptUHold mean the call was accepted from the active hold and passive
        /// hold states.
        /// </summary>
        AcceptIHold,
        AcceptUHold,
        /// <summary>
        /// The call was started as a transfer leg or as a conference leg.
        /// </summary>
        InitiatedTransfer,
        InitiatedConference,

        /// <summary>
        /// Answered means an incoming call was answered. The Resume values mean the call was taken
        /// back from a transfer hold, a conference hold or a plain hold.
        /// </summary>
        Answered,
        ResumeTransfer,
        ResumeConference,
        Resume,

        // Members below are added from the callers.
        AnswerSylkPresenceCall,
        AutomateCall,
        BargeWhisper,
        ConfEstablished,
        ConfRetrieve,
        Conference,
        Conferenced,
        Conversation,
        FarEndOffHold,
        FarEndOffHoldConf,
        FarEndOffHoldXfer,
        Hold,
        IncomingAlertTimeout,
        Intercom,
        OffHold,
        OnHoldToConf,
        OutboundCall,
        RingingToConf,
        StartingConference,
        SwitchCall,

        // The actions below are the ones above under the names their setters and readers use: a
        // placed outgoing call, an answered incoming call, a barge, a shared line taken from
        // another phone's hold, a resumed call and a transfer leg; the activity record and the
        // call-established handling read them under the second names.
        Placed = Initiated,
        Dialling = Initiated,
        Accepted = Answered,
        AnswerInboundCall = Answered,
        Barge = BargeIn,
        AllowBargeCall = BargeIn,
        AcceptSharedLine = AcceptUHold,
        Resumed = Resume,
        CallTransfer = InitiatedTransfer,
        Transfer = InitiatedTransfer
    }
    /// <summary>
    /// Why a call stopped; it is stored in ICallModel.CallStopReasons.
    /// </summary>
    public enum CallStopReasons
    {
        /// <summary>
        /// None means no stop reason has been recorded.
        /// </summary>
        None,
        /// <summary>
        /// Missed and Failed cover calls that never connected.
        /// </summary>
        Missed,
        Failed,
        /// <summary>
        /// NearEnded means ended locally and FarEnded means ended by the other party.
        /// CompletedElsewhere means answered on another device.
        /// </summary>
        NearEnded, // User ended
        FarEnded,
        CompletedElsewhere,
        /// <summary>
        /// The call left the UI into a transfer hold, conference hold or plain hold.
        /// </summary>
        TransferHold, 
        ConferenceHold, 
        Hold,
        /// <summary>
        /// TransferRelease means released by a transfer. SystemRelease means released by the
        /// system.
        /// </summary>
        TransferRelease,
        SystemRelease,

        // Members below are added from the callers.
        AlternateCall,
        CiscoFullTransfered,
        CompleteTransferLocalAction,
        ConferenceNInitiatedSessionRemoved,
        Dissconnect,
        EndCall,
        EndpointHangup,
        FailedAndCallOnHold,
        InvalidNumberDialled,
        Lost,
        MultiInstanceResponse,
        NotCompleted,
        TransferHangup,
        TransferSuccess,

        // The reasons below are the ones above under the names their setters and readers use:
        // none yet (an established or answered call), a local hang-up, a far-end hang-up, an
        // outgoing call that failed, the holds the call manager sets and the activity record reads,
        // a completed transfer and a release by the system.
        Active = None,
        NotSet = None,
        FinishedByLocalHungup = NearEnded,
        LocalHangup = NearEnded,
        LocalPhoneHungUpNearEndRelease = NearEnded,
        HangUp = NearEnded,
        UserReleaseCalled = NearEnded,
        FinishedByRemoteCall = FarEnded,
        CallRejected = Failed,
        HoldActivated = Hold,
        TransferActivated = TransferHold,
        Command_Transfer = TransferHold,
        ConferenceActivated = ConferenceHold,
        Command_Conference = ConferenceHold,
        CompleteTransferFarendAction = TransferRelease,
        Command_TransferComplete = TransferRelease,
        Timeout = SystemRelease
    }

    /// <summary>
    /// Extension Calling Connection Metadata Object
    /// </summary>
    public partial interface ISipCallInfo
    {
        /// <summary>
        /// SIP call id, global call id and call instance id of the connection.
        /// </summary>
        string CallId { get; set; }

        string GlobalCallId { get; set; }

        string CallInstanceId { get; set; }

        /// <summary>
        /// The extension the call is for, the calling number, and the hunt pilot extension if there
        /// is one.
        /// </summary>
        string ToExtension { get; set; }

        string FromNumber { get; set; }

        string HuntPilotExtension { get; set; }
        /// <summary>
        /// Line number of the extension.
        /// </summary>
        int Line { get; set; }

        /// <summary>
        /// Cli and InviteNumber hold the numbers found in the signalling. LocalTag and RemoteTag
        /// are the SIP dialog tags.
        /// </summary>
        string Cli { get; set; }
        string InviteNumber { get; set; }
        string LocalTag { get; set; }
        string RemoteTag { get; set; }

        /// <summary>
        /// Name and Number of the party.
        /// </summary>
        string Name { get; set; }
        string Number { get; set; }
        /// <summary>
        /// Connection id of the SIP layer.
        /// </summary>
        int ConnectionId { get; set; }
        /// <summary>
        /// Status code and reason text, used for failures.
        /// </summary>
        int Status { get; set; }
        string Reason { get; set; }
        /// <summary>
        /// Orientation of the call as text.
        /// </summary>
        string Orientation { get; set; }
    }

    public partial interface ISipCallNotifyInfo : ISipCallInfo
    {
        /// <summary>
        /// Id, direction, duration, conference display text, state and lock as text from the
        /// notify.
        /// </summary>
        string Id { get; set; }
        string Direction { get; set; }
        string Duration { get; set; }
        string ConferenceDisplay { get; set; }
        string State { get; set; }
        string Lock { get; set; }
        /// <summary>
        /// IsHeld marks the call as on hold and RemoteLocked means another party has locked it.
        /// </summary>
        bool IsHeld { get; set; }
        bool RemoteLocked { get; set; }

        /// <summary>
        /// Local identity and remote identity of the call.
        /// </summary>
        ICallIdentity LocalIdentity { get; set; }

        ICallIdentity RemoteIdentity { get; set; }
        /// <summary>
        /// Replaces information for the call, or null when there is none.
        /// </summary>
        ICallReplacesInfo ReplacesInfo { get; set; }
    }

    public partial interface ISipCallUpdateInfo : ISipCallInfo
    {
        /// <summary>
        /// Remote party id, number and icon from the update.
        /// </summary>
        string RemotePartyId { get; set; }
        string RemotePartyNumber { get; set; }
        string RemotePartyIcon { get; set; }
    }

    /// <summary>
    /// Call states shown in the UI. Passive states start with U. TransferHold and ConferenceHold
    /// are internal states only.
    /// </summary>
    public enum CallUiStates
    {
        /// <summary>
        /// The None
        /// </summary>
        None,

        /// <summary>
        /// The Online active
        /// </summary>
        Online,

        /// <summary>
        /// The Online passive
        /// </summary>
        UOnline,

        /// <summary>
        /// The PreRing incomiing
        /// </summary>
        PreRing,

        /// <summary>
        /// The Ring incomiing
        /// </summary>
        Ring, //incoming

        /// <summary>
        /// The URing passive
        /// </summary>
        URing,

        /// <summary>
        /// The Hold active
        /// </summary>
        Hold,

        /// <summary>
        /// The UHold passive
        /// </summary>
        UHold,

        /// <summary>The transfer hold, this is an internal state.</summary>
        TransferHold,

        /// <summary>The conference hold, this is an internal state.</summary>
        ConferenceHold,

        /// <summary>The TransferPlaceHold state, this is a ui state.</summary>
        TransferPlaceHold,

        // Members below are added from the callers.
        Alerting,
        AllDepartures,
        AllHolds,
        AlreadyRingingOut,
        Arrived,
        Attended,
        AutoAnswering,
        AutoHold,
        Available,
        BlockedBySystemPolicy,
        BlockedByTraders,
        Busy,
        CallFailed,
        CallHolding,
        CallInitializing,
        CallRinging,
        CallStopped,
        CallStopping,
        CallWaiting,
        Conference,
        Conference3Way,
        Conference4Way,
        ConferenceWaiting,
        Conferenced,
        Default,
        Departure,
        DialToneConference,
        Disconnected,
        DisconnectingConferenceLeg1,
        Dormant,
        Forwarding,
        HeldMusicOn,
        HeldState,
        HoldLocalFlash,
        HoldRemote,
        HoldRemoteFlash,
        HoldSteady,
        IHold,
        Ignored,
        InQueue,
        Joined,
        LocalRingCollaborate,
        LocalRingCollaborateFlash,
        Muted,
        MyHold,
        NotCalling,
        Offline,
        On,
        OnCallDisconnectedLocal,
        OnHoldQueued,
        OutgoingCallHold,
        OutsiderSpecialState,
        Paper,
        Parked,
        PartyHold,
        PartyInTransferMode,
        Possession,
        PrivacyFlash,
        ProvidedResource,
        ProvidingResources,
        Queued,
        Ready,
        Released,
        Remote,
        RemoteRing,
        RemoteRingCollaborate,
        RemoteRingCollaborateFlash,
        RingingIn,
        RingingOut,
        Setup,
        SwitchAudio,
        Unknown,
        Complete,
        Dropped,
        Transferring,

        // The states below are the ones above under the names their setters and readers use: a
        // connected call (set SwitchCall or Connected when established, Active when answered or
        // resumed), a held call, a shared line held elsewhere, an incoming ringing call, an
        // outgoing call not yet connected, a barged call, the transfer and conference holds, the
        // transfer place holder and no call.
        Connected = Online,
        Active = Online,
        SwitchCall = Online,
        InCall = Online,
        OnCall = Online,
        CallConnected = Online,
        Conversation = Online,
        ActiveVerified = Online,
        Accepted = Online,
        Held = Hold,
        OnHold = Hold,
        OnHoldLocally = Hold,
        HoldLocal = Hold,
        HoldActive = Hold,
        OnUHold = UHold,
        SharedLineOnHold = UHold,
        SharedLine = UHold,
        AllHold = UHold,
        HoldUnHeld = UHold,
        Ringing = Ring,
        Waiting = Ring,
        IRing = Ring,
        RingingIncoming = Ring,
        FirstRing = Ring,
        Offering = Ring,
        Inviting = UOnline,
        Dialing = UOnline,
        Placing = UOnline,
        Connecting = UOnline,
        Barging = PreRing,
        BargedIn = PreRing,
        TransferHeld = TransferHold,
        TransferActiveCall = TransferHold,
        OnHoldForTransfer = TransferHold,
        HoldToTransfer = TransferHold,
        ConferenceHeld = ConferenceHold,
        ConferenceCallHold = ConferenceHold,
        OnHoldForConference = ConferenceHold,
        HoldToConference = ConferenceHold,
        CiscoTransferTrying = TransferPlaceHold,
        TransferOnHold = TransferPlaceHold,
        Idle = None,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The CloudHub context (018) maps a PBX call: BusyOut is the connected call (Online), the
        // private and un-held busy states and the two outgoing ringing states are apart from it.
        BusyOut = Online,
        BusyPrivate = Transferring + 1,
        BusyOutPrivate = Transferring + 2,
        BusyUnHeld = Transferring + 3,
        RingingOutTrying = Transferring + 4,
        RingingOutProgressing = Transferring + 5
    }

    /// <summary>
    /// Where a call was dialled from. It is passed to ICallManager.ConnectToContact.
    /// </summary>
    public enum PbxConnectType
    {
        /// <summary>
        /// Dialed from speed dial panel
        /// </summary>
        SpeedDial,

        /// <summary>
        /// Dialed from button board
        /// </summary>
        ButtonBoardSpeedDial,

        /// <summary>
        /// Dialed from dial pad
        /// </summary>
        DialPad,

        /// <summary>Dialled from application </summary>
        Outlook,

        /// <summary>
        /// VoiceMail means dialled to voicemail. SpeedDialButton means dialled from a speed dial
        /// button.
        /// </summary>
        VoiceMail,
        SpeedDialButton,

        // Members below are added from the callers.
        ClickToCall,
        BoardConnect,
        Redial,

        // The types below are the ones above under the names their senders and readers use: the
        // PBX manager places a speed dial as Speaker and a button board press as Handset, a number
        // from the dial pad or extension input as Headset or Invoke; the call manager reads Contact
        // and PrimaryCall to link the speed dial and SpeedDial and ManualCall for its counts.
        Speaker = SpeedDial,
        Contact = SpeedDial,
        Handset = ButtonBoardSpeedDial,
        PrimaryCall = ButtonBoardSpeedDial,
        ManualCall = DialPad,
        Headset = DialPad,
        Invoke = DialPad
    }
}
