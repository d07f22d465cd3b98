using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;
using MineTra.Contracts;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Page object for the advanced settings dialog of one trader button. Every public action first
    /// tests whether this instance implements the capability interface for that setting and throws
    /// if not, so the concrete page type decides which members are usable; a method called on the
    /// wrong type fails before any UI element is looked up.
    /// </summary>
    public class TraderButtonSettingsPage : TraderButtonSettingsPageBase, ITraderButtonSettingsPage
    {
        public TraderButtonSettingsType Type => base.Type.ToTraderButtonSettingsType();
        public bool IsDisplayed => base.IsDisplayed;
        public TraderButtonSettingsPage(IWindowElement windowElement) : base(windowElement) { }

        internal TraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Checks if the dialog is opened
        /// </summary>
        /// <returns>true if dialog exists</returns>
        private bool IsOpened()
        {
            // The out element is tested for null as well, so a successful lookup that yields no
            // element still counts as closed.
            return TryGetElement(out var element) && element != null;
        }

        /// <summary>
        /// Close the window, will throw an exception if window is not closed
        /// </summary>
        public void Close()
        {
            GetCloseButton().Invoke();
            // The dialog must actually disappear within 5 s (polled every 100 ms) before the next
            // test step, otherwise this throws.
            if (Utils.IsTrueBeforeTimeOut(() => !IsOpened(), 5000, 100) == false)
                throw new Exception($"The advanced settings did not close");

        }

        /// <summary>
        /// Save and close the window, if the settings cannot be saved - close the window
        /// </summary>
        public void SaveAndClose()
        {
            var button = GetSaveButton();
            // A disabled Save means nothing can be saved, so the dialog is closed instead of
            // failing. In both branches the close is then verified.
            if (button.Enabled)
            {
                button.Invoke();
            }
            else
            {
                GetCloseButton().Invoke();
            }
            // Allows 10 s, twice the Close timeout, since saving may take longer than a plain
            // close.
            if (Utils.IsFalseBeforeTimeOut(IsOpened, 10000, 100) == false)
                throw new Exception($"The button settings window did not close");
        }

        /// <summary>
        /// Gets the button label
        /// </summary>
        public string ButtonLabel
        {
            get
            {
                // The label is read from the element's Name. GetButtonLabel below reads the
                // textbox Value and needs a different capability.
                if (!(this is ITraderButtonSettingsHasButtonLabel))
                {
                    throw new Exception($"Trader button advanced settings does not have a button label");
                }
                return GetButtonLabelText().Name;
            }
        }

        /// <summary>
        /// Get the button label
        /// </summary>
        public string GetButtonLabel()
        {
            if (!(this is ITraderButtonSettingsLabelSettable))
            {
                throw new Exception($"Trader button advanced settings does not have a button label textbox");
            }
            return GetButtonLabelTextBox().Value;
        }

        /// <summary>
        /// Sets the button label
        /// </summary>
        public void SetButtonLabel(string label)
        {
            if (!(this is ITraderButtonSettingsLabelSettable))
            {
                throw new Exception($"Trader button advanced settings does not have a button label textbox");
            }
            GetButtonLabelTextBox().SetValue(label);
        }

        /// <summary>
        /// Mutes the ring volume
        /// </summary>
        public void MuteRingVolume()
        {
            if (!(this is ITraderButtonSettingsHasRingVolumeSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            GetRingVolumeMuteButton().Invoke();
        }

        /// <summary>
        /// Gets the min value for the ring volume
        /// </summary>
        public int GetMinRingVolume()
        {
            if (!(this is ITraderButtonSettingsHasRingVolumeSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            return GetRingVolumeSlider().MinimumValue;
        }
        
        /// <summary>
        /// Gets the max value for the ring volume
        /// </summary>
        public int GetMaxRingVolume()
        {
            if (!(this is ITraderButtonSettingsHasRingVolumeSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            return GetRingVolumeSlider().MaximumValue;
        }

        /// <summary>
        /// Gets the ring volume value
        /// </summary>
        public int GetRingVolumeValue()
        {
            // The guard here is the ring-settings capability, while the min, max and mute members
            // require the ring-volume capability, so a type can allow one group and reject the
            // other.
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            return GetRingVolumeSlider().Value;
        }

        /// <summary>
        /// Sets the ring tone volume value
        /// </summary>
        public void SetRingVolumeValue(int value)
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            GetRingVolumeSlider().SetValue(value);
        }
        
        /// <summary>
        /// Sets the ring volume to max
        /// </summary>
        public void SetRingVolumeMax()
        {
            if (!(this is ITraderButtonSettingsHasRingVolumeSettings))
            {
                throw new Exception($"Trader button advanced settings does not have volume settings");
            }
            GetRingVolumeMaxButton().Invoke();
        }

        /// <summary>
        /// Gets the selected audio device for a call
        /// </summary>
        public DeviceType DefaultAudioDevice
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasDefaultAudioDevice))
                {
                    throw new Exception($"Trader button advanced settings does not have a default audio device");
                }
                // The device is parsed from the display text, so that text must map through
                // ToDeviceType.
                return GetDefaultAudioDeviceText().Name.ToDeviceType();
            }
        }

        /// <summary>
        /// Select button behavior. For shout buttons, an exception is thrown in setting the selected button behavior is not supported
        /// </summary>
        public void SelectButtonBehavior(ButtonBehaviorType buttonBehavior)
        {
            if (!(this is ITraderButtonSettingsButtonBehaviorSettable))
            {
                throw new Exception($"Trader button advanced settings does not have a button behavior");
            }
            // The type may offer a behavior setting while the combo box is absent, for example
            // when shout buttons do not support it; this reports that case separately from a wrong
            // button type.
            if (!TryGetButtonBehaviorComboBox(out var element) || element == null)
            {
                throw new Exception("Button behavior setting is not enabled");
            }
            SelectComboBoxItemByName(element, buttonBehavior.ToString());
        }

        /// <summary>
        /// Get the selected button behavior. For shout buttons, an exception is thrown in getting the selected button behavior is not supported
        /// </summary>
        public ButtonBehaviorType GetSelectedButtonBehavior()
        {
            if (!(this is ITraderButtonSettingsButtonBehaviorSettable))
            {
                throw new Exception($"Trader button advanced settings does not have a button behavior");
            }
            if (!TryGetButtonBehaviorComboBox(out var element) || element == null)
            {
                throw new Exception("Button behavior setting is not enabled");
            }
            // This looks the combo box up again instead of using the element just found.
            return GetButtonBehaviorComboBox().GetSelectedItem().Name.ToButtonBehaviorType();
        }

        /// <summary>
        /// Gets the button behavior setting
        /// </summary>
        public ButtonBehaviorType GetButtonBehavior()
        {
            // The guard uses the read-only behavior capability, while SelectButtonBehavior and
            // GetSelectedButtonBehavior use the settable one.
            if (!(this is ITraderButtonSettingsHasButtonBehavior))
            {
                throw new Exception($"Trader button advanced settings does not have a button behavior");
            }
            if (!TryGetButtonBehaviorComboBox(out var element) || element == null)
            {
                throw new Exception("Button behavior setting is not enabled");
            }
            return element.GetSelectedItem().Name.ToButtonBehaviorType();
        }

        /// <summary>
        /// Gets the current selected ring tone
        /// </summary>
        public string GetSelectedRingTone()
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            return GetSelectedComboBoxItemName(GetRingToneComboBox());
        }

        /// <summary>
        /// Get the available ring tones for the device
        /// </summary>
        public List<string> GetRingToneList()
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            return GetComboBoxItemNameList(GetRingToneComboBox());
        }

        /// <summary>
        /// Set the ring tone selection
        /// </summary>
        public void SelectRingTone(string ringTone)
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            SelectComboBoxItemByName(GetRingToneComboBox(), ringTone);
        }

        /// <summary>
        /// Gets the current selected ring cadence
        /// </summary>
        public string GetSelectedRingCadence()
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            return GetSelectedComboBoxItemName(GetRingCadenceComboBox());
        }

        /// <summary>
        /// Get the available ring cadences for the device
        /// </summary>
        public List<string> GetRingCadenceList()
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            return GetComboBoxItemNameList(GetRingCadenceComboBox());
        }

        /// <summary>
        /// Set the ring cadence selection
        /// </summary>
        public void SelectRingCadence(string ringCadence)
        {
            if (!(this is ITraderButtonSettingsHasRingSettings))
            {
                throw new Exception($"Trader button advanced settings does not have ring settings");
            }
            SelectComboBoxItemByName(GetRingCadenceComboBox(), ringCadence);
        }


        public bool IsConnectionRecorded
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasConnectionRecordSetting))
                {
                    throw new Exception($"Trader button advanced settings does not have connection record");
                }
                // The recorded state is inferred only from whether the recorded text element is
                // present, not from its content.
                return TryGetConnectionRecordedText(out var element) && element != null;
            }
        }

        /// <summary>
        /// Gets the connection recorded
        /// </summary>
        public string ConnectionRecorded
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasConnectionRecordSetting))
                {
                    throw new Exception($"Trader button advanced settings does not have connection record");
                }
                if (!TryGetConnectionRecordedText(out var element) || element == null)
                {
                    throw new Exception("Trader button advanced settings does not have a connection recorded text");
                }

                return element.Text;
            }
        }

        /// <summary>
        /// Gets if the Priority setting is enabled
        /// </summary>
        public bool IsPriorityEnabled()
        {
            if (!(this is ITraderButtonSettingsHasPrioritySetting))
            {
                throw new Exception($"Trader button advanced settings does not have a priority toggle button");
            }
            return GetPriorityToggleButton().Checked;
        }

        /// <summary>
        /// Sets the Priority setting
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public void SetPriority(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsHasPrioritySetting))
            {
                throw new Exception($"Trader button advanced settings does not have a priority toggle button");
            }
            GetPriorityToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Gets if the Float setting is enabled
        /// </summary>
        public bool IsFloatEnabled()
        {
            if (!(this is ITraderButtonSettingsHasFloatSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a float toggle button");
            }
            return GetFloatToggleButton().Checked;
        }

        /// <summary>
        /// Sets the Float setting
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public void SetFloat(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsHasFloatSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a float toggle button");
            }
            GetFloatToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Gets if the I Hold Recall setting is enabled
        /// </summary>
        public bool IsIHoldRecallEnabled()
        {
            if (!(this is ITraderButtonSettingsHasHoldRecallSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a hold toggle button");
            }
            return GetIHoldRecallToggleButton().Checked;
        }

        /// <summary>
        /// Sets the I Hold Recall setting
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public void SetIHoldRecall(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsHasHoldRecallSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a hold toggle button");
            }
            GetIHoldRecallToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Gets if the U Hold Recall setting is enabled
        /// </summary>
        public bool IsUHoldRecallEnabled()
        {
            if (!(this is ITraderButtonSettingsHasHoldRecallSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a hold toggle button");
            }
            return GetUHoldRecallToggleButton().Checked;
        }

        /// <summary>
        /// Sets the U Hold Recall setting
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public void SetUHoldRecall(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsHasHoldRecallSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a hold toggle button");
            }
            GetUHoldRecallToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Gets if the Popup setting is enabled
        /// </summary>
        public bool IsPopupNotificationEnabled()
        {
            if (!(this is ITraderButtonSettingsHasPopupNotificationSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a popup toggle button");
            }
            return GetPopupToggleButton().Checked;
        }

        /// <summary>
        /// Sets the Popup setting
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public void SetPopupNotification(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsHasPopupNotificationSetting))
            {
                throw new Exception($"Trader button advanced settings does not have a popup toggle button");
            }
            GetPopupToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Checks if a Privacy setting exists
        /// </summary>
        /// <returns>true if setting exists</returns>
        public bool IsPrivacySettingEnabled()
        {
            if (!(this is ITraderButtonSettingsPrivacySetting))
            {
                throw new Exception($"Trader button advanced settings does not have privacy settings");
            }
            // True only when the toggle is present. A missing toggle is not an error here, whereas
            // IsPrivacyEnabled and SetPrivacy throw in that case.
            return TryGetPrivacyToggleButton(out var element) && element != null;
        }

        /// <summary>
        /// Gets if the Privacy setting is enabled
        /// </summary>
        public bool IsPrivacyEnabled()
        {
            if (!(this is ITraderButtonSettingsPrivacySetting))
            {
                throw new Exception($"Trader button advanced settings does not have privacy settings");
            }
            if (!TryGetPrivacyToggleButton(out var element) || element == null)
            {
                throw new Exception("Privacy setting is disabled");
            }
            return element.Checked;
        }

        /// <summary>
        /// Sets the privacy setting
        /// </summary>
        public void SetPrivacy(bool enable = true)
        {
            if (!(this is ITraderButtonSettingsPrivacySetting))
            {
                throw new Exception($"Trader button advanced settings does not have privacy settings");
            }
            if (!TryGetPrivacyToggleButton(out var element) || element == null)
            {
                throw new Exception("Privacy setting is disabled");
            }
            element.Toggle(enable);
        }

        /// <summary>
        /// Gets the first name
        /// </summary>
        public string FirstName
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasFirstAndLastName))
                {
                    throw new Exception($"Trader button advanced settings does not have first or last name");
                }
                return GetFirstNameText().Name;
            }
        }

        /// <summary>
        /// Gets the last name
        /// </summary>
        public string LastName
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasFirstAndLastName))
                {
                    throw new Exception($"Trader button advanced settings does not have first or last name");
                }
                return GetLastNameText().Name;
            }
        }

        /// <summary>
        /// Gets the selected extension number
        /// </summary>
        public string GetSelectedExtensionNumber()
        {
            if (!(this is ITraderButtonSettingsExtensionNumberSettable))
            {
                throw new Exception($"Trader button advanced settings does not have extension number settings");
            }
            return GetSelectedComboBoxItemName(GetExtensionNumberComboBox());
        }

        /// <summary>
        /// Selecting the extension number
        /// </summary>
        public void SelectExtensionNumber(string extensionNumber)
        {
            if (!(this is ITraderButtonSettingsExtensionNumberSettable))
            {
                throw new Exception($"Trader button advanced settings does not have extension number settings");
            }
            SelectComboBoxItemByName(GetExtensionNumberComboBox(), extensionNumber);
        }

        /// <summary>
        /// Gets the available extension numbers
        /// </summary>
        public List<string> GetExtensionNumberList()
        {
            if (!(this is ITraderButtonSettingsExtensionNumberSettable))
            {
                throw new Exception($"Trader button advanced settings does not have extension number settings");
            }
            return GetComboBoxItemNameList(GetExtensionNumberComboBox());
        }

        /// <summary>
        /// Gets the extension number
        /// </summary>
        public string ExtensionNumber
        {
            get
            {
                if (!(this is ITraderButtonSettingsExtensionNumber))
                {
                    throw new Exception($"Trader button advanced settings does not have an extension number");
                }
                return GetExtensionNumberText().Name;
            }
        }

        /// <summary>
        /// Gets the default number
        /// </summary>
        public string GetSelectedDefaultNumber()
        {
            if (!(this is ITraderButtonSettingsDefaultNumberSetting))
            {
                throw new Exception($"Trader button advanced settings does not have default number settings");
            }
            return GetSelectedComboBoxItemName(GetDefaultNumberComboBox());
        }

        /// <summary>
        /// Set the default number
        /// </summary>
        public void SelectDefaultNumber(string defaultNumber)
        {
            if (!(this is ITraderButtonSettingsDefaultNumberSetting))
            {
                throw new Exception($"Trader button advanced settings does not have default number settings");
            }
            SelectComboBoxItemByName(GetDefaultNumberComboBox(), defaultNumber);
        }

        /// <summary>
        /// Gets the list of default numbers
        /// </summary>
        public List<string> GetDefaultNumberList()
        {
            if (!(this is ITraderButtonSettingsDefaultNumberSetting))
            {
                throw new Exception($"Trader button advanced settings does not have default number settings");
            }
            return GetComboBoxItemNameList(GetDefaultNumberComboBox());
        }

        /// <summary>
        /// Gets the Remote Active setting, True if enabled, false if disabled
        /// </summary>
        public bool IsRemoteActiveFloatEnabled()
        {
            if (!(this is ICdtLineAppearanceTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtLineAppearance button");
            }
            return GetRemoteActiveFloatToggleButton().Checked;
        }

        /// <summary>
        /// Sets the Remote Active setting
        /// </summary>
        public void SetRemoteActiveFloat(bool enable)
        {
            if (!(this is ICdtLineAppearanceTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtLineAppearance button");
            }
            GetRemoteActiveFloatToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Gets the list of button subscribers
        /// </summary>
        public List<ICdtLineAppearanceButtonSubscriber> GetICdtLineAppearanceButtonSubscriberList()
        {
            if (!(this is ICdtLineAppearanceTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtLineAppearance button");
            }

            var subscribers = new List<ICdtLineAppearanceButtonSubscriber>();
            // Unlike the Hoot and Intercom lists, the subscriber count here is parsed from the
            // element's Name, not its ItemStatus; the two must stay in step with what the dialog
            // exposes for each button type. A non-numeric name throws a FormatException.
            if (int.Parse(GetButtonUsersCount().Name) > 0)
            {
                foreach (var item in GetButtonUsersList().GetItems())
                {
                    subscribers.Add(new CdtLineAppearanceButtonSubscriber(
                        new CdtLineAppearanceButtonUserPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// Checks if BoxOn is enabled
        /// </summary>
        /// <returns>true if BoxOn is enabled</returns>
        public bool IsBoxOnEnabled()
        {
            if (!(this is ICdtSpeedDialTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtSpeedDial button");
            }
            return GetBoxOnToggleButton().Checked;
        }

        /// <summary>
        /// Enables BoxOn
        /// </summary>
        public ITraderButtonSettingsPage SetBoxOn(bool enable = true)
        {
            if (!(this is ICdtSpeedDialTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtSpeedDial button");
            }
            GetBoxOnToggleButton().Toggle(enable);
            return this;
        }

        /// <summary>
        /// Gets the list of group broadcasts
        /// </summary>
        public List<ICdtSpeedDialGroupBroadcast> GetGroupBroadcastList()
        {
            if (!(this is ICdtSpeedDialTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a CdtSpeedDial button");
            }
            // Group broadcasts are listed only while BoxOn is checked, so this throws instead of
            // returning an empty list when BoxOn is off.
            if (!IsBoxOnEnabled())
            {
                throw new Exception($"BoxOn is disabled, Group Broadcast are not available");
            }
            var subscribers = new List<ICdtSpeedDialGroupBroadcast>();
            // The count here is read from the ItemStatus of the users list itself, not from a
            // separate count element, and GetButtonUsersList is called a second time for the
            // items. A non-numeric status throws a FormatException.
            if (int.Parse(GetButtonUsersList().ItemStatus) > 0)
            {
                foreach (var item in GetButtonUsersList().GetItems())
                {
                    subscribers.Add(new CdtSpeedDialGroupBroadcast(
                        new CdtSpeedDialGroupBroadcastPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// Gets the selected state of the group broadcast checkbox
        /// </summary>
        public bool IsGroupBroadcastSelected(string label)
        {
            // The label is looked up before BoxOn is checked, so a missing label reports "Could
            // not find" even when BoxOn is also off.
            if (!TryFindGroupBroadcastPageBase(label, out var groupBroadcastPageBase) || groupBroadcastPageBase == null)
            {
               throw new Exception($"Could not find group broadcast {label}");
            }

            if (!IsBoxOnEnabled())
            {
                throw new Exception($"BoxOn is disabled, Group Broadcast are not available");
            }
            return groupBroadcastPageBase.GetSelectedCheckBox().Checked;
        }

        /// <summary>
        /// Select a group broadcast checkbox
        /// </summary>
        public void SelectGroupBroadcast(string label)
        {
            CheckGroupBroadcast(label);
        }

        /// <summary>
        /// Deselect a group broadcast checkbox
        /// </summary>
        public void DeselectGroupBroadcast(string label)
        {
            CheckGroupBroadcast(label, false);
        }

        /// <summary>
        /// Shared by SelectGroupBroadcast and DeselectGroupBroadcast; check is the state the
        /// checkbox ends in. Unlike most members, it has no button-type check of its own, and the
        /// type is tested only through IsBoxOnEnabled, which throws for anything other than a
        /// CdtSpeedDial page.
        /// </summary>
        private void CheckGroupBroadcast(string label, bool check = true)
        {
            if (!TryFindGroupBroadcastPageBase(label, out var groupBroadcastPageBase) || groupBroadcastPageBase == null)
            {
                throw new Exception($"Could not find group broadcast {label}");
            }

            if (!IsBoxOnEnabled())
            {
                throw new Exception($"BoxOn is disabled, Group Broadcast are not available");
            }
            groupBroadcastPageBase.GetSelectedCheckBox().Check(check);
        }

        /// <summary>
        /// Matches the first list item whose Name equals the label exactly, so the match is
        /// case-sensitive, and on duplicate labels only the first item is used.
        /// </summary>
        private bool TryFindGroupBroadcastPageBase(string label, out CdtSpeedDialGroupBroadcastPageBase groupBroadcastPageBase)
        {
            // This reads the current items of the users list, so a label that is not yet rendered
            // is reported as not found.
            var item = GetButtonUsersList().GetItems().FirstOrDefault(listItem => listItem.Name == label);
            if (item == null)
            {
                groupBroadcastPageBase = null;
                return false;
            }
            groupBroadcastPageBase = new CdtSpeedDialGroupBroadcastPageBase(WindowElement, item);
            return true;
        }

        /// <summary>
        /// Gets the description for the BoxOn status
        /// </summary>
        public string BoxOnDescription
        {
            get
            {
                if (!(this is IGroupTraderButtonSettingsPage))
                {
                    throw new Exception($"This is not a Group button");
                }
                if (!TryGetBoxOnDescriptionText(out var element) || element == null)
                {
                    throw new Exception($"BoxOn description is disabled");
                }
                return element.Name;
            }
        }

        /// <summary>
        /// Enters the button text into the autocomplete search textbox
        /// </summary>
        public void EnterAddButtonText(string label)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }

            GetGroupsAutoCompleteTextBox().GetTextBoxElement().SetValue(label);
        }

        /// <summary>
        /// Enters the button label for the multicast button
        /// </summary>
        public void EnterAddButtonLabel(string label)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }

            // Uses the same label textbox as SetButtonLabel, but the guard here accepts only Group
            // pages.
            GetButtonLabelTextBox().SetValue(label);
        }

        /// <summary>
        /// Gets the add button label
        /// </summary>
        public string GetAddButtonLabel()
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }

            return GetButtonLabelTextBox().Value;
        }

        /// <summary>
        /// Gets the list of labels in the add button autocomplete textbox
        /// </summary>
        public List<string> GetAddButtonList()
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            return GetGroupsAutoCompleteTextBox().GetElementList().GetItems().Select(item => item.Name).ToList();
        }

        /// <summary>
        /// Gets if the label is enabled, used to check if button is authorized
        /// </summary>
        public bool IsAddButtonLabelEnabled(string label)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            // FirstOrDefault returns null when no item has this label, and reading IsEnabled then
            // throws a NullReferenceException instead of returning false.
            return GetGroupsAutoCompleteTextBox().GetElementList().GetItems().FirstOrDefault(item => item.Name == label).IsEnabled;
        }

        /// <summary>
        /// Enters the text, select it, and then clicks the add button
        /// Make sure the desired button exists - else the search function will hang
        /// </summary>
        public void AddButton(string buttonLabel)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            // The order matters: type the text, wait for the dropdown to open, pick the exact
            // match, then wait for Add to be enabled. Add stays disabled until a matching entry is
            // selected.
            var autoCompleteBox = GetGroupsAutoCompleteTextBox();
            autoCompleteBox.GetTextBoxElement().SetValue(buttonLabel);
            // The result of this wait is ignored, so a dropdown that never expands costs up to 3 s
            // (polled every 100 ms) and the selection is still attempted.
            Utils.IsTrueBeforeTimeOut(() => autoCompleteBox.IsExpanded, 3000, 100);
            autoCompleteBox.Select(element => element.Name == buttonLabel);

            var button = GetAddButton();
            // The element is fetched again on each poll so the Enabled state is current. The
            // button fetched beforehand is the one that is invoked.
            if (Utils.IsTrueBeforeTimeOut(() => GetAddButton().Enabled, 5000, 100) == false)
                throw new Exception("Add button is disabled");
            button.Invoke();
        }

        /// <summary>
        /// Adds a list of buttons
        /// </summary>
        public void AddButton(IEnumerable<string> buttonLabels)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            // Labels are added one at a time in the order given, each with its own waits. The
            // first label that fails throws, and the remaining labels are not added.
            foreach (var buttonLabel in buttonLabels)
            {
                AddButton(buttonLabel);
            }
        }

        /// <summary>
        /// Gets the list of buttons that is assigned to the multicast button
        /// </summary>
        public List<IGroupAssignedButtonSettingPage> GetAssignedButtons()
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            return GetAssignedButtonElementList().GetItems()
                .Select(element => new GroupAssignButtonSettingPage(WindowElement, element)).Cast<IGroupAssignedButtonSettingPage>()
                .ToList();
        }

        /// <summary>
        /// Removes a button from the assigned button list
        /// </summary>
        public void RemoveButton(string buttonLabel)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            { 
                throw new Exception($"This is not a Group button");
            }
            // Any failure, including a label that is not in the list, is swallowed, so removing a
            // label that is absent has no effect and raises no error.
            try
            {
                new GroupButtonPageBase(WindowElement, GetGroupConnectionListItem(buttonLabel)).GetRemoveButton().Invoke();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes a list of buttons from the assigned button list
        /// </summary>
        public void RemoveButton(IEnumerable<string> buttonLabels)
        {
            if (!(this is IGroupTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Group button");
            }
            // Because the single-label overload swallows errors, every label is attempted even if
            // earlier ones fail.
            foreach (var buttonLabel in buttonLabels)
            {
                RemoveButton(buttonLabel);
            }
        }

        /// <summary>
        /// Tries to find the Button Page base for a subscriber or member label
        /// </summary>
        private bool TryFindButtonPageBase(string buttonLabel, out GroupButtonPageBase groupButtonPageBase)
        {
            var item = GetButtonUsersList().GetItems().FirstOrDefault(listItem => listItem.Name == buttonLabel);
            if (item == null)
            {
                groupButtonPageBase = null;
                return false;
            }
            groupButtonPageBase = new GroupButtonPageBase(WindowElement, item);
            return true;
        }

        /// <summary>
        /// Gets if the button is the talking button
        /// </summary>
        public bool IsTalker
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasIsTalker))
                {
                    throw new Exception($"This is not a Hoot button");
                }
                // The talker state is read from the element's ItemStatus. bool.Parse accepts only
                // "True" or "False" (case-insensitive), and any other value throws a
                // FormatException.
                return bool.Parse(GetIsTalkerElement().ItemStatus);
            }
        }
        
        /// <summary>
        /// Gets the Talk Enabled label
        /// </summary>
        public string TalkEnabled
        {
            get
            {
                if (!(this is ITraderButtonSettingsHasIsTalker))
                {
                    throw new Exception($"This is not a Hoot button");
                }
                return GetTalkEnabledTextElement().Text;
            }
        }

        /// <summary>
        /// Get the Hoot button subscriber list
        /// </summary>
        public List<IHootButtonSubscriber> GetHootButtonSubscriberList()
        {
            if (!(this is IHootTraderButtonSettingsPage || this is INonMulticastHootTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a Hoot or Non Multicast Hoot button");
            }

            var subscribers = new List<IHootButtonSubscriber>();
            // The count is parsed from the ItemStatus of the count element, so a non-numeric or
            // empty status throws a FormatException instead of returning an empty list. Items are
            // collected only when the count is greater than zero.
            if (int.Parse(GetButtonUsersCount().ItemStatus) > 0)
            {
                foreach (var item in GetButtonUsersList().GetItems())
                {
                    subscribers.Add(new HootButtonSubscriber(
                        new HootButtonUserPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// Select the Receive Call Mode
        /// </summary>
        public void SelectReceiveCallMode(ReceiveCallMode receiveCallMode)
        {
            if (!(this is IIntercomTraderButtonSettingsPage))
            {
                throw new Exception($"This is not an Intercom button");
            }
            SelectComboBoxItemByName(GetReceiveCallModeComboBox(), receiveCallMode.ToString());
        }

        /// <summary>
        /// Gets the selected Receive Call Mode
        /// </summary>
        public ReceiveCallMode GetSelectedReceiveCallMode()
        {
            if (!(this is IIntercomTraderButtonSettingsPage))
            {
                throw new Exception($"This is not an Intercom button");
            }
            return GetSelectedComboBoxItemName(GetReceiveCallModeComboBox()).ToReceiveCallMode();
        }

        /// <summary>
        /// Gets the list of subscribers
        /// </summary>
        public List<IIntercomButtonSubscriber> GetIntercomSubscriberList()
        {
            if (!(this is IIntercomTraderButtonSettingsPage))
            {
                throw new Exception($"This is not an Intercom button");
            }
            var subscribers = new List<IIntercomButtonSubscriber>();
            if (int.Parse(GetButtonUsersCount().ItemStatus) > 0)
            {
                foreach (var item in GetButtonUsersList().GetItems())
                {
                    subscribers.Add(new IntercomButtonSubscriber(
                        new IntercomButtonUserPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// true if AutoSignal is enabled, false if it is not
        /// </summary>
        public bool IsAutoSignalSettingsEnabled()
        {
            if (!(this is IRingDownTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a RingDown button");
            }
            // Reports only whether the AutoSignal toggle is present, not whether it is checked.
            return TryGetAutoSignalToggleButton(out var element) && element != null;
        }

        /// <summary>
        /// Gets if AutoSignal is enabled
        /// </summary>
        /// <returns>true if AutoSignal is enabled</returns>
        public bool IsAutoSignalEnabled()
        {
            if (!(this is IRingDownTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a RingDown button");
            }
            if (!TryGetAutoSignalToggleButton(out var element) || element == null)
            {
                throw new Exception("The AutoSignal setting is disabled");
            }
            return element.Checked;
        }

        /// <summary>
        /// Sets AutoSignal
        /// </summary>
        public void SetAutoSignal(bool enable = true)
        {
            if (!(this is IRingDownTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a RingDown button");
            }
            if (!TryGetAutoSignalToggleButton(out var element) || element == null)
            {
                throw new Exception("The AutoSignal setting is disabled");
            }
            element.Toggle(enable);
        }

        /// <summary>
        /// Gets the list of buttons subscribed to the FarEnd subscribers list
        /// </summary>
        public List<IButtonSubscriber> GetFarEndSubscriberList()
        {
            // ShoutListen pages pass this check as well, although the message names only RingDown
            // and ShoutDown.
            if (!(this is IRingDownTraderButtonSettingsPage || this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a RingDown or ShoutDown button");
            }

            var subscribers = new List<IButtonSubscriber>();
            if (int.Parse(GetFarEndUsersCount().ItemStatus) > 0)
            {
                foreach (var item in GetFarEndUsersList().GetItems())
                {
                    subscribers.Add(new ButtonSubscriber(
                        new ButtonUserPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// Gets the list of buttons subscribed to the My Group subscribers list
        /// </summary>
        public List<IButtonSubscriber> GetMyGroupSubscriberList()
        {
            if (!(this is IRingDownTraderButtonSettingsPage || this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a RingDown or ShoutDown button");
            }

            var subscribers = new List<IButtonSubscriber>();
            if (int.Parse(GetGroupUsersCount().ItemStatus) > 0)
            {
                foreach (var item in GetGroupUsersList().GetItems())
                {
                    subscribers.Add(new ButtonSubscriber(
                        new ButtonUserPageBase(WindowElement, item)));
                }
            }
            return subscribers;
        }

        /// <summary>
        /// Checks if AutoConnect is enabled
        /// </summary>
        public bool IsAutoConnectEnabled()
        {
            // ShoutListen pages also pass this check, although the message names only ShoutDown.
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            return GetAutoConnectToggleButton().Checked;
        }

        /// <summary>
        /// Enables or disables AutoConnect
        /// </summary>
        public void SetAutoConnect(bool enable = true)
        {
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            GetAutoConnectToggleButton().Toggle(enable);
        }

        /// <summary>
        /// Get the selected audio device
        /// </summary>
        public AudioDeviceAvailable GetSelectedAudioDevice()
        {
            // Only ShoutDown pages offer the audio device setting, so ShoutListen pages are
            // rejected here even though they pass the AutoConnect and speaker checks.
            if (!(this is IShoutDownTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            return GetSelectedComboBoxItemName(GetAudioDeviceComboBox()).ToAudioDeviceAvailable();
        }

        /// <summary>
        /// Select the selected audio device, if unavailable, it will throw an exception
        /// </summary>
        public void SelectAudioDevice(AudioDeviceAvailable audioDevice)
        {
            if (!(this is IShoutDownTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            // The enum name must match a combo box item's text exactly. A name that has no
            // matching item is left to SelectComboBoxItemByName to handle.
            SelectComboBoxItemByName(GetAudioDeviceComboBox(), audioDevice.ToString());
        }

        /// <summary>
        /// Gets the positional audio setting (speaker preference) for the far end audio
        /// </summary>
        public DrameNix.Common.Automation.PositionalAudio GetSelectedSpeakerPreference()
        {
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            // Positional audio can be absent even on an eligible button type, and that case gets
            // its own message.
            if (!TryGetSpeakerPreferenceComboBox(out var element) || element == null)
            {
                throw new Exception("Positional Audio settings not enabled");
            }
            return element.GetSelectedItem().Name.ToPositionalAudio();
        }

        /// <summary>
        /// Set the positional audio setting (speaker preference) for the far end audio
        /// </summary>
        public void SelectSpeakerPreference(DrameNix.Common.Automation.PositionalAudio speakerPreference)
        {
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IShoutListenTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown button");
            }
            if (!TryGetSpeakerPreferenceComboBox(out var element) || element == null)
            {
                throw new Exception("Positional Audio settings not enabled");
            }
            SelectComboBoxItemByName(element, speakerPreference.ToString());
        }

        /// <summary>
        /// Gets the firm name
        /// </summary>
        public string GetFirmName()
        {
            if (!(this is ISipDynamicIntercomTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a SipDynamicIntercom button, firm name is not available");
            }
            return GetFirmNameText().Name;
        }

        /// <summary>
        /// Gets the connection Id
        /// </summary>
        public string GetConnectionId()
        {
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IRingDownTraderButtonSettingsPage || this is IIntercomTraderButtonSettingsPage || this is IHootTraderButtonSettingsPage || this is ICdtLineAppearanceTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown, RingDown, Intercom, Hoot, or Line Appearance button, Connection Id is not available");
            }
            return GetConnectionIdText().Name;
        }

        /// <summary>
        /// Copy the connection Id
        /// </summary>
        public void ClickCopyConnectionIdButton()
        {
            if (!(this is IShoutDownTraderButtonSettingsPage || this is IRingDownTraderButtonSettingsPage || this is IIntercomTraderButtonSettingsPage || this is IHootTraderButtonSettingsPage || this is ICdtLineAppearanceTraderButtonSettingsPage))
            {
                throw new Exception($"This is not a ShoutDown, RingDown, Intercom, Hoot, or Line Appearance button, Copy Connection Id Button is not available");
            }
            // Click is used here, while the other buttons on this page are invoked.
            GetCopyConnectionIdButton().Click();
        }
    }
}
