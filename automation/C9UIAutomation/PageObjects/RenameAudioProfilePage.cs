/*
 * Wraps the "Rename Audio Profile" input dialog in the same way as the add dialog: a test reads or
 * sets the name, and Update submits it.
 */
#region Using Directives

using DrameNix.Common.Events;
using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class RenameAudioProfilePage : MessageDialogPage, IRenameAudioProfilePage
    {
        public RenameAudioProfilePage(IWindowElement windowElement) : base(windowElement)
        {
            // Same rule as the add dialog: the constructor throws only when both the InputSubmit
            // type and the exact title fail to match.
            if (Type != DialogType.InputSubmit && GetTitle() != "Rename Audio Profile")
            {
                throw new System.Exception("The message dialog is not an RenameAudioProfilePage");
            }
        }

        public string GetAudioProfileName()
        {
            return GetInputText();
        }

        public IRenameAudioProfilePage SetAudioProfileName(string name)
        {
            // The cast allows chaining, as in SetAudioProfileName("Desk").Update(). It throws
            // InvalidCastException if SetInputText returns an object that does not implement
            // IRenameAudioProfilePage.
            return (IRenameAudioProfilePage)base.SetInputText(name);
        }

        public void Update()
        {
            base.Submit();
        }
    }
}
