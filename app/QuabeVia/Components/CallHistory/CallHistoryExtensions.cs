/*
 * Converts between in-app call history entries and the CallHistory record. Writing packs the call
 * kind and the outgoing, missed, failed and busy flags into Type, and places extension, caller id,
 * preferred number and ad-hoc users into Extension, AdditionalInfo, CallDetail or Callers
 * according to call type. Reading splits Type back apart, rebuilds the flags from the direction
 * and builds one of three entry shapes: SIP dynamic intercom, ShoutDown or general. The two
 * builders create live entries stamped with local time. Times are stored in UTC and turned back
 * into local time when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using MineTra.Contracts;

namespace QuabeVia.Components.CallHistory
{
    using C9CallTypes.Intercom.CallHistory;
    using System;
    using static DrariRia.Dto.CallHistory;
    using Google.Protobuf.WellKnownTypes;
    using DrameNix.Common.Components.CallHistory;

    /// <summary>
    /// Converts call-history entries to and from the protobuf record, where Type is stored as
    /// "&lt;kind&gt;_&lt;direction&gt;".
    /// </summary>
    public static class CallHistoryExtensions
    {
        /// <summary>
        /// The reader compares the first Type segment with this value, case-sensitively, before it
        /// tries to parse that segment as a CallType.
        /// </summary>
        public const string SipDynamicIntercomType = "SipDIntercom";

        /// <summary>
        /// For outgoing calls the precedence is busy, then failed, then missed. Incoming calls only
        /// distinguish missed. Example: an outgoing failed Shout is stored as
        /// "Shout_OutgoingFailed".
        /// </summary>
        private static string ToCallHistoryType(CallType callType, bool isOutgoing, bool isMissed, bool isSipDIntercom, bool isFailed, bool isBusy)
        {
            var callDirection = CallHistoryDirection.Incoming;

            if (isOutgoing)
            {
                // Busy wins over the other flags. An outgoing entry with both isBusy and isFailed
                // set is stored as OutgoingBusy, so it reads back with IsBusy true and IsFailed
                // false.
                if (isBusy)
                {
                    callDirection = CallHistoryDirection.OutgoingBusy;
                }
                else if (isFailed)
                {
                    callDirection = CallHistoryDirection.OutgoingFailed;
                }
                else if (isMissed)
                {
                    callDirection = CallHistoryDirection.OutgoingMissed;
                }
                else
                {
                    callDirection = CallHistoryDirection.Outgoing;
                }
            }
            else
            {
                // Incoming entries drop isFailed and isBusy. An incoming busy call that was not
                // missed is stored as plain Incoming, so both flags read back as false.
                callDirection = isMissed ? CallHistoryDirection.IncomingMissed : CallHistoryDirection.Incoming;
            }

            // SIP dynamic intercom entries replace the call type with their own marker so the
            // reader can tell them apart.
            if (isSipDIntercom)
            {
                return $"{SipDynamicIntercomType}_{callDirection.ToString()}";
            }

            // The enum name is used as text. An outgoing missed HuntGroup call becomes
            // "HuntGroup_OutgoingMissed", and the reader splits that on '_'.
            return $"{callType}_{callDirection.ToString()}";
        }

        /// <summary>
        /// Together with IsMissed and the equality checks on OutgoingFailed and OutgoingBusy, this
        /// recovers the four flags from a stored direction. Any direction not listed counts as
        /// incoming.
        /// </summary>
        private static bool IsOutgoing(CallHistoryDirection callHistoryDirection)
        {
            switch (callHistoryDirection)
            {
                case CallHistoryDirection.Outgoing:
                case CallHistoryDirection.OutgoingMissed:
                case CallHistoryDirection.OutgoingFailed:
                case CallHistoryDirection.OutgoingBusy:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Only the two Missed directions count. OutgoingBusy returns false here even if the call
        /// was also missed when written, because busy took precedence.
        /// </summary>
        private static bool IsMissed(CallHistoryDirection callHistoryDirection)
        {
            switch (callHistoryDirection)
            {
                case CallHistoryDirection.OutgoingMissed:
                case CallHistoryDirection.IncomingMissed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// For an ad-hoc intercom with at least one far-end user, the label is replaced by the
        /// joined names, so users {"A","B"} give "A,B". Otherwise the given label is kept. Callers
        /// are applied only after all properties are set.
        /// </summary>
        public static CallHistoryEntry ToCallHistoryEntry(this CallType callType, bool isOutgoing, string label,
            IList<string> callers, ICollection<string> farEndUserNames = null, IntercomType intercomType = IntercomType.StandardIntercom)
        {
            var entry = new CallHistoryEntry()
            {
                IsDynamicIntercom = intercomType == IntercomType.AdHocIntercom,
                CallType = callType,
                ButtonLabel = (intercomType == IntercomType.AdHocIntercom && farEndUserNames != null && farEndUserNames.Count() > 0) ? string.Join(",", farEndUserNames) : label,
                IsOutgoing = isOutgoing,
                StartTime = DateTime.Now,
                AdhocIcmUsers = farEndUserNames
            };

            entry.ManageCallers(callers);

            return entry;
        }

        /// <summary>
        /// Unlike the overload above, this one always keeps the given label, even for ad-hoc
        /// intercoms with far-end users.
        /// </summary>
        public static CallHistoryEntry ToCallHistoryEntry(this CallType callType, bool isOutgoing, string label,
            IList<string> callers, int maxTalkers, ICollection<string> farEndUserNames = null, IntercomType intercomType = IntercomType.StandardIntercom)
        {
            var entry = new CallHistoryEntry()
            {
                IsDynamicIntercom = intercomType == IntercomType.AdHocIntercom,
                CallType = callType,
                ButtonLabel = label,
                IsOutgoing = isOutgoing,
                StartTime = DateTime.Now,
                AdhocIcmUsers = farEndUserNames
            };

            // The display cap is set before callers are added, so it applies as they are managed.
            entry.SetMaxDisplayCallers(maxTalkers);

            entry.ManageCallers(callers);

            return entry;
        }

        /// <summary>
        /// Null strings become empty strings because protobuf string fields throw on null.
        /// StartTime is converted to UTC first because ToTimestamp accepts only UTC DateTime
        /// values.
        /// </summary>
        public static DrariRia.Dto.CallHistory ToProtoCallHistory(this ICallHistoryEntry callHistoryEntry)
        {
            var result = new DrariRia.Dto.CallHistory()
            {
                Button = callHistoryEntry.ButtonLabel ?? string.Empty,
                Callers = callHistoryEntry.DisplayCallers ?? string.Empty,
                Duration = callHistoryEntry.Duration ?? string.Empty,
                Time = callHistoryEntry.StartTime.ToUniversalTime().ToTimestamp(),
                Type = ToCallHistoryType(callHistoryEntry.CallType, callHistoryEntry.IsOutgoing, callHistoryEntry.IsMissed, callHistoryEntry is SipDynamicIntercomCallHistoryEntry, callHistoryEntry.IsFailed, callHistoryEntry.IsBusy),
                SpeedDial = callHistoryEntry.ShowFavorite
            };

            // Extension is written only for HuntGroup and ShoutDown. The SIP branch below may
            // replace it.
            if (callHistoryEntry.CallType == CallType.HuntGroup || callHistoryEntry.CallType == CallType.ShoutDown)
            {
                result.Extension = callHistoryEntry.ExtensionNumber ?? string.Empty;
            }

            // AdditionalInfo is written only for ShoutDown. The reader uses it as CallerIdInfo
            // and, when it is not empty, as the display label.
            if (callHistoryEntry.CallType == CallType.ShoutDown)
            {
                result.AdditionalInfo = callHistoryEntry.CallerIdInfo ?? string.Empty;
            }

            if (callHistoryEntry.IsDynamicIntercom)
            {
                // For dynamic intercoms, CallDetail carries the comma-joined ad-hoc users. The SIP
                // branch below overwrites it, so for SIP entries the users go into Callers
                // instead.
                result.CallDetail = string.Join(",", callHistoryEntry.AdhocIcmUsers ?? Enumerable.Empty<string>());
            }

            // The reader maps these fields back: CallDetail to CallerIdInfo, Extension to
            // PreferredNumber, and Callers to a one-item AdhocIcmUsers list.
            if (callHistoryEntry is SipDynamicIntercomCallHistoryEntry sipDynamicIntercom)
            {
                result.CallDetail = sipDynamicIntercom.CallerIdInfo ?? string.Empty;
                result.Extension = sipDynamicIntercom.PreferredNumber ?? string.Empty;
                result.Callers = string.Join(",", callHistoryEntry.AdhocIcmUsers ?? Enumerable.Empty<string>());
            }
            else if (callHistoryEntry.CallType == CallType.HuntGroup ||
                     callHistoryEntry.CallType == CallType.ShoutDown)
            {
                // For a HuntGroup or ShoutDown entry that is also marked dynamic intercom, this
                // replaces the ad-hoc users written to CallDetail above with the preferred number.
                result.CallDetail = callHistoryEntry.PreferredNumber ?? string.Empty;
            }

            return result;
        }

        /// <summary>
        /// The first Type segment decides the entry shape. A SIP marker gives a
        /// SipDynamicIntercomCallHistoryEntry, ShoutDown gives a shout entry, and anything else
        /// gives a general entry.
        /// </summary>
        public static ICallHistoryEntry ToCallHistoryEntry(this DrariRia.Dto.CallHistory record, IDynamicIntercomService dynamicIntercomService)
        {
            // A Type with no '_' makes the direction lookup throw. A failed enum parse leaves the
            // default value.
            var callHistoryType = record.Type.Split('_');

            // SIP entries take no call type from the record. They are rebuilt with
            // CallType.Intercom whatever the enum parse below gives.
            var isSipDIntercom = string.Equals(callHistoryType[0], SipDynamicIntercomType);

            System.Enum.TryParse<CallType>(callHistoryType[0], true, out var callType);
            // Only the first two segments are read. "Shout_OutgoingFailed" splits into "Shout" and
            // "OutgoingFailed", and any further segments are ignored.
            System.Enum.TryParse<CallHistoryDirection>(callHistoryType[1], true, out var callDirection);
            if (isSipDIntercom)
            {
                // Callers is not split here. A stored "A,B" becomes the single item "A,B" in
                // AdhocIcmUsers. ShowFavorite is always false for these entries.
                var sipDynamicIntercom = new SipDynamicIntercomCallHistoryEntry(dynamicIntercomService)
                {
                    IsSIPDIntercom = true,
                    CallType = CallType.Intercom,
                    Duration = record.Duration,
                    StartTime = record.Time.ToDateTime().ToLocalTime(),
                    IsOutgoing = IsOutgoing(callDirection),
                    IsMissed = IsMissed(callDirection),
                    IsFailed = callDirection == CallHistoryDirection.OutgoingFailed,
                    IsBusy = callDirection == CallHistoryDirection.OutgoingBusy,
                    ButtonLabel = record.Button,
                    ShowFavorite = false,
                    CallerIdInfo = record.CallDetail,
                    AdhocIcmUsers = new List<string> { record.Callers },
                    PreferredNumber = record.Extension
                };

                return sipDynamicIntercom;
            }

            // For ShoutDown, CallDetail fills PreferredNumber and is also split on commas into
            // AdhocIcmUsers. DisplayLabel uses AdditionalInfo, or Button when AdditionalInfo is
            // empty.
            if (callType == CallType.ShoutDown)
            {
                var entry = new CallHistoryEntry()
                {
                    IsDynamicIntercom = false,
                    CallType = callType,
                    Duration = record.Duration,
                    DisplayCallers = record.Callers,
                    StartTime = record.Time.ToDateTime().ToLocalTime(),
                    IsOutgoing = IsOutgoing(callDirection),
                    IsMissed = IsMissed(callDirection),
                    IsFailed = callDirection == CallHistoryDirection.OutgoingFailed,
                    IsBusy = callDirection == CallHistoryDirection.OutgoingBusy,
                    ExtensionNumber = record.Extension,
                    PreferredNumber = record.CallDetail,
                    AdhocIcmUsers = record.CallDetail?.Split(',') ?? Array.Empty<string>(),
                    ShowFavorite = record.SpeedDial,
                    ButtonLabel = record.Button,
                    CallerIdInfo = record.AdditionalInfo,
                    DisplayLabel = string.IsNullOrEmpty(record.AdditionalInfo)
                                                    ? record.Button
                                                    : record.AdditionalInfo
                };

                return entry;
            }

            {
                // IsDynamicIntercom is inferred from an Intercom type with a non-empty CallDetail,
                // since the writer fills CallDetail for intercoms only when they are dynamic.
                // PreferredNumber and ShowFavorite are kept only for HuntGroup. For other types
                // PreferredNumber becomes empty and ShowFavorite becomes false.
                var entry = new CallHistoryEntry()
                {
                    IsDynamicIntercom = callType == CallType.Intercom && !string.IsNullOrEmpty(record.CallDetail),
                    CallType = callType,
                    Duration = record.Duration,
                    DisplayCallers = record.Callers,
                    StartTime = record.Time.ToDateTime().ToLocalTime(),
                    IsOutgoing = IsOutgoing(callDirection),
                    IsMissed = IsMissed(callDirection),
                    IsFailed = callDirection == CallHistoryDirection.OutgoingFailed,
                    IsBusy = callDirection == CallHistoryDirection.OutgoingBusy,
                    ExtensionNumber = record.Extension,
                    PreferredNumber = callType == CallType.HuntGroup ? record.CallDetail : string.Empty,
                    AdhocIcmUsers = record.CallDetail?.Split(',') ?? Array.Empty<string>(),
                    ShowFavorite = record.SpeedDial && callType == CallType.HuntGroup,
                    ButtonLabel = record.Button
                };

                return entry;
            }
        }
    }
}
