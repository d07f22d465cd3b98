/*
 * Exposes a trader button's advanced settings: label, ring volume, tone and cadence, behavior,
 * priority, float, hold recall, popup, privacy, extension and default numbers, box-on, group
 * broadcast, add-button lists, receive-call mode, auto signal, auto connect, audio device, speaker
 * preference and subscriber lists. Most settings pair a getter or Is check with a setter or Select
 * method, and the page offers Close and SaveAndClose.
 */
using MineTra.Contracts;

using DrameNix.Common.Automation;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderButtonSettingsPage : IPageBase
    {
        TraderButtonSettingsType Type { get; }

        void Close();
        void SaveAndClose();

        string ButtonLabel { get; }
        string GetButtonLabel();
        void SetButtonLabel(string label);

        /// <summary>
        /// Ring volume has a mute, a minimum, a maximum and a current int value, and
        /// SetRingVolumeMax sets it to the top.
        /// </summary>
        void MuteRingVolume();
        int GetMinRingVolume();
        int GetMaxRingVolume();
        int GetRingVolumeValue();
        void SetRingVolumeValue(int value);
        void SetRingVolumeMax();

        DeviceType DefaultAudioDevice { get; }

        /// <summary>
        /// GetSelectedButtonBehavior and GetButtonBehavior both return ButtonBehaviorType.
        /// </summary>
        void SelectButtonBehavior(ButtonBehaviorType buttonBehaviour);
        ButtonBehaviorType GetSelectedButtonBehavior();
        ButtonBehaviorType GetButtonBehavior();

        /// <summary>
        /// Ring tone and cadence each follow the same string pattern: a list, the selected value
        /// and a select method.
        /// </summary>
        string GetSelectedRingTone();
        List<string> GetRingToneList();
        void SelectRingTone(string ringTone);

        string GetSelectedRingCadence();
        List<string> GetRingCadenceList();
        void SelectRingCadence(string ringCadence);

        bool IsConnectionRecorded { get; }

        /// <summary>
        /// Every bool setter on this page except SetRemoteActiveFloat defaults enable to true, so a
        /// call with no argument passes true.
        /// </summary>
        bool IsPriorityEnabled();
        void SetPriority(bool enable = true);

        bool IsFloatEnabled();
        void SetFloat(bool enable = true);

        bool IsIHoldRecallEnabled();
        void SetIHoldRecall(bool enable = true);

        bool IsUHoldRecallEnabled();
        void SetUHoldRecall(bool enable = true);

        bool IsPopupNotificationEnabled();
        void SetPopupNotification(bool enable = true);

        /// <summary>
        /// Privacy has two separate bool checks beside SetPrivacy, as auto signal does beside
        /// SetAutoSignal.
        /// </summary>
        bool IsPrivacySettingEnabled();
        bool IsPrivacyEnabled();
        void SetPrivacy(bool enable = true);

        string FirstName { get; }
        string LastName { get; }

        /// <summary>
        /// Extension and default numbers are chosen from string lists; the ExtensionNumber property
        /// also exposes the extension.
        /// </summary>
        string GetSelectedExtensionNumber();
        void SelectExtensionNumber(string extensionNumber);
        List<string> GetExtensionNumberList();

        string ExtensionNumber { get; }

        string GetSelectedDefaultNumber();
        void SelectDefaultNumber(string defaultNumber);
        List<string> GetDefaultNumberList();

        bool IsRemoteActiveFloatEnabled();
        void SetRemoteActiveFloat(bool enable);

        List<ICdtLineAppearanceButtonSubscriber> GetICdtLineAppearanceButtonSubscriberList();
        bool IsBoxOnEnabled();
        /// <summary>
        /// SetBoxOn returns the page, unlike every other setter here, so it can be chained.
        /// </summary>
        ITraderButtonSettingsPage SetBoxOn(bool enable = true);

        /// <summary>
        /// Group broadcasts are selected, deselected and checked one label at a time.
        /// </summary>
        List<ICdtSpeedDialGroupBroadcast> GetGroupBroadcastList();
        bool IsGroupBroadcastSelected(string label);
        void SelectGroupBroadcast(string label);
        void DeselectGroupBroadcast(string label);

        string BoxOnDescription { get; }

        /// <summary>
        /// Add-button text and label are entered separately, and IsAddButtonLabelEnabled checks a
        /// given label.
        /// </summary>
        void EnterAddButtonText(string label);
        void EnterAddButtonLabel(string label);
        string GetAddButtonLabel();
        bool IsAddButtonLabelEnabled(string label);

        List<string> GetAddButtonList();
        /// <summary>
        /// AddButton and RemoveButton each take one label or an IEnumerable of labels.
        /// </summary>
        void AddButton(string buttonLabel);
        void AddButton(IEnumerable<string> buttonLabel);
        void RemoveButton(string buttonLabel);
        void RemoveButton(IEnumerable<string> buttonLabel);

        bool IsTalker { get; }
        /// <summary>
        /// Repeats IPageBase.IsDisplayed with the same name and type, so one implementing property
        /// satisfies both.
        /// </summary>
        bool IsDisplayed { get; }
        string TalkEnabled { get; }
        string ConnectionRecorded { get; }

        /// <summary>
        /// Subscriber lists are typed by kind: IHootButtonSubscriber, IIntercomButtonSubscriber and
        /// IButtonSubscriber for far-end and my-group, beside ICdtLineAppearanceButtonSubscriber.
        /// </summary>
        List<IHootButtonSubscriber> GetHootButtonSubscriberList();
        void SelectReceiveCallMode(ReceiveCallMode receiveCallMode);
        ReceiveCallMode GetSelectedReceiveCallMode();

        List<IIntercomButtonSubscriber> GetIntercomSubscriberList();

        bool IsAutoSignalSettingsEnabled();
        bool IsAutoSignalEnabled();
        void SetAutoSignal(bool enable = true);

        List<IButtonSubscriber> GetFarEndSubscriberList();
        List<IButtonSubscriber> GetMyGroupSubscriberList();

        bool IsAutoConnectEnabled();
        void SetAutoConnect(bool enable = true);

        /// <summary>
        /// Audio device and speaker preference use AudioDeviceAvailable and PositionalAudio values.
        /// </summary>
        AudioDeviceAvailable GetSelectedAudioDevice();
        void SelectAudioDevice(AudioDeviceAvailable audioDevice);

        PositionalAudio GetSelectedSpeakerPreference();
        void SelectSpeakerPreference(PositionalAudio speakerPreference);

        string GetFirmName();

        List<IGroupAssignedButtonSettingPage> GetAssignedButtons();
        string GetConnectionId();
        void ClickCopyConnectionIdButton();
    }
}
