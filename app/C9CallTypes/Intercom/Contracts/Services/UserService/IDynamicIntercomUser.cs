/*
 * A dynamic intercom user treated as a search result with a status. It holds identity and contact
 * fields, and its group names both as a list and as one string. It also carries SIP and dial plan
 * details, socket and SBC addressing, and an optional linked call history entry.
 */
namespace C9CallTypes.Intercom.Contracts.Services.UserService {
    using DrameNix.Common.Components.CallHistory;
    using DrameNix.Common.DialPadState;
    using System;
    using System.Collections.Generic;

    public interface IDynamicIntercomUser : IDynamicIntercomUserStatus, ISearchResult
    {
        int UserId { get; set; }
        DateTime? StatusUpdatedTime { get; set; }
        string FirstName { get; }
        string LastName { get; }
        string Email { get; }
        IList<string> GroupNames { get; set; }
        string Groups { get; set; }
        bool IsSipDynamicUser { get; set; }
        string PhoneNumber { get; }
        string DialPlanRegion { get; set; }
        string DialPlan { get; set; }
        string SocketId { get; set; }
        string SbcIp { get; set; }
        string SbcAddress { get; set; }
        ICallHistoryEntry FromHistoryEntry { get; set; }
        void SetupPhoneNumber();
    }
}
