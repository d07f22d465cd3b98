/*
 * Answers the remove-all confirmation prompt by clicking its OK or Cancel button, both located by
 * the base class.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class RemoveAllConfirmationPage : RemoveAllConfirmationPageBase, IRemoveAllConfirmationPage
    {
        public RemoveAllConfirmationPage(IWindowElement windowElement) : base(windowElement)
        { }

        public void ClickOk()
        {
            GetOkButton().Click();
        }

        public void ClickCancel()
        {
            GetCancelButton().Click();
        }
    }
}
