/*
 * Wraps one row of the intercom results tree. It reports whether the row is filtered out, its type
 * and its name, and it toggles the row's check box and expander. The row's own tree can be
 * searched for a user by exact name, first scrolling to the top and then down in large steps until
 * a match or the bottom.
 */
using System;
using System.Linq;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateIntercomInvitePage : CreateIntercomInvitePageBase, ICreateIntercomInvitePage
    {
        public CreateIntercomInvitePage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// bool.Parse throws unless ItemStatus is a boolean string; true marks a row that the
        /// lookups drop.
        /// </summary>
        public bool IsFilteredOut => bool.Parse(Element.ItemStatus);

        /// <summary>
        /// Converted from the content element's ItemType on every read.
        /// </summary>
        public IntercomInviteType Type => GetContentElement().ItemType.ToIntercomInviteType();

        public string Name => GetNameText().Text;

        public bool IsSelected()
        {
            return GetCheckBox().Checked;
        }

        /// <summary>
        /// Passing false unchecks the box, so one call covers both directions.
        /// </summary>
        public void Select(bool check = true)
        {
            GetCheckBox().Check(check);
        }

        public ICreateIntercomInvitePage GetIntercomUserInvitePage(string label)
        {
            if (TryGetIntercomUserInvitePage(label, out var result) && result != null)
                return result;
            throw new Exception("User " + label + " not found");
        }

        public bool TryGetIntercomUserInvitePage(string label, out ICreateIntercomInvitePage intercomUserInvitePage)
        {
            var treeList = GetTreeViewElement();
            treeList.ScrollToTop();
                 
            // Rows whose ItemStatus parses to true are skipped, and the first User row with
            // exactly this label wins.
            intercomUserInvitePage = treeList.GetItems().Where(elt => !bool.Parse(elt.ItemStatus))
                .Select(GetIntercomInvitePage)
                .FirstOrDefault(item => item.Type == IntercomInviteType.User && item.Name == label);

            // Scrolls in large steps and re-queries until a match is found, the tree cannot
            // scroll, or the bottom is reached.
            while (intercomUserInvitePage == null && treeList != null && treeList.VerticallyScrollable && !treeList.HasScrolledToBottom)
            {
                treeList.ScrollVertical(ScrollAmount.LargeIncrement);
                intercomUserInvitePage = treeList.GetItems().Where(elt => !bool.Parse(elt.ItemStatus))
                    .Select(GetIntercomInvitePage).FirstOrDefault(item => item.Type == IntercomInviteType.User && item.Name == label);
            }

            return intercomUserInvitePage != null;
        }

        public void Expand()
        {
            // The expander's Checked state stands for expanded, so it is clicked only when the
            // state must change; repeated calls do nothing.
            var btn = GetExpanderButton();
            if (!btn.Checked)
                btn.Click();
        }

        public void Collapse()
        {
            var btn = GetExpanderButton();
            if (btn.Checked)
                btn.Click();
        }

        private ICreateIntercomInvitePage GetIntercomInvitePage(IElement element)
        {
            return new CreateIntercomInvitePage(WindowElement, element);
        }
    }
}
