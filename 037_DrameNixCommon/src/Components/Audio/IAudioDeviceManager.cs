/*
 * Declares the audio device manager. It holds the microphone and two handsets as IAudioItem slots,
 * the Windows input and output lists, one default AudioDeviceTarget per call kind, and the
 * preselection and incoming-call device choices. It also exposes the profile, volume, busy light
 * and exclusivity services, so callers reach them through this one object. Callers report session
 * and hardware events to it: login, logoff, CloudHub connect and disconnect, and the audio wizard
 * closing. Three events report device refreshes, device-in-use changes and device changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// NotUsable is 0, so an unset DeviceUsableMode reads as NotUsable.
    /// </summary>
    public enum DeviceUsableMode
    {
        NotUsable,
        Usable
    }

    public interface IAudioDeviceManager
    {
        ICommand ResetC9DevicesCommand { get; }
        /// <summary>
        /// Handlers receive two unnamed collections of the same type, so which one is input and
        /// which is output depends only on the order in which the raiser passes them.
        /// </summary>
        event Action<ObservableCollection<WindowAudioDeviceAdapter>, ObservableCollection<WindowAudioDeviceAdapter>> OnAudioDevicesRefreshed;
        IAudioProfileService AudioProfileService { get; }
        IAudioItem Microphone { get; set; }
        IAudioItem LeftHandset { get; set; }
        IAudioItem RightHandset { get; set; }
        IAudioItem SelectedNotificationDevice { get; set; }
        ObservableCollection<WindowAudioDeviceAdapter> InputDevices { get; set; }
        ObservableCollection<WindowAudioDeviceAdapter> OutputDevices { get; set; }
        IDeviceExclusivityService DeviceExclusivityService { get; }
        void DiagnosticAudioDeviceRefresh();
        AudioDeviceTarget PreSelectedDevice { get; }
        bool IsDeviceUsable(AudioDeviceTarget deviceTarget);
        void UpdateNotificationsDeviceFailed(AudioDeviceTarget device, bool playErrorTone = false);
        bool IsMicrophonePreselected { get; set; }
        bool IsLeftHandsetPreselected { get; set; }
        bool IsRightHandsetPreselected { get; set; }
        bool IsPbxDefaultDeviceUsable();
        bool EnableExtraDevice { get; set; }
        bool ActiveHootConnection { get; set; }
        bool HoldRingDown { get; set; }
        bool Transfer { get; set; }
        bool Conference { get; set; }
        bool AudioDeviceSettingsOpen { get; set; }
        event Action<string> OnDeviceInUseChanged;
        AudioDeviceTarget PbxDefaultDevice { get; set; }
        AudioDeviceTarget ShoutDownDefaultDevice { get; set; }
        AudioDeviceTarget RingDownDefaultDevice { get; set; }
        AudioDeviceTarget IntercomDefaultDevice { get; set; }
        AudioDeviceTarget HootDefaultDevice { get; set; }
        AudioDeviceTarget CloudDialToneDefaultDevice { get; set; }
        AudioDeviceTarget TvAudioDefaultDevice { get; set; }
        AudioDeviceTarget NotificationDevice { get; set; }
        void RefreshAudioDevices();
        void UpdatePreSelection(IAudioItem item);
        /// <summary>
        /// Both members map a CallType to an AudioDeviceTarget. Because they are separate members,
        /// the device chosen for a call and the configured default for that call kind can differ.
        /// </summary>
        AudioDeviceTarget GetTargetDevice(CallType callType);
        AudioDeviceTarget GetDefaultDevice(CallType callType);
        void OnPreselectedDeviceChanged(Action<AudioDeviceTarget> action);
        void ReleaseDevicePreselect();
        /// <summary>
        /// Takes a reference string for the new connection, and OnDeviceInUseChanged passes a
        /// string to its handlers.
        /// </summary>
        void DeviceInUseChanged(string c9refOfNewConnection);
        string GetDeviceName(AudioDeviceTarget device);
        ObservableCollection<IAudioItem> NotificationDevices { get; }
        ObservableCollection<IAudioItem> IncomingCallDevices { get; }
        IAudioItem SelectedIncomingCallDevice { get; set; }
        IAudioItem SelectedIncomingHootDevice { get; set; }
        AudioDeviceTarget IncomingCallDevice { get; }
        AudioDeviceTarget IncomingHootDevice { get; }
        void InputRefresh();
        void OutputRefresh();
        void OnLogin();
        /// <summary>
        /// This is the only member that returns a Task, so awaiting it is how a caller knows the
        /// wizard-closed handling has finished.
        /// </summary>
        System.Threading.Tasks.Task OnAudioWizardClosed();
        void OnLogOff();
        IAudioDeviceVolumeService AudioDeviceVolumeService { get; }
        IBusyLightService BusyLightService { get; }
        bool TempDisableHandset { get; set; }
        void UpdateCloudHubMicStorage(IAudioItem value);
        /// <summary>
        /// SyncResult is a flags enum, so results combine bitwise. For example, InputDefaulted (1)
        /// | OutputDefaulted (2) gives 3, which equals InputOutputDefaulted and also its aliases
        /// Mixed and MicInputDefaultOutputDefault.
        /// </summary>
        SyncResult MicrophoneSyncResult { get; set; }
        void DisplaySyncResultNotification(SyncResult result);
        /// <summary>
        /// SyncResult is a value type, so the method cannot change the caller's variable. Callers
        /// must keep the returned value.
        /// </summary>
        SyncResult ClearFlag(SyncResult flag, SyncResult result);
        /// <summary>
        /// Receives the notification device and both incoming targets in one call.
        /// IncomingCallDevice and IncomingHootDevice have no setters in this contract.
        /// </summary>
        void InitializeNotificationAndIncomingCallDevice(AudioDeviceTarget notificationDevice, AudioDeviceTarget incomingShoutDevice, AudioDeviceTarget incomingHootDevice);
        void OnConnectCloudhub(DrameNix.Common.DialPadState.CloudHub.CloudHubDeviceConnectMode connectMode, bool onLogin);
        void OnDisconnectCloudhub();
        void NotifyDeviceChanged();
        event Action<AudioDeviceChangedInfo> OnDeviceChanged;
        void RefreshDeviceOnCloudHubConnect();
        bool AllDevicesSetToC9();
        /// <summary>
        /// Takes plain sequences, so callers can pass InputDevices and OutputDevices or any other
        /// adapter lists.
        /// </summary>
        void CheckCloudHubSetup(IEnumerable<WindowAudioDeviceAdapter> inputs, IEnumerable<WindowAudioDeviceAdapter> outputs);
    }
}
