/*
 * Wraps one user row, with a name text and a status element. The status is read through a fresh
 * lookup of that status element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomUserPageBase : PageBase
    {
        /// <summary>
        /// Each access looks up IntercomUserStatus again inside the row and returns its ItemStatus.
        /// </summary>
        internal string Status => GetStatusElement().ItemStatus;

        /// <summary>
        /// Element is set after the base constructor and scopes both lookups to this user row.
        /// </summary>
        internal IntercomUserPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("RecentCallContactName"));
        }

        internal IElement GetStatusElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("IntercomUserStatus"));
        }
    }
}
