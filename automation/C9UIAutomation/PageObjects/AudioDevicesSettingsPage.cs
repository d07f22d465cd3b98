/*
 * Page object for the audio devices settings page, driven through fluent methods that mostly
 * return the page itself so calls can be chained. The dropdown helpers record whether a combo box
 * was collapsed before expanding it, and collapse it again only in that case. Per-device work goes
 * through GetDevicePanel, which builds a new microphone, left or right handset panel around the
 * matching wizard panel element. TryGetConnectionTypeButton then maps a CallType to that panel's
 * radio button. Opening the add, rename or delete dialogs clicks a control and returns a new page
 * object for the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
   public class AudioDevicesSettingsPage: AudioDevicesSettingsPageBase, IAudioDevicesSettingsPage
   {
      public AudioDevicesSettingsPage(IWindowElement windowElement) : base(windowElement)
      {
      }
      /// <summary>
      /// This will open the dropdown, if it is not already open, and then close it when the read has been completed.
      /// It does not select the item
      /// </summary>
      /// <returns>A list of the profile names</returns>
      public List<string> GetAudioProfileNames()
      {
         var dropdown = GetAudioProfilesComboBox();
         // Recorded before expanding, so the method collapses only a dropdown it opened itself; a
         // dropdown that was already open is left open.
         bool closeAfterReading = dropdown.IsCollapsed;
         if (closeAfterReading)
         {
            dropdown.Expand();
         }

         // Names are read while the list is open and keep the dropdown's item order.
         var profileNames = dropdown.GetItems().Select(device => device.Name).ToList();
         if (closeAfterReading && dropdown.IsExpanded)
         {
            dropdown.Collapse();
         }
         return profileNames;
      }

      public string GetSelectedAudioProfileName()
      {
         return GetAudioProfilesComboBox().GetSelectedItem().Name;
      }

      public IAudioDevicesSettingsPage SelectAudioProfile(string audioProfileName)
      {
         // Selects by exact name through the combo box and returns this same page instance.
         GetAudioProfilesComboBox().SelectItemByName(audioProfileName);
         return this;
      }

      public IDeleteAudioProfilePage OpenDeleteAudioProfile(string audioProfileName)
      {
         var dropdown = GetAudioProfilesComboBox();
         // Kept for the not-found path, which collapses the dropdown again only if this method was
         // the one that opened it.
         var dropDownWasCollapsed = dropdown.IsCollapsed;
         if (dropdown.IsCollapsed)
         {
            dropdown.Expand();
         }

         // string.Equals makes the match exact and case-sensitive. With duplicate names, the first
         // item in dropdown order is chosen.
         var itemElementToDelete = dropdown.GetItems().FirstOrDefault(item => item.Name.Equals(audioProfileName));
         if (itemElementToDelete == null)
         {
            if (dropDownWasCollapsed && dropdown.IsExpanded)
            {
               dropdown.Collapse();
            }
            // Before throwing, the dropdown is returned to collapsed if it started collapsed, so a
            // failed call does not leave a list open that was closed before.
            throw new ArgumentException($"Audio profile {audioProfileName} does not exist");
         }
         ((IAudioProfileItemPage)new AudioProfileItemPage(WindowElement, itemElementToDelete)).Delete();
         return new DeleteAudioProfilePage(WindowElement);
      }
      public IAddNewAudioProfilePage OpenAddNewAudioProfile()
      {
         GetAddAudioProfileButton().Click();
         return new AddNewAudioProfilePage(WindowElement);
      }
      public IRenameAudioProfilePage OpenRenameAudioProfile()
      {
         GetRenameAudioProfileButton().Click();
         return new RenameAudioProfilePage(WindowElement);
      }
      public IMicrophoneDevicePanel GetMicrophonePanel()
      {
         // GetDevicePanel creates a new panel object on each call. The type test guards against
         // getting back a panel that does not implement the microphone interface.
         if (GetDevicePanel(DeviceType.Microphone) is IMicrophoneDevicePanel microphonePanel)
         {
            return microphonePanel;
         }
         throw new Exception("The device panel is not for the microphone");
      }

      public ILeftHandsetDevicePanel GetLeftHandsetPanel()
      {
         if (GetDevicePanel(DeviceType.LeftHandset) is ILeftHandsetDevicePanel leftHandsetPanel)
         {
            return leftHandsetPanel;
         }
         throw new Exception("The device panel is not for the left handset");
      }
      public IRightHandsetDevicePanel GetRightHandsetPanel()
      {
         if (GetDevicePanel(DeviceType.RightHandset) is IRightHandsetDevicePanel rightHandsetPanel)
         {
            return rightHandsetPanel;
         }
         throw new Exception("The device panel is not for the right handset");
      }

      public IAudioDevicesSettingsPage ResetToC9Devices()
      {
         GetResetToC9DevicesButton().Click();
         return this;
      }

      public bool CanSetDeviceForCallType(DeviceType device, CallType callType)
      {
         // Only checks whether the panel exposes a radio button for this call type; no selection
         // is changed.
         var devicePanel = GetDevicePanel(device);
         return TryGetConnectionTypeButton(devicePanel, callType, out _);
      }

      public IAudioDevicesSettingsPage SetCallTypeDefaultDevice(DeviceType device, CallType callType)
      {
         // The device's wizard panel is scrolled into view before its radio buttons are looked up
         // and clicked.
         GetScrollViewer().ScrollToShowElement(GetDeviceWizardPanelElement(device));

         if (!TryGetConnectionTypeButton(GetDevicePanel(device), callType, out var connectionTypeButton))
         {
            throw new Exception($"The call type {callType} is not available for device {device}");
         }
         // An already selected button is not clicked, so a second call for the same device and
         // call type makes no click.
         if (!connectionTypeButton.IsSelected)
         {
            connectionTypeButton.Click();
            // After the click, Utils.IsTrueBeforeTimeOut is given 5000 and 100 to wait for
            // IsSelected to become true. If it does not, the method throws instead of returning
            // the page.
            if (!Utils.IsTrueBeforeTimeOut(() => connectionTypeButton.IsSelected, 5000, 100))
            {
               throw new Exception($"Could not select the default device for call type {callType}");
            }
         }
         return this;
      }

      public bool TrySetCallTypeDefaultDevice(DeviceType device, CallType callType)
      {
         // Unlike SetCallTypeDefaultDevice, this neither scrolls nor waits for the selection. True
         // means the button exists and was either already selected or has just been clicked.
         if (!TryGetConnectionTypeButton(GetDevicePanel(device), callType, out var connectionTypeButton))
         {
            return false;
         }

         if (!connectionTypeButton.IsSelected)
         {
            connectionTypeButton.Click();
         }

         return true;
      }
      public bool IsCallTypeDefaultDevice(DeviceType device, CallType callType)
      {
         // An unavailable call type throws here, whereas CanSetDeviceForCallType returns false for
         // the same case.
         if (!TryGetConnectionTypeButton(GetDevicePanel(device), callType, out var connectionTypeButton))
         {
            throw new Exception($"The call type {callType} is not available for device {device}");
         }

         return connectionTypeButton.IsSelected;
      }

      public bool IsEnableExtraDeviceChecked()
      {
         return GetEnableExtraDeviceCheckBox().Checked;
      }
      public IAudioDevicesSettingsPage EnableExtraDeviceToggle(bool enable = true)
      {
         // Check is passed the flag, and calling with no argument passes true.
         GetEnableExtraDeviceCheckBox().Check(enable);
         return this;
      }
      public string GetNotificationAndAlerts()
      {
         return GetNotificationAndAlertsDropDown().GetSelectedItem().Name;
      }

      public List<string> GetNotificationAndAlertsList()
      {
         return GetNotificationAndAlertsDropDown().GetItems().Select(alert => alert.Name).ToList();
      }
      public IAudioDevicesSettingsPage SetNotificationAndAlerts(string selectedHandset)
      {
         GetNotificationAndAlertsDropDown().SelectItemByName(selectedHandset);
         return this;
      }

      public string GetIncomingShoutDownDevice()
      {
         return GetIncomingShoutDownDeviceDropDown().GetSelectedItem().Name;
      }

      public List<string> GetIncomingShoutDownDeviceList()
      {
         var dropdown = GetIncomingShoutDownDeviceDropDown();
         bool closeAfterReading = dropdown.IsCollapsed;

         if (closeAfterReading)
         {
            dropdown.Expand();
         }

         // Items are read from a freshly located dropdown, while the expand and collapse act on
         // the instance found above.
         var result = GetIncomingShoutDownDeviceDropDown().GetItems().Select(device => device.Name).ToList();
         if (closeAfterReading && dropdown.IsExpanded)
         {
            dropdown.Collapse();
         }
         return result;
      }

      public IAudioDevicesSettingsPage SetIncomingShoutDownDevice(DeviceType selectHandset)
      {
         var dropdown = GetIncomingShoutDownDeviceDropDown();
         bool closeAfterReading = dropdown.IsCollapsed;

         if (closeAfterReading)
         {
            dropdown.Expand();
         }
         var itemList = GetIncomingShoutDownDeviceDropDown().GetItems();
         // Selection is by position, not name: Microphone picks item 0, LeftHandset item 1 and
         // RightHandset item 2. The dropdown must list at least that many items, in this order.
         // Any other DeviceType throws.
         switch (selectHandset)
         {
            case DeviceType.Microphone:
               itemList[0].Select();
               break;
            case DeviceType.LeftHandset:
               itemList[1].Select();
               break;
            case DeviceType.RightHandset:
               itemList[2].Select();
               break;
            default:
               throw new Exception("No valid device type provided selectHandset");
         }
         // Collapses only when this method expanded the list and it is still open after the item
         // was selected.
         if (closeAfterReading && dropdown.IsExpanded)
         {
            dropdown.Collapse();
         }
         return this;
      }

      public string GetIncomingHootDevice()
      {
         return GetIncomingHootDeviceDropDown().GetSelectedItem().Name;
      }

      public List<string> GetIncomingHootDeviceList()
      {
         // Reads the items without expanding the dropdown first, unlike
         // GetIncomingShoutDownDeviceList.
         return GetIncomingHootDeviceDropDown().GetItems().Select(device => device.Name).ToList();
      }

      public IAudioDevicesSettingsPage SetIncomingHootDevice(DeviceType selectHandset)
      {
         var dropdown = GetIncomingHootDeviceDropDown();
         bool closeAfterReading = dropdown.IsCollapsed;

         if (closeAfterReading)
         {
            dropdown.Expand();
         }
         var itemList = GetIncomingHootDeviceDropDown().GetItems();
         // Same positional mapping as SetIncomingShoutDownDevice: Microphone, LeftHandset and
         // RightHandset select items 0, 1 and 2 of the hoot dropdown.
         switch (selectHandset)
         {
            case DeviceType.Microphone:
               itemList[0].Select();
               break;
            case DeviceType.LeftHandset:
               itemList[1].Select();
               break;
            case DeviceType.RightHandset:
               itemList[2].Select();
               break;
            default:
               throw new Exception("No valid device type provided selectHandset");
         }
         if (closeAfterReading && dropdown.IsExpanded)
         {
            dropdown.Collapse();
         }
         return this;
      }

      public bool IsIncomingHootDeviceEnabled()
      {
         return GetIncomingHootDeviceDropDown().IsEnabled;
      }

      public IAudioDevicesSettingsPage ClickNotificationPlaybackButton()
      {
         GetNotificationPlayButton().Click();
         return this;
      }

      public IAudioDevicesSettingsPage ScrollPageUp()
      {
         // All four scroll methods act on the page's scroll viewer and return this page for
         // chaining.
         GetScrollViewer().ScrollPageUp();
         return this;
      }

      public IAudioDevicesSettingsPage ScrollPageDown()
      {
         GetScrollViewer().ScrollPageDown();
         return this;
      }
      public IAudioDevicesSettingsPage ScrollUp()
      {
         GetScrollViewer().ScrollUp();
         return this;
      }
      public IAudioDevicesSettingsPage ScrollDown()
      {
         GetScrollViewer().ScrollDown();
         return this;
      }

      /// <summary>
      /// Maps a CallType to the panel's radio button after casting the panel to DevicePanelBase, so
      /// any panel passed in must derive from it. FlexDial maps to the cloud dial tone button and
      /// MyPhone to the TV audio button.
      /// </summary>
      private IRadioButtonElement GetConnectionTypeButton(IDevicePanelSuper devicePanel, CallType callType)
      {
         return callType switch
         {
            CallType.ShoutDown => ((DevicePanelBase)devicePanel).GetConnectionTypeShoutDownButton(),
            CallType.RingDown => ((DevicePanelBase)devicePanel).GetConnectionTypeRingDownButton(),
            CallType.FlexDial => ((DevicePanelBase)devicePanel).GetConnectionTypeCloudDialToneButton(),
            CallType.ClickToCall => ((DevicePanelBase)devicePanel).GetConnectionTypeClickToCallButton(),
            CallType.Intercom => ((DevicePanelBase)devicePanel).GetConnectionTypeIntercomButton(),
            CallType.MyPhone => ((DevicePanelBase)devicePanel).GetConnectionTypeTvAudioButton(),
            CallType.Hoot => ((DevicePanelBase)devicePanel).GetConnectionTypeHootButton(),
            _ => throw new Exception("No valid call type provided to SetCallTypeDefaultDevice")
         };
      }
      private bool TryGetConnectionTypeButton(IDevicePanelSuper devicePanel, CallType callType, out IRadioButtonElement radioButtonElement)
      {
         // Same mapping as GetConnectionTypeButton but through the panel's TryGet methods, so a
         // call type the panel does not show yields false. A CallType value outside the seven
         // listed throws rather than returning false.
         return callType switch
         {
            CallType.ShoutDown => ((DevicePanelBase)devicePanel).TryGetConnectionTypeShoutDownButton(out radioButtonElement),
            CallType.RingDown => ((DevicePanelBase)devicePanel).TryGetConnectionTypeRingDownButton(out radioButtonElement),
            CallType.FlexDial => ((DevicePanelBase)devicePanel).TryGetConnectionTypeCloudDialToneButton(out radioButtonElement),
            CallType.ClickToCall => ((DevicePanelBase)devicePanel).TryGetConnectionTypeClickToCallButton(out radioButtonElement),
            CallType.Intercom => ((DevicePanelBase)devicePanel).TryGetConnectionTypeIntercomButton(out radioButtonElement),
            CallType.MyPhone => ((DevicePanelBase)devicePanel).TryGetConnectionTypeTvAudioButton(out radioButtonElement),
            CallType.Hoot => ((DevicePanelBase)devicePanel).TryGetConnectionTypeHootButton(out radioButtonElement),
            _ => throw new Exception("No valid call type provided to SetCallTypeDefaultDevice")
         };
      }
      private IDevicePanelSuper GetDevicePanel(DeviceType device)
      {
         // Builds a new panel on each call from the matching wizard panel element. The handset
         // cases use the HandSet-spelled getters, and values outside the three device types throw.
         return device switch
         {
            DeviceType.Microphone => new MicrophoneDevicePanel(WindowElement, GetMicrophoneWizardPanelElement()),
            DeviceType.RightHandset => new RightHandsetDevicePanel(WindowElement, GetRightHandSetWizardPanelElement()),
            DeviceType.LeftHandset => new LeftHandsetDevicePanel(WindowElement, GetLeftHandSetWizardPanelElement()),
            _ => throw new Exception("No valid device type provided GetDevicePanel")
         };
      }
   }
}
