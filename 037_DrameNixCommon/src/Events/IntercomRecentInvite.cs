using System.Collections.Generic;
using DrameNix.Common.DynamicIntercom;
using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// Carries the target of an intercom invite; DialPlan or Users is filled depending on the
    /// intercom mode.
    /// </summary>
    public class IntercomRecentInvite : PubSubEvent<IntercomRecentInviteItem> {}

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
