/*
 * Page object for a contact detail fly-out, built from the window alone: the constructor finds the
 * fly-out grid and makes it the page's Element before any getter can run. Getters then locate the
 * action buttons, details grid, owner and visibility text, and shared-with lists by automation ID.
 * The two shared-with lists each have a Get and a TryGet form on the same ID, so a test can check
 * for a list that may be absent before waiting on it. ContactDetailFlyOutPhonePage wraps a
 * caller-supplied element in a phone page object that shares this window.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactDetailFlyOutPageBase : PageBase
    {
        #region Constructors
        internal ContactDetailFlyOutPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // Element is assigned here rather than passed to the base constructor, and
            // construction calls WaitCreateElement, so creating this page depends on the grid
            // being present.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("CommunityContactFlyOutGrid", ReferenceType.Absolute));
        }
        #endregion

        #region Fields and Methods
        internal IButtonElement GetDeleteButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CommunityContactFlyOutActionButtonsDelete"));
        }

        internal IButtonElement GetEditButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CommunityContactFlyOutActionButtonsEdit"));
        }

        internal IButtonElement GetShareButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CommunityContactFlyOutActionButtonsShare"));
        }

        internal IButtonElement GetCloseButton()
        {
            // The close button, like the grid, is looked up with ReferenceType.Absolute, while the
            // action buttons use the default reference type.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CommunityFlyOutCloseButton", ReferenceType.Absolute));
        }

        internal IDataGridElement GetPhoneDataGrid()
        {
            return WaitCreateElement<IDataGridElement>(Locate.ByAutomationId("CommunityContactFlyOutDetailsGrid"));
        }

        internal ITextElement GetOwnerText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactDetailFlyOutOwner"));
        }

        internal ITextElement GetVisibilityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactDetailFlyOutVisibility"));
        }

        internal IListBoxElement GetSharedWithGroupsList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("ContactDetailFlyOutSharedWithGroups"));
        }

        /// <summary>
        /// Same ID as GetSharedWithGroupsList; the bool reports whether the list was found and the
        /// element comes back through the out parameter.
        /// </summary>
        internal bool TryGetSharedWithGroupsList(out IListBoxElement listBoxElement)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactDetailFlyOutSharedWithGroups"), out listBoxElement);
        }

        internal IListBoxElement GetSharedWithIndividualsList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("ContactDetailFlyOutSharedWithIndividuals"));
        }

        internal bool TryGetSharedWithIndividualsList(out IListBoxElement listBoxElement)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactDetailFlyOutSharedWithIndividuals"), out listBoxElement);
        }

        /// <summary>
        /// Returns the interface type, creating a new ContactDetailFlyOutPhonePage bound to the
        /// same WindowElement on each call.
        /// </summary>
        internal IContactDetailFlyOutPhonePage ContactDetailFlyOutPhonePage(IElement element)
        {
            return new ContactDetailFlyOutPhonePage(WindowElement, element);
        }
        #endregion
    }
}
