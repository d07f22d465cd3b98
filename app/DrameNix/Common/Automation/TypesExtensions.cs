/*
 * Converts between the strings, packet values and enum values used by the automation layer, as one
 * static class of extension methods. Most string-to-enum converters hand off to a private ToEnum
 * helper built on Enum.TryParse, which throws on text it cannot parse. A few hand-written switches
 * handle labels whose text differs from the member names, and these throw
 * ArgumentOutOfRangeException or a plain Exception on an unmapped value. ToButtonState and
 * ToCallWellState split underscore-joined lamp status strings and test the parts against private
 * token enums through a family of IsSequence overloads, returning on the first pattern that
 * matches. ToVirtualCloudHubIconDescription likewise splits an icon's enum name into type, colour,
 * size and mode parts.
 */
namespace DrameNix.Common.Automation
{
    using System;
    using System.Linq;
    using C9CallTypes.Intercom.Contracts;
    using C9CallTypes.Intercom.Contracts.Services.UserService;
    using C9CloudHub.Contracts;
    using MineTra.Contracts;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Events;
    using DrameNix.Common.FunctionKeys;
    using Microsoft.Toolkit.Uwp.Notifications;

    using C9CallTypes.Pbx.Contracts.Services.PbxServices;
    using DrariRia.Dto;

    /// <summary>
    /// The extension methods here hang off string, uint and several enums, so a call reads as the
    /// value followed by the conversion, for example "AutoAnswer".ToReceiveCallMode().
    /// </summary>
    public static class TypesExtensions
    {
        /// <summary>
        /// These eight keys are exactly the ones ToLabel rejects, so keep the two lists in sync.
        /// </summary>
        public static bool IsGroupButton(this MappedFunctionKey mappedFunctionKey)
        {
            // Empty and every non-group key return false, so callers can check this before ToLabel
            // and avoid the group-button exception.
            return mappedFunctionKey == MappedFunctionKey.GroupButton1 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton2 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton3 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton4 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton5 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton6 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton7 ||
                   mappedFunctionKey == MappedFunctionKey.GroupButton8;
        }

        /// <summary>
        /// Builds a display label for the function key; noDialTone changes the DndIntercom label
        /// and rodDefaultOn changes the Record label. Group buttons throw, because their label
        /// comes from the group name, and any value without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ToLabel(this MappedFunctionKey mappedFunctionKey, bool noDialTone, bool rodDefaultOn)
        {
            // Eleven keys have label cases. Group buttons and any other value, such as an integer
            // cast to MappedFunctionKey, end in one of the two throws below.
            switch (mappedFunctionKey)
            {
                // Empty gets a real label instead of an exception, so an unassigned key can still
                // be displayed.
                case MappedFunctionKey.Empty:
                    return "Empty - None";
                case MappedFunctionKey.DndIntercom:
                    // With noDialTone set, this shares the "Do Not Disturb" label with DndIntercomDialTone,
                    // so labels are not unique per key.
                    return noDialTone ? "Do Not Disturb" : "DND Intercom";
                case MappedFunctionKey.DndDialTone:
                    return "DND Dial Tone";
                case MappedFunctionKey.DndIntercomDialTone:
                    return "Do Not Disturb";
                case MappedFunctionKey.GlobalSearch:
                    return "Global Search";
                case MappedFunctionKey.DynamicIntercom:
                    return "Dynamic Intercom";
                case MappedFunctionKey.RecordingOnDemand:
                    return rodDefaultOn ? "Do Not Record" : "Record";
                case MappedFunctionKey.FocusMode:
                    return "Focus";
                case MappedFunctionKey.SilenceMode:
                    return "Silence";
                case MappedFunctionKey.SilenceAll:
                    return "Silence All";
                case MappedFunctionKey.PlaybackAudioRecording:
                    return "Playback";
                case MappedFunctionKey.GroupButton1:
                case MappedFunctionKey.GroupButton2:
                case MappedFunctionKey.GroupButton3:
                case MappedFunctionKey.GroupButton4:
                case MappedFunctionKey.GroupButton5:
                case MappedFunctionKey.GroupButton6:
                case MappedFunctionKey.GroupButton7:
                case MappedFunctionKey.GroupButton8:
                    // This is a plain Exception, not ArgumentOutOfRangeException, so a handler
                    // that catches only the latter will not catch a group button.
                    throw new Exception("Cannot convert group button to string, use the group name");
                default:
                    // The exception carries the parameter name and the offending value; the null
                    // message lets the framework supply its default text.
                    throw new ArgumentOutOfRangeException("mappedFunctionKey", mappedFunctionKey, null);
            }
        }

