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

        CallTypeAutoHold,

        Canceled,

        Cmd,

        CompleteConference,

        CompleteTransfer,

        ConsultationCall,

        ConsultationHold,

        Controlee,

        Default,

        Dial9,

        ExclusiveHold,

        FailCompleteTransfer,

        Held,

        InboundCall,

        LaOnHold,

        LineAppearanceCallPickup,

        LineAppearanceTransferAttended,

        Local,

        MakeCall,

        Outbound,

        Pickup,

        Primary,

        ProcessCallHistoryCdtRequestDialout,

        ReconnectHeldCall,

        Redial,

        Requested,

        Resume,

        Secondary,

        Select,

        StartBoxOn,

        Swapped,

        Toggle,

        TransferConsultation,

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
        // BoxOnRelease, read as DualLinePickup. The line locked for a dial is connected on its
        // device too (SelectLine). Leg 1 on its conference or transfer hold is what the store finds
        // as leg 1 (Leg1, Leg2), stays on its device while leg 2 is dialled there (Answered,
        // StandBy) and is read by the call well as the held call (ConferenceHoldRemote,
        // TransferHoldRemote), as the older copies of the store, the line request and the call well
        // read them; the call well's other held call is leg 1 put back on hold when leg 2's line is
        // not had (ExclusiveHoldLocal, Held). The store finds leg 1 on its transfer hold for the
        // transfer key as ConsultationAndTransferHold and leg 2 connected on its device as
        // Consultation. The supervised conference the manager completes (CompleteConference) is
        // the request the merge request puts leg 2 under leg 1 for (ConferenceSupervisedMerge), as
        // the older merge request does; the gateway's answer that the conference started (Ack) is
        // what the merge response joins the legs on and stores leg 1 as (MergeConferenceJoinee),
        // one name for both as in the older merge response: the conference call connected on its
        // device, which the call well shows as the current call. The SFU response reads the same
        // answer, every socket of a two-extension conference answering success, as FinalizeSfu. The
        // gateway's failure answer (Cmd: a "failed" start, a socket's reply that is not success) is
        // what the merge response reverts the merge on (ConferenceUnsupervisedMergeRevert) and the
        // SFU response releases leg 1 and decouples leg 2 on (FinalizeSfuFail); a socket's missing
        // reply (Timeout) is the SFU response's other failure (FinalizeSfuReject). Leg 1 held on
        // that revert, or both legs when the SFU sockets fail, is the call well's other held call
        // (OutboundCall, Held), which the merge response resumes as leg 2, as the older copy holds
        // and resumes them as Held.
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
        SelectLine = Connect,
        Consultation = Connect,
        MergeConferenceJoinee = Connect,
        Ack = Connect,
        FinalizeSfu = Connect,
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
        StandBy = TransferHold,
        TransferHoldRemote = TransferHold,
        Leg2 = TransferHold,
        ConsultationAndTransferHold = TransferHold,
        JoinedPickup = ConferenceHold,
        MakeConferenceHold = ConferenceHold,
        CloudComplete = ConferenceHold,
        ConferenceIn = ConferenceHold,
        Answered = ConferenceHold,
        ConferenceHoldRemote = ConferenceHold,
        Leg1 = ConferenceHold,
        ReferTransfer = ConferenceSplit,
        NewImMove = ConferenceSplit,
        ResumeSfu = ConferenceSplit,
        DualLinePickup = BoxOnRelease,
        RevertBoxOn = BoxOnRelease,
        ExclusiveHoldLocal = Held,
        OutboundCall = Held,
        ConferenceSupervisedMerge = CompleteConference,
        ConferenceUnsupervisedMergeRevert = Cmd,
        FinalizeSfuFail = Cmd,
        FinalizeSfuReject = Timeout
    }
}
