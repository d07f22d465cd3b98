/*
 * Dialog page with a name box for a new audio profile; the setter returns the page, so it can
 * chain straight into Add.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IAddNewAudioProfilePage : IPageBase, IInputSubmitMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasInputTextBox, IMessageDialogHasCancelButton, IMessageDialogHasSubmitButton
    {
        string GetAudioProfileName();
        IAddNewAudioProfilePage SetAudioProfileName(string name);

        void Add();
    }
}
