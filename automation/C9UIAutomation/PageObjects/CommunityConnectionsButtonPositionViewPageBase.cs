/*
 * Page object for the child view that sets a connection button's label and target page, with close
 * and done buttons.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class CommunityConnectionsButtonPositionViewPageBase : PageBase
    {
        internal CommunityConnectionsButtonPositionViewPageBase(IWindowElement windowElement, IElement element) :
            base(windowElement, element)
        {
        }

        internal IButtonElement GetCloseButton()
        {
            // Unlike the other lookups here, this one passes no ReferenceType.Relative.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SimpleChildWindowCloseButton"));
        }

        internal ITextBoxElement GetButtonLabelTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ConnectionsButtonPositionViewButtonLabel", ReferenceType.Relative));
        }

        internal AutoCompleteTextBox<PageItemPage> GetPageAutoCompleteTextBox()
        {
            return new AutoCompleteTextBox<PageItemPage>(WindowElement,
                WaitCreateElement<IElement>(Locate.ByAutomationId("SelectedPage", ReferenceType.Relative)));
        }

        internal IButtonElement GetDoneButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ConnectionsButtonPositionViewDoneButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Reads the text of a drop-down entry, strips any leading number, and compares the rest to
        /// pageName with ordinal, case-sensitive string equality.
        /// </summary>
        internal bool PageEquals(IElement dropDownPageElement, string pageName)
        {
            return ParsePageName(
                new PageItemPage(WindowElement, dropDownPageElement).GetPageText().Text) == pageName;
        }

        private static string ParsePageName(string text)
        {
            // text must be non-empty, since text[0] is read first. Only the first character is
            // tested: "12 Lobby" gives "Lobby" and "3rd Floor" gives "Floor", while "12" (no
            // space) and "Lobby" come back unchanged.
            if (char.IsDigit(text[0]) && text.IndexOf(' ') > 0)
            {
                return text.Substring(text.IndexOf(' ') + 1);
            }

            return text;
        }
    }
}
