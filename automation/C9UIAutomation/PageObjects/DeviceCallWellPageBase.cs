/*
 * Page object for one device call well; it finds its child regions by automation id and wraps them
 * in the matching page classes. Device maps the well's automation id to a handset or microphone.
 * The content, popup and idle wrappers take an element that the caller first gets from the
 * matching lookup method, and they share this page's window element.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;
using System;

using System.Windows;

namespace C9UIAutomation.PageObjects
{
    public class DeviceCallWellPageBase : PageBase, IDeviceCallWellPageBase, IPageBase
    {
        public DeviceCallWellPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Throws when Element is null, but returns null for any automation id other than the three
        /// call-well ids, so callers must handle a missing device.
        /// </summary>
        internal DeviceType? Device
        {
            get
            {
                if (Element == null)
                    throw new Exception($"{nameof(Element)} is null.");

                switch (Element.AutomationId)
                {
                    case "LeftHandsetCallWell":
                        return DeviceType.LeftHandset;
                    case "MicrophoneCallWell":
                        return DeviceType.Microphone;
                    case "RightHandsetCallWell":
                        return DeviceType.RightHandset;
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Reads the automation ItemStatus property of the well element itself rather than of a
        /// child.
        /// </summary>
        internal string ItemStatus
        {
            get { return Element.ItemStatus; }
        }
        /// <summary>
        /// Two distinct ids are looked up, CallWellDialToneOrIntercom here and
        /// CallWellDialToneAndIntercom below, so the caller picks the one its layout shows.
        /// </summary>
        internal IElement GetDialToneOrIntercomCallWellPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallWellDialToneOrIntercom"));
        }
        internal IElement GetDialToneAndIntercomCallWellPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallWellDialToneAndIntercom"));
        }
        internal IdleCallWellPageBase GetIdleCallWellPageBase(IElement element)
        {
            return new IdleCallWellPageBase(WindowElement, element);
        }
        internal IElement GetCallWellContentElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallWellContent"));
        }
        internal CallWellContentPageBase GetCallWellContentPageBase(IElement element)
        {
            return new CallWellContentPageBase(WindowElement, element);
        }
        internal IElement GetCallWellPopupPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallWellPopup"));
        }
        /// <summary>
        /// Reports through its bool whether the popup was found and passes the element out, for
        /// checks where the popup may be absent. The Get variant above uses WaitCreateElement
        /// instead.
        /// </summary>
        internal bool TryGetCallWellPopupPageElement(out IElement element)
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("CallWellPopup"), out element);
        }
        internal CallWellPopupPageBase GetCallWellPopupPageBase(IElement element)
        {
            return new CallWellPopupPageBase(WindowElement, element);
        }
        /// <summary>
        /// Convenience overload that looks up the popup element and wraps it in one step.
        /// </summary>
        internal CallWellPopupPageBase GetCallWellPopupPageBase()
        {
            return GetCallWellPopupPageBase(GetCallWellPopupPageElement());
        }
        internal IButtonElement GetCloseCallWellPopupButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk"));
        }
    }
}
