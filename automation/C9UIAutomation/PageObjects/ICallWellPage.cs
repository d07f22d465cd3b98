/*
 * Call well area that returns the device call well page for the left handset, right handset or
 * microphone, by DeviceType, or found by label.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ICallWellPage : IPageBase, ICallWellPageBase
    {
        IDeviceCallWellPage GetLeftHandsetCallWellPage();
        IDeviceCallWellPage GetMicrophoneCallWellPage();
        IDeviceCallWellPage GetRightHandsetCallWellPage();

        IDeviceCallWellPage GetDeviceCallWellPage(DeviceType device);

        IDeviceCallWellPage FindCallWellPage(string label);
    }
}
