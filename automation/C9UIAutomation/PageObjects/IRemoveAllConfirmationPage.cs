/*
 * Models a confirmation prompt answered with either ClickOk or ClickCancel.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IRemoveAllConfirmationPage
    {
        void ClickOk();
        void ClickCancel();
    }
}
