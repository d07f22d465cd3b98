/*
 * Tabs that a create-invite page can switch to.
 */
namespace C9UIAutomation.PageObjects
{
    public enum CreateInviteTabs
    {
        Community,
        Intercom
    }
}
