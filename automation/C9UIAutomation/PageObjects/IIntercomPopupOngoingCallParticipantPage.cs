/*
 * A participant in an ongoing intercom call. Its online status is a DynamicIntercomUserStatus and
 * its call status is a DynamicIntercomConnectionStatus. It has a name and a Remove action.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupOngoingCallParticipantPage
    {
        DynamicIntercomUserStatus OnlineStatus { get; }
        DynamicIntercomConnectionStatus CallStatus { get; }

        string Name { get; }
        void Remove();
    }
}
