/*
 * String literals shared by the activity-record code: client and event names, start/stop, hold,
 * transfer and conference actions, call-progress and release reasons, recording markers and
 * record-type tags. Casing varies between groups, as in "stop" against "RecordingStop", so the
 * exact text, case included, is the value.
 */
namespace DrameNix.Common.Models
{
    public class ArStringConstants
    {
        public const string CLIENT = "c9client";

        public const string START = "start", STOP = "stop";

        public const string REC_FILE_CHANGE = "recFileChg";

        public const string DEVICE_TOGGLE = "toggleDevice";

        public const string PUSH_TO_TALK = "ptt";

        public const string EVENT = "event";

        public const string RecordingInfo = "recordingInfo";

        public const string HOLD = "hold",
            ON_HOLD = "onHold",
            ON_HOLD_XFER = "onHoldXfer",
            ON_HOLD_CONF = "onHoldConf",
            OFF_HOLD = "offHold",
            OFF_HOLD_XFER = "offHoldXfer",
            OFF_HOLD_CONF = "offHoldConf";

        public const string XFER = "xfer";

        public const string CONF = "Conf",
            BARGE = "BargeIn",
            NEWBARGE = "Barge";

        public const string CONNECT = "connect",
            INITIATED = "Initiated",
            ANSWERED = "Answered",
            PEER_RELEASE = "PeerRelease",
            BOX_ON_RELEASE = "BoxOnRelease",
            ADD_CONF_LEG = "AddConfLeg",
            CONF_FAREND_UPDATE = "ConfFarendUpdate",
            GROUP_RING_RELEASE = "GroupRingRelease";

        public const string REC_START = "RecordingStart", REC_STOP = "RecordingStop";

        public const string AUTOUBusy = "AutoAnswered", AUTOAllBusy = "AutoAnsweredMicOn";

        /// <summary>
        /// Push-to-talk busy levels are digit strings running from idle "0" up to all busy "3", not
        /// integers.
        /// </summary>
        public const string PTT_ALLBUSY = "3", PTT_UBUSY = "2", PTT_IBUSY = "1", PTT_IDLE = "0";

        public const string USER_RELEASE = "UserRelease",
            AUTO_RELEASE = "AutoRelease",
            UNSPECIFIED= "Unspecified",
            USER_RELEASE_XFER = "UserReleaseXfer",
            AUTO_RELEASE_XFER = "AutoReleaseXfer",
            FAR_END_XFER = "FarEndXfer",
            FAR_END_OFF_HOLD = "FarEndOffHold",
            FAR_END_ON_HOLD = "FarEndOnHold",
            INCOMPLETE_RELEASE = "IncompleteRelease";

        /// <summary>
        /// PbxFarEndUserInformation.IsValidFarend treats a connected number equal to this text as
        /// having no far end.
        /// </summary>
        public const string NotAvailable = "N/A";

        /// <summary>
        /// Tags for record types; the bare "cr" tag is a prefix of every other tag in this group.
        /// </summary>
        public const string CrSpk = "crSPK",//crSPK
            CrHOOT = "crHOOT",
            Cr = "cr",
            CrDt = "crDt",
            CrCDT = "crCDT";
    }
}
