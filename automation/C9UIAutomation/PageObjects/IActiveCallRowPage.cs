/*
 * Row of an active call: it reads the type, name, number and device, and AddToConference returns a
 * row page, so calls can chain.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IActiveCallRowPage : IDialTonePopupPageBase, ICallWellPopupPageBase, IPageBase
    {
        ActiveCallType GetCallType();

        string GetName();
        
        string GetNumber();

        DeviceType GetDevice();

        IActiveCallRowPage AddToConference();
    }
}
