/*
 * Page object for the share contact dialog, which is located by absolute automation id when the
 * page object is constructed. Besides the close, cancel and save buttons and the visibility combo
 * box, it wraps the ShareContactChippedSearch element in a ChippedSearchControl. That control uses
 * SelectedContactShare for chips and ContactShareSearchResult for results, and ContactSearchChip
 * and ContactSearchResult build those item objects over an element the caller supplies.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class ShareContactPageBase : PageBase
    {
        internal ShareContactPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // Only the window reaches the base constructor, so the root is found here; unlike the
            // intercom invite pages, no catch surrounds this lookup.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ShareContactPage", ReferenceType.Absolute));
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ShareContactCloseButton"));
        }

        internal IComboBoxElement GetVisibilityComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("ShareContactVisibleTo"));
        }

        internal IElement GetSearchContactChippedSearchElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ShareContactChippedSearch"));
        }

        internal ChippedSearchControl<SelectedContactShare, ContactShareSearchResult> GetChippedSearch()
        {
            // Locates the chipped search element again on each call and wraps it in a new control
            // that shares this window.
            return new ChippedSearchControl<SelectedContactShare, ContactShareSearchResult>(WindowElement, GetSearchContactChippedSearchElement());
        }

        /// <summary>
        /// These factories do no lookup of their own; they only wrap the element passed in.
        /// </summary>
        internal SelectedContactShare ContactSearchChip(IElement element)
        {
            return new SelectedContactShare(WindowElement, element);
        }

        internal ContactShareSearchResult ContactSearchResult(IElement element)
        {
            return new ContactShareSearchResult(WindowElement, element);
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ShareContactCancelButton"));
        }

        internal IButtonElement GetSaveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ShareContactSaveButton"));
        }
    }
}
