/*
 * Turns status and type strings from the automation layer into enum values. Most public methods
 * hand the text to one generic parser that matches enum member names and throws ArgumentException
 * when nothing matches. ToButtonState and ToCallWellState work differently: they split an
 * underscore-joined status into tokens and test it against fixed token sequences through the
 * private IsSequence overloads. Those overloads compare each token with the names of the nested
 * enums or with the PeerOn and Peer constants. A status that fits no sequence also throws, so
 * callers get either a known state or an exception, never a fallback value.
 */
namespace DrameNix.Common.Automation {
    using System;
    using System.Linq;
    using MineTra.Contracts;
    using DynamicIntercom;
    using Pbx;

    public static class TypesExtensions {
        /// <summary>
        /// Literal fourth token of the group-ringing status, compared case-sensitively, as in
        /// "Green_Ringing_Flash_PeerOn".
        /// </summary>
        private const string PeerOn = "PeerOn";
        /// <summary>
        /// Literal second token that turns a Yellow hold into AllHold, as in "Yellow_Peer".
        /// </summary>
        private const string Peer = "Peer";

        public static ReceiveCallMode ToReceiveCallMode(this string text) {
            return text.ToEnum<ReceiveCallMode>();
        }

        /// <summary>
        /// Shared parser behind the one-line converters. This Enum.TryParse overload is
        /// case-sensitive, so "idle" does not match a member named Idle. Surrounding whitespace is
        /// trimmed, and a numeric string such as "7" also parses, giving that underlying value. A
        /// null or unmatched text falls through to the ArgumentException, whose message shows the
        /// text as given (empty for null).
        /// </summary>
        private static TEnum ToEnum<TEnum>(this string text) where TEnum : struct {
            TEnum result;
            if (Enum.TryParse(text, out result)) return result;

            // Do not catch!
            throw new ArgumentException($"Cannot convert {text} to {typeof(TEnum)}.");
        }

        public static TraderButtonIconType ToTraderButtonIconType(this string text) {
            return text.ToEnum<TraderButtonIconType>();
        }

        public static DynamicIntercomConnectionStatus ToDynamicIntercomConnectionStatus(this string text) {
            return text.ToEnum<DynamicIntercomConnectionStatus>();
        }

        public static TraderWindowContentType ToTraderWindowContentType(this string text) {
            return text.ToEnum<TraderWindowContentType>();
        }

        public static NotificationType ToNotificationType(this string text) {
            return text.ToEnum<NotificationType>();
        }

        public static DrameNix.Common.Components.Notifications.NotificationLevel ToNotificationLevel(this string text) {
            return text.ToEnum<DrameNix.Common.Components.Notifications.NotificationLevel>();
        }

        public static CallType ToCallType(this string text) {
            return text.ToEnum<CallType>();
        }

        public static CallWellPopupType ToCallWellPopupType(this string text) {
            return text.ToEnum<CallWellPopupType>();
        }

        public static IntercomPopupCallType ToIntercomPopupCallType(this string text) {
            return text.ToEnum<IntercomPopupCallType>();
        }

        public static SpeedDialContactType ToSpeedDialContactType(this string text) {
            return text.ToEnum<SpeedDialContactType>();
        }

        public static CallWellConferenceType ToCallWellConferenceType(this string text) {
            return text.ToEnum<CallWellConferenceType>();
        }

        public static TraderButtonType ToTraderButtonType(this string text) {
            return text.ToEnum<TraderButtonType>();
        }

        public static DeviceType ToDeviceType(this string text) {
            return text.ToEnum<DeviceType>();
        }

        public static AudioDeviceAvailable ToAudioDeviceAvailable(this string text) {
            return text.ToEnum<AudioDeviceAvailable>();
        }

        public static PositionalAudio ToPositionalAudio(this string text) {
            return text.ToEnum<PositionalAudio>();
        }

        public static TraderButtonContextMenuType ToTraderButtonContextMenuType(this string text) {
            return text.ToEnum<TraderButtonContextMenuType>();
        }

        public static TraderButtonSettingsType ToTraderButtonSettingsType(this string text) {
            return text.ToEnum<TraderButtonSettingsType>();
        }

        public static GlobalSearchResultType ToGlobalSearchResultType(this string text) {
            return text.ToEnum<GlobalSearchResultType>();
        }

        public static VirtualCloudHubScreenRowType ToVirtualCloudHubScreenRowType(this string text) {
            return text.ToEnum<VirtualCloudHubScreenRowType>();
        }

