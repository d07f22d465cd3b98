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

        Ack,

        Answered,

        CallTypeAutoHold,

        Canceled,

        Cmd,

        CompleteConference,

        CompleteTransfer,

        ConferenceHoldRemote,

        ConferenceSupervisedMerge,

        ConferenceUnsupervisedMergeRevert,

        Consultation,

        ConsultationAndTransferHold,

        ConsultationCall,

        ConsultationHold,

        Controlee,

        Default,

        Dial9,

        ExclusiveHold,

        ExclusiveHoldLocal,

        FailCompleteTransfer,

        FinalizeSfu,

        FinalizeSfuFail,

        FinalizeSfuReject,

        Held,

        InboundCall,

        LaOnHold,

        Leg1,

        Leg2,

        LineAppearanceCallPickup,

        LineAppearanceTransferAttended,

        Local,

        MakeCall,

        MergeConferenceJoinee,

        Outbound,

        OutboundCall,

        Pickup,

        Primary,

        ProcessCallHistoryCdtRequestDialout,

        ReconnectHeldCall,

        Redial,

        Requested,

        Resume,

        Secondary,

        Select,

        SelectLine,

        StandBy,

        StartBoxOn,

        Swapped,

        Toggle,

        TransferConsultation,

        TransferHoldRemote,

        TransferIdleCall,

        TransferOfferNew,

        UnsupervisedConference,

        // The modes above under the names their senders and readers use. A press on a line (the
        // mouse, a key, the default of InvokeLineAppearance, a remote barge or call) is Pickup, which
        // the action strategy reads and the unsupervised conference strategy reads as New. Connecting
        // on a given device (resume, box-on, moving the call, the connection so made) is Connect,
        // read as ReferTransferOff, NewIm and Connected. A hang-up is Release, read as DirectTransfer.
        // A hold is Hold, read and set as Informal. The blind transfer and conference holds are
        // TransferHold and ConferenceHold, read as SupervisedPickup and JoinedPickup (CloudConsult and
        // CloudComplete) and by the connection as ExclusiveHeld and ConferenceHold. Leaving a
        // conference is ConferenceSplit, read as ReferTransfer and NewImMove; ending a box-on is
        // BoxOnRelease, read as DualLinePickup.
        New = Pickup,
        MouseDown = Pickup,
        Normal = Pickup,
        Barge = Pickup,
        Call = Pickup,
        Forced = Pickup,
        Connected = Connect,
        ReferTransferOff = Connect,
        NewIm = Connect,
        Exclusive = Connect,
        Setup = Connect,
        DualBoxOn = Connect,
        CycleDevice = Connect,
        Actuate = Connect,
        None = Connect,
        DirectTransfer = Release,
        DisconnectCall = Release,
        End = Release,
        Join = Release,
        ReleaseLegA = Release,
        Standard = Release,
        Clear = Release,
        Mic = Release,
        AutoConferenceDrop = Release,
        EndConference = Release,
        Informal = Hold,
        HoldCall = Hold,
        SupervisedPickup = TransferHold,
        MakeBlindTransfer = TransferHold,
        ExclusiveHeld = TransferHold,
        CloudConsult = TransferHold,
        JoinedPickup = ConferenceHold,
        MakeConferenceHold = ConferenceHold,
        CloudComplete = ConferenceHold,
        ConferenceIn = ConferenceHold,
        ReferTransfer = ConferenceSplit,
        NewImMove = ConferenceSplit,
        ResumeSfu = ConferenceSplit,
        DualLinePickup = BoxOnRelease,
        RevertBoxOn = BoxOnRelease
    }
}
