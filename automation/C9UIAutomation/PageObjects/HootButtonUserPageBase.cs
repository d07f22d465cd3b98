/*
 * Page object for a hoot button-user entry: the constructor stores the given element as Element,
 * and the getters find first name, last name and talker controls by Relative automation ids.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class HootButtonUserPageBase : PageBase
    {
        #region "Constructors"

        /// <summary>
        /// Re-locates the talker element on every read and returns its ItemStatus, so the value is
        /// not cached.
        /// </summary>
        internal string IsTalkerString => GetIsTalkerElement().ItemStatus;

        internal HootButtonUserPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        #endregion

        #region "Methods"

        internal ITextElement GetFirstNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonUserFirstName", ReferenceType.Relative));
        }

        internal ITextElement GetLastName()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonUserLastName", ReferenceType.Relative));
        }

        internal IElement GetIsTalkerElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonUserIsTalk", ReferenceType.Relative));
        }

        #endregion
    }
}
