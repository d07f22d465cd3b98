/*
 * Drives the contacts list: searching, visibility filtering, creating a contact, closing, and
 * finding contact rows as ContactPage objects. Most actions first call WaitForPageToLoad so that
 * they act after the busy indicator clears. Controls are polled until enabled before use, and a
 * timeout throws. TryGetContactPage pages through the grid, checking each visible set of rows
 * until it finds a match or reaches the bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactsPage : ContactsPageBase, IContactsPage
    {
        public ContactsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// IsBusyText must parse as a boolean; bool.Parse throws on any other text.
        /// </summary>
        public bool IsBusy => bool.Parse(IsBusyText);

        public bool HasNoContacts()
        {
            ITextElement textBlockElement;
            // The page has no contacts when the no-contact message element can be found.
            return TryGetNoContactMessageTest(out textBlockElement);
        }

        public IContactsPage SearchContacts(string searchTerm)
        {
            var textBox = GetSearchTextBox();  

            if (!Utils.IsTrueBeforeTimeOut(() => textBox.IsEnabled, 10000, 100)) {
                throw new Exception("Search contact text box did not become enabled");
            }

            textBox.SetValue(searchTerm);
            return this;
        }

        public IContactsPage FilterByVisibility(VisibilityFilter filter)
        {
            var comboBox = GetVisibilityComboBox();

            // The starting state is kept so that, if making the selection collapses a drop-down
            // that was open, it can be opened again.
            var wasExpanded = comboBox.IsExpanded;

            if (!wasExpanded)
            {
                if (!Utils.IsTrueBeforeTimeOut(() => comboBox.IsEnabled, 10000, 100))
                {
                    throw new Exception("Could not expand comboBox as it was not enabled");
                }
                
                comboBox.Expand();
            }

            // The item is chosen by the display text that ToText gives for the filter.
            comboBox.SelectItemByName(filter.ToText());

            if (wasExpanded && comboBox.IsCollapsed)
            {
                comboBox.Expand();
            }

            return this;
        }

        public IContactsPage ResetSearchTerm()
        {
            var textBox = GetSearchTextBox();

            if (!Utils.IsTrueBeforeTimeOut(() => textBox.IsEnabled, 10000, 100))
            {
                throw new Exception("The text box is not enabled");
            }

            textBox.Clear();

            return this;
        }

        public IContactsPage ResetVisibleToFilter()
        {
            // Resetting selects VisibilityFilter.All through the same path as any other filter.
            return FilterByVisibility((VisibilityFilter.All));
        }

        public IAddOrEditAContactPage CreateContact()
        {
            WaitForPageToLoad();

            var createContactButton = GetCreateContactButton();
            
            if (!Utils.IsTrueBeforeTimeOut(() => createContactButton.IsEnabled, 10000, 100)) {
                throw new Exception("The CreateContact button was not enabled");
            }

            createContactButton.Click();

            return new AddOrEditAContactPage(WindowElement);

        }

        public List<IContactPage> GetContactPages()
        {
            WaitForPageToLoad();

            return GetContactsGrid().GetRows().Select(ToContactPage).ToList();
        }

        public bool HasAnyContact(Func<IContactPage, bool> predicate)
        {
            return TryGetContactPage(predicate, out _);
        }

        public bool TryGetContactPage(Func<IContactPage, bool> predicate, out IContactPage contactPage)
        {
            WaitForPageToLoad();

            bool reachedEnd = false;

            IDataGridElement contactsDataGrid = GetContactsGrid();
            do
            {

                // The bottom flag is read before the rows, so the last page is still searched once
                // before the loop stops. A scroll follows every page without a match, including
                // the last one.
                reachedEnd = contactsDataGrid.HasScrolledToBottom;
                // Only rows currently present in the grid are checked. For example, a match on the
                // third page is found after two ScrollPageDown calls.
                contactPage = contactsDataGrid.GetRows().Select(ToContactPage).ToList().FirstOrDefault(predicate);
                if (contactPage != null)
                {
                    break;
                }

                contactsDataGrid.ScrollPageDown();

            } while ( !reachedEnd );

            return contactPage != null;

        }

        public void Close()
        {
            WaitForPageToLoad();
            var closeButton = GetCloseButton();

            if (!Utils.IsTrueBeforeTimeOut(() => closeButton != null && closeButton.Enabled &&closeButton.Displayed, 10000, 100))
            {
                throw new Exception("Close button was not enabled");
            }

            closeButton.Invoke();

            // After the close button is invoked, waits up to 15 seconds for the contacts page
            // element to disappear and throws if it is still there.
            if(!Utils.IsFalseBeforeTimeOut(() => TryGetContactsPageElement(out var _), 15000, 100))
            {
                throw new Exception("Could not close contact page");
            }

        }


        // Private

        private void WaitForPageToLoad()
        {
            // First waits up to 250 ms for busy to appear, ignoring the result, then up to 10
            // seconds for it to clear. If busy never shows, the wait costs about 250 ms.
            Utils.IsTrueBeforeTimeOut(() => IsBusy, 250, 100);
            Utils.IsFalseBeforeTimeOut(() => IsBusy, 10000, 200);
        }

        private IContactPage ToContactPage(IElement elt)
        {
            return new ContactPage(WindowElement, elt);
        }
    }
}
