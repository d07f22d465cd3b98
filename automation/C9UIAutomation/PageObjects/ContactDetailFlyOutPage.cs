/*
 * Acts on the contact detail fly-out. Action methods click a button and return the page object for
 * what comes next, built on the same window, while getters read the owner, the visibility and the
 * phone rows.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactDetailFlyOutPage : ContactDetailFlyOutPageBase, IContactDetailFlyOutPage
    {
        public ContactDetailFlyOutPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public IMessageDialogPage Delete()
        {
            GetDeleteButton().Click();

            // The result comes from a new TraderWindowPage over this window, which supplies the
            // message dialog page after the delete click.
            return new TraderWindowPage(WindowElement).GetMessageDialogPage();

        }

        public IAddOrEditAContactPage Edit()
        {
            GetEditButton().Click();
            return new AddOrEditAContactPage(WindowElement);
        }

        public IShareContactPage Share()
        {
            GetShareButton().Click();
            return new ShareContactPage(WindowElement);
        }

        public List<IContactDetailFlyOutPhonePage> GetPhoneList()
        {
            return GetPhoneDataGrid().GetRows().Select(ContactDetailFlyOutPhonePage).ToList(); 
        }

        public void Close()
        {
            // Close invokes its button rather than clicking it as the other actions do.
            GetCloseButton().Invoke();
        }

        public string GetOwner()
        {
            return GetOwnerText().Text;
        }

        public VisibilityFilter GetVisibility()
        {
            // The displayed visibility text is converted to a filter value by ToVisibilityFilter.
            return GetVisibilityText().Text.ToVisibilityFilter();
  
        }
    }
}
