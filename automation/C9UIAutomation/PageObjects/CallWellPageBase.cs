/*
 * Base page for the button board. Its constructor looks up the ButtonBoardPage element by absolute
 * id and stores it as Element. The getters then find the left handset, microphone or right handset
 * call well by relative id, and GetDeviceCallWellElement picks one of them by DeviceType.
 */
using DrameNix.Common.Automation;
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class CallWellPageBase : PageBase, ICallWellPageBase
    {
        protected internal CallWellPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // Element is assigned here from a lookup rather than taken as a constructor argument,
            // as the call well content page classes do.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardPage", ReferenceType.Absolute));
        }

        internal IElement GetLeftHandsetCallWellElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("LeftHandsetCallWell", ReferenceType.Relative));
        }

        internal IElement GetMicrophoneCallWellElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("MicrophoneCallWell", ReferenceType.Relative));
        }

        internal IElement GetRightHandsetCallWellElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("RightHandsetCallWell", ReferenceType.Relative));
        }

        internal IElement GetDeviceCallWellElement(DeviceType device)
        {
            // Maps each of the three handled DeviceType values to its getter; for example,
            // DeviceType.Microphone leads to the MicrophoneCallWell lookup. Any other value
            // throws, with the device named in the message.
            switch (device)
            {
                case DeviceType.LeftHandset:
                    return GetLeftHandsetCallWellElement();
                case DeviceType.Microphone:
                    return GetMicrophoneCallWellElement();
                case DeviceType.RightHandset:
                    return GetRightHandsetCallWellElement();
                default:
                    throw new Exception($"No visible call well found for device {device}.");
            }
        }
    }
}
