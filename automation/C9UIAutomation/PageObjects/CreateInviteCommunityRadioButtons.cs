/*
 * Choices for the community radio buttons when creating an invite.
 */
namespace C9UIAutomation.PageObjects
{
    public enum CreateInviteCommunityRadioButtons
    {
        MyFirm,
        FinancialCommunity
    }
}
