/*
 * Drives one phone-number row of the contact form. The base class finds the row's controls by
 * automation ID. The derived class wraps them in fluent setters that return the same page, so
 * calls can be chained, and in checks that report whether a validation message or the delete
 * button is present. Delete throws when the delete button cannot be found instead of doing
 * nothing.
 */
using System;
using DrameNix.Common.Components.Core;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateContactPhonePanelPage : CreateContactPhonePanelPageBase, ICreateContactPhonePanelPage
    {
        public CreateContactPhonePanelPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public ICreateContactPhonePanelPage SetPhoneNumber(string phoneNumber)
        {
            GetPhoneNumberTextBox().SetValue(phoneNumber);
            return this;
        }

        /// <summary>
        /// True when the invalid-number message is present; the message text itself is not read.
        /// </summary>
        public bool IsPhoneNumberInvalid()
        {
            ITextElement textElement;
            return TryGetPhoneNumberInvalidMessageText(out textElement);
        }

        public ICreateContactPhonePanelPage SetPhoneType(PhoneNumberType type)
        {
            // The enum member name is used as the combo item name, so the items must be named
            // exactly like PhoneNumberType members.
            SelectComboBoxItemByName(GetPhoneTypeComboBox(), type.ToString());
            return this;
        }

        public bool IsPhoneTypeDuplicate()
        {
            ITextElement textElement;
            return TryGetPhoneTypeDuplicateMessageText(out textElement);
        }

        public ICreateContactPhonePanelPage SetDefault()
        {
            GetDefaultButton().Select();
            return this;
        }

        /// <summary>
        /// Reports whether the delete button is present, not whether it is enabled.
        /// </summary>
        public bool IsDeleteEnabled()
        {
            IButtonElement deleteButton;
            return TryGetDeletePhoneButton(out deleteButton);
        }

        public void Delete()
        {
            IButtonElement deleteButton;
            // The null check also covers a lookup that reported success but produced no element.
            if (!TryGetDeletePhoneButton(out deleteButton) || deleteButton == null)
            {
                throw new Exception("The delete phone button cannot be found.");
            }

            deleteButton.Click();
        }
    }

    public class CreateContactPhonePanelPageBase : PageBase
    {
        /// <summary>
        /// Each lookup below passes ReferenceType.Relative and no root; the invalid-number and
        /// duplicate-type IDs are the same ones AddOrEditAContactPageBase looks up at form level.
        /// </summary>
        public CreateContactPhonePanelPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextBoxElement GetPhoneNumberTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AddAContactPhoneNumber", ReferenceType.Relative));
        }

        internal IComboBoxElement GetPhoneTypeComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AddAContactPhoneType", ReferenceType.Relative));
        }

        internal bool TryGetDeletePhoneButton(out IButtonElement deleteButton)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactDeleteNumberButton", ReferenceType.Relative), out deleteButton);
        }

        internal IRadioButtonElement GetDefaultButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("AddAContactDefaultRadio", ReferenceType.Relative));
        }

        internal bool TryGetPhoneNumberInvalidMessageText(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactInvalidNumberMessage", ReferenceType.Relative), out textElement);
        }

        internal bool TryGetPhoneTypeDuplicateMessageText(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactDuplicateTypeMessage", ReferenceType.Relative), out textElement);
        }
    }
}
