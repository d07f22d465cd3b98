/*
 * Makes sure the proxy auto-detect box is ticked, clicking it only when it is clear because Click
 * flips it, and then confirms with OK, which ends with the settings applied.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class LoginSettingsPage : LoginSettingsPageBase, ILoginSettingsPage
    {
        public LoginSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void SetProxyAutoSettings()
        {
            ICheckBoxElement proxyAutoDetectCheckBox = GetProxyAutoDetectCheckBox();
            if (!proxyAutoDetectCheckBox.Checked) proxyAutoDetectCheckBox.Click();
            GetOkButton().Click();
        }
    }
}
