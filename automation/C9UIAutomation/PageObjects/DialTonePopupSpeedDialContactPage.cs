/*
 * Wraps one speed dial contact in the dial tone popup, exposing its name, phone numbers and a
 * converted contact type, and lets tests click the contact or its Add button.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class DialTonePopupSpeedDialContactPage : CallWellSpeedDialContactPageBase, IDialTonePopupSpeedDialContactPage
    {
        /// <summary>
        /// The new modifier hides the base Type with the converted value; code holding the base
        /// type still sees the raw one.
        /// </summary>
        public new SpeedDialContactType Type => base.Type.ToSpeedDialContactType();

        public string Name => GetNameText().Text;

        public string BusinessPhone => GetBusinessPhoneText().Text;

        public string HomePhone => GetHomePhoneText().Text;

        public string MobilePhone => GetMobilePhoneText().Text;

        public DialTonePopupSpeedDialContactPage(IWindowElement windowElement, IElement rootElement) : base(windowElement, rootElement)
        {

        }

        public void Click()
        {
            GetButton().Click();
        }

        /// <summary>
        /// Presses Add only when the runtime object implements
        /// ICallWellSpeedDialContactHasAddButton, otherwise throws.
        /// </summary>
        public void Add()
        {
            if (this is ICallWellSpeedDialContactHasAddButton)
            {
                GetAddButton().Click();
                return;
            }
            throw new Exception("The contact does not have an Add button");
        }
    }
}