        /// <summary>
        /// Unlike the ToEnum-based parsers this never throws, so a caller cannot tell missing text
        /// from unrecognised text, because both give None.
        /// </summary>
        public static PhoneNumberType ToPhoneNumberType(this string text)
        {
            switch (text)
            {
                case "Business":
                    return PhoneNumberType.Business;
                case "Mobile":
                    return PhoneNumberType.Mobile;
                case "Home":
                    return PhoneNumberType.Home;
                // Unknown, null or empty text maps to None rather than throwing, unlike most
                // converters in this class.
                default:
                    // None is also the result for differently cased input such as "business",
                    // since the switch is case-sensitive.
                    return PhoneNumberType.None;
            }
        }

        /// <summary>
        /// These display labels contain spaces, so they cannot go through ToEnum and are matched by
        /// hand. Any other text, including null, reaches the default branch and throws.
        /// </summary>
        public static VisibilityFilter ToVisibilityFilter(this string text)
        {
            switch (text)
            {
                case "All":
                    return VisibilityFilter.All;
                case "Only Me":
                    return VisibilityFilter.OnlyMe;
                case "Groups":
                    return VisibilityFilter.Groups;
                case "Individuals":
                    return VisibilityFilter.Individuals;
                // The parsed text is "Group And Individuals", but ToText writes "Groups and
                // Individuals". A label produced by ToText does not parse back through this
                // method.
                case "Group And Individuals":
                    return VisibilityFilter.GroupAndIndividuals;
                case "Entire Firm":
                    return VisibilityFilter.EntireFirm;
                default:
                    throw new ArgumentOutOfRangeException("text", text, null);
            }
        }

        /// <summary>
        /// Writes the display label for each of the six filters; a value with no case throws
        /// instead of returning a fallback.
        /// </summary>
        public static string ToText(this VisibilityFilter filter)
        {
            switch (filter)
            {
                case VisibilityFilter.All:
                    return "All";
                case VisibilityFilter.OnlyMe:
                    return "Only Me";
                case VisibilityFilter.Groups:
                    return "Groups";
                case VisibilityFilter.Individuals:
                    return "Individuals";
                case VisibilityFilter.GroupAndIndividuals:
                    return "Groups and Individuals";
                case VisibilityFilter.EntireFirm:
                    return "Entire Firm";
                default:
                    throw new ArgumentOutOfRangeException("filter", filter, null);
            }
        }

        /// <summary>
        /// One-way conversion to a display label. A value cast from an integer with no case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ToRingCadenceString(this RingCadence ringCadence)
        {
            switch (ringCadence)
            {
                case RingCadence.NoRing:
                    return "No Ring";
                case RingCadence.SingleRing:
                    return "Single Ring";
                case RingCadence.ContinuousRing:
                    return "Continuous Ring";
                default:
                    throw new ArgumentOutOfRangeException("ringCadence", ringCadence, null);
            }
        }

        /// <summary>
        /// Sixteen tones have cases here. A tone added to RingTone without a matching case throws
        /// when it is displayed, not when it is defined.
        /// </summary>
        public static string ToRingToneString(this RingTone ringTone)
        {
            switch (ringTone)
            {
                case RingTone.PlainRing:
                    return "Plain Ring";
                case RingTone.ModernRing1:
                    return "Modern Ring 1";
                case RingTone.ModernRing2:
                    return "Modern Ring 2";
                case RingTone.BrilliantTrillingRing:
                    return "Brilliant Trilling Ring";
                case RingTone.ClassicBellRing:
                    return "Classic Bell Ring";
                case RingTone.ClassicDigital:
                    return "Classic Digital";
                case RingTone.ClassicRotary:
                    return "Classic Rotary";
                case RingTone.DigitalBeep:
                    // This label uses a lower-case "beep", unlike "Sharp Trill Beep" and "Trill
                    // Beep" below.
                    return "Digital beep";
                case RingTone.LightRing:
                    return "Light Ring";
                case RingTone.MelodicPianoRing:
                    return "Melodic Piano Ring";
                case RingTone.ModernRing3:
                    return "Modern Ring 3";
                case RingTone.PluckyRing:
                    return "Plucky Ring";
                case RingTone.SharpTrillBeep:
                    return "Sharp Trill Beep";
                case RingTone.ShortBurstRing:
                    return "Short Burst Ring";
                case RingTone.StaccatoPulse:
                    return "Staccato Pulse";
                case RingTone.TrillBeep:
                    return "Trill Beep";
                default:
                    throw new ArgumentOutOfRangeException("ringTone", ringTone, null);
            }
        }

        /// <summary>
        /// Parsing goes by member name through ToEnum, so the text must match a ReceiveCallMode
        /// name exactly, such as "AutoAnswer"; a spaced label such as "Auto Answer" throws
        /// ArgumentException.
        /// </summary>
        public static ReceiveCallMode ToReceiveCallMode(this string text)
        {
            return ToEnum<ReceiveCallMode>(text);
        }

