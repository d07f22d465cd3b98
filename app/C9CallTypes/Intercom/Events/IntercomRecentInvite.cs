/*
 * Prism pub-sub event that delivers an IntercomRecentInviteItem to its subscribers.
 */
using Prism.Events;
using C9CallTypes.Intercom.Contracts.Services;

namespace C9CallTypes.Intercom.Events
{
    public class IntercomRecentInvite : PubSubEvent<IntercomRecentInviteItem>
    {
    }
}
