/*
 * Exposes a trader button's context panel, with reads and writes for receive-call mode, privacy,
 * audio position, float, recording on demand, extension, latching, auto connect, device and
 * volume, plus subscriber and participant lists. Most setters return the panel, so several
 * settings can be applied in one chain.
 */
using DrameNix.Common.Automation;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderButtonContextPanelPage : IPageBase
    {
        bool IsOpened();
        /// <summary>
        /// PlaceCall and SelectDevice both take a DeviceType; device state is read per type through
        /// the selected and enabled checks.
        /// </summary>
        void PlaceCall(DeviceType device);
        ReceiveCallMode GetReceiveCall();
        ITraderButtonContextPanelPage SetReceiveCall(ReceiveCallMode callMode);

        /// <summary>
        /// enable defaults to true here and in every other bool setter of this panel, so a call
        /// with no argument passes true.
        /// </summary>
        ITraderButtonContextPanelPage SetPrivacy(bool enable = true);
        bool GetPrivacy();

        void Close();
        ITraderButtonSettingsPage OpenAdvancedSettings();

        ITraderButtonContextPanelPage SetAudioPosition(string position);
        string GetAudioPosition();
        bool GetFloat();
        ITraderButtonContextPanelPage SetFloat(bool enable = true);
        bool GetRecordingOnDemand();
        ITraderButtonContextPanelPage SetRecordingOnDemand(bool enable = true);
        string GetExtension();
        ITraderButtonContextPanelPage SetExtension(string extension);
        bool GetIsDeviceSelected(DeviceType type);
        DeviceType GetSelectedDevice();
        bool GetIsDeviceEnabled(DeviceType type);
        void SelectDevice(DeviceType device);
        IGroupContextMenuAssignedButtonPanel GetAssignedButtonsPanel();
        /// <summary>
        /// Each list uses its own element type: ButtonSubscriber for my-group and far-end,
        /// ButtonFirmSubscriber for my-firm, IntercomButtonSubscriber for intercom, and
        /// ButtonActiveParticipants for active participants.
        /// </summary>
        List<ButtonSubscriber> GetButtonMyGroupSubscribers();
        List<ButtonSubscriber> GetButtonFarEndSubscribers();
        List<ButtonFirmSubscriber> GetButtonMyFirmSubscribers();
        List<IntercomButtonSubscriber> GetIntercomButtonSubscribers();
        List<ButtonActiveParticipants> GetButtonMyActiveParticipants();
        /// <summary>
        /// Volume is read and set as an int, and SetButtonVolumeLevel returns nothing, unlike the
        /// chaining setters.
        /// </summary>
        int GetButtonVolumeLevel();
        void SetButtonVolumeLevel(int level);
        ITraderButtonContextPanelPage SetLatching(bool enabled = true);
        bool GetLatching();
        ITraderButtonContextPanelPage SetAutoConnect(bool enable = true);
        bool GetAutoConnect();
    }
}
