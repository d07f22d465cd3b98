/*
 * One call-history record: labels and caller info, the calling parties, timing, outcome flags and
 * call type, plus UI flags for favourite, add and redial. ManageCallers takes a caller list,
 * UpdateEntry takes a name and a number, and SetMaxDisplayCallers takes a cap count.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.Components.CallHistory
{
    public interface ICallHistoryEntry
    {
        Guid AutomationId { get; }
        string UniqueId { get; set; }

        string ButtonLabel { get; set; }
        string DisplayLabel { get; set; }
        string CallerIdInfo { get; set; }

        /// <summary>
        /// Stores the phone numbers for the caller as a comma serpareted list, with * indicating the selected phone number. 
        /// </summary>
        string PreferredNumber { get; set; }

        string ExtensionNumber { get; set; }
        bool CdtEntryCanBeMissed { get; set; }
        bool HasBeenPickedUp { get; set; }
        bool WasActive { get; set; }

        bool IsMissed { get; set; }
        bool IsOutgoing { get; set; }
        bool IsFailed { get; set; }
        bool IsBusy { get; set; }

        List<string> Callers { get; }  //display callers in seperate list for sql serialization

        IList<Session> Participants { get; set; }

        IEnumerable<string> AdhocIcmUsers { get; set; }

        string DisplayCallers { get; set; }

        string Duration { get; set; }
        DateTime StartTime { get; set; }
        /// <summary>
        /// EndTime is nullable while StartTime is not, so an entry can exist with no end time.
        /// </summary>
        DateTime? EndTime { get; set; }
        bool IsDynamicIntercom { get; set; }
        CallType CallType { get; set; }

        bool ShowFavorite { get; set; }
        bool HasAdd { get; set; }
        bool CanAdd { get; set; }
        /// <summary>
        /// CanRedial and RedialVisibility have no setters here.
        /// </summary>
        bool CanRedial { get; }

        string Note { get; set; }

        void ManageCallers(IList<string> callers);

        void UpdateEntry(string firstName, string lastName, string phoneNumber);

        void SetMaxDisplayCallers(int maxDisplayCallerCount);

        bool RedialVisibility { get; }
    }
}
