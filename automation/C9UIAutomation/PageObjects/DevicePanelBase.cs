/*
 * Gives access to the controls of one device panel whose element the caller passes in: the
 * connection type radio buttons, the playback and recording buttons, the microphone volume slider
 * and text, and the input, output and noise suppression lists. Each connection type has a Get
 * method and a Try method built on the same automation id. The Get form returns the element from
 * WaitCreateElement, while the Try form returns a bool and puts the element in an out parameter.
 * Device list items are wrapped through GetDeviceComboBoxItemPageBase.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class DevicePanelBase : PageBase
    {
        /// <summary>
        /// Unlike most pages here, the panel element is handed to the two-argument base constructor
        /// rather than located or assigned in the constructor body.
        /// </summary>
        public DevicePanelBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        /// <summary>
        /// Method names and automation ids differ: shout down maps to ConnectionTypeSpeaker, ring
        /// down to ConnectionTypeBell and cloud dial tone to ConnectionTypeDialTone. When changing
        /// an id, keep the matching Try method below on the same id.
        /// </summary>
        internal IRadioButtonElement GetConnectionTypeShoutDownButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeSpeaker", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeRingDownButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeBell", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeClickToCallButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeClickToCall", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeCloudDialToneButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeDialTone", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeIntercomButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeIntercom", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeTvAudioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeTVAudio", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetConnectionTypeHootButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeHoot", ReferenceType.Relative));
        }

        /// <summary>
        /// Use the Try variants to check whether a connection type button is present. The bool says
        /// whether it was found, and the out value is whatever TryCreateElement produced.
        /// </summary>
        internal bool TryGetConnectionTypeShoutDownButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeSpeaker", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeRingDownButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeBell", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeClickToCallButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeClickToCall", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeCloudDialToneButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeDialTone", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeIntercomButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeIntercom", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeTvAudioButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeTVAudio", ReferenceType.Relative), out radioButtonElement);
        }

        internal bool TryGetConnectionTypeHootButton(out IRadioButtonElement radioButtonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("ConnectionTypeHoot", ReferenceType.Relative), out radioButtonElement);
        }

        internal IButtonElement GetInputDevicePlaybackSettingsButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioNotifSpkCirclebtn", ReferenceType.Relative));
        }

        internal IButtonElement GetOutputDeviceRecordingSettingsButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioNotifSpkCirclebtn", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetMicVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("AudioMicphoneVolumeSld", ReferenceType.Relative));
        }

        internal bool TryMicVolumeSlider(out IHorizontalSliderElement element)
        {
            // This locator alone passes WindowElement as an extra argument to
            // Locate.ByAutomationId, while GetMicVolumeSlider uses the same id without it.
            return TryCreateElement<IHorizontalSliderElement>(
                Locate.ByAutomationId("AudioMicphoneVolumeSld", ReferenceType.Relative, WindowElement),
                out element);
        }

        internal ITextElement GetMicVolumeText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AudioMicVolumeValueBlk", ReferenceType.Relative));
        }

        internal IButtonElement GetAudioPlaybackButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioMicSpkPlayBtn", ReferenceType.Relative));
        }

        /// <summary>
        /// The input, output and noise suppression getters return combo box elements. Their list
        /// items, typed IListBoxItemElement, can be wrapped with GetDeviceComboBoxItemPageBase.
        /// </summary>
        internal IComboBoxElement GetInputComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("InputDeviceSelection", ReferenceType.Relative));
        }

        internal IComboBoxElement GetOutputComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("OutputDeviceSelection", ReferenceType.Relative));
        }

        internal IComboBoxElement GetNoiseSuppressionComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("NoiseReductionSettingSelection", ReferenceType.Relative));
        }

        internal ITextElement GetNoiseSuppressionDescriptionTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageNoiseSuppressionLevelDescription", ReferenceType.Relative));
        }

        /// <summary>
        /// Each call wraps the given item in a new page object that shares this panel's
        /// WindowElement; no search is made here.
        /// </summary>
        internal DeviceComboBoxItemPageBase GetDeviceComboBoxItemPageBase(IListBoxItemElement element)
        {
            return new DeviceComboBoxItemPageBase(WindowElement, element);
        }
    }
}