        /// <summary>
        /// Maps each of the three modes one to one onto the ReceiveCallState member of the same
        /// name. Chained after ToReceiveCallMode, it turns "AutoSpeaker" into
        /// ReceiveCallState.AutoSpeaker.
        /// </summary>
        public static ReceiveCallState ToReceiveCallState(this ReceiveCallMode receiveCallMode)
        {
            switch (receiveCallMode)
            {
                case ReceiveCallMode.Ring:
                    return ReceiveCallState.Ring;
                case ReceiveCallMode.AutoSpeaker:
                    return ReceiveCallState.AutoSpeaker;
                case ReceiveCallMode.AutoAnswer:
                    return ReceiveCallState.AutoAnswer;
                default:
                    throw new ArgumentOutOfRangeException("receiveCallMode", receiveCallMode, null);
            }
        }

        /// <summary>
        /// Only the three physical device types map to a preferred audio device. The result members
        /// use the same three abbreviations that ToAcronym returns as upper-case text.
        /// </summary>
        public static AudioDevicePreferred ToAudioPreferredDevice(this DeviceType device)
        {
            switch (device)
            {
                case DeviceType.LeftHandset:
                    return AudioDevicePreferred.Lhs;
                case DeviceType.Microphone:
                    return AudioDevicePreferred.Mic;
                case DeviceType.RightHandset:
                    return AudioDevicePreferred.Rhs;
                default:
                    throw new ArgumentOutOfRangeException("device", device, null);
            }
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings, so "5" gives the
        /// value 5 even if no member has it. Any input it rejects, including null, throws
        /// ArgumentException.
        /// </summary>
        private static TEnum ToEnum<TEnum>(this string text)
            where TEnum : struct
        {
            // TEnum is inferred from the out variable. Enum.TryParse also trims surrounding
            // whitespace and accepts a comma-separated list of names, whose values it ORs into one
            // result.
            TEnum enumValue;

            if (!Enum.TryParse(text, out enumValue))
            {
                // The message includes the rejected text and the enum's full type name, which
                // identifies which conversion failed when a status string does not parse.
                throw new ArgumentException(string.Format("Cannot convert \"{0}\" to {1}.", text, typeof(TEnum)));
            }

            return enumValue;
        }

        /// <summary>
        /// This overload returns defaultValue instead of throwing on text it cannot parse,
        /// including null.
        /// </summary>
        private static TEnum ToEnum<TEnum>(this string text, TEnum defaultValue)
            where TEnum : struct
        {
            // Parsing follows the same rules as the throwing overload, so numeric strings and
            // padded text are accepted here too.
            TEnum enumValue;

            if (!Enum.TryParse(text, out enumValue))
            {
                return defaultValue;
            }

            return enumValue;
        }


        /// <summary>
        /// Both accepted names are matched case-sensitively. Any other class name, null included,
        /// throws a plain Exception rather than an argument exception.
        /// </summary>
        public static ToastScenario ToToastScenario(this string text)
        {
            switch (text)
            {
                // The text is a toast view class name. Normal views map to the Default scenario
                // and priority views map to Alarm.
                case "NormalToastView":
                    return ToastScenario.Default;
                case "PriorityToastView":
                    return ToastScenario.Alarm;
                default:
                    throw new Exception("ClassName not recognised as a ToastNotification class");
            }
        }

        /// <summary>
        /// The top byte of the packet is masked off and only the low 24 bits are compared with the
        /// colour table. For example, 0x05FF0000 becomes 0x00FF0000 before lookup.
        /// </summary>
        public static CloudHubSettings.Color ToCloudHubSettingsColor(this uint usbPacketData)
        {
            // The same numbers are used for each button to encode the lighting colour
            // So here, we just take the base colours from CloudHubSettings.Color, without decoding the "buttonPosition"
            var colorCode = usbPacketData & 0x00FFFFFF;
            // An unknown colour code throws, so the First call below always finds a match. If two
            // colours share a code, the first entry in dictionary order wins.
            if (!CloudHubSettings.Colors.ContainsValue(colorCode))
            {
                // An unknown code is reported as a plain Exception, so callers must catch
                // Exception and not ArgumentException to handle a bad packet.
                throw new Exception("could not convert raw data to color");
            }

            // This walks the colour table a second time after ContainsValue, so each call scans it
            // up to twice.
            return CloudHubSettings.Colors.First(entry => entry.Value == colorCode).Key;
        }

        /// <summary>
        /// Like each one-line parser below, this accepts only exact, case-sensitive member names or
        /// numeric strings and throws ArgumentException otherwise, including for null.
        /// </summary>
        public static ChainablePageType ToChainablePageType(this string text)
        {
            return ToEnum<ChainablePageType>(text);
        }

        public static TraderButtonIconType ToTraderButtonIconType(this string text)
        {
            return ToEnum<TraderButtonIconType>(text);
        }

        public static DynamicIntercomConnectionStatus ToDynamicIntercomConnectionStatus(this string text)
        {
            return ToEnum<DynamicIntercomConnectionStatus>(text);
        }

        public static TraderWindowContentType ToTraderWindowContentType(this string text)
        {
            return ToEnum<TraderWindowContentType>(text);
        }

        public static NotificationType ToNotificationType(this string text)
        {
            return ToEnum<NotificationType>(text);
        }

        public static NotificationLevel ToNotificationLevel(this string text)
        {
            return ToEnum<NotificationLevel>(text);
        }

        public static CallType ToCallType(this string text)
        {
            return ToEnum<CallType>(text);
        }

        public static CallWellPopupType ToCallWellPopupType(this string text)
        {
            return ToEnum<CallWellPopupType>(text);
        }

        public static IntercomPopupCallType ToIntercomPopupCallType(this string text)
        {
            return ToEnum<IntercomPopupCallType>(text);
        }

        public static SpeedDialContactType ToSpeedDialContactType(this string text)
        {
            return ToEnum<SpeedDialContactType>(text);
        }

        public static CallWellConferenceType ToCallWellConferenceType(this string text)
        {
            return ToEnum<CallWellConferenceType>(text);
        }

        public static TraderButtonType ToTraderButtonType(this string text)
        {
            // Null or empty text is mapped to None before parsing, because ToEnum would throw on
            // it.
            if (string.IsNullOrEmpty(text))
            {
                return TraderButtonType.None;
            }

            // Non-empty text that names no member still throws ArgumentException. Only missing
            // text is treated as None.
            return ToEnum<TraderButtonType>(text);
        }

        public static DeviceType ToDeviceType(this string text)
        {
            // Parses member names such as "LeftHandset". The result can then go to ToAcronym for
            // "LHS" or to ToAudioPreferredDevice for Lhs.
            return ToEnum<DeviceType>(text);
        }

        /// <summary>
        /// These upper-case codes are display text and are not DeviceType member names, so they are
        /// not meant to be fed back into ToDeviceType.
        /// </summary>
        public static string ToAcronym(this DeviceType device)
        {
            switch (device)
            {
                case DeviceType.LeftHandset:
                    return "LHS";
                case DeviceType.Microphone:
                    return "MIC";
                case DeviceType.RightHandset:
                    return "RHS";
                default:
                    throw new ArgumentOutOfRangeException("device", device, null);
            }
        }

        public static FunctionState ToFunctionState(this string text)
        {
            return ToEnum<FunctionState>(text);
        }

        /// <summary>
        /// Parses member names such as "GroupButton3", whose result can be tested with
        /// IsGroupButton. ToLabel text such as "Global Search" contains a space and does not parse
        /// back here.
        /// </summary>
        public static MappedFunctionKey ToMappedFunctionKey(this string text)
        {
            return ToEnum<MappedFunctionKey>(text);
        }


        /// <summary>
        /// As with the other one-line parsers, the enum's member names are the only spellings
        /// accepted, so a change to those names changes what text parses.
        /// </summary>
        public static AudioDeviceAvailable ToAudioDeviceAvailable(this string text)
        {
            return ToEnum<AudioDeviceAvailable>(text);
        }

        public static PositionalAudio ToPositionalAudio(this string text)
        {
            return ToEnum<PositionalAudio>(text);
        }

        public static LineRegistrationStatus ToLineRegistrationStatus(this string text)
        {
            return ToEnum<LineRegistrationStatus>(text);
        }

        public static TraderButtonContextMenuType ToTraderButtonContextMenuType(this string text)
        {
            return ToEnum<TraderButtonContextMenuType>(text);
        }

        public static TraderButtonSettingsType ToTraderButtonSettingsType(this string text)
        {
            return ToEnum<TraderButtonSettingsType>(text);
        }

        public static GlobalSearchResultType ToGlobalSearchResultType(this string text)
        {
            return ToEnum<GlobalSearchResultType>(text);
        }

        public static VirtualCloudHubDisplayRowType ToVirtualCloudHubDisplayRowType(this string text)
        {
            return ToEnum<VirtualCloudHubDisplayRowType>(text);
        }

        public static VirtualCloudHubDisplayButtonType ToVirtualCloudHubDisplayButtonType(this string text)
        {
            return ToEnum<VirtualCloudHubDisplayButtonType>(text);
        }

        public static VirtualCloudHubButtonType ToVirtualCloudHubButtonType(this string text)
        {
            return ToEnum<VirtualCloudHubButtonType>(text);
        }

        public static DynamicIntercomUserStatus ToDynamicIntercomUserStatus(this string text)
        {
            return ToEnum<DynamicIntercomUserStatus>(text);
        }

        public static DialogType ToDialogType(this string text)
        {
            return ToEnum<DialogType>(text);
        }

        public static CdtStatus ToCdtStatus(this string text)
        {
            return ToEnum<CdtStatus>(text);
        }

        public static PbxStepResultLevel ToPbxStepResultLevel(this string text)
        {
            return ToEnum<PbxStepResultLevel>(text);
        }

        /// <summary>
        /// The three accepted phrases are display wording, not member names, so this cannot use
        /// ToEnum.
        /// </summary>
        public static CdtRegistrationStatus ToCdtRegistrationStatus(this string text)
        {
            // Matching here is ordinal and case-sensitive. A null text throws
            // NullReferenceException, not ArgumentException.
            if (text.Equals("Connected"))
            {
                // The wording and the enum differ: "Connected" gives Online, "Some Extensions
                // Offline" gives Partial and "None" gives Offline.
                return CdtRegistrationStatus.Online;
            }
            if (text.Equals("Some Extensions Offline"))
            {
                return CdtRegistrationStatus.Partial;
            }
            if (text.Equals("None"))
            {
                return CdtRegistrationStatus.Offline;
            }

            // Any other text ends here, including differently cased input such as "connected".
            throw new ArgumentException("Cannot convert string " + text + " to CdtRegistrationStatus");
        }

        /// <summary>
        /// The member names of these private enums are the tokens on the wire, because IsSequence
        /// compares each token with ToString(). Renaming a member changes which statuses parse.
        /// </summary>
        private enum ColorEnum
        {
            Offline,
            Idle,
            Green,
            DarkGreen,
            Red,
            Yellow,
            Brown,
        }

        /// <summary>
        /// Only these two activities are recognised, so a status such as "Green_Held_Flash" fails
        /// every check and throws.
        /// </summary>
        private enum ActivityEnum
        {
            Ringing,
            Talking,
        }

        /// <summary>
        /// Solid appears only in the Green_Talking_Solid pattern; every other lamp pattern uses
        /// Flash.
        /// </summary>
        private enum LampingEnum
        {
            Flash,
            Solid,
        }

        /// <summary>
        /// Hold kinds used as the second token after Brown or Yellow; for example,
        /// "Brown_Conference" gives UConferenceHold for a button.
        /// </summary>
        private enum HoldEnum
        {
            Transfer,
            Conference,
        }

        /// <summary>
        /// "PeerOn" and "Peer" are separate tokens and are compared whole, so neither one matches
        /// the other.
        /// </summary>
        private const string PeerOn = "PeerOn";

        /// <summary>
        /// Used after Yellow: for buttons, "Yellow_Peer" and "Yellow_Peer_Recall" both give
        /// AllHold.
        /// </summary>
        private const string Peer = "Peer";

        /// <summary>
        /// An optional trailing token. ToButtonState matches it explicitly, while ToCallWellState
        /// strips it before any matching.
        /// </summary>
        private const string Recall = "Recall";

        /// <summary>
        /// Checks are tried in order and the first match returns, so inserting a new pattern above
        /// an existing one can change which state a status maps to. The type argument only matters
        /// for a brown lamp.
        /// </summary>
        public static ButtonState ToButtonState(this string status, TraderButtonType type)
        {
            if (string.IsNullOrEmpty(status))
            {
                // Missing status is treated as no state, not as an error, so this is the one input
                // that never throws.
                return ButtonState.None;
            }

            // The literal "True" and "False" statuses are compared case-insensitively, unlike the
            // underscore sequences below. They are checked first, so "true" or "FALSE" map to the
            // group broadcast states.
            if (status.Equals("True", StringComparison.OrdinalIgnoreCase))
            {
                // This is returned whatever the button type, so a "True" status on any button is
                // read as a group broadcast.
                return ButtonState.ActiveGroupBroadCast;
            }

            if (status.Equals("False", StringComparison.OrdinalIgnoreCase))
            {
                return ButtonState.InactiveGroupBroadCast;
            }

            // "UBusy" is accepted as a whole literal here. The DarkGreen Talking sequences below
            // also produce UBusy.
            if (status.Equals("UBusy", StringComparison.OrdinalIgnoreCase))
            {
                return ButtonState.UBusy;
            }

            // Each underscore-separated token must match an enum name exactly and
            // case-sensitively. The token count must equal the overload's arity, so
            // "Green_Talking_Solid" matches only the three-part check and never a two-part one.
            var splitStatus = status.Split('_');
            // A single token such as "Offline" goes through the one-argument overload.
            // "Offline_Recall" matches no pattern here and falls through to the throw.
            if (splitStatus.IsSequence(ColorEnum.Offline))
            {
                return ButtonState.Offline;
            }

            if (splitStatus.IsSequence(ColorEnum.Idle))
            {
                return ButtonState.Idle;
            }

            // For example, "Green_Talking_Solid" splits into three parts and returns AllBusy,
            // while "Green_Talking" alone matches no pattern and throws.
            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Solid))
            {
                return ButtonState.AllBusy;
            }

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Flash))
            {
                return ButtonState.IBusy;
            }

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash))
            {
                return ButtonState.IRing;
            }

            // The four-token overload requires exactly four parts. "Green_Ringing_Flash" therefore
            // never reaches here, and the IRing check above cannot shadow this one.
            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash, PeerOn))
            {
                return ButtonState.GRing;
            }

            // A brown lamp means a different state depending on the button type. RingDown buttons
            // report UHold, and every other type reports AllHeld.
            if (splitStatus.IsSequence(ColorEnum.Brown) || splitStatus.IsSequence(ColorEnum.Brown, Recall ))
            {
                // For example, "Brown_Recall" on a RingDown button gives UHold, and on any other
                // button type it gives AllHeld.
                if (type != TraderButtonType.RingDown)
                {
                    return ButtonState.AllHeld;
                }

                return ButtonState.UHold;
            }

            // Brown_Conference binds to the HoldEnum overload rather than the string one, so it
            // cannot collide with the Brown_Recall check above.
            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Conference))
            {
                return ButtonState.UConferenceHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Transfer))
            {
                return ButtonState.UTransferHold;
            }

            // A bare "Yellow" or "Yellow_Recall" gives IHold. For the Peer form, buttons report
            // AllHold where call wells report AllHeld.
            if (splitStatus.IsSequence(ColorEnum.Yellow) || splitStatus.IsSequence(ColorEnum.Yellow, Recall))
            {
                return ButtonState.IHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow, Peer) || splitStatus.IsSequence(ColorEnum.Yellow, Peer, Recall))
            {
                return ButtonState.AllHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Conference))
            {
                return ButtonState.IConferenceHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Transfer))
            {
                return ButtonState.ITransferHold;
            }

            // Red is accepted only in the two flashing forms; "Red_Talking_Solid" or a bare "Red"
            // throws.
            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Ringing, LampingEnum.Flash))
            {
                return ButtonState.URing;
            }

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Talking, LampingEnum.Flash))
            {
                return ButtonState.UBusyHootShoutDownIntercom;
            }

            // DarkGreen accepts both the three-part flashing form and a two-part form without a
            // lamp mode, so "DarkGreen_Ringing" and "DarkGreen_Ringing_Flash" both give PRing.
            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing, LampingEnum.Flash) || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing ))
            {
                return ButtonState.PRing;
            }

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash) || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking ))
            {
                return ButtonState.UBusy;
            }

            // Any status with an unrecognised token, an unknown combination, or the wrong token
            // count ends here.
            throw new ArgumentException("Cannot convert string " + status + " to ButtonState");
        }

        /// <summary>
        /// The result is the CallWellType that ToCallWellState takes to choose between UHold and
        /// AllHeld for a brown lamp.
        /// </summary>
        public static CallWellType ToCallWellContentType(this string text)
        {
            return ToEnum<CallWellType>(text);
        }

        /// <summary>
        /// Uses the same ordered pattern table as ToButtonState, with some differences: Private and
        /// Recall tokens are stripped, the True, False and UBusy literals are not recognised, a
        /// bare Green is accepted, and some hold states have different names.
        /// </summary>
        public static CallWellState ToCallWellState(this string status, CallWellType type)
        {
            if (string.IsNullOrEmpty(status))
            {
                return CallWellState.None;
            }

            var splitStatus = status.Split('_');
            // "Private" and "Recall" tokens are removed before matching, so every Recall-suffixed
            // sequence tested below can never match here. For example, "Yellow_Peer_Recall"
            // reduces to "Yellow_Peer" and hits the AllHeld branch.
            splitStatus = splitStatus.Where(element => !element.Equals("Private") && !element.Equals(Recall)).ToArray();

            // After stripping, "Offline_Private" and "Offline_Recall" both reduce to "Offline" and
            // match here.
            if (splitStatus.IsSequence(ColorEnum.Offline))
            {
                return CallWellState.Offline;
            }

            if (splitStatus.IsSequence(ColorEnum.Idle))
            {
                return CallWellState.Idle;
            }

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Solid))
            {
                return CallWellState.AllBusy;
            }

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Flash))
            {
                return CallWellState.IBusy;
            }

            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash))
            {
                return CallWellState.IRing;
            }

            // "Green_Ringing_Flash_PeerOn" keeps all four tokens, since only Private and Recall
            // are removed, so GRing is still reachable for call wells.
            if (splitStatus.IsSequence(ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash, PeerOn))
            {
                return CallWellState.GRing;
            }

            // As with buttons, a brown lamp on a RingDown call well maps to UHold, and every other
            // type maps to AllHeld.
            if (splitStatus.IsSequence(ColorEnum.Brown) || splitStatus.IsSequence(ColorEnum.Brown, Recall))
            {
                if (type != CallWellType.RingDown)
                {
                    return CallWellState.AllHeld;
                }

                return CallWellState.UHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Conference))
            {
                return CallWellState.UConferenceHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Brown, HoldEnum.Transfer))
            {
                return CallWellState.UTransferHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow) || splitStatus.IsSequence(ColorEnum.Yellow, Recall))
            {
                return CallWellState.IHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow, Peer) || splitStatus.IsSequence(ColorEnum.Yellow, Peer, Recall))
            {
                return CallWellState.AllHeld;
            }

            // "Yellow_Conference" gives ConferenceHold here, where ToButtonState gives
            // IConferenceHold; the Transfer check below differs in the same way.
            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Conference))
            {
                return CallWellState.ConferenceHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Yellow, HoldEnum.Transfer))
            {
                return CallWellState.TransferHold;
            }

            // A bare "Green" maps to TransferPlaceHold only for call wells; ToButtonState has no
            // such branch. With "Private" and "Recall" stripped, "Green_Private" also lands here.
            if (splitStatus.IsSequence(ColorEnum.Green))
            {
                return CallWellState.TransferPlaceHold;
            }

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Ringing, LampingEnum.Flash))
            {
                return CallWellState.URing;
            }

            if (splitStatus.IsSequence(ColorEnum.Red, ActivityEnum.Talking, LampingEnum.Flash))
            {
                return CallWellState.UBusyHootShoutDownIntercom;
            }

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing, LampingEnum.Flash) || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Ringing ))
            {
                return CallWellState.PRing;
            }

            if (splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash) || splitStatus.IsSequence(ColorEnum.DarkGreen, ActivityEnum.Talking ))
            {
                return CallWellState.UBusy;
            }

            // A status made only of stripped tokens, such as "Private" or "Private_Recall", leaves
            // an empty array, matches nothing and throws here.
            throw new ArgumentException("Cannot convert string " + status + " to CallWellState");
        }

        public static ButtonBehaviorType ToButtonBehaviorType(this string text)
        {
            return ToEnum<ButtonBehaviorType>(text);
        }

        public static IntercomInviteType ToIntercomInviteType(this string text)
        {
            return ToEnum<IntercomInviteType>(text);
        }

        /// <summary>
        /// Type, size and colour come only from the text of the icon's enum member name, so
        /// renaming a CloudHubSettings.Icon member changes or breaks the result.
        /// </summary>
        public static VirtualCloudHubIconDescription ToVirtualCloudHubIconDescription(this CloudHubSettings.Icon icon)
        {
            // flashMode, once set below, chooses the Muted variant for the icon types that have
            // one.
            bool flashMode = false;
            VirtualCloudHubIconType iconType;
            VirtualCloudHubIconSize iconSize;
            VirtualCloudHubIconColor iconColor;

            // The icon enum name is split into parts as type, colour, size and optional mode.
            // Fewer than three parts throws IndexOutOfRangeException, unless the name is "None",
            // which returns before reaching index 1.
            var components = icon.ToString().Split('_');

            // Only a fourth part of exactly "MUTE" selects the muted variant. Any other fourth
            // part is ignored and gives the plain icon.
            flashMode = components.Length == 4 && components[3] == "MUTE";

            // The type part is read first, so an unknown type throws before colour or size are
            // checked. For example, a name such as Hoot_WHITE_SMALL_MUTE gives HootMuted, White
            // and Small.
            switch (components[0])
            {
                case "None":
                    // "None" returns before the colour and size parts are read, so a None icon
                    // needs no further parts.
                    return new VirtualCloudHubIconDescription(VirtualCloudHubIconType.None, VirtualCloudHubIconSize.None, VirtualCloudHubIconColor.None);
                case "NewGroup":
                    iconType = flashMode ? VirtualCloudHubIconType.GroupMuted : VirtualCloudHubIconType.Group;
                    break;
                case "Hoot":
                    iconType = flashMode ? VirtualCloudHubIconType.HootMuted : VirtualCloudHubIconType.Hoot;
                    break;
                case "Intercom":
                    iconType = flashMode ? VirtualCloudHubIconType.IntercomMuted : VirtualCloudHubIconType.Intercom;
                    break;
                case "Handset":
                    iconType = flashMode ? VirtualCloudHubIconType.HandsetMuted : VirtualCloudHubIconType.Handset;
                    break;
                case "Bell":
                    iconType = flashMode ? VirtualCloudHubIconType.BellMuted : VirtualCloudHubIconType.Bell;
                    break;
                case "Speaker":
                    // A Speaker icon reads its size part early here. Every size other than SMALL
                    // gives SpeakerQuieter and ignores the flash mode.
                    if (components[2] == "SMALL")
                    {
                        iconType = flashMode ? VirtualCloudHubIconType.SpeakerMuted : VirtualCloudHubIconType.Speaker;
                    }
                    else
                    {
                        iconType = VirtualCloudHubIconType.SpeakerQuieter;
                    }

                    break;
                case "Dialpad":
                    iconType = flashMode ? VirtualCloudHubIconType.DialPadMuted : VirtualCloudHubIconType.DialPad;
                    break;
                case "SpeakerBroadcast":
                    iconType = flashMode ? VirtualCloudHubIconType.BroadcastMuted : VirtualCloudHubIconType.Broadcast;
                    break;
                // Divert and the types after it have no muted variant and ignore flashMode.
                case "Divert":
                    iconType = VirtualCloudHubIconType.Divert;
                    break;
                case "Star":
                    iconType = VirtualCloudHubIconType.Star;
                    break;
                case "Locked":
                    iconType = VirtualCloudHubIconType.LockedPadlock;
                    break;
                case "SpeechBubble":
                    iconType = VirtualCloudHubIconType.SpeechBubble;
                    break;
                case "ChevronLeftLight":
                    iconType = VirtualCloudHubIconType.ChevronLeft;
                    break;
                case "ChevronRightLight":
                    iconType = VirtualCloudHubIconType.ChevronRight;
                    break;
                case "Unlocked1":
                    iconType = VirtualCloudHubIconType.UnlockedPadlock;
                    break;
                case "Microphone3":
                    iconType = VirtualCloudHubIconType.Microphone;
                    break;
                // Microphone3Mute carries its muted state in the type part itself, not in a fourth
                // MUTE part.
                case "Microphone3Mute":
                    iconType = VirtualCloudHubIconType.MicrophoneMuted;
                    break;
                case "SpeakerOn":
                    iconType = VirtualCloudHubIconType.SpeakerLouder;
                    break;
                case "SpeakerOff":
                    iconType = VirtualCloudHubIconType.SpeakerMuted;
                    break;
                case "Close":
                    iconType = VirtualCloudHubIconType.Close;
                    break;
                default:
                    throw new Exception("Could not parse the icon type");
            }

            // Colour parts are upper-case and case-sensitive, and only WHITE, BLUE and RED are
            // known.
            switch (components[1])
            {
                case "WHITE":
                    iconColor = VirtualCloudHubIconColor.White;
                    break;
                case "BLUE":
                    iconColor = VirtualCloudHubIconColor.Blue;
                    break;
                case "RED":
                    iconColor = VirtualCloudHubIconColor.Red;
                    break;
                default:
                    throw new Exception("Could not parse the icon color");
            }

            // A name with five or more parts is still accepted, without the muted variant, because
            // only parts 0 to 3 are read and flashMode needs exactly four.
            switch (components[2])
            {
                case "SMALL":
                    iconSize = VirtualCloudHubIconSize.Small;
                    break;
                case "LARGE":
                    iconSize = VirtualCloudHubIconSize.Large;
                    break;
                default:
                    throw new Exception("Could not parse the icon size");
            }

            // The constructor takes type, size, colour, which is not the order of the parts in the
            // name.
            return new VirtualCloudHubIconDescription(iconType, iconSize, iconColor);
        }

        /// <summary>
        /// Every IsSequence overload requires an exact token count and uses ordinal, case-sensitive
        /// equality against enum names or constants.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color)
        {
            return splitStatus.Length == 1 && splitStatus[0].Equals(color.ToString());
        }

        /// <summary>
        /// The string overloads compare with the Peer, PeerOn or Recall constants. Passing a string
        /// instead of an enum value is what selects them over the enum overloads.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, string extra)
        {
            return splitStatus.Length == 2 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(extra);
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, string extra, string extra2)
        {
            return splitStatus.Length == 3 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(extra) && splitStatus[2].Equals(extra2);
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, HoldEnum hold)
        {
            return splitStatus.Length == 2 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(hold.ToString());
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, LampingEnum lamping)
        {
            return splitStatus.Length == 2 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(lamping.ToString());
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, HoldEnum hold, string extra)
        {
            return splitStatus.Length == 3 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(hold.ToString()) && splitStatus[2].Equals(extra);
        }

        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity, LampingEnum lamping)
        {
            return splitStatus.Length == 3 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(activity.ToString()) && splitStatus[2].Equals(lamping.ToString());
        }

        /// <summary>
        /// Serves the short DarkGreen forms that leave out the lamp mode.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity)
        {
            return splitStatus.Length == 2 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(activity.ToString());
        }

        /// <summary>
        /// Only the GRing checks use this overload, and the fourth token must be exactly PeerOn.
        /// </summary>
        private static bool IsSequence(this string[] splitStatus, ColorEnum color, ActivityEnum activity, LampingEnum lamping, string extra)
        {
            return splitStatus.Length == 4 && splitStatus[0].Equals(color.ToString()) && splitStatus[1].Equals(activity.ToString()) && splitStatus[2].Equals(lamping.ToString()) && splitStatus[3].Equals(extra);
        }
    }
}
