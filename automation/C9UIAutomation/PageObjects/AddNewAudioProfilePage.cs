/*
 * Wraps the "Add New Audio Profile" input dialog as a page object on top of MessageDialogPage, so
 * a test can read or type the new profile name and then submit it.
 */
#region Using Directives

using DrameNix.Common.Events;
using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class AddNewAudioProfilePage : MessageDialogPage, IAddNewAudioProfilePage
    {
        public AddNewAudioProfilePage(IWindowElement windowElement) : base(windowElement)
        {
            // The dialog is rejected only when its type is not InputSubmit and its title is also
            // not exactly "Add New Audio Profile"; matching either one is enough for construction
            // to succeed.
            if (Type != DialogType.InputSubmit && GetTitle() != "Add New Audio Profile")
            {
                throw new System.Exception("The message dialog is not an AddNewAudioProfilePage");
            }
        }

        public string GetAudioProfileName()
        {
            return GetInputText();
        }

        public IAddNewAudioProfilePage SetAudioProfileName(string name)
        {
            // The cast returns the same dialog as IAddNewAudioProfilePage so calls can chain, as
            // in SetAudioProfileName("Desk").Add(); the cast throws InvalidCastException if
            // SetInputText returns an object that does not implement that interface.
            return (IAddNewAudioProfilePage)base.SetInputText(name);
        }

        public void Add()
        {
            base.Submit();
        }
    }
}
