/*
 * Reads and sets the group choice in the button-creation group step. Each list item is matched by
 * its name text, while selection state is read from and set through the item's group button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonSelfGroupPage : CreateButtonSelfGroupPageBase, ICreateButtonSelfGroupPage
    {
        public CreateButtonSelfGroupPage(IWindowElement windowElement) : base(windowElement)
        {

        }

        public ICreateButtonSelfGroupPage SelectGroup(string groupName)
        {
            // Takes the first item whose name equals groupName exactly, so a duplicate name
            // resolves to the higher item; no match throws.
            var groupToSelect = GetGroupList().GetItems().FirstOrDefault(item => GetGroupNameText(item).Text == groupName);
            if (groupToSelect == null)
                throw new Exception("Could not find the group " + groupName);
            // Brings the item into view before its button is selected.
            groupToSelect.ScrollIntoView();
            GetGroupButton(groupToSelect).Select();
            return this;
        }

        public List<string> GetGroupNames()
        {
            return GetGroupList().GetItems().Select(item => GetGroupNameText(item).Text).ToList();
        }

        public string GetSelectedGroupName()
        {
            // First throws InvalidOperationException when no item's button is selected, and the
            // first selected item wins if several are.
            return GetGroupNameText(GetGroupList().GetItems().First(item => GetGroupButton(item).IsSelected)).Text;
        }
    }
}
