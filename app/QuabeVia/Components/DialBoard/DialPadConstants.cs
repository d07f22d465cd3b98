/*
 * Fixed strings for the dial board: short codes in the first group, then button and function
 * labels.
 */
namespace QuabeVia.Components.DialBoard
{
    public class DialPadConstants
    {
        /// <summary>
        /// These are const, so their values are copied into every assembly that uses them, and
        /// those assemblies must be rebuilt after a change.
        /// </summary>
        public const string SHOUT_DOWN = "sPK";
        public const string RING_DOWN = "sVC";
        public const string INTERCOM = "iCM";
        public const string HOOT = "hoot";
        public const string DIAL_TONE = "cDt";
        public const string NMTV_AUDIO = "tv";

        /// <summary>
        /// Spacing and casing are part of each value, such as the space after the slash in "Adj
        /// Vol/ Silence", and must be kept exactly.
        /// </summary>
        public const string HANDSET_TOGGLE = "Handset Toggle";
        public const string RELEASE_ALL = "Call Release";
        public const string FLOAT = "FLOAT";
        public const string PLAYBACK = "REPLAY";
        public const string GOTO_PAGE = "GOTO PAGE";
        public const string CONFERENCE_UI = "CONFERENCE";
        public const string CONFERENCE_BB = "CONF";
        public const string GOHOME = "GO HOME";
        public const string MICROPHONE = "Microphone";
        public const string LEFT_HANDSET = "Left Handset";
        public const string RIGHT_HANDSET = "Right Handset";
        public const string DIALPAD_LAUNCH = "DialPad";
        public const string PRIVACY_C2C = "C2C Priv";
        public const string PRIVACY_RD = "RD Priv";
        public const string INTERCOM_DO_NOT_DISTURB = "ICM DnD";
        public const string DYNAMIC_INTERCOM = "Dynamic Intercom";
        public const string C2C_DO_NOT_DISTURB = "C2C DnD";
        public const string SILENCE_SHOUT_DOWN = "Silence Shout";
        public const string SILENCE_ALL = "Silence All";
        public const string ADJUST_VOLUME = "Adjust Volume";
        public const string TOGGLE_SILENCE_ADJUST = "Adj Vol/ Silence";
        public const string FOCUS = "Focus";
        public const string MUTE_C2C = "C2C Mute";
        public const string Forwarded = "FWD";
    }
}
