/*
 * Page object for a trader button's context panel, holding every panel operation in one class.
 * Each feature first checks whether the runtime object implements a marker interface, and throws
 * if it does not, so whether an operation works depends on which subclass GetContextPanelPage
 * returned. Setters return this so calls can be chained. Dropdown setters expand the list if it is
 * collapsed and collapse it again afterwards. Most toggle setters click only when the current
 * state differs from the wanted one. Some failure paths close the panel with Escape before they
 * throw.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using Win32Input;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// A plain instance of this class is mainly used to call GetContextPanelPage, which rebuilds
    /// the page as the subclass that matches the displayed panel.
    /// </summary>
    public class TraderButtonContextPanelPage : TraderButtonContextPanelPageBase, ITraderButtonContextPanelPage
    {
        public TraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public bool IsOpened()
        {
            // The checks short-circuit, so Displayed is only read when the lookup succeeded and
            // returned a non-null element.
            return TryGetContextPanelElement(out var element) && element != null && element.Displayed;
        }

        public ReceiveCallMode GetReceiveCall()
        {
            // Takes the selected item's name and converts it with ToReceiveCallMode. It throws
            // through ReceiveCallDropDown on panels without that combo box.
            return ReceiveCallDropDown().GetSelectedItem().Name.ToReceiveCallMode();
        }

        public ITraderButtonContextPanelPage SetReceiveCall(ReceiveCallMode callMode)
        {
            var receiveCall = ReceiveCallDropDown();

            // Remembers whether the list was collapsed so it is left as it was found; a list that
            // was already open stays open.
            var expand = receiveCall.IsCollapsed;

            if (expand)
            {
                receiveCall.Expand();
            }

            // The item is chosen by the enum member's ToString text, so the list entries must be
            // labelled exactly with the member names.
            receiveCall.SelectItemByName(callMode.ToString());

            if (expand)
            {
                receiveCall.Collapse();
            }

            return this;
        }

        private IComboBoxElement ReceiveCallDropDown()
        {
            // Only the type test matters here; the pattern variable is never used.
            if (this is ITraderButtonContextPanelHasReceiveCallStateComboBox receiveCallStateComboBox)
            {
                return GetReceiveCallStateComboBoxList();
            }

            throw new Exception("Trader button does not have a receive call dropdown");
        }

        public void PlaceCall(DeviceType device)
        {
            if (!(this is ITraderButtonContextPanelHasDeviceRadioButtons))
            {
                throw new Exception("The context menu does not have device buttons");
            }

            var deviceButton = GetDeviceButton(device);

            // The panel is closed before throwing so it does not stay open for the next step. If
            // Close itself times out, its own exception replaces this message.
            if (!deviceButton.IsEnabled)
            {
                this.Close();
                throw new Exception("The device button is disabled");
            }

            // There is no wait for the button to become enabled here, unlike SelectDevice, which
            // polls for up to 10000.
            deviceButton.Click();
        }

        public ITraderButtonSettingsPage OpenAdvancedSettings()
        {
            if (this is ITraderButtonContextPanelHasAdvancedSettingsButton advancedSettingsButton)
            {
                // The button is triggered through Invoke, and the settings page is then fetched
                // through GetAdvancedSettingsPage.
                GetAdvancedSettingsButton().Invoke();

                return GetAdvancedSettingsPage();
            }

            throw new Exception("the context menu does not have an advanced settings button");
        }

        public ITraderButtonContextPanelPage SetPrivacy(bool enable = true)
        {
            var privacyButton = PrivacyToggleButton();

            // Unlike SetRecordingOnDemand, this leaves the panel open when it throws.
            if (!privacyButton.IsEnabled)
            {
                throw new Exception("The privacy toggle button is disabled");
            }

            // Clicks only when the state differs, so calling SetPrivacy(true) on a toggle that is
            // already on does nothing. The new state is not read back after the click.
            if (privacyButton.Checked != enable)
            {
                privacyButton.Click();
            }

            return this;
        }

        public bool GetPrivacy()
        {
            return PrivacyToggleButton().Checked;
        }

        public void Close()
        {
            // Escape is sent to the context menu element. The method then polls IsOpened every 100
            // for up to 10000 until it reports false.
            GetContextMenuElement().SendKeys(KeyCode.Escape);

            if (!Utils.IsFalseBeforeTimeOut(IsOpened, 10000, 100))
            {
                throw new Exception("the button's context menu did not close");
            }
        }

        public ITraderButtonSettingsPage GetAdvancedSettingsPage()
        {
            return GetTraderButtonSettingsPageBase().GetAdvancedSettingsPage();
        }

        private IToggleButtonElement PrivacyToggleButton()
        {
            if (this is ITraderButtonContextPanelHasPrivacyToggleButton)
            {
                return GetPrivacyToggleButton();
            }

            throw new Exception("Trader button does not have a privacy toggle button");
        }

        public ITraderButtonContextPanelPage SetRecordingOnDemand(bool enable = true)
        {
            var toggle = RecordingOnDemandToggleButton();

            // Closes the panel before throwing, the same way PlaceCall does.
            if (!toggle.IsEnabled)
            {
                this.Close();
                throw new Exception("The recording on demand toggle button is disabled/not clickable!");
            }

            if (toggle.Checked != enable)
            {
                toggle.Click();
            }

            return this;
        }

        public bool GetRecordingOnDemand()
        {
            return RecordingOnDemandToggleButton().Checked;
        }

        private IToggleButtonElement RecordingOnDemandToggleButton()
        {
            if (this is ITraderButtonContextPanelHasRecordingOnDemandToggleButton recordingOnDemandButton)
            {
                return GetRecordingOnDemandToggleButton();
            }

            throw new Exception("Trader button does not have a recording on demand toggle button");
        }

        public ITraderButtonContextPanelPage SetFloat(bool enable = true)
        {
            var floatToggle = FloatToggleButton();

            // Unlike the privacy and recording toggles, this setter does not check IsEnabled
            // before clicking.
            if (floatToggle.Checked != enable)
            {
                floatToggle.Click();
            }

            return this;
        }

        public bool GetFloat()
        {
            return FloatToggleButton().Checked;
        }

        private IToggleButtonElement FloatToggleButton()
        {
            if (this is ITraderButtonContextPanelHasFloatToggleButton)
            {
                return GetFloatToggleButton();
            }

            throw new Exception("Trader button does not have a float toggle button");
        }

        public string GetAudioPosition()
        {
            return AudioPositionDropDown().GetSelectedItem().Name;
        }

        public ITraderButtonContextPanelPage SetAudioPosition(string position)
        {
            var audioPosition = AudioPositionDropDown();

            // Same expand, select and restore order as SetReceiveCall, except that the position
            // text is passed through as the item name unchanged.
            var expand = audioPosition.IsCollapsed;

            if (expand)
            {
                audioPosition.Expand();
            }

            audioPosition.SelectItemByName(position);

            if (expand)
            {
                audioPosition.Collapse();
            }

            return this;
        }

        private IComboBoxElement AudioPositionDropDown()
        {
            if (this is ITraderButtonContextPanelHasAudioPositionComboBox audioPosition)
            {
                return GetAudioPositionComboBoxList();
            }

            throw new Exception("Trader button does not have an audio position dropdown");
        }

        public string GetExtension()
        {
            return ExtensionDropDown().GetSelectedItem().Name;
        }

        public ITraderButtonContextPanelPage SetExtension(string extension)
        {
            var extensionDropDown = ExtensionDropDown();

            // Same expand, select and restore order, using the extension text as the item name.
            var expand = extensionDropDown.IsCollapsed;

            if (expand)
            {
                extensionDropDown.Expand();
            }

            extensionDropDown.SelectItemByName(extension);

            if (expand)
            {
                extensionDropDown.Collapse();
            }

            return this;
        }

        public bool GetIsDeviceSelected(DeviceType device)
        {
            if (!(this is ITraderButtonContextPanelHasDeviceRadioButtons))
            {
                throw new Exception("The context menu does not have device buttons");
            }

            // Reads IsSelected on the radio button for the requested device. Each lookup first
            // waits through the fixed pause in GetDeviceButton.
            return GetDeviceButton(device).IsSelected;
        }

        public DeviceType GetSelectedDevice()
        {
            if (!(this is ITraderButtonContextPanelHasDeviceRadioButtons))
            {
                throw new Exception("The context menu does not have device buttons");
            }

            // Microphone is checked first and right handset second. Any other case is reported as
            // LeftHandset without reading that button, including the case where no button is
            // selected.
            if (GetDeviceButton(DeviceType.Microphone).IsSelected)
            {
                return DeviceType.Microphone;
            }

            if (GetDeviceButton(DeviceType.RightHandset).IsSelected)
            {
                return DeviceType.RightHandset;
            }

            return DeviceType.LeftHandset;
        }

        public bool GetIsDeviceEnabled(DeviceType device)
        {
            if (!(this is ITraderButtonContextPanelHasDeviceRadioButtons))
            {
                throw new Exception("The context menu does not have device buttons");
            }

            // Returns the button's Enabled value; PlaceCall reads IsEnabled instead.
            return GetDeviceButton(device).Enabled;
        }

        public void SelectDevice(DeviceType device)
        {
            // This method does not check for the device-button interface; it relies only on
            // GetDeviceButton.
            var deviceButton = GetDeviceButton(device);

            // Polls Enabled every 100 for up to 10000. On timeout it closes the panel before
            // throwing with the device name.
            if (!Utils.IsTrueBeforeTimeOut(() => deviceButton.Enabled, 10000, 100))
            {
                this.Close();
                throw new Exception($"The device button {device} is disabled");
            }

            deviceButton.Click();
        }

        private IRadioButtonElement GetDeviceButton(DeviceType device)
        {
            // The condition is always false, so this call only returns when the timeout runs out.
            // It acts as a fixed pause of 1000 before every device button lookup, and
            // GetSelectedDevice can pay it twice.
            Utils.IsTrueBeforeTimeOut(() => false, 1000);

            switch (device)
            {
                case DeviceType.LeftHandset:
                    return GetLeftHandsetRadioButton();

                case DeviceType.Microphone:
                    return GetMicrophoneRadioButton();

                case DeviceType.RightHandset:
                    return GetRightHandsetRadioButton();

                default:
                    // Any DeviceType value other than the three handled above throws here.
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        private IComboBoxElement ExtensionDropDown()
        {
            if (this is ITraderButtonContextPanelHasExtensionsComboBox extensionsComboBox)
            {
                return GetExtensionsComboBoxList();
            }

            throw new Exception("Trader button does not have an extension dropdown");
        }

        public IGroupContextMenuAssignedButtonPanel GetAssignedButtonsPanel()
        {
            // Builds a new panel against the same window. No panel type check is made, so a menu
            // without that list fails only when the list is read.
            return new GroupContextMenuAssignedButtonPanel(WindowElement);
        }

        public List<ButtonSubscriber> GetButtonMyGroupSubscribers()
        {
            // Only ring down, shout down and shout listen panels have these user lists; every
            // other type throws below.
            if (this is IRingDownTraderButtonContextPanelPage || this is IShoutDownTraderButtonContextPanelPage || this is IShoutListenTraderButtonContextPanelPage)
            {
                var buttonSubscribers = new List<ButtonSubscriber>();

                // The total user count is read first and the group list is only queried when both
                // counts are above zero. For example, a total of 3 with a group count of 0 returns
                // an empty list. int.Parse throws if ItemStatus is not numeric.
                if (int.Parse(GetButtonUsersElement().ItemStatus) > 0)
                {
                    if (int.Parse(GetButtonMyGroupUsersCount().ItemStatus) > 0)
                    {
                        foreach (var myGroupElement in GetButtonMyGroupUsersList().GetItems())
                        {
                            buttonSubscribers.Add(new ButtonSubscriber(new ButtonUserPageBase(WindowElement, myGroupElement)));
                        }
                    }
                }

                return buttonSubscribers;
            }

            throw new Exception("Incorrect Trader button context panel type");
        }

        public List<ButtonFirmSubscriber> GetButtonMyFirmSubscribers()
        {
            // Only the three CDT panel types accepted here have the firm subscriber list.
            if (this is ICdtLineAppearanceTraderButtonContextPanelPage || this is ICdtBoxOnTraderButtonContextPanelPage || this is ICdtSpeedDialTraderButtonContextPanelPage)
            {
                var buttonSubscribers = new List<ButtonFirmSubscriber>();

                // Unlike the group and far-end getters, this one has no total-user gate; only the
                // firm count decides whether the list is read.
                if (int.Parse(GetButtonMyFirmSubscribersCount().ItemStatus) > 0)
                {
                    foreach (var myGroupElement in GetButtonMyFirmSubscribersList().GetItems())
                    {
                        buttonSubscribers.Add(new ButtonFirmSubscriber(new ButtonUserPageBase(WindowElement, myGroupElement)));
                    }
                }

                return buttonSubscribers;
            }

            throw new Exception("Incorrect Trader button context panel type");
        }

        public List<ButtonActiveParticipants> GetButtonMyActiveParticipants()
        {
            if (this is ICdtLineAppearanceTraderButtonContextPanelPage || this is ICdtBoxOnTraderButtonContextPanelPage || this is ICdtSpeedDialTraderButtonContextPanelPage)
            {
                var buttonSubscribers = new List<ButtonActiveParticipants>();

                // Gated only on the active participant count; a count of 0 returns an empty list
                // without querying the list element.
                if (int.Parse(GetButtonActiveParticipantsCount().ItemStatus) > 0)
                {
                    foreach (var myGroupElement in GetButtonMyActiveParticipantsList().GetItems())
                    {
                        buttonSubscribers.Add(new ButtonActiveParticipants(new ButtonUserPageBase(WindowElement, myGroupElement)));
                    }
                }

                return buttonSubscribers;
            }

            throw new Exception("Incorrect Trader button context panel type");
        }

        public List<ButtonSubscriber> GetButtonFarEndSubscribers()
        {
            if (this is IRingDownTraderButtonContextPanelPage || this is IShoutDownTraderButtonContextPanelPage || this is IShoutListenTraderButtonContextPanelPage)
            {
                var buttonSubscribers = new List<ButtonSubscriber>();

                // Uses the same two gates as GetButtonMyGroupSubscribers, but reads the far-end
                // count and list.
                if (int.Parse(GetButtonUsersElement().ItemStatus) > 0)
                {
                    if (int.Parse(GetButtonFarEndUsersCount().ItemStatus) > 0)
                    {

                        foreach (var farEndElement in GetButtonFarEndUsersList().GetItems())
                        {
                            buttonSubscribers.Add(new ButtonSubscriber(new ButtonUserPageBase(WindowElement, farEndElement)));
                        }
                    }
                }              

                return buttonSubscribers;
            }

            throw new Exception("Incorrect Trader button context panel type");
        }

        public List<IntercomButtonSubscriber> GetIntercomButtonSubscribers()
        {
            if (this is IIntercomTraderButtonContextPanelPage)
            {
                var intercomButtonSubscribers = new List<IntercomButtonSubscriber>();

                // Intercom panels read the overall user list directly, with no sub-count. Each
                // entry is wrapped as IntercomButtonUserPageBase so its mute and do-not-disturb
                // status can be read.
                if (int.Parse(GetButtonUsersElement().ItemStatus) > 0)
                {
                    foreach (var element in GetButtonUsersList().GetItems())
                    {
                        intercomButtonSubscribers.Add(new IntercomButtonSubscriber(new IntercomButtonUserPageBase(WindowElement, element)));
                    }
                }

                return intercomButtonSubscribers;
            }

            throw new Exception("Incorrect Trader button context panel type");
        }

        public int GetButtonVolumeLevel()
        {
            return GetButtonVolumeSlider().Value;
        }

        public void SetButtonVolumeLevel(int level)
        {
            var buttonVolumeSlider = GetButtonVolumeSlider();

            // The range check includes both ends. For example, with a minimum of 0 and a maximum
            // of 100, a level of 100 is accepted and 101 throws.
            if (buttonVolumeSlider.MaximumValue < level || buttonVolumeSlider.MinimumValue > level)
            {
                throw new Exception("Volume level is out of range of the slider max and min");
            }

            // The value is set through keyboard input, and the slider is not read back afterwards.
            buttonVolumeSlider.SetValue(level, SliderControlType.Keyboard);
        }

        public ITraderButtonContextPanelPage SetLatching(bool enabled = true)
        {
            var latchingToggle = GetLatchingToggle();

            // Returns early when the toggle is already in the wanted state, so the enabled wait
            // below is skipped.
            if (latchingToggle.Checked == enabled)
            {
                return this;
            }

            // Waits up to 10000 for the toggle to become enabled, then clicks it, then waits up to
            // 10000 again for Checked to match the request, and throws if either wait fails.
            if (!Utils.IsTrueBeforeTimeOut(() => latchingToggle.Enabled, 10000, 100))
            {
                throw new Exception("The toggle button is not enabled");
            }

            latchingToggle.Click();

            if (!Utils.IsTrueBeforeTimeOut(() => latchingToggle.Checked == enabled, 10000, 100))
            {
                throw new Exception("The latching toggle button did not toggle");
            }

            return this;
        }

        public bool GetLatching()
        {
            return GetLatchingToggle().Checked;
        }

        public ITraderButtonContextPanelPage SetAutoConnect(bool enabled = true)
        {
            var toggleButton = GetAutoConnectToggleButton();

            // Clicks only when the state differs; it does no enabled check and does not confirm
            // the new state.
            if (toggleButton.Checked != enabled)
            {
                toggleButton.Click();
            }

            return this;
        }

        public bool GetAutoConnect()
        {
            return GetAutoConnectToggleButton().Checked;
        }

        public ITraderButtonContextPanelPage GetContextPanelPage()
        {
            // Reads the panel's Type and returns a new page of the matching subclass on the same
            // window, so the subclass finds the panel again by itself. Any unrecognised type
            // throws.
            switch (Type.ToTraderButtonContextMenuType())
            {
                case TraderButtonContextMenuType.AudioBroadcast:
                    return new AudioBroadcastTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.ButtonSelection:
                    return new ButtonSelectionTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.CdtBoxOn:
                    return new CdtBoxOnTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.CdtSpeedDial:
                    return new CdtSpeedDialTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.CdtLineAppearance:
                    return new CdtLineAppearanceTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.CdtLineAppearancePage:
                    return new CdtLineAppearancePageTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.Group:
                    return new GroupTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.Hoot:
                    return new HootTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.Intercom:
                    return new IntercomTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.DynamicGroupIntercom:
                    return new DynamicGroupIntercomTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.NonMultiCastHoot:
                    return new NonMulticastHootTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.PbxLineAppearance:
                    return new PbxLineAppearanceTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.PbxSpeedDial:
                    return new PbxSpeedDialTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.RingDown:
                    return new RingDownTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.ShoutDown:
                    return new ShoutDownTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.ShoutListenOnly:
                    return new ShoutListenTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.SipDynamicIntercom:
                    return new SipDynamicIntercomTraderButtonContextPanelPage(WindowElement);
                case TraderButtonContextMenuType.TvAudio:
                    return new TvAudioTraderButtonContextPanelPage(WindowElement);
                default:
                    throw new Exception("Context menu not recognised");
            }
        }
    }
}
