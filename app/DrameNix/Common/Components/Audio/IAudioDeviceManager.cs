/*
 * Central audio device hub: holds the input and output adapter lists, the microphone and two
 * handset items, per-call-type default devices and preselection state, and exposes the profile,
 * exclusivity, volume and busy-light services. Several of those services take this manager back,
 * through InitAudioDeviceManager, RegisterAudioDeviceManager and the profile service's method
 * parameters, so the two sides are wired both ways. OnLogin, OnLogOff and OnAudioWizardClosed are
 * its lifecycle hooks, with CloudHub connect and disconnect calls beside them.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioDeviceManager
    {
        event Action<string> OnDeviceInUseChanged;
        IAudioProfileService AudioProfileService { get; }
        ICommand ResetC9DevicesCommand { get; }

        /// <summary>
        /// Hands subscribers two collections of the same adapter type that InputDevices and
        /// OutputDevices hold.
        /// </summary>
        event Action<ObservableCollection<IWindowAudioDeviceAdapter>, ObservableCollection<IWindowAudioDeviceAdapter>>
            OnAudioDevicesRefreshed;

        IAudioItem Microphone { get; set; }
        IAudioItem LeftHandset { get; set; }
        IAudioItem RightHandset { get; set; }
        IAudioItem SelectedNotificationDevice { get; set; }
        void SyncInputMicLevel(IAudioItem source);

        ObservableCollection<IWindowAudioDeviceAdapter> InputDevices { get; set; }
        ObservableCollection<IWindowAudioDeviceAdapter> OutputDevices { get; set; }
        IDeviceExclusivityService DeviceExclusivityService { get; }
        void DiagnosticAudioDeviceRefresh();
        /// <summary>
        /// PreSelectedDevice pairs with the three Is...Preselected flags below and with
        /// UpdatePreSelection and ReleaseDevicePreselect.
        /// </summary>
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

        /// <summary>
        /// One default target per call type; GetDefaultDevice and GetTargetDevice both map a
        /// CallType to an AudioDeviceTarget.
        /// </summary>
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

        AudioDeviceTarget GetTargetDevice(CallType callType);
        AudioDeviceTarget GetDefaultDevice(CallType callType);

        /// <summary>
        /// Takes the callback as an argument; no member here removes it again.
        /// </summary>
        void OnPreselectedDeviceChanged(Action<AudioDeviceTarget> action);
        void ReleaseDevicePreselect();

        void DeviceInUseChanged(string c9refOfNewConnection);

        string GetDeviceName(AudioDeviceTarget device);

        ObservableCollection<IAudioItem> NotificationDevices { get; }
        ObservableCollection<IAudioItem> IncomingCallDevices { get; }
        IAudioItem SelectedIncomingCallDevice { get; set; }
        IAudioItem SelectedIncomingHootDevice { get; set; }

        /// <summary>
        /// Read-only through this contract; the Selected... items and
        /// InitializeNotificationAndIncomingCallDevice are the members here that take these
        /// devices.
        /// </summary>
        AudioDeviceTarget IncomingCallDevice { get; }
        AudioDeviceTarget IncomingHootDevice { get; }

        void InputRefresh();
        void OutputRefresh();
        void OnLogin();
        Task OnAudioWizardClosed();
        void OnLogOff();
        IAudioDeviceVolumeService AudioDeviceVolumeService { get; }

        IBusyLightService BusyLightService { get; }

        bool TempDisableHandset { get; set; }
        void UpdateCloudHubMicStorage(IAudioItem value);

        /// <summary>
        /// SyncResult is a flag set, so a value such as InputDefaulted | OutputNotAvailable, 1 | 32
        /// = 33, reaches DisplaySyncResultNotification as one argument; ClearFlag takes a flag and
        /// a result and returns a SyncResult.
        /// </summary>
        SyncResult MicrophoneSyncResult { get; set; }
        void DisplaySyncResultNotification(SyncResult result);
        SyncResult ClearFlag(SyncResult flag, SyncResult result);

        void InitializeNotificationAndIncomingCallDevice(AudioDeviceTarget notificationDevice,
            AudioDeviceTarget incomingShoutDevice,
            AudioDeviceTarget incomingHootDevice);

        void OnConnectCloudhub(bool onLogin);
        void OnDisconnectCloudhub();
        void NotifyDeviceChanged();
        event Action<AudioDeviceChangedInfo> OnDeviceChanged;
        void RefreshDeviceOnCloudHubConnect();
        bool AllDevicesSetToC9();
        /// <summary>
        /// Takes IEnumerable sequences, where IAudioProfileService takes IList for the same
        /// adapters.
        /// </summary>
        void CheckCloudHubSetup(System.Collections.Generic.IEnumerable<IWindowAudioDeviceAdapter> inputs, System.Collections.Generic.IEnumerable<IWindowAudioDeviceAdapter> outputs);
    }
}
