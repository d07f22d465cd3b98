/*
 * Page object for an idle call well, built by DeviceCallWellPageBase.GetIdleCallWellPageBase over
 * an element the caller supplies. Each method locates one child by automation id: the
 * device-not-detected message and the dial-tone and intercom popup buttons.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Windows;

namespace C9UIAutomation.PageObjects
{
    public class IdleCallWellPageBase : PageBase, IIdleCallWellPageBase, IPageBase
    {
        public IdleCallWellPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        internal ITextElement GetDeviceNotDetectedMessageText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DeviceNotDetectedMessage"));
        }
        internal IButtonElement GetDialTonePopupButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageIdleDialTonePopupButton"));
        }
        internal IButtonElement GetIntercomPopupButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageIdleIntercomPopupButton"));
        }
    }
}
