/*
 * Adds nothing to CommonSettingsPage; its constructor is protected, so only derived classes create
 * it.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class CloudHubSettingsPageBase : CommonSettingsPage
    {
        protected CloudHubSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }
}
