/*
 * Named string tokens for call events, hold, transfer and conference states, release reasons,
 * push-to-talk states and cr-prefixed codes. The text mixes lower case ("hold"), capitals ("Conf")
 * and camel case ("onHoldXfer"), and an ordinal comparison, which string.Equals uses by default,
 * only matches the exact case.
 */
namespace DrameNix.Common.Models
{
    public class ArStringConstants
    {
        public const string CLIENT = "c9client";
        public const string START = "start";

        public const string STOP = "stop";

        public const string REC_FILE_CHANGE = "recFileChg";

        public const string DEVICE_TOGGLE = "toggleDevice";

        public const string PUSH_TO_TALK = "ptt";

        public const string EVENT = "event";

        public const string HOLD = "hold";

        public const string ON_HOLD = "onHold";

        public const string ON_HOLD_XFER = "onHoldXfer";

        public const string ON_HOLD_CONF = "onHoldConf";

        public const string OFF_HOLD = "offHold";

        public const string OFF_HOLD_XFER = "offHoldXfer";

        public const string OFF_HOLD_CONF = "offHoldConf";

        public const string XFER = "xfer";

        public const string CONF = "Conf";

        /// <summary>
        /// Two barge tokens with different text: BARGE is "BargeIn" and NEWBARGE is "Barge", so a
        /// check against one does not match the other.
        /// </summary>
        public const string BARGE = "BargeIn";

        public const string NEWBARGE = "Barge";
        
        public const string CONNECT = "connect";

        public const string INITIATED= "Initiated";

        public const string RECEIVED = "Received";

        public const string ANSWERED = "Answered";

        public const string MISSED = "Missed";

        public const string PEER_RELEASE = "PeerRelease";

        public const string BOX_ON_RELEASE = "BoxOnRelease";

        public const string ADD_CONF_LEG = "AddConfLeg";

        public const string CONF_FAREND_UPDATE = "ConfFarendUpdate";

        public const string GROUP_RING_RELEASE = "GroupRingRelease";

        /// <summary>
        /// Not the same as NotAvailable below: this holds "NA" while that holds "N/A", and
        /// PbxFarEndUserInformation.IsValidFarend compares only against "N/A".
        /// </summary>
        public const string NOT_AVAILABLE = "NA";

        public const string UNSUBSCRIBED = "unsubscribed";

        public const string LOGOFF = "logoff";

        public const string ANSWERED_ON_NONDEFAULT_DEVICE = "AnsweredOnNonDefaultDevice";

        public const string REC_START = "RecordingStart";

        public const string REC_STOP = "RecordingStop";

        /// <summary>
        /// The names differ from the text they hold: AUTOUBusy is "AutoAnswered" and AUTOAllBusy is
        /// "AutoAnsweredMicOn".
        /// </summary>
        public const string AUTOUBusy = "AutoAnswered";

        public const string AUTOAllBusy = "AutoAnsweredMicOn";

        //Ptt edge 7 section
        public const string PTT_ALLBUSY = "3";

        /// <summary>
        /// PTT states are numeric strings "0" to "3"; they compare as strings, so "2" never equals
        /// the integer 2 unless parsed first.
        /// </summary>
        public const string PTT_UBUSY = "2";

        public const string PTT_IBUSY = "1";

        public const string PTT_IDLE = "0";

        public const string USER_RELEASE = "UserRelease";
        public const string AUTO_RELEASE = "AutoRelease";
        public const string UNSPECIFIED = "Unspecified";
        public const string USER_RELEASE_XFER = "UserReleaseXfer";
        public const string AUTO_RELEASE_XFER = "AutoReleaseXfer";
        public const string FAR_END_XFER = "FarEndXfer";
        public const string FAR_END_OFF_HOLD = "FarEndOffHold";
        public const string FAR_END_ON_HOLD = "FarEndOnHold";
        public const string INCOMPLETE_RELEASE = "IncompleteRelease";

        public const string NotAvailable = "N/A";
        /// <summary>
        /// In this cr group, every value but CrSIPDICM starts with lower-case "cr"; CrSIPDICM
        /// starts with "Cr".
        /// </summary>
        public const string CrSpk = "crSPK";
        public const string CrHOOT = "crHOOT";
        public const string Cr = "cr";
        public const string CrDt = "crDt";
        public const string CrCDT = "crCDT";
        public const string CrICM = "crICM";
        public const string CrDICM = "crDICM";
        public const string CrSIPDICM = "CrSIPDICM";
    }
}
