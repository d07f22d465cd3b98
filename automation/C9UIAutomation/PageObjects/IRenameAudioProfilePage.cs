/*
 * Joins IPageBase with the message dialog interfaces for message, text input, cancel and submit,
 * and adds reading and setting the audio profile name plus Update; the setter returns the page for
 * chaining.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IRenameAudioProfilePage : IPageBase, IInputSubmitMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasInputTextBox, IMessageDialogHasCancelButton, IMessageDialogHasSubmitButton
    {
        string GetAudioProfileName();
        IRenameAudioProfilePage SetAudioProfileName(string name);
        void Update();
    }
}
