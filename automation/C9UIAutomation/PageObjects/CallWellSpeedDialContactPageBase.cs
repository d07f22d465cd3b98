/*
 * Wraps one speed dial contact row of the call-well popup. Every getter except GetButton finds a
 * text or button inside that row by automation id. The Type property is what
 * GetSpeedDialContactPage reads to choose the concrete contact page class.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CallWellSpeedDialContactPageBase : PageBase, ICallWellSpeedDialContactPageBase
    {
        /// <summary>
        /// The element must be a single ContactPage row, because all lookups are scoped to it.
        /// </summary>
        public CallWellSpeedDialContactPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Raw ItemType string of the row, converted by ToSpeedDialContactType when the contact
        /// page class is chosen.
        /// </summary>
        internal string Type => Element.ItemType;

        internal IButtonElement GetButton()
        {
            // Locates the row element itself as a button, so clicking it clicks the whole contact
            // row.
            return this.WaitCreateElement<IButtonElement>(Locate.ByElement(Element));
        }

        internal ITextElement GetNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactName"));
        }

        internal ITextElement GetBusinessPhoneText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactBusinessPhone"));
        }

        internal ITextElement GetHomePhoneText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactHomePhone"));
        }

        internal ITextElement GetMobilePhoneText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactMobilePhone"));
        }

        internal ITextElement GetBoxOnText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactBoxOn"));
        }

        internal IButtonElement GetAddButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactAddButton"));
        }
    }
}
