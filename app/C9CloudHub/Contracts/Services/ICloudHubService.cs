/*
 * Declares the console service that device code works through. It exposes keep-alive state,
 * firmware file names and versions, connection and high-speed-mode flags, and accessors for the
 * settings, storage, queue, pagination, call history, audio and dispatcher services. It also
 * declares the operations the application calls to push changes to the console: buttons, pages,
 * call wells, dial-pad entry, call history, registration flags, volume and microphone state,
 * banners, and log on and off. Through INotifyPropertyChanged and INotifiable it also reports
 * changes to bound views and registered listeners.
 */
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Notification;
using DrameNix.Contracts.Pagination;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace C9CloudHub.Contracts.Services
{
    /// <summary>
    /// Central contract for the USB dial-pad console and its on-screen twin: the shared services,
    /// stores and controllers device code reaches through it, and change notifications to
    /// registered listeners.
    /// </summary>
    public interface ICloudHubService : INotifyPropertyChanged, INotifiable<ICloudhubListener>
    {
        int KeepAliveTimespanInSeconds { get; }
        /// <summary>
        /// KeepAliveRunning and KeepAliveTimedOut have public setters on the contract, so any
        /// holder of the service can change them, not only ToggleKeepAlive and KeepAliveExpired.
        /// Nothing in the contract ties their values together.
        /// </summary>
        bool KeepAliveRunning { get; set; }
        bool KeepAliveTimedOut { get; set; }

        void ToggleKeepAlive(bool enable);
        bool KeepAliveExpired();
        void UpdateEnableRemoteActiveButtonFlashing(bool enableRemoteActiveButtonFlashing);
        string CpuFirmwareFile { get; }
        string CpuBootloaderFile { get; }
        string CpuHexFile { get; }
        string LcdFirmwareFile { get; }
        string LcdBootloaderFile { get; }
        string LcdHexFile { get; }
        string FirmwareVersionFile { get; }
        string RequiredFirmwareVersion { get; set; }
        string CloudHubFirmwareVersion { get; set; }
        string ActiveIoTransportDescription { get; }
        /// <summary>
        /// The nullable type gives a third value besides true and false, so callers must handle
        /// null separately from a false mode.
        /// </summary>
        bool? CurrentCloudHubHighSpeedMode { get; }
        bool SupportsCloudHubHighSpeedMode { get; }
        bool AnyDeviceConnected { get; }
        IApplicationSettingsCacheService ApplicationSettingsCacheService { get; }
        INotificationService NotificationService { get; }
        ICloudHubSettingsService CloudHubSettingsService { get; }
        ICloudHubUpgradeableDeviceController CloudHubDeviceController { get; }
        ICloudHubCacheGenerator CloudHubCacheGenerator { get; }
        ICloudHubStorage Storage { get; }
        ICloudHubQueueService QueueService { get; }
        ICloudHubModeFactory ModeFactory { get; }
        IPaginationService PaginationService { get; }
        ICallHistoryService CallHistoryService { get; }
        ITraderDialPadService TraderDialPadService { get; }
        IMasterVolumeController MasterVolumeController { get; }
        IDispatcherProvider DispatcherProvider { get; }
        IButtonStore ButtonStore { get; }
        IAudioDeviceManager AudioDeviceManager { get; }
        ITaskFactory TaskFactory { get; }
        IFunctionKeyService FunctionKeyService { get; }
        /// <summary>
        /// IsConnected can be set while AnyDeviceConnected is read-only, and the contract itself
        /// does not keep the two in agreement.
        /// </summary>
        bool IsConnected { get; set; }
        bool PossiblyReset { get; set; }
        Task<string> GetRequiredFirmware();
        bool ApplyCloudHubHighSpeedMode(bool enabled);
        void SetMasterVolume(int masterVolume);
        /// <summary>
        /// Default parameter values are compiled into each call site. They come from the member the
        /// call binds to, so a call through this interface uses false here even if an
        /// implementation declares another default. Changing a default therefore means rebuilding
        /// the callers.
        /// </summary>
        void UpdateButton(IDialPadItem dialPadItem, bool isCallWellAffected = false);
        void ResyncCurrentPbxCallwell();
        void TryDisplayCallWellVolumeMode(IDialPadItem item, int volume);
        void TryDisplayPbxCallWellVolumneMode(IConnectionUnderlying connectionUnderlying, int volume);
        void SetCallWell(ICallWellItem callWellItem);
        void UpdateDefaultDevice(CallType callType, AudioDeviceTarget defaultDevice);
        void UpdateShouldRememberDevice(bool shouldRememberDevice);
        void UpdatePages(IPage page1, bool disableModeChange = false);
        void UpdateC2CRegistration(bool isRegistered);
        void UpdateCdtRegistration(bool isRegistered);
        void UpdateC2CType(bool isCisco, bool canTogglePrivacy);
        void SetupButtons(IEnumerable<IDialPadItem> items);
        void ConnectDevice(ICloudHubDeviceController cloudHubDeviceController, CloudHubDeviceConnectMode connectMode);
        void DisconnectDevice(ICloudHubDeviceController cloudHubDeviceController);
        void UpdateActivityItem(IActivityDialPadItem item, bool isAdd);
        bool IsDeviceReady();
        IEnumerable<ICloudHubDeviceController> GetDevices();
        void UpdateDeviceUsability(AudioDeviceTarget audioDeviceTarget, DeviceUsableMode usable);
        /// <summary>
        /// index is unsigned, so a negative int must be cast explicitly, and in unchecked code -1
        /// then arrives as 4294967295.
        /// </summary>
        void PressButton(ICloudHubDeviceController device, ButtonType buttonType, bool pressed, uint index);
        void UpdateCallWell(ICallWellItem callWellItem);
        void RefreshCallDurationCallWell(ICloudHubCallWell callWell);
        void AddButton(IDialPadItem toAdd);
        void RemoveButton(IDialPadItem toRemove);
        void ToggleMic(bool on);
        void ResetInternalAmp();
        /// <summary>
        /// This returns the TaskCompletionSource rather than its Task, so the caller can complete
        /// or fault it as well as await it.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();
        void OnLogOn();
        void PrintLogoScreen(ICloudHubDeviceController device);
        void TryCancelCallWellVolumeMode(ICloudHubCallWell callWell, Guid? cancellationId);
        void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favoritePage);
        void InitiateCallHistoryEntries(IList<ICallHistoryEntry> entries);
        void AddOrUpdateCallHistoryEntry(ICallHistoryEntry toUpdate, bool doRefreshHistory);
        void RemoveCallHistoryEntry(ICallHistoryEntry toRemove, bool doRefreshHistory);
        void ResetUnseenCallHistoryCount();
        void TryCancelAdjustVolumeMode();
        void RefreshDialPadProgressCallWell(AudioDeviceTarget openDialPadDevice, string currentEntry);
        void ClearDialPad(AudioDeviceTarget senderDeviceTarget);
        void DialPadDelete(AudioDeviceTarget device);
        string GetDialPadProgress(AudioDeviceTarget device, string emptyText);
        void ToggleDynamicGroupIntercomCallWell(AudioDeviceTarget audioDeviceTarget);
        void UpdateIsCdtExclusiveHold(bool isCdtExclusiveHold);
        /// <summary>
        /// Walks the page list from currentPageCache to a usable page cache. isRight is passed by
        /// reference because the search can reverse direction and report the side it ended on.
        /// </summary>
        IPageCloudHubCache GetValidPageCache(
            ICloudHubService cloudHubService,
            IPageCloudHubCache currentPageCache,
            bool skipCurrent, bool searchNext,
            ref bool isRight
        );
        void UpdatePreSelectedDevice(AudioDeviceTarget selectedDevice);
        void RegisterGatewayButton(IDialPadItem item, bool isRegister);
        void SetRecordingStatus(bool hasPendingRecordings);
        void SetOffline();
        void UpdateSipDynamicIntercomRegistration(bool registered);
        void UpdateMicInputSetToCloudHub(bool isMicInputSetToCloudHub);
        Task TrySetLogoScreenAsync();
        Task InitAsync();
        /// <summary>
        /// comparePrevious defaults to true only for calls made through this interface, and that
        /// default is fixed at each call site when it is compiled.
        /// </summary>
        void ShowBanner(string message, NotificationLevel notificationLevel, bool comparePrevious = true);
        void ClearCallHistory();
        bool Redial(ICallHistoryEntry entry, InvokeSource invokeSource);
    }
}
