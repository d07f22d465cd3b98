/*
 * A confirmation dialog for deleting an audio profile. It is built from the message-dialog
 * capabilities and exposes Cancel and Delete directly.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IDeleteAudioProfilePage : IPageBase, ICancelDeleteMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasDeleteButton, IMessageDialogHasCancelButton
    {
        void Cancel();
        void Delete();
    }
}
