/*
 * The create-invitation screen with two parts, community and intercom, each reached by a Get
 * method or an Open method. The two availability checks report which CreateInviteTabs and
 * CreateInviteCommunityRadioButtons entries are offered.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICreateInvitationPage
    {
        bool IsBusy();

        ICreateCommunityInvitationPage GetC9Community();
        ICreateCommunityInvitationPage OpenC9Community();

        ICreateIntercomInvitationPage GetC9Intercom();
        ICreateIntercomInvitationPage OpenC9Intercom();

        bool IsTabAvailable(CreateInviteTabs tab);
        bool IsRadioButtonAvailable(CreateInviteCommunityRadioButtons button);
    }
}
