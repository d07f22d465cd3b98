/*
 * Describes one call history record: its identity and labels, caller and participant details,
 * outcome flags for missed, outgoing, failed and picked up, its timing and call type, and UI flags
 * for favourite, add and redial. Most members are settable, so the record can be filled in and
 * updated after it is created.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.Components.CallHistory
{
    public interface ICallHistoryEntry
    {
        string UniqueId { get; set; }
        string ButtonLabel { get; set; }
        string DisplayLabel { get; set; }
        string CallerIdInfo { get; set; }
        string PreferredNumber { get; set; }
        string ExtensionNumber { get; set; }
        bool CdtEntryCanBeMissed { get; set; }
        bool HasBeenPickedUp { get; set; }
        bool WasActive { get; set; }
        bool IsMissed { get; set; }
        bool IsOutgoing { get; set; }
        bool IsFailed { get; set; }
        /// <summary>
        /// Has no setter, so callers change it through ManageCallers or by editing the returned
        /// List in place.
        /// </summary>
        List<string> Callers { get; }
        IList<Session> Participants { get; set; }
        IEnumerable<string> AdhocIcmUsers { get; set; }
        string DisplayCallers { get; set; }
        string Duration { get; set; }
        DateTime StartTime { get; set; }
        /// <summary>
        /// EndTime is nullable, so it can stay empty. StartTime is a plain DateTime and always
        /// holds some value, even if it is the default.
        /// </summary>
        DateTime? EndTime { get; set; }
        bool IsDynamicIntercom { get; set; }
        CallType CallType { get; set; }
        bool ShowFavorite { get; set; }
        bool HasAdd { get; set; }
        bool CanAdd { get; set; }
        /// <summary>
        /// Read-only, unlike the settable HasAdd and CanAdd flags next to it.
        /// </summary>
        bool CanRedial { get; }
        string Note { get; set; }
        void ManageCallers(IList<string> callers);
        void UpdateEntry(string firstName, string lastName, string phoneNumber);
        void SetMaxDisplayCallers(int maxDisplayCallerCount);
    }
}
