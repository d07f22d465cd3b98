/*
 * Carries one recent intercom invite from call history to AddSipIntercomFromCallHistory: a dial
 * plan or a set of users, a label and two flags.
 */
using System.Collections.Generic;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace C9CallTypes.Intercom.Contracts.Services
{
    public class IntercomRecentInviteItem
    {
        // For dialplan.class IntercomMode
        public string DialPlan { get; set; }

        // For dynamicgroup.class IntercomMode
        public IEnumerable<IDynamicIntercomUser> Users { get; set; }

        public bool IsSipDynamicIntercom { get; set; }

        public string ButtonLabel { get; set; }

        public bool CreatedFromDynamicIntercomCallWell { get; set; }
    }
}
