/*
 * Declares the central contract for running CloudHub hardware and its on-screen counterpart. It
 * covers keep-alive, firmware file names and versions, device connection, button and page
 * rendering, call wells, call history, dial pad entry and banners. Implementers expose their
 * collaborating services as properties, so callers reach storage, queueing, pagination, audio and
 * function keys through this one object. It raises property changes and notifies ICloudhubListener
 * subscribers. PaginationService, CallHistoryService, TraderDialPadService and AudioDeviceManager
 * each have a matching Register method, so they can be supplied after the object exists.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using MineTra.Contracts;
    using DrariRia.Dto;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.CallHistory;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Contracts.Pagination;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.FunctionKeys;
    using DrameNix.Common.Notification;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;

    public interface ICloudHubService : INotifyPropertyChanged, INotifiable<ICloudhubListener> {
        /// <summary>
        /// KeepAliveTimespanInSeconds is read-only, while the running and timed-out flags can be
        /// set, so outside code can both read and reset keep-alive state. ToggleKeepAlive and
        /// KeepAliveExpired are the methods that act on it.
        /// </summary>
        int KeepAliveTimespanInSeconds { get; }
        bool KeepAliveRunning { get; set; }
        bool KeepAliveTimedOut { get; set; }

        void ToggleKeepAlive(bool enable);
        bool KeepAliveExpired();
        void UpdateEnableRemoteActiveButtonFlashing(bool enableRemoteActiveButtonFlashing);
        /// <summary>
        /// CPU and LCD images are each split into firmware, bootloader and hex file names, with one
        /// separate version file. Of the version strings, only the required and the reported
        /// CloudHub versions are settable.
        /// </summary>
        string CpuFirmwareFile { get; }
        string CpuBootloaderFile { get; }
        string CpuHexFile { get; }
        string LcdFirmwareFile { get; }
        string LcdBootloaderFile { get; }
        string LcdHexFile { get; }
        string FirmwareVersionFile { get; }
        string RequiredFirmwareVersion { get; set; }
        string CloudHubFirmwareVersion { get; set; }
        bool AnyDeviceConnected { get; }
        IApplicationSettingsCacheService ApplicationSettingsCacheService { get; }
        INotificationService NotificationService { get; }
        ICloudHubSettingsService CloudHubSettingsService { get; }
        ICloudHubUpgradeableDeviceController CloudHubDeviceController { get; }
        ICloudHubStorage Storage { get; }
        ICloudHubQueueService QueueService { get; }
        ICloudHubModeFactory ModeFactory { get; }
        IPaginationService PaginationService { get; }
        ICallHistoryService CallHistoryService { get; }
        ITraderDialPadService TraderDialPadService { get; }
        /// <summary>
        /// Unlike the other collaborator properties, MasterVolumeController has a setter, so it can
        /// be replaced after construction.
        /// </summary>
        IMasterVolumeController MasterVolumeController { get; set; }
        IDispatcherProvider DispatcherProvider { get; }
        IButtonStore ButtonStore { get; }
        IAudioDeviceManager AudioDeviceManager { get; }
        ITaskFactory TaskFactory { get; }
        IFunctionKeyService FunctionKeyService { get; }
        bool IsConnected { get; set; }
        bool PossiblyReset { get; set; }
        /// <summary>
        /// Yields the required firmware string asynchronously, so callers must await it before
        /// comparing versions.
        /// </summary>
        Task<string> GetRequiredFirmware();
        void SetMasterVolume(int masterVolume);
        /// <summary>
        /// When isCallWellAffected is omitted it is false.
        /// </summary>
        void UpdateButton(IDialPadItem dialPadItem, bool isCallWellAffected = false);
        void ResyncCurrentPbxCallwell();
        void TryDisplayCallWellVolumeMode(IDialPadItem item, int volume);
        void TryDisplayPbxCallWellVolumneMode(IConnectionUnderlying connectionUnderlying, int volume);
        void SetCallWell(ICallWellItem callWellItem);
        void UpdateDefaultDevice(CallType callType, AudioDeviceTarget defaultDevice);
        void UpdateShouldRememberDevice(bool shouldRememberDevice);
        /// <summary>
        /// This overload takes a single page and lets disableModeChange default to false. The
        /// overload further down takes the full page list together with page one and the favorite
        /// page.
        /// </summary>
        void UpdatePages(IPage page1, bool disableModeChange = false);
        void UpdateC2CRegistration(bool isRegistered);
        void UpdateCdtRegistration(bool isRegistered);
        void UpdateC2CType(bool isCisco, bool canTogglePrivacy);
        void SetupButtons(IEnumerable<IDialPadItem> items);
        /// <summary>
        /// Connecting and disconnecting take the base device controller type, so an
        /// IVirtualCloudHubService, which is one, can pass through the same calls as a physical
        /// controller.
        /// </summary>
        void ConnectDevice(ICloudHubDeviceController cloudHubDeviceController, CloudHubDeviceConnectMode connectMode);
        void DisconnectDevice(ICloudHubDeviceController cloudHubDeviceController);
        void UpdateActivityItem(IActivityDialPadItem item, bool isAdd);
        bool IsDeviceReady();
        IEnumerable<ICloudHubDeviceController> GetDevices();
        void UpdateDeviceUsability(AudioDeviceTarget audioDeviceTarget, DeviceUsableMode usable);
        /// <summary>
        /// The index is a uint, so it cannot be negative.
        /// </summary>
        void PressButton(ICloudHubDeviceController device, ButtonType buttonType, bool pressed, uint index);
        void RegisterPaginationService(IPaginationService paginationService);
        void RegisterCallHistoryService(ICallHistoryService callHistoryService);
        void RegisterTraderDialPadService(ITraderDialPadService traderDialPadService);
        void UpdateCallWell(ICallWellItem callWellItem);
        void RefreshCallDurationCallWell(ICloudHubCallWell callWell);
        void AddButton(IDialPadItem toAdd);
        void RemoveButton(IDialPadItem toRemove);
        void ToggleMic(bool on);
        void ResetInternalAmp();
        /// <summary>
        /// Returns a TaskCompletionSource rather than a Task. A caller can await its Task, but
        /// whoever holds the source decides when it completes.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();
        void OnLogOn();
        void PrintLogoScreen(ICloudHubDeviceController device);
        /// <summary>
        /// cancellationId is a nullable Guid, so callers may pass null.
        /// </summary>
        void TryCancelCallWellVolumeMode(ICloudHubCallWell callWell, System.Guid? cancellationId);
        void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favoritePage);
        void UpdateCallHistoryEntry(ICallHistoryEntry entry);
        void InitiateCallHistoryEntries(IList<ICallHistoryEntry> entries);
        /// <summary>
        /// For both add and remove, doRefreshHistory defaults to false when omitted.
        /// </summary>
        void AddCallHistoryEntry(ICallHistoryEntry toAdd, bool doRefreshHistory = false);
        void RemoveCallHistoryEntry(ICallHistoryEntry toRemove, bool doRefreshHistory = false);
        void ResetUnseenCallHistoryCount();
        void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
        void TryCancelAdjustVolumeMode();
        void RefreshDialPadProgressCallWell(AudioDeviceTarget openDialPadDevice, string currentEntry);
        void ClearDialPad(AudioDeviceTarget senderDeviceTarget);
        void DialPadDelete(AudioDeviceTarget device);
        string GetDialPadProgress(AudioDeviceTarget device, string emptyText);
        void ToggleDynamicGroupIntercomCallWell(AudioDeviceTarget audioDeviceTarget);
        void UpdateIsCdtExclusiveHold(bool isCdtExclusiveHold);
        /// <summary>
        /// The service passes itself in as a parameter. isRight is a ref, so the caller must pass a
        /// variable, not a literal, and should read it again after the call because the method may
        /// write it.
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
        bool IsVirtualOnlyConnected();
        Task TrySetLogoScreenAsync();
        Task InitAsync();
        /// <summary>
        /// comparePrevious defaults to true when omitted.
        /// </summary>
        void ShowBanner(string message, NotificationLevel notificationLevel, bool comparePrevious = true);
        void ClearCallHistory();
    }
}
