/*
 * Holds a snapshot of one History row's displayed values, set once in the constructor and
 * read-only afterwards. Equality and hashing use only AutomationId, so two snapshots of the same
 * row taken at different times compare equal even when their other fields differ, and a hash set
 * keeps just one of them.
 */
#nullable disable
using System;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    /// <summary>
    /// Cache for a row in a History page
    /// </summary>
    public class HistorySearchRowPageCache : IHistorySearchRowPageCache
    {
        public Guid AutomationId { get; }
        public bool IsOutgoing { get; }
        public bool IsMissed { get; }
        public string CallType { get; }
        public string ButtonLabel { get; }
        public string DisplayedParticipants { get; }
        public string PreferredNumber { get; }
        public string Extension { get; }
        public string CallerIdInfo { get; }
        public string DisplayedParticipantsDynamicIcm { get; }
        public string StartTime { get; }
        public string Duration { get; }
       

        public HistorySearchRowPageCache(
            Guid automationId,
            bool isOutgoing,
            bool isMissed,
            string callType,
            string buttonLabel,
            string displayedParticipants,
            string preferredNumber,
            string extension,
            string callerIdInfo,
            string displayedParticipantsDynamicIcm,
            string startTime,
            string duration)
        {
            AutomationId = automationId;
            IsOutgoing = isOutgoing;
            IsMissed = isMissed;
            CallType = callType;
            ButtonLabel = buttonLabel;
            DisplayedParticipants = displayedParticipants;
            PreferredNumber = preferredNumber;
            Extension = extension;
            CallerIdInfo = callerIdInfo;
            DisplayedParticipantsDynamicIcm = displayedParticipantsDynamicIcm;
            StartTime = startTime;
            Duration = duration;
        }

        /// <summary>
        /// Another instance is passed to the typed overload below; any other object, including
        /// null, falls back to reference equality, which gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is HistorySearchRowPageCache other)
            {
                return other.Equals(this);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Built from AutomationId alone to stay consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return AutomationId.GetHashCode();
        }

        /// <summary>
        /// Compares the two Guids through the static object.Equals; other must not be null, because
        /// other.AutomationId is read directly.
        /// </summary>
        protected bool Equals(HistorySearchRowPageCache other)
        {
            return Equals(AutomationId, other.AutomationId);
        }
    }
}
