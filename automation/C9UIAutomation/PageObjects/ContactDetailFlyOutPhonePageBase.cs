/*
 * Page object for one phone entry of a contact fly-out, wrapping an element given by the caller
 * and reading its number text, type text and default radio button.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactDetailFlyOutPhonePageBase : PageBase
    {
        public ContactDetailFlyOutPhonePageBase(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }

        internal ITextElement GetPhoneNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AddAContactPhoneNumber"));
        }

        internal ITextElement GetPhoneTypeText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AddAContactPhoneType"));
        }
        /// <summary>
        /// Yields a radio button, not text, through the out parameter; the bool says whether it was
        /// found.
        /// </summary>
        internal bool TryGetIsDefaultText(out IRadioButtonElement buttonElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactDefaultRadio"), out buttonElement);
        }
    }
}
