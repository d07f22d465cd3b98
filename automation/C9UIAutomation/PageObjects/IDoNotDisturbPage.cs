/*
 * Do-not-disturb settings. Three boolean switches, general, intercom and cloud dial tone, each
 * have a getter and a setter. A ReceiveCallMode value is read and set the same way.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IDoNotDisturbPage : IPageBase
    {
        bool GetDoNotDisturb();
        void SetDoNotDisturb(bool state);
        bool GetDoNotDisturbIntercom();
        void SetDoNotDisturbIntercom(bool state);
        bool GetDoNotDisturbCloudDialTone();
        void SetDoNotDisturbCloudDialTone(bool state);
        ReceiveCallMode GetDoNotDisturbReceiveCallMode();
        void SetDoNotDisturbReceiveCallMode(ReceiveCallMode state);
        void Close();
    }
}
