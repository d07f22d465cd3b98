namespace MineTra.Contracts
{
    public enum CallType
    {
        /// <summary>
        /// None is 0, the value of an unset call type.
        /// </summary>
        None,
        ShoutDown,
        RingDown,
        Pbx,
        Intercom,
        Group,
        NonMulticastHoot,
        AudioBroadcast,
        CloudDialTone,
        TvAudio,
        BoxOnCloudDialTone,

        // Members below are added from the callers: the PBX call type under the names they use
        // (NonSelective is the click-to-call default), the hoot under its short name, and
        // Unknown, which CallTypeExtensions names beside None.
        Unknown = BoxOnCloudDialTone + 1,
        Voice = Pbx,
        Call = Pbx,
        // The button and call history names: 009's copy of the gateway button setter reads RingDown
        // and Intercom where 037's reads Normal and PushToTalk; the PBX manager's history entries
        // are its outgoing placed calls; a conference host is the dynamic intercom's.
        Normal = RingDown,
        PushToTalk = Intercom,
        OutgoingPlaceCall = Pbx,
        ConferenceHost = Intercom,
        NonSelective = Pbx,
        Hoot = NonMulticastHoot,
        // The blank dial pad item (037) names the call type it has none of.
        Undefined = None,
        // The community connection (010) and the button device converter tell a hoot intercom apart
        // from every other type.
        HootIntercom = Unknown + 1,
        // The group broadcast button and the composite line: the CloudHub history row tells them
        // apart from Group and ShoutDown.
        GroupBroadcast = Unknown + 2,
        Composite = Unknown + 3,
        // The connection count controller (037) keeps a count of its own for a sharing connection,
        // beside intercom, shout-down, ring-down and TV audio.
        Sharing = Unknown + 4,
        // The CloudHub service updates an outgoing page's default device with an unpolled page's.
        OutgoingPage = Unknown + 5,
        UnpolledOutgoingPageOrIC = Unknown + 6,

        // Added from the callers: the gateway (015) names these same values so.
        Shoutdown = ShoutDown,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The CloudHub pending button and volume pages: a push-to-talk request (apart from an
        // intercom), private and private-sub lines and user media; Line is the PBX line.
        Ptt = Unknown + 7,
        Private = Unknown + 8,
        PrivateSub = Unknown + 9,
        UserMedia = Unknown + 10,
        Line = Pbx,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The call history records' hunt group type (CallHistoryExtensions).
        HuntGroup = Unknown + 11,
        // The directory and pending search results (033) name shout-down and ring-down as the open
        // line and the one-to-one line; the main view model names the audio broadcast Broadcast.
        OpenLine = ShoutDown,
        OneToOne = RingDown,
        Broadcast = AudioBroadcast,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        SpeedDial = Unknown + 12
    }
}
