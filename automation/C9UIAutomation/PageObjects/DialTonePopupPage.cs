/*
 * Concrete dial tone variant of the call well popup, adding nothing to the shared behaviour.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class DialTonePopupPage : CallWellPopupPage, IDialTonePopupPage
    {
        internal DialTonePopupPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {

        }
    }
}