        public static VirtualCloudHubButtonType ToVirtualCloudHubButtonType(this string text) {
            return text.ToEnum<VirtualCloudHubButtonType>();
        }

        public static DynamicIntercomUserStatus ToDynamicIntercomUserStatus(this string text) {
            return text.ToEnum<DynamicIntercomUserStatus>();
        }

        public static DrameNix.Common.Events.DialogType ToDialogType(this string text) {
            return text.ToEnum<DrameNix.Common.Events.DialogType>();
        }

        public static CdtStatus ToCdtStatus(this string text) {
            return text.ToEnum<CdtStatus>();
        }

        public static PbxStepResultLevel ToPbxStepResultLevel(this string text) {
            return text.ToEnum<PbxStepResultLevel>();
        }

        /// <summary>
        /// Maps a lamp status such as "Green_Ringing_Flash" to a ButtonState. The text is split on
        /// '_', and every IsSequence check demands an exact token count, so the order of the ifs
        /// never lets a shorter pattern capture a longer status: "Green_Ringing_Flash" (3 tokens)
        /// gives IRing, while "Green_Ringing_Flash_PeerOn" (4 tokens) fails that test and gives
        /// GRing. Tokens are compared case-sensitively with no trimming. Unlike ToCallWellState,
        /// Private or Recall tokens are not removed here, so "Yellow_Private" reaches the throw. A
        /// null status fails in Split with NullReferenceException rather than ArgumentException.
        /// </summary>
        public static ButtonState ToButtonState(this string status) {
            var splitStatus = status.Split('_');

            if (splitStatus.IsSequence(ColorEnum.Offline))
                return ButtonState.Offline;

            if (splitStatus.IsSequence(ColorEnum.Idle))
                return ButtonState.Idle;

            // Solid and Flash lamping on the same Green_Talking prefix give different states:
            // "Green_Talking_Solid" is AllBusy, while "Green_Talking_Flash" is IBusy.
            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Solid))
                return ButtonState.AllBusy;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Flash))
                return ButtonState.IBusy;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash))
                return ButtonState.IRing;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash, PeerOn))
                return ButtonState.GRing;

            if (splitStatus.IsSequence(ColorEnum.Brown))
                return ButtonState.UHold;

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Conference))
                return ButtonState.UConferenceHold;

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Transfer))
                return ButtonState.UTransferHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow))
                return ButtonState.IHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, Peer))
                return ButtonState.AllHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Conference))
                return ButtonState.ConferenceHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Transfer))
                return ButtonState.TransferHold;

            // Two-token form picked by the LampingEnum overload: "Red_Flash" gives PreRing, while
            // the three-token Red forms below carry an activity.
            if (splitStatus.IsSequence(ColorEnum.Red, LampingEnum.Flash))
                return ButtonState.PreRing;

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Ringing, LampingEnum.Flash))
                return ButtonState.URing;

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Talking, LampingEnum.Flash))
                return ButtonState.UBusyHootShoutDownIntercom;

            // DarkGreen accepts the status with or without a trailing Flash, so
            // "DarkGreen_Ringing" and "DarkGreen_Ringing_Flash" both give PRing; the same pairing
            // holds for Talking below.
            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing, LampingEnum.Flash)
            || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing))
                return ButtonState.PRing;

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash)
            || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking))
                return ButtonState.UOnlineUBusy;

            // Reached for any status with no match, including an empty string, which splits to a
            // single empty token.
            throw new ArgumentException("Cannot convert string " + status + " to ButtonState");
        }

        public static CallWellType ToCallWellContentType(this string text) {
            return text.ToEnum<CallWellType>();
        }

        /// <summary>
        /// Uses the same token matching as ToButtonState, but every "Private" and "Recall" token is
        /// dropped first, wherever it stands. For example, "Yellow_Recall_Peer" becomes ["Yellow",
        /// "Peer"] and maps to AllHold. The accepted set differs too: Green alone is accepted here,
        /// and "Red_Flash" is not, so that status throws.
        /// </summary>
        public static CallWellState ToCallWellState(this string status) {
            var splitStatus = status.Split('_');
            // we do not use Private status in call well
            splitStatus = splitStatus.Where(element => !element.Equals("Private") && !element.Equals("Recall")).ToArray();

            if (splitStatus.IsSequence(ColorEnum.Offline))
                return CallWellState.Offline;

            if (splitStatus.IsSequence(ColorEnum.Idle))
                return CallWellState.Idle;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Solid))
                return CallWellState.AllBusy;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash))
                return CallWellState.IRing;

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash, PeerOn))
                return CallWellState.GRing;

            // Green with Talking and Flash means the local user is busy, as in ToButtonState.
            // The two-token DarkGreen forms are not accepted in this method.
            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Flash))
                return CallWellState.UBusy;

            if (splitStatus.IsSequence(ColorEnum.Brown))
                return CallWellState.UHold;

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Conference))
                return CallWellState.UConferenceHold;

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Transfer))
                return CallWellState.UTransferHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow))
                return CallWellState.IHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, Peer))
                return CallWellState.AllHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Conference))
                return CallWellState.ConferenceHold;

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Transfer))
                return CallWellState.TransferHold;

            // A single Green token means TransferPlaceHold; ToButtonState has no one-token Green
            // case.
            if (splitStatus.IsSequence(ColorEnum.Green))
                return CallWellState.TransferPlaceHold;

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Ringing, LampingEnum.Flash))
                return CallWellState.URing;

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Talking, LampingEnum.Flash))
                return CallWellState.UBusyHootShoutDownIntercom;

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing, LampingEnum.Flash))
                return CallWellState.PRing;

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash))
                return CallWellState.UOnlineUBusy;

            // Also reached when filtering leaves nothing: "Private" alone becomes an empty array,
            // which no IsSequence overload accepts.
            throw new ArgumentException("Cannot convert string " + status + " to CallWellState");
        }

        public static ButtonBehaviorType ToButtonBehaviorType(this string text) {
            return text.ToEnum<ButtonBehaviorType>();
        }

        #region sequence helpers

        // String sequence related helper methods are only used in this class -> private.

        enum ColorEnum {
            /// <summary>
            /// These member names are the status tokens themselves. IsSequence compares the value's
            /// ToString() against the split text, so renaming a member changes which status strings
            /// are recognised.
            /// </summary>
            Offline,
            Idle,
            Green,
            DarkGreen,
            Red,
            Yellow,
            Brown
        }

        enum ActivityEnum {
            /// <summary>
            /// Matched literally as the second token, e.g. "Ringing" in "Red_Ringing_Flash".
            /// </summary>
            Ringing,
            Talking
        }

        enum LampingEnum {
            /// <summary>
            /// Matched as the last token after an activity, or as the second token in the two-token
            /// "Red_Flash" form.
            /// </summary>
            Flash,
            Solid
        }

        enum HoldEnum {
            /// <summary>
            /// Matched as the second token after Yellow or Brown, e.g. "Brown_Transfer" gives
            /// UTransferHold.
            /// </summary>
            Transfer,
            Conference
        }

        /// <summary>
        /// Every overload checks Length first and then compares tokens position by position with
        /// ordinal, case-sensitive string Equals. The length test keeps a status with extra or
        /// missing tokens from matching, e.g. ["Idle", "Flash"] fails this one-token check.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color) {
            return splitStatus.Length == 1
            && splitStatus[0].Equals(color.ToString())
            ;
        }

        /// <summary>
        /// Pairs a color with a literal second token; the Peer constant is passed here.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, string extra) {
            return splitStatus.Length == 2
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(extra)
            ;
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, HoldEnum hold) {
            return splitStatus.Length == 2
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(hold.ToString())
            ;
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, LampingEnum lamping) {
            return splitStatus.Length == 2
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(lamping.ToString())
            ;
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, HoldEnum hold, string extra = "") {
            return splitStatus.Length == 3
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(hold.ToString())
            && splitStatus[2].Equals(extra)
            ;
        }

        /// <summary>
        /// Three-token color, activity and lamping form; the four-token overload below adds a
        /// literal trailing token such as PeerOn.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity, LampingEnum lamping) {
            return splitStatus.Length == 3
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(activity.ToString())
            && splitStatus[2].Equals(lamping.ToString())
            ;
        }

        /// <summary>
        /// Two-token color and activity form, called only for DarkGreen statuses that come without
        /// a lamping token.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity) {
            return splitStatus.Length == 2
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(activity.ToString())
            ;
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity, LampingEnum lamping, string extra) {
            return splitStatus.Length == 4
            && splitStatus[0].Equals(color.ToString())
            && splitStatus[1].Equals(activity.ToString())
            && splitStatus[2].Equals(lamping.ToString())
            && splitStatus[3].Equals(extra)
            ;
        }

        #endregion
    }
}
