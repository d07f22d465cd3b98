/*
 * Represents one entry in the share-contact search results. It reads the entry's name text and
 * selects the entry by treating its own element as a list box item.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactShareSearchResult : PageBase
    {
        public ContactShareSearchResult(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        internal ITextElement GetNameText()
        {
            // The name element is waited for relative to this result's element.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ShareContactChippedSearchResultName", ReferenceType.Relative));
        }

        public string GetName()
        {
            return GetNameText().Text;
        }

        public void Select()
        {
           var selectionItemElement = CreateElement<IListBoxItemElement>(Locate.ByElement(Element));
            selectionItemElement.Select();
        }
    }
}
