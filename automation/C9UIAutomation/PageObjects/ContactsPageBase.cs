/*
 * Page object for the contacts list view, wrapping a caller-supplied element. TryGet methods go
 * through TryCreateElement and hand the element back through an out parameter with a success flag,
 * while Get methods go through WaitCreateElement. The search box and the visibility filter each
 * appear in both forms on the same ID, so a test can probe for them first and then fetch them. The
 * grid of contacts and the create and close buttons are available only through Get methods.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactsPageBase : PageBase
    {
        #region Constructors
        public ContactsPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads ItemStatus of the page element as a raw string; interpreting it is up to the
        /// caller.
        /// </summary>
        internal string IsBusyText => Element.ItemStatus;
        #endregion

        #region Fields and Methods
        internal bool TryGetContactsPageElement(out IElement element)
        {
            // Searches with ReferenceType.Absolute, as the close button lookup does, while the
            // other lookups here use the default.
            return TryCreateElement(Locate.ByAutomationId("ContactsPage", ReferenceType.Absolute), out element);
        }

        internal bool TryGetSearchTextBox(out ITextBoxElement searchBox)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactsPageSearchTextBox"), out searchBox);
        }

        internal bool TryGetFilterComboBox(out IComboBoxElement comboBox)
        {
            // Shares its automation ID with GetVisibilityComboBox, so both names reach the same
            // control.
            return TryCreateElement(Locate.ByAutomationId("ContactsPageVisibleToFilterComboBox"), out comboBox);
        }

        internal bool TryGetNoContactMessageTest(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactsPageEmptyMessage"), out textElement);
        }

        internal IButtonElement GetCreateContactButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactsPageCreateContactButton"));
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ContactsPageCloseButton", ReferenceType.Absolute));
        }

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ContactsPageSearchTextBox"));
        }

        internal IComboBoxElement GetVisibilityComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("ContactsPageVisibleToFilterComboBox"));
        }

        internal IDataGridElement GetContactsGrid()
        {
            return WaitCreateElement<IDataGridElement>(Locate.ByAutomationId("ContactsPageContactsGrid"));
        }
        #endregion
    }
}
