/*
 * Declares a Prism pub/sub event whose payload is an IntercomRecentInviteItem.
 */
using System.Collections.Generic;
using C9CallTypes.Intercom.Contracts.Services;
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class IntercomRecentInvite : PubSubEvent<IntercomRecentInviteItem> {}
}
