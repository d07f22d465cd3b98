/*
 * Reads one phone row of the contact detail fly-out: its number text, its type converted from
 * text, and whether it is the default.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Core;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ContactDetailFlyOutPhonePage : ContactDetailFlyOutPhonePageBase, IContactDetailFlyOutPhonePage
    {
        public ContactDetailFlyOutPhonePage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string GetPhoneNumber()
        {
            return GetPhoneNumberText().Text;
        }

        public PhoneNumberType GetPhoneType()
        {
            return GetPhoneTypeText().Text.ToPhoneNumberType();
        }

        public bool IsDefault()
        {
            IRadioButtonElement phoneTypeText;
            // IsDefault is true exactly when TryGetIsDefaultText does not find its element.
            return !TryGetIsDefaultText(out phoneTypeText);
        }
    }
}
