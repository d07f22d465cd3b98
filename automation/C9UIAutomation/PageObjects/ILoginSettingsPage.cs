/*
 * Describes the login settings page, whose only member sets the proxy settings to automatic.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ILoginSettingsPage : IPageBase
    {
        void SetProxyAutoSettings();
    }
}
