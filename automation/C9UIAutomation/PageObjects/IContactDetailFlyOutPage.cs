/*
 * The contact detail fly-out. Edit, Share and Delete each return the page object to drive next,
 * and Delete returns a message dialog. Getters read the phone rows, the owner and the
 * VisibilityFilter.
 */
using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IContactDetailFlyOutPage
    {
        void Close();

        IAddOrEditAContactPage Edit();
        IShareContactPage Share();
        IMessageDialogPage Delete();

        List<IContactDetailFlyOutPhonePage> GetPhoneList();
        string GetOwner();
        VisibilityFilter GetVisibility();
    }
}
