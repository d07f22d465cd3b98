/*
 * Page object for a single contact entry, wrapping an element passed in by its caller. Most
 * getters fetch one text or button by automation ID through WaitCreateElement. The phone numbers
 * and types also have list forms that take a container locator and an item locator and return an
 * IElementList. The expander toggle is the one lookup made through TryWaitCreateElement, so a
 * missing toggle comes back as false rather than as a returned element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents a page for contact.  Mostly for items on the page
    /// </summary>
    public class ContactPageBase : PageBase
    {
        #region Constructors
        public ContactPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        #endregion

        #region Fields and Methods

        /// <summary>
        /// Returns the expander button
        /// </summary>
        internal bool TryGetExpanderToggle(out IToggleButtonElement toggleButton)
        {
            // The element arrives only through toggleButton; the bool is the success flag from
            // TryWaitCreateElement.
            return TryWaitCreateElement(Locate.ByAutomationId("ContactsPageContactExpandToggleButton"), out toggleButton);
        }

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageContactName"));
        }

        internal ITextElement GetPhoneNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageContactPhoneNumber"));
        }

        /// <summary>
        /// The first locator names the list container and the second the items, so entries matching
        /// the item ID come back as ITextElement members of the list.
        /// </summary>
        internal IElementList<ITextElement> GetPhoneNumberList()
        {
            return WaitCreateElementList<ITextElement>(
                Locate.ByAutomationId("ContactsPageContactPhoneNumberList"),
                Locate.ByAutomationId("ContactsPageContactPhoneNumberItem"));
        }

        internal ITextElement GetPhoneTypeText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageContactPhoneType"));
        }

        /// <summary>
        /// Mirrors GetPhoneNumberList with the type IDs; nothing here ties a type entry to a number
        /// entry, so matching them up is left to the caller.
        /// </summary>
        internal IElementList<ITextElement> GetPhoneTypeList()
        {
            return WaitCreateElementList<ITextElement>(
                Locate.ByAutomationId("ContactsPageContactPhoneTypeList"),
                Locate.ByAutomationId("ContactsPageContactPhoneTypeItem"));
        }

        internal ITextElement GetVisibleToText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageContactVisibleTo"));
        }

        internal ITextElement GetOwnerText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPagesContactOwner"));
        }

        internal ITextElement GetPageText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageContactPage"));
        }

        /// <summary>
        /// The container is returned as a plain IElement; GetAddButton and GetRemoveButton locate
        /// their buttons by their own IDs without going through it.
        /// </summary>
        internal IElement GetAddRemoveButtonContainer()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ContactsPageAddRemoveButtonContainer"));
        }

        internal IButtonElement GetAddButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactsPageContactAddButton"));
        }

        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactsPageContactRemoveButton"));
        }

        internal IButtonElement GetEditButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactsPageContactEditButton"));
        }
        #endregion
    }
}
