/*
 * Gives access to the call wells of the microphone, left handset and right handset, each wrapped
 * in a new device page built on the element the base class finds for that device, and can find
 * which well currently shows a given label.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CallWellPage: CallWellPageBase, ICallWellPage
    {
        public CallWellPage(IWindowElement windowElement) : base(windowElement)
        {
        }
  
        public IDeviceCallWellPage GetDeviceCallWellPage(DeviceType device)
        {
            return new DeviceCallWellPage(WindowElement, GetDeviceCallWellElement(device));
        }

        public IDeviceCallWellPage GetLeftHandsetCallWellPage()
        {
            return GetDeviceCallWellPage(DeviceType.LeftHandset);
        }

        public IDeviceCallWellPage GetMicrophoneCallWellPage()
        {
            return GetDeviceCallWellPage(DeviceType.Microphone);
        }

        public IDeviceCallWellPage GetRightHandsetCallWellPage()
        {
            return GetDeviceCallWellPage(DeviceType.RightHandset);
        }

        /// <summary>
        /// Checks in the fixed order microphone, left handset, right handset and returns the first
        /// non-idle well whose content label equals the argument exactly; when none matches it
        /// throws, so it never returns null.
        /// </summary>
        public IDeviceCallWellPage FindCallWellPage(string label)
        {
            var callWellPage = GetDeviceCallWellPage(DeviceType.Microphone);
            if (IsCallWellLabel(callWellPage, label))
                return callWellPage;

            callWellPage = GetDeviceCallWellPage(DeviceType.LeftHandset);
            if (IsCallWellLabel(callWellPage, label))
                return callWellPage;

            callWellPage = GetDeviceCallWellPage(DeviceType.RightHandset);
            if (IsCallWellLabel(callWellPage, label))
                return callWellPage;

            throw new Exception("Could not find the call well with label " + label);
        }

        /// <summary>
        /// Idle is tested first and &amp;&amp; short-circuits, so the content page of an idle well
        /// is never read.
        /// </summary>
        private bool IsCallWellLabel(IDeviceCallWellPage callWellPage, string label)
        { 
            return !callWellPage.IsIdle && callWellPage.GetCallWellContentPage().Label == label;
        }
    }
}
