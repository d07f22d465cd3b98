/*
 * Turns one group row of the intercom invitation tree into actions: expanding or collapsing it,
 * checking its box, and wrapping its user rows as CreateIntercomUserInvitees. It keeps the window
 * element so that every user row it builds is bound to the same window. SelectedInvitees is a
 * plain holder that parses a user count out of its text.
 */
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateIntercomGroupInvitees : CreateInvitationIntercomGroupPageBase, ICreateIntercomGroupInvitees
    {
        private readonly IWindowElement _windowElement;
        public string Name => base.Name;


        public CreateIntercomGroupInvitees(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
            _windowElement = windowElement;
        }

        /// <summary>
        /// Expand and Collapse read the toggle's Checked state and click only when it differs from
        /// the target, so calling either twice leaves the state set by the first call.
        /// </summary>
        public ICreateIntercomGroupInvitees Expand()
        {
            var checkbox = GetExpanderButton();
            if (!checkbox.Checked)
            {
                checkbox.Click();
            }

            return this;
        }

        public ICreateIntercomGroupInvitees Collapse()
        {
            var checkbox = GetExpanderButton();
            if (checkbox.Checked)
            {
                checkbox.Click();
            }

            return this;
        }

        public void CheckGroup(bool check)
        {
            var checkBox = (ICheckable)GetCheckBox();
            checkBox.Check(check);
        }

        public List<ICreateIntercomUserInvitees> ExpandAndListUsers()
        {
            // Clicks the expander once without reading its state, then lists the user rows found
            // with "TreeViewItem".
            GetExpanderButton().Click();
            return GetUserInviteesList("TreeViewItem");
        }

        public ICreateIntercomUserInvitees GetUserInvitee(string userName)
        {
            // Returns null when no user row matches.
            return GetUserInviteesList(userName).FirstOrDefault();
        }

        public List<ICreateIntercomUserInvitees> GetUserInviteesList(string userName)
        {
            return GetUsersList(userName)
                .GetItems()
                .Select(el => (ICreateIntercomUserInvitees)new CreateIntercomUserInvitees(_windowElement, el))
                .ToList();
        }
    }

    public class SelectedInvitees
    {
        public string Name { get; set; }
        public string NumberOfUsersText { get; set; }
        public int NumberOfUsers
        {
            get
            {
                // Null or empty text counts as zero users.
                if (!string.IsNullOrEmpty(NumberOfUsersText))
                {
                    int numbers;
                    // Every digit in the text is joined before parsing: "5 users" gives 5, while
                    // "2 of 10" gives 210. Text with no digits, or digits beyond the int range,
                    // fails TryParse and leaves 0.
                    var tryGetIntFromString = int.TryParse(new string(NumberOfUsersText.Where(char.IsDigit).ToArray()), out numbers);
                    return numbers;
                }
                return 0;
            }
        }
    }
}
