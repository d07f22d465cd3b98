/*
 * Audio device settings page. It manages audio profiles, opens per-device panels, and chooses the
 * default device for each call type as well as the devices used for notifications, shout-down and
 * hoot audio. Most actions return the page itself so they can be chained, and the add, rename and
 * delete profile dialogs are returned as their own page objects.
 */
using C9UIAutomation.Elements;

using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IAudioDevicesSettingsPage
    {
        List<string> GetAudioProfileNames();

        string GetSelectedAudioProfileName();
        IAudioDevicesSettingsPage SelectAudioProfile(string audioProfileName);

        IDeleteAudioProfilePage OpenDeleteAudioProfile(string audioProfileName);
        IAddNewAudioProfilePage OpenAddNewAudioProfile();

        IRenameAudioProfilePage OpenRenameAudioProfile();

        IMicrophoneDevicePanel GetMicrophonePanel();
        ILeftHandsetDevicePanel GetLeftHandsetPanel();
        IRightHandsetDevicePanel GetRightHandsetPanel();

        void Close();

        /// <summary>
        /// Can, Set, TrySet and Is form a family for one device and call type: check, assign,
        /// assign with a success flag, and read back.
        /// </summary>
        bool CanSetDeviceForCallType(DeviceType device, CallType callType);
        IAudioDevicesSettingsPage SetCallTypeDefaultDevice(DeviceType device, CallType callType);
        bool TrySetCallTypeDefaultDevice(DeviceType device, CallType callType);
        bool IsCallTypeDefaultDevice(DeviceType device, CallType callType);

        bool IsEnableExtraDeviceChecked();
        IAudioDevicesSettingsPage EnableExtraDeviceToggle(bool enable = true);

        string GetNotificationAndAlerts();

        List<string> GetNotificationAndAlertsList();

        /// <summary>
        /// Takes the device as a string, while the shout-down and hoot setters take a DeviceType.
        /// </summary>
        IAudioDevicesSettingsPage SetNotificationAndAlerts(string handset);

        string GetIncomingShoutDownDevice();

        List<string> GetIncomingShoutDownDeviceList();

        IAudioDevicesSettingsPage SetIncomingShoutDownDevice(DeviceType handset);

        string GetIncomingHootDevice();

        List<string> GetIncomingHootDeviceList();

        IAudioDevicesSettingsPage SetIncomingHootDevice(DeviceType handset);

        bool IsIncomingHootDeviceEnabled();

        IAudioDevicesSettingsPage ClickNotificationPlaybackButton();

        IAudioDevicesSettingsPage ScrollPageUp();
        IAudioDevicesSettingsPage ScrollPageDown();
        IAudioDevicesSettingsPage ScrollUp();
        IAudioDevicesSettingsPage ScrollDown();

        IAudioDevicesSettingsPage ResetToC9Devices();
    }
}
