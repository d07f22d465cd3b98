/*
 * Adds approval actions and status checks to a connections list row: clicking the approval button,
 * clicking whichever of Add or Approval is present, and checking for pending or rejected buttons.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class CommunityConnectionsApprovalListItemPageBase<T>
        : CommunityConnectionsListItemPageBase<T>, ICommunityConnectionsWithApprovalListItemPage where T : ICommunityConnectionsListItemCache
    {
        internal CommunityConnectionsApprovalListItemPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void ClickAddApprovalButton()
        {
            GetButtonElement("ConnectionsApprovalButton").Click();
        }

        public void ClickAddOrApprovalButton()
        {
            IButtonElement addButton;

            // Add is tried first, so when both buttons exist the Add button is the one clicked; if
            // neither is found an exception is thrown.
            if (TryWaitCreateElement(Locate.ByAutomationId("ConnectionsAddButton", ReferenceType.Relative), out addButton))
            {
                addButton.Click();
                return;
            }

            if (TryWaitCreateElement(Locate.ByAutomationId("ConnectionsApprovalButton", ReferenceType.Relative), out addButton))
            {
                addButton.Click();
                return;
            }

            throw new System.Exception("Cannot find either Add or Approval button");
        }

        /// <summary>
        /// False when the pending button is absent, because the null from GetButtonElementOrDefault
        /// falls through to ?? false, and also when it exists but is not displayed.
        /// </summary>
        public bool HasPendingButton => GetButtonElementOrDefault("ConnectionsPendingButton")?.Displayed ?? false;

        public bool HasRejectedButton => GetButtonElementOrDefault("ConnectionsRejectedButton")?.Displayed ?? false;
    }
}
