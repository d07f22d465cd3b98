/*
 * The automation-ID locators for the network/proxy settings panel. Each getter builds its element
 * with WaitCreateElement on every call and returns nothing cached, so the caller always gets the
 * current control. The page is built from both the window and the panel element; in the code
 * shown, LoginPage.GetSettingsPage supplies that panel after the settings button is invoked.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class LoginSettingsPageBase : PageBase
    {
        /// <summary>
        /// The panel element comes from the caller and is not searched for here, unlike
        /// LoginPageBase, which looks up its own root in its constructor.
        /// </summary>
        internal LoginSettingsPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ICheckBoxElement GetProxyAutoDetectCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ProxyAutoDetectChk"));
        }

        internal ICheckBoxElement GetProxyUsePServerCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ProxyUsePServerChk"));
        }

        internal ITextBoxElement GetProxyAddressTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ProxyAddressBox"));
        }

        internal ITextBoxElement GetProxyPortTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ProxyPortBox"));
        }

        internal ICheckBoxElement GetProxyEnableCredentialCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ProxyEnableCredentialChk"));
        }

        internal ITextBoxElement GetProxyUsernameTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ProxyUserNameBox"));
        }

        internal ITextBoxElement GetProxyPasswordTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ProxyPasswordPBox"));
        }

        internal ICheckBoxElement GetProxyEnableCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ProxyEnableChk"));
        }

        internal ICheckBoxElement GetProxyDisableCacheLoginCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ProxyEnableCacheLogin"));
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ProxyCancelBtn"));
        }

        internal IButtonElement GetOkButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ProxyOKBtn"));
        }

        /// <summary>
        /// The close control has an ID that does not use the Proxy prefix the other buttons in this
        /// panel share.
        /// </summary>
        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SimpleChildWindowCloseButton"));
        }
    }
}
