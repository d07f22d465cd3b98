/*
 * Drives the create-an-invitation dialog for tests through the getters inherited from its base.
 * The combo box setters expand the list when needed, select by name, then restore the collapsed
 * state they found. The text setters write a value and pause so validation can finish. Page
 * selection goes through an auto-complete wrapper that is built over the selected page box on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class CreateAnInvitationPage : CreateAnInvitationCommunityPageBase, ICreateAnInvitationPage
    {
        private readonly IWindowElement _windowElement;

        public CreateAnInvitationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
            _windowElement = windowElement;
        }

        public bool IsDoneButtonEnabled => GetDoneButton().Enabled;

        public void Close() => GetCloseButton().Click();

        public string GetFromSelected() => GetFromComboBox().GetSelectedItem().Name;

        public List<string> GetFromList() => GetFromComboBox().GetItemsToString(el => el.Name).ToList();

        public void SetFrom(string groupName)
        {
            var from = GetFromComboBox();
            // The state is captured before expanding, so the finally block collapses the list only
            // if it was collapsed on entry; a list the test left open stays open.
            var collapsedOnEntry = from.IsCollapsed;

            if (from.IsCollapsed)
            {
                from.Expand();
            }

            try
            {
                from.SelectItemByName(groupName);
            }
            catch (Exception e)
            {
                // Any selection failure is rethrown as a plain Exception whose message names the
                // requested option and which dropdown it was meant for.
                throw(new Exception($"Could not select From options with name {groupName}"));
            }
            finally
            {
                if (collapsedOnEntry && from.IsExpanded)
                {
                    from.Collapse();
                }
            }
        }

        public string GetTo() => GetToText().Text;

        public string GetConnectionTypeSelected() => GetConnectionTypeDropDown().GetSelectedItem().Name;

        public List<string> GetConnectionTypeList() => GetConnectionTypeDropDown().GetItemsToString(el => el.Name).ToList();

        public void SetConnectionType(string connectionType)
        {
            var dropDown = GetConnectionTypeDropDown();
            // Same expand, select and restore pattern as SetFrom, applied to the connection type
            // combo box.
            var collapsedOnEntry = dropDown.IsCollapsed;

            if (dropDown.IsCollapsed)
            {
                dropDown.Expand();
            }

            try
            {
                dropDown.SelectItemByName(connectionType);
            }
            catch (Exception e)
            {
                throw(new Exception($"Could not select connection type option with name {connectionType}"));
            }
            finally
            {
                if (collapsedOnEntry && dropDown.IsExpanded)
                {
                    dropDown.Collapse();
                }
            }
        }

        public string GetButtonLabelForYourFirm() => GetButtonLabelForYourFirmTextBox().Value;

        public void SetButtonLabelForYourFirm(string buttonLabel)
        {
            GetButtonLabelForYourFirmTextBox().SetValue(buttonLabel);

            // wait for valitdation check as it can cause issues
            // if verified with a Done press
            System.Threading.Thread.Sleep(500);
        }

        public string GetButtonLabelForCounterpartyFirm() => GetButtonLabelForCounterpartyFirmTextBox().Value;

        public void SetButtonLabelForCounterpartyFirm(string buttonLabel)
        {
            GetButtonLabelForCounterpartyFirmTextBox().SetValue(buttonLabel);

            // wait for valitdation check as it can cause issues
            // if verified with a Done press
            System.Threading.Thread.Sleep(500);
        }

        public List<string> GetPageList() => GetAutoCompleteTextBox().GetElementList().GetItems().Select(element => element.Name).ToList();

        /// <summary>
        /// Entries are matched by exact, case-sensitive Name against the given page.
        /// </summary>
        public void SelectPage(string page) => GetAutoCompleteTextBox().Select(element => element.Name == page);

        public string GetSelectedPage() => GetAutoCompleteTextBox().GetTextBoxElement().Value;

        public bool IsPageSelectable(string page)
        {
            // A null element gives false before IsEnabled is read, so the check never dereferences
            // it.
            var                        element      = GetAutoCompleteTextBox().GetPageElement(elt => elt.Name == page);

            return                    (element != null) && element.IsEnabled;
        }

        public void ClearSelectedPage()
        {
            // Clears the SelectedPage text box directly, without going through the auto-complete
            // wrapper.
            GetSelectedPageTextBox().Clear();
        }

        public void ClickDone() => GetDoneButton().Click();
    }
}
