/*
 * Confirms that the current message dialog is the delete-audio-profile confirmation; the cancel
 * and delete actions come from CancelDeleteMessageDialogPage.
 */
#region Using Directives

using DrameNix.Common.Events;
using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class DeleteAudioProfilePage : CancelDeleteMessageDialogPage, IDeleteAudioProfilePage
    {
        public DeleteAudioProfilePage(IWindowElement windowElement) : base(windowElement)
        {
            // Throws only when the type differs and the title also does not start with "Delete
            // Audio Profile", so a title followed by a profile name still matches.
            if (Type != DialogType.DeleteAudioProfileConfirmation && !GetTitle().StartsWith("Delete Audio Profile"))
            {
                throw new System.Exception("The message dialog is not an DeleteAudioProfilePage");
            }
        }
    }
}
