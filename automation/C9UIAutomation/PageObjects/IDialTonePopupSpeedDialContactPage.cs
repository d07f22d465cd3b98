/*
 * One speed-dial contact, with a SpeedDialContactType, a name, business, home and mobile phone
 * strings, and Click.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IDialTonePopupSpeedDialContactPage
    {
        SpeedDialContactType Type { get; }
        string Name { get; }

        string BusinessPhone { get; }
        string HomePhone { get; }
        string MobilePhone { get; }

        void Click();
    }
}
