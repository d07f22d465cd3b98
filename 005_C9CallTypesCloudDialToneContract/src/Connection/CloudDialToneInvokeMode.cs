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

        Actuate,

        Answered,

        AutoConferenceDrop,

        Barge,

        Call,

        CallTypeAutoHold,

        Canceled,

        Clear,

        CloudComplete,

        CloudConsult,

        Cmd,

        CompleteConference,

        CompleteTransfer,

        ConferenceHoldRemote,

        ConferenceIn,

        ConferenceSupervisedMerge,

        ConferenceUnsupervisedMergeRevert,

        Connected,

        Consultation,

        ConsultationAndTransferHold,

        ConsultationCall,

        ConsultationHold,

        Controlee,

        CycleDevice,

        Default,

        Dial9,

        DirectTransfer,

        DisconnectCall,

        DualBoxOn,

        DualLinePickup,

        End,

        EndConference,

        Exclusive,

        ExclusiveHeld,

        ExclusiveHold,

        ExclusiveHoldLocal,

        FailCompleteTransfer,

        FinalizeSfu,

        FinalizeSfuFail,

        FinalizeSfuReject,

        Forced,

        Held,

        HoldCall,

        InboundCall,

        Informal,

        Join,

        JoinedPickup,

        LaOnHold,

        Leg1,

        Leg2,

        LineAppearanceCallPickup,

        LineAppearanceTransferAttended,

        Local,

        MakeBlindTransfer,

        MakeCall,

        MakeConferenceHold,

        MergeConferenceJoinee,

        Mic,

        MouseDown,

        New,

        NewIm,

        NewImMove,

        None,

        Normal,

        Outbound,

        OutboundCall,

        Pickup,

        Primary,

        ProcessCallHistoryCdtRequestDialout,

        ReconnectHeldCall,

        Redial,

        ReferTransfer,

        ReferTransferOff,

        ReleaseLegA,

        Requested,

        Resume,

        ResumeSfu,

        RevertBoxOn,

        Secondary,

        Select,

        SelectLine,

        Setup,

        StandBy,

        Standard,

        StartBoxOn,

        SupervisedPickup,

        Swapped,

        Toggle,

        TransferConsultation,

        TransferHoldRemote,

        TransferIdleCall,

        TransferOfferNew,

        UnsupervisedConference,
    }
}
