/*
 * Wraps one intercom user entry. Its do-not-disturb, username and mute elements are found with
 * Relative automation id lookups. The two string properties return the raw ItemStatus of those
 * elements without converting it.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomButtonUserPageBase : PageBase
    {
        internal string IsDoNotDisturbEnabledString => GetIsDoNotDisturbElement().ItemStatus;

        internal string IsMuteEnabledString => GetIsMuteEnabledElement().ItemStatus;

        internal IntercomButtonUserPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            // Stores the list item this user wraps. The context-panel lookup in other pages is
            // Absolute, while the getters here use Relative references.
            Element = element;
        }

        internal IElement GetIsDoNotDisturbElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonUserStatus", ReferenceType.Relative));
        }

        internal ITextElement GetUsernameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonUserName", ReferenceType.Relative));
        }

        internal IElement GetIsMuteEnabledElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonUserMuteEnabled", ReferenceType.Relative));
        }
    }
}
