/*
 * Binds to the audio devices settings view and hands out its controls, each found by automation id
 * through a wait. The root is found by class name when the page is constructed. DeviceType values
 * are mapped onto the matching device wizard panel. The three TryGet...Text helpers read two text
 * parts inside a given combo box item and join them into one handset-device string. They return
 * false and a null string when either part cannot be found.
 */
#region Using Directives

using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class AudioDevicesSettingsPageBase : CommonSettingsPage
    {
        internal AudioDevicesSettingsPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // The root lookup is absolute with no parent element, unlike the text lookups below,
            // which are anchored on a combo box item passed in by the caller.
            Element = WaitCreateElement<IScrollableElement>(Locate.ByClassName("AudioWizardViewNew", ReferenceType.Absolute, null));
        }

        internal IButtonElement GetResetToC9DevicesButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ResetToC9DevicesButton"));
        }

        internal IScrollViewerElement GetScrollViewer()
        {
            return WaitCreateElement<IScrollViewerElement>(Locate.ByClassName("ScrollViewer"));
        }

        internal IElement GetMicrophoneWizardPanelElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("DeviceWizard_Microphone"));
        }

        internal IElement GetRightHandSetWizardPanelElement()
        {
            // The handset panel ids contain a space ("Right Handset", "Left Handset"), and the
            // lookup needs that exact text.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("DeviceWizard_Right Handset"));
        }
        internal IElement GetLeftHandSetWizardPanelElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("DeviceWizard_Left Handset"));
        }


        /// <summary>
        /// Only Microphone, RightHandset and LeftHandset have a panel. Any other DeviceType value
        /// falls out of the switch and throws, with the value named in the message.
        /// </summary>
        internal IElement GetDeviceWizardPanelElement(DeviceType device)
        {
            switch (device)
            {
                case DeviceType.Microphone: return GetMicrophoneWizardPanelElement();
                case DeviceType.RightHandset: return GetRightHandSetWizardPanelElement();
                case DeviceType.LeftHandset: return GetLeftHandSetWizardPanelElement();                
            }
            throw new Exception($"No valid device type provided {device}");
        }


        internal ICheckBoxElement GetEnableExtraDeviceCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("AudioDevicesSettingsPageEnableExtraDeviceCheckbox"));
        }

        internal IComboBoxElement GetNotificationAndAlertsDropDown()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AudioNotifSpkDeviceCmb"));
        }

        /// <summary>
        /// Both parts are looked up relative to the given item, not the whole page, and the second
        /// lookup runs only if the first succeeds. For example, handset "Left" and device "Speaker"
        /// give "Left-Speaker". If either part is missing, the out string is null and the result is
        /// false.
        /// </summary>
        internal bool TryGetNotificationAndAlertsText(IComboBoxItemElement comboBox, out string handsetDevice)
        {
            if (TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownHandset", ReferenceType.Relative, comboBox), out var handset) &&
                TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownDevice", ReferenceType.Relative, comboBox), out var device))
                     {
                         handsetDevice = handset.Text + "-" + device.Text;
                         return true;
                     }

            handsetDevice = null;
            return false;

        }
        internal IComboBoxElement GetIncomingShoutDownDeviceDropDown()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AudioIncomingCallSpkDeviceCmb"));
        }
        internal bool TryGetIncomingShoutDownText(IComboBoxItemElement comboBox, out string handsetDevice)
        {
            // Same two-part read as the notification helper, but with the incoming-call speaker
            // ids, and it also joins the parts with a bare hyphen.
            if (TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownHandset", ReferenceType.Relative, comboBox), out var handset) &&
                TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownDevice", ReferenceType.Relative, comboBox), out var device))
                     {
                         handsetDevice = handset.Text + "-" + device.Text;
                         return true;
                     }

            handsetDevice = null;
            return false;

        }
        internal bool TryGetIncomingHootText(IComboBoxItemElement comboBox, out string handsetDevice)
        {
            if (TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownHandset", ReferenceType.Relative, comboBox), out var handset) &&
                TryCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownDevice", ReferenceType.Relative, comboBox), out var device))
                     {
                         // Here the parts are joined with spaces around the hyphen, so "Left" and
                         // "Speaker" give "Left - Speaker", not "Left-Speaker" as in the two
                         // readers above. Expected strings must use this spaced form.
                         handsetDevice = handset.Text + " - " + device.Text;
                         return true;
                     }

            handsetDevice = null;
            return false;

        }
        internal IComboBoxElement GetIncomingHootDeviceDropDown()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AudioIncomingCallHootDeviceCmb"));
        }

        internal IButtonElement GetNotificationPlayButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioDevicesSettingsPageAudioNotificationSpkPlayCircleButton"));
        }

        internal IComboBoxElement GetAudioProfilesComboBox()
        {
            return this.WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AudioProfileCmb"));
        }

        /// <summary>
        /// The getter is named for renaming, but the lookup uses the id
        /// AudioDevicesSettingsUpdateAudioProfileButton.
        /// </summary>
        internal IButtonElement GetRenameAudioProfileButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioDevicesSettingsUpdateAudioProfileButton"));
        }

        internal IButtonElement GetAddAudioProfileButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioDevicesSettingsAddAudioProfileButton"));
        }
    }
}
