/*
 * Keeps a trader button board in step with the app. The board can be USB hardware or the on-screen
 * board, and the app state it follows covers groups, speed dials, CDT appearances, PBX calls and a
 * set of flags. Most entry points do not act at once: they enqueue a closure on the shared
 * priority queue. Each closure then updates Storage or StateService, remaps through MappingService
 * when the set of items changed, and only while a board is present and no cloud hub holds it, asks
 * Factory.CurrentMode to redraw. The current device context is swapped through ResetContext and
 * CloseContext, driven by USB change events, power suspend and resume, cloud hub changes and
 * log-off, and only the current context stays subscribed to DeviceInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.Services.Usb;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9ButtonBoard.Services;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Events;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using DrameNix.Contracts.Contacts;
using C9StateMachine;
using C9UsbLibrary.Universal;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;

namespace C9ButtonBoard.Wpf.Services
{
    public partial class ButtonBoardService : IButtonBoardService, IButtonPressedService, IDisposable
    {
        /// <summary>
        /// Used only when a live conference label is turned into a key packet in the text overload
        /// of UpdatePbxItem.
        /// </summary>
        private readonly ILogService _logService;
        private readonly IUsbServiceNew _usbServiceNew;
        private readonly IButtonBoardCacheGenerator _buttonBoardCacheGenerator;
        /// <summary>
        /// Only OnUsbDeviceChanged takes this lock. Context changes made from power events, cloud
        /// hub changes or ConnectToDevice do not go through it.
        /// </summary>
        private readonly object _locker;
        /// <summary>
        /// Shared work queue for this service. High priority is passed for context syncs, PBX
        /// refreshes, PBX call updates and replay; every other item is enqueued with the queue's
        /// default priority.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
        /// <summary>
        /// The on-screen board. Its IsOpen is paired with _usbServiceNew.IsConnected in the
        /// board-present check that guards most redraws.
        /// </summary>
        private readonly IVirtualButtonBoardService _virtualButtonBoardService;
        /// <summary>
        /// Used only to resolve ICdtManager the first time a transfer key is handled.
        /// </summary>
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Carries the warnings raised while handling the transfer key.
        /// </summary>
        private readonly INotificationService _notificationService;

        /// <summary>
        /// The board context in use, or null. ResetContext sets it and CloseContext clears it, and
        /// the callers in this class pass _usbServiceNew.
        /// </summary>
        private IButtonBoardContext _currentContext;
        /// <summary>
        /// Created on the first C2C exclusive-mode error that passes the checks in
        /// OnPbxExclusiveModeError, then reused for later ones.
        /// </summary>
        private ButtonBoardTickerService _buttonBoardTickerService;
        /// <summary>
        /// Stays null until HandleCdtTransferKeyPressed first needs it.
        /// </summary>
        private ICdtManager _cdtManager;

        /// <summary>
        /// A null property means the stores are not set up yet; CloudHubConnected and resume check
        /// for that before connecting. Once it is set, several methods read .Value directly, so the
        /// store is built on first use.
        /// </summary>
        public Lazy<IButtonStore> ButtonStore { get; private set; }
        public Lazy<IGroupStore>  GroupStore  { get; private set; }

        /// <summary>
        /// Holds the last mode given to OnDialPadStateChanged; it is written on the queue, not by
        /// the caller.
        /// </summary>
        public DialPadMode DialPadState { get; private set; }

        /// <summary>
        /// Runs at once on the caller's thread rather than through the queue, and the lazy
        /// controller is created on this first call.
        /// </summary>
        public void ToggleGlobalMute()
        {
            _masterVolumeController.Value.MasterVolumeMute();
        }

        /// <summary>
        /// Both the store and the redraw run on the queue. Unlike most handlers, Refresh here is
        /// not gated on a board being present or the cloud hub being off.
        /// </summary>
        public void SetMasterVolume(int volume)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.MasterVolume = volume;
                Factory.CurrentMode?.Refresh(this);
            });
        }

        /// <summary>
        /// The return value is true only when no cloud hub is connected and the context reports
        /// connected after the reconnect attempt. Example: hub off, device closed, ButtonStore set:
        /// ConnectToDevice opens the device at once and queues a full sync, SyncContext(false) then
        /// queues a mode-only sync, and IsConnected is returned without waiting for either.
        /// </summary>
        public bool CloudHubConnected(bool anyDeviceConnection)
        {
            // The flag is set off the queue, so any queued work that runs after this call already
            // sees the new value.
            Storage.IsCloudHubConnected = anyDeviceConnection;

            // While the cloud hub is connected the board stands aside: the local device is closed
            // on the queue and false is returned.
            if (Storage.IsCloudHubConnected)
            {
                // Close runs on the queue so it cannot interleave with a refresh that is already
                // queued.
                if (_currentContext?.IsConnected == true)
                {
                    _concurrentActionPriorityQueue.Enqueue(() => _currentContext?.Close());
                }
                return false;
            }

            // A null ButtonStore means the stores are not set up yet, so no device is opened that
            // early.
            if (_currentContext?.IsConnected != true && ButtonStore != null)
                ConnectToDevice();

            // Mapping is kept as it is; only the mode is reset and redrawn for the device that is
            // now active.
            SyncContext(false);
            return _currentContext?.IsConnected ?? false;
        }

        /// <summary>
        /// The redraw happens only when the stored registration flag actually flips; a repeat of
        /// the same value changes nothing.
        /// </summary>
        public void UpdateCdtRegistration(bool isRegistered)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (Storage.IsCdtRegistered != isRegistered)
                {
                    Storage.IsCdtRegistered = isRegistered;
                    Factory?.CurrentMode.Refresh(this);
                }
            });
        }

        /// <summary>
        /// The flag is stored even when no board is present, so a later full sync draws the
        /// directory key from it.
        /// </summary>
        public void OnIntercomDirectoryOpen(bool intercomDirectoryOpen)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.IsIntercomDirectoryOpen = intercomDirectoryOpen;

                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory?.CurrentMode?.OnIntercomDirectoryButtonChanged(this);
                }
            });
        }

        /// <summary>
        /// Nothing is stored here; the queued closure only asks the mode to redraw the intercom
        /// directory key.
        /// </summary>
        public void OnIntercomCallStatusChanged(string c9RefNum)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory?.CurrentMode?.OnIntercomDirectoryButtonChanged(this);
                }
            });
        }

        /// <summary>
        /// The flag is always stored; the mode is told only while a board is present and no cloud
        /// hub holds it.
        /// </summary>
        public void OnC2CDnDChanged(bool isOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.IsC2CDnD = isOn;

                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory?.CurrentMode?.OnC2CDnDChanged(this);
                }
            });
        }

        /// <summary>
        /// Runs at once on the caller's thread and goes straight to the button store, so it is not
        /// ordered with queued work.
        /// </summary>
        public void ToggleDialPad(ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension)
        {
            ButtonStore.Value.ToggleDialToneDialPad(toggleFrom, device, extension);
        }

        /// <summary>
        /// The toggle is always attributed to the device, with no extension passed.
        /// </summary>
        public void ToggleDynamicGroupIntercomDialPad(AudioDeviceTarget device)
        {
            ButtonStore.Value.ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.C9Device, device, null);
        }

        /// <summary>
        /// The same store-then-notify pattern as the other flag handlers, on the default queue
        /// priority.
        /// </summary>
        public void OnIntercomDnDChanged(bool isDnd)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.IsIntercomDnD = isDnd;
                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory?.CurrentMode?.OnIntercomDndUpdated(this);
                }
            });
        }

        public IDndService DndService { get; }

        /// <summary>
        /// The mode is told about the new dial pad mode with no board-present or cloud hub check.
        /// </summary>
        public void OnDialPadStateChanged(DialPadMode mode)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                DialPadState = mode;
                Factory?.CurrentMode?.OnDialPadStateUpdated(this);
            });
        }

        /// <summary>
        /// Nothing is stored or redrawn when the privacy flag already holds the requested value.
        /// </summary>
        public void OnC2CPrivacyChanged(bool isOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (Storage.IsC2CPrivacyOn != isOn)
                {
                    Storage.IsC2CPrivacyOn = isOn;
                    if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                    {
                        Factory?.CurrentMode?.OnC2CPrivacyUpdated(this);
                    }
                }
            });
        }

        /// <summary>
        /// Queued at high priority so a context sync runs ahead of ordinary state updates already
        /// waiting. The default of true also rebuilds the whole mapping.
        /// </summary>
        public void SyncContext(bool syncMapping = true)
        {
            _concurrentActionPriorityQueue.Enqueue(() => SyncContextAction(syncMapping), QueuePriority.High);
        }

        /// <summary>
        /// Runs on the queue. Mapping is rebuilt first so that Reset and Refresh work from the new
        /// key layout.
        /// </summary>
        private void SyncContextAction(bool syncMapping)
        {
            if (syncMapping)
            {
                // Sync comes before the Map calls because they fill in what Sync has set up.
                MappingService.Sync();
                // Each Map call reads the current stores, so a sync always maps from the latest
                // groups, buttons, PBX items and CDT items.
                MappingService.MapFunctions();
                MappingService.MapGroups(GroupStore.Value.Groups);
                MappingService.MapButtons(ButtonStore.Value.Buttons);
                MappingService.MapPbxItems(Storage.Contacts, Storage.Extensions);
                MappingService.MapCdtItems(Storage.CdtSpeedDials, Storage.CdtExtensions);
            }

            // Reset runs even with no device, so the mode state is fresh when a device appears.
            Factory.Reset(this);

            // Recalculation and drawing happen only when a hardware or on-screen board is present
            // and no cloud hub holds it.
            if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
            {
                // Positions are calculated before the float refresh, because the PBX floats are
                // taken from the calculator's items.
                PbxCalculator.CalculateAll();
                // Only PBX items whose call allows floating are passed on as floats.
                FloatService.RefreshPbxFloats(Storage.CurrentPage,PbxCalculator.GetAllItems().Where(x=>x.CallModel != null && x.CallModel.AllowFloat).ToList());
                // Trader floats come from the mapped caches held by StateService for the current
                // page.
                FloatService.RefreshTraderFloats(Storage.CurrentPage,MappingService.GetAllTraderMappedCaches(StateService));
                // The mode is refreshed last, so the redraw includes the recalculated PBX
                // positions and both float sets.
                Factory.CurrentMode.Refresh(this);
             
            }
        }

        /// <summary>
        /// Not queued: it runs on the thread that reports the error and only reads state.
        /// </summary>
        private void OnPbxExclusiveModeError(string error)
        {
            // The ticker warning applies only to the C2C dial-tone product with a local board
            // showing.
            if (UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall && 
                (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && 
                !Storage.IsCloudHubConnected)
            {
                // The ticker service is created on first use and kept for later errors.
                if (_buttonBoardTickerService == null)
                {
                    _buttonBoardTickerService = new ButtonBoardTickerService(this, TaskFactory);
                }

                // Each qualifying error calls StartTicker again on the same ticker instance with
                // the same fixed message.
                _buttonBoardTickerService.StartTicker("Device U/A for C2C", true, index: 1);
            }
        }

        /// <summary>
        /// Works like the end of SyncContextAction, but it calls OnPbxItemsUpdated instead of a
        /// full mode Refresh. Both callers run it from queued work.
        /// </summary>
        private void RefreshPbx()
        {
            if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
            {
                PbxCalculator.CalculateAll();
                FloatService.RefreshPbxFloats(Storage.CurrentPage,PbxCalculator.GetAllItems().Where(x=>x.CallModel != null && x.CallModel.AllowFloat).ToList());
                Factory.CurrentMode.OnPbxItemsUpdated(this);
            }
        }

        public ITraderProductTypeService ProductTypeService { get; }
        /// <summary>
        /// The device interface is the hardware USB service itself.
        /// </summary>
        public IDevice Device => _usbServiceNew;
        public IButtonBoardMappingService               MappingService          { get; }
        public IButtonStateService                      StateService            { get; }
        public IButtonBoardButtonStorage                Storage                 { get; }
        public IPbxButtonBoardLocationCalculator        PbxCalculator           { get; }
        public IFloatServiceNew                         FloatService            { get; }
        public IButtonBoardModeFactory                  Factory                 { get; }
        public IUserPreferenceCacheService              UserPreferenceCacheService     { get; }
        public IUserInfoCacheService                    UserInfoCacheService { get; }
        public IExtensionInfoCacheService               ExtensionInfoCacheService { get; }
        public IDesktopSettingsService                  DesktopSettingsService  { get; }
        public IAudioDeviceManager                      AudioDeviceManager      { get; }
        public IVirtualButtonBoardService               VirtualButtonBoardService => _virtualButtonBoardService;
        public IButtonBoardSynchronizer                 ButtonBoardSynchronizer { get; }
        public IEventAggregator                         EventAggregator         { get; }
        public IPbxStartManager                         PbxStartManager         { get; }
        public ITaskFactory                             TaskFactory             { get; }
        public IBroadcastService                        BroadcastService        { get; }

        /// <summary>
        /// A null list keeps what is stored; an empty list clears it.
        /// </summary>
        public void RefreshPbx(IList<IContactInfo> contacts, IList<IExtension> extensions)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (contacts != null)
                {
                    Storage.Contacts.Clear();
                    Storage.Contacts.AddRange(contacts);
                }

                if (extensions != null)
                {
                    Storage.Extensions.Clear();
                    Storage.Extensions.AddRange(extensions);
                }

                // Settings listeners run before the remap, so the mapping sees any settings they
                // change.
                RefreshButtonBoardSetting?.Invoke(this, null);
                // Only the PBX part of the mapping is rebuilt; groups, buttons and CDT items keep
                // their current mapping.
                MappingService.MapPbxItems(Storage.Contacts, Storage.Extensions);
                RefreshPbx();
            }, QueuePriority.High);
        }

        /// <summary>
        /// Both flags are stored even when they are unchanged, and the settings event, the remap
        /// and the redraw always follow.
        /// </summary>
        public void RefreshPbx(bool isRegistered, bool isCisco)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.IsPbxRegistered = isRegistered;
                Storage.IsCisco = isCisco;

                RefreshButtonBoardSetting?.Invoke(this, null);
                MappingService.MapPbxItems(Storage.Contacts, Storage.Extensions);
                RefreshPbx();
            }, QueuePriority.High);
        }

        /// <summary>
        /// The CDT items are remapped, but no redraw is asked for here.
        /// </summary>
        public void RefreshCdt()
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                RefreshButtonBoardSetting?.Invoke(this, null);
                MappingService.MapCdtItems(Storage.CdtSpeedDials, Storage.CdtExtensions);
            }, QueuePriority.High);
        }

        /// <summary>
        /// Open runs synchronously through TrySetContext on the caller's thread. The full sync is
        /// then queued whether or not Open succeeded.
        /// </summary>
        public void ConnectToDevice()
        {
            TrySetContext(_usbServiceNew);
            SyncContext();
        }

        /// <summary>
        /// Created only when ToggleGlobalMute first reads Value.
        /// </summary>
        private readonly System.Lazy<IMasterVolumeController> _masterVolumeController;

        /// <summary>
        /// Handles system power events; Dispose unsubscribes it. Power modes other than Resume and
        /// Suspend are ignored.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    // After resume the device may have dropped, so it reconnects first and then
                    // the context is opened again.
                    if (_currentContext?.IsConnected != true && ButtonStore != null) ConnectToDevice();
                    // Open is called even when ConnectToDevice has just run, so a context that was
                    // closed on suspend is opened again.
                    _currentContext?.Open();
                    // Only the mode is redrawn; the mapping has not changed.
                    SyncContext(false);
                    break;
                case PowerModes.Suspend:
                    // On suspend the context is closed but kept, so resume can open it again.
                    _currentContext?.Close();
                    break;
            }
        }

        /// <summary>
        /// Handles USB add and remove events. Reconciling the context and acting on the device
        /// change happen together under _locker.
        /// </summary>
        private void OnUsbDeviceChanged(DeviceInfo deviceInfo)
        {
            // Changes for other USB devices are ignored.
            if (!deviceInfo.Equals(KnownDevices.C9ButtonBoard))
                return;

            // The lock keeps change events from different threads from swapping contexts at the
            // same time.
            lock (_locker)
            {
                ReconcileContext(deviceInfo);

                // Stays false when there is no current context, so no sync is queued in that case.
                var syncContext = false;
                // The context tells us through syncContext whether a full sync is needed
                // afterwards.
                _currentContext?.OnDeviceChanged(deviceInfo, out syncContext);
                if (syncContext)
                    SyncContext();
            }
        }

        /// <summary>
        /// On an add, the hardware context is closed and made current again, but it is not opened
        /// here. On a removal, the hardware context is closed only if it is current.
        /// </summary>
        private void ReconcileContext(DeviceInfo deviceInfo)
        {
            if (deviceInfo.IsAdded)
            {
                if (!deviceInfo.Equals(KnownDevices.C9ButtonBoard))
                    return;

                IButtonBoardContext targetContext = null;
                if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
                    targetContext = _usbServiceNew;

                // ResetContext closes the context before setting it current, so a re-added device
                // starts from a closed context with a single DeviceInitialized subscription.
                ResetContext(targetContext);
            }
            else
            {
                // Removing the device closes the context only if the hardware context is the
                // current one; the on-screen board stays.
                if (deviceInfo.Equals(KnownDevices.C9ButtonBoard) && _currentContext is IUsbServiceNew)
                {
                    CloseContext(_currentContext);
                }
            }
        }

        /// <summary>
        /// Null when no context is set.
        /// </summary>
        public string InitializedDeviceName => _currentContext?.InitializedDeviceName;

        /// <summary>
        /// Raised with the board index, whether the key went down, and whether the key was a float.
        /// </summary>
        public event Action<int, bool, bool> ButtonPressed;
        public event Action<string>          DeviceInitialized;

        /// <summary>
        /// Only the current context is unsubscribed. Any earlier context was already unsubscribed
        /// when CloseContext or ResetContext replaced it.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing stops the handler from keeping this service alive.
            if (_currentContext != null)
                _currentContext.DeviceInitialized -= OnDeviceInitialized;

            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }

        /// <summary>
        /// Closes the device but keeps _currentContext set, unlike CloseContext, so resume or a
        /// later Open can use it again.
        /// </summary>
        public void OnLogOff()
        {
            _currentContext?.Close();
        }

        /// <summary>
        /// Raised with null event arguments, both directly from RefreshSetting and from the queued
        /// PBX and CDT refreshes.
        /// </summary>
        public event EventHandler RefreshButtonBoardSetting;

        /// <summary>
        /// The state cache is always updated on the queue; the redraw is for this one group key
        /// only.
        /// </summary>
        public void UpdateGroup(string groupRef, string groupName, bool ptt)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Drawing happens only when the stored state really changed and the group is
                // mapped to a key.
                if (StateService.UpdateGroupState(groupRef, ptt, groupName))
                {
                    if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected &&
                        MappingService.IsButtonMapped(groupRef))
                    {
                        Factory.CurrentMode.OnGroupItemUpdated(groupRef,this);
                    }
                }
            });
        }

        /// <summary>
        /// Each group is checked on its own, so one group that did not change does not stop the
        /// others from being redrawn.
        /// </summary>
        public void UpdateGroups(ICollection<IGroupDialPadItem> groups)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                foreach (var groupDialPadItem in groups)
                {
                    // The state is keyed by C9RefNum, but the mapped check uses GroupRef.
                    if (StateService.UpdateGroupState(groupDialPadItem.C9RefNum, groupDialPadItem.PushToTalk, groupDialPadItem.ButtonLabel))
                    {
                        if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected &&
                        MappingService.IsButtonMapped(groupDialPadItem.GroupRef))
                        {
                            Factory.CurrentMode.OnGroupItemUpdated(groupDialPadItem.C9RefNum, this);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Both stored CDT lists are replaced as a whole before the remap.
        /// </summary>
        public void InitializeCdt(IList<IDialPadItem> speedDials, IList<IAppearanceExtension<IAppearance>> extensions)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.CdtSpeedDials.Clear();
                Storage.CdtSpeedDials.AddRange(speedDials);
                Storage.CdtExtensions.Clear();
                Storage.CdtExtensions.AddRange(extensions);
                // OfType skips items that are not CdtSpeedDialModel; existing caches are kept, so
                // this can run again without losing state.
                foreach (CdtSpeedDialModel speedDial in speedDials.OfType<CdtSpeedDialModel>())
                {
                    if (!StateService.ButtonStates.ContainsKey(speedDial.C9RefNum))
                    {
                        StateService.ButtonStates[speedDial.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(speedDial);
                    }
                }

                MappingService.MapCdtItems(Storage.CdtSpeedDials, Storage.CdtExtensions);
            });
        }

        /// <summary>
        /// Extensions that are not ICdtExtensionViewModel are ignored entirely. Appearances that
        /// already have a cache keep it, and the refresh runs without a board-present check.
        /// </summary>
        public void CreateCdtButtonCaches(IAppearanceExtension<IAppearance> extension)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (extension is ICdtExtensionViewModel vm)
                {
                    foreach (var appearance in vm.Appearances)
                    {
                        if (!StateService.ButtonStates.ContainsKey(appearance.C9RefNum))
                        {
                            StateService.ButtonStates[appearance.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(appearance);
                        }
                    }

                    Factory.CurrentMode.Refresh(this);
                }
            });
        }

        /// <summary>
        /// The cache of each appearance on the extension is dropped by its ref, then the mode is
        /// refreshed.
        /// </summary>
        public void RemoveCdtButtonCaches(IAppearanceExtension<IAppearance> extension)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (extension is ICdtExtensionViewModel vm)
                {
                    foreach (var appearance in vm.Appearances)
                    {
                        StateService.ButtonStates.Remove(appearance.C9RefNum);
                    }

                    Factory.CurrentMode.Refresh(this);
                }
            });
        }

        public void CreateCdtSpeedDialCaches(IList<IDialPadItem> cdtSpeedDials)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // The items are added without a duplicate check, so a repeated call adds them
                // twice.
                Storage.CdtSpeedDials.AddRange(cdtSpeedDials);
                foreach (CdtSpeedDialModel speedDial in cdtSpeedDials.OfType<CdtSpeedDialModel>())
                {
                    if (!StateService.ButtonStates.ContainsKey(speedDial.C9RefNum))
                    {
                        StateService.ButtonStates[speedDial.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(speedDial);
                    }
                }

                // The mapping is given the full list, including any items that are not
                // CdtSpeedDialModel.
                MappingService.AddCdtSpeedDials(cdtSpeedDials);
                Factory.CurrentMode.Refresh(this);
            });
        }

        /// <summary>
        /// Only CdtSpeedDialModel items are removed from storage and from the state caches. The
        /// refresh then redraws from the mapping as it stands.
        /// </summary>
        public void RemoveCdtSpeedDialCaches(IList<IDialPadItem> cdtSpeedDials)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                foreach (CdtSpeedDialModel speedDial in cdtSpeedDials.OfType<CdtSpeedDialModel>())
                {
                    Storage.CdtSpeedDials.Remove(speedDial);
                    StateService.ButtonStates.Remove(speedDial.C9RefNum);
                }

                Factory.CurrentMode.Refresh(this);
            });
        }

        /// <summary>
        /// Raises the settings event at once on the caller's thread, with no remap or redraw.
        /// </summary>
        public void RefreshSetting()
        {
            RefreshButtonBoardSetting?.Invoke(this, null);
        }

        /// <summary>
        /// Builds or updates the state cache for a new button. Only an ad-hoc intercom changes the
        /// mapping here, and no redraw is asked for.
        /// </summary>
        public void ButtonCreated(IButtonDialPadItem button)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // A known button has its cache updated in place rather than replaced.
                if (StateService.ButtonStates.ContainsKey(button.C9RefNum))
                {
                    StateService.UpdateButtonState(button.C9RefNum, button.GetCurrentState(), button.GetPreviousState(), button.ButtonLabel, button.GetVolume(), button.AudioDeviceType, button.Priority, button.GetPrivacy());
                }
                else
                {
                    StateService.ButtonStates[button.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(button);
                }

                if (button is IIntercomViewModelBase { IntercomType: IntercomType.AdHoc })
                {
                    MappingService.AddAdhocIntercom(button.C9RefNum);
                }
            });
        }

        /// <summary>
        /// For a mapped button that is not an ad-hoc intercom, the full sync is run directly: this
        /// code is already on the queue, and calling SyncContext instead would only queue another
        /// item behind it.
        /// </summary>
        public void ButtonDeleted(IButtonDialPadItem button)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (StateService.ButtonStates.ContainsKey(button.C9RefNum))
                {
                    StateService.ButtonStates.Remove(button.C9RefNum);
                }

                if (button is IIntercomViewModelBase { IntercomType: IntercomType.AdHoc })
                {
                    MappingService.RemoveAdhocIntercom(button.C9RefNum);
                }
                else if (MappingService.IsButtonMapped(button.C9RefNum))
                {
                    SyncContextAction(true);
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread and sends the button's current values through UpdateButton,
        /// which queues the state update.
        /// </summary>
        public void ButtonLabelChanged(IButtonDialPadItem button)
        {
            // The mapped check happens here, before queueing, so unmapped buttons add nothing to
            // the queue.
            if (MappingService.IsButtonMapped(button.C9RefNum))
            {
                UpdateButton(button.C9RefNum, button.GetCurrentState(), button.GetPreviousState(), button.ButtonLabel, button.GetVolume(), button.AudioDeviceType, button.Priority, button.GetPrivacy());
            }
        }

        /// <summary>
        /// Group caches are overwritten every time this runs, while button caches are created only
        /// for refs that have none yet.
        /// </summary>
        public void InitializeButtonAndGroupStates()
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                foreach (var groupDialPadItem in GroupStore.Value.Groups)
                {
                    StateService.GroupStates[groupDialPadItem.C9RefNum] =
                        new GroupButtonStateCache(groupDialPadItem.ButtonLabel, groupDialPadItem.PushToTalk);
                }

                foreach (var speedDial in ButtonStore.Value.Buttons)
                {
                    if (!StateService.ButtonStates.ContainsKey(speedDial.C9RefNum))
                    {
                        StateService.ButtonStates[speedDial.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(speedDial);
                    }
                }
            });
        }

        /// <summary>
        /// Open returns whether the device opened; ResetContext has already set _currentContext.
        /// </summary>
        private bool TrySetContext(IButtonBoardContext context)
        {
            ResetContext(context);
            // Open is called on the context ResetContext has just made current.
            return _currentContext.Open();
        }

        /// <summary>
        /// The context is closed first, so it is never subscribed twice to DeviceInitialized.
        /// </summary>
        private void ResetContext(IButtonBoardContext context)
        {
            CloseContext(context);
            // With a null context nothing is set; because CloseContext(null) only clears a field
            // that is already null, the current context is left as it was.
            if (context == null)
                return;

            _currentContext = context;
            _currentContext.DeviceInitialized += OnDeviceInitialized;
        }

        /// <summary>
        /// Example: closing _usbServiceNew while it is current unsubscribes it, closes it and
        /// clears the field; closing a context that is not current leaves _currentContext alone.
        /// </summary>
        private void CloseContext(IButtonBoardContext context)
        {
            if (context != null)
            {
                context.DeviceInitialized -= OnDeviceInitialized;
                context.Close();
            }

            // The field is cleared only when the context being closed is the current one.
            if (_currentContext == context)
                _currentContext = null;
        }

        /// <summary>
        /// Forwards the context's initialization to this service's own DeviceInitialized
        /// subscribers.
        /// </summary>
        private void OnDeviceInitialized(string name)
        {
            DeviceInitialized?.Invoke(name);
        }

        public void UpdateCdtAppearance(string c9ref, string extensionId, IConnectionState state, IConnectionState previousState, string buttonLabel,
                                        int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool boxedOn, bool joinedUnsupervisedViaOther)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // When val is false nothing further happens: no float update and no redraw.
                bool val = StateService.UpdateCdtAppearance(c9ref, state, previousState, buttonLabel, volume, audioDeviceType, isPriority, isHoldRecall, isPrivate, buttonContentString,
                                                            boxedOn, joinedUnsupervisedViaOther);

                // A CDT appearance counts as mapped if its own ref or its extension's id is
                // mapped.
                if ((MappingService.IsButtonMapped(c9ref) || MappingService.IsButtonMapped(extensionId)) && val)
                {
                    // The float state is updated before drawing so the mode knows if the float
                    // changed.
                    bool floatUpdated = FloatService.UpdateTraderFloatState(c9ref, Storage.CurrentPage, StateService.ButtonStates[c9ref], MappingService.IsOnTheCurrentPage(c9ref, Storage.CurrentPage));
                    if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                    {
                        // floatUpdated tells the mode whether this change also altered the key's
                        // float.
                        Factory.CurrentMode.OnTraderItemUpdated(c9ref, this, floatUpdated);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as UpdateCdtAppearance, except that only the speed dial's own ref is checked
        /// for a mapping.
        /// </summary>
        public void UpdateCdtSpeedDial(string c9RefNum, IConnectionState state, IConnectionState previousState, string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType,
                                       bool isPriority, bool isHoldRecall, bool showPrivacyLock, string buttonContentString, bool isRequesting, bool hasUnderlying, bool alwaysBoxOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var updated = StateService.UpdateCdtSpeedDial(c9RefNum, state, previousState, buttonLabel, getVolume, audioDeviceType, isPriority, isHoldRecall, showPrivacyLock, buttonContentString, isRequesting, hasUnderlying, alwaysBoxOn);
                if (MappingService.IsButtonMapped(c9RefNum) && updated)
                {
                    bool floatUpdated = FloatService.UpdateTraderFloatState(c9RefNum, Storage.CurrentPage, StateService.ButtonStates[c9RefNum], MappingService.IsOnTheCurrentPage(c9RefNum, Storage.CurrentPage));
                    if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                    {
                        Factory.CurrentMode.OnTraderItemUpdated(c9RefNum, this, floatUpdated);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow again for a box-on item, keyed by the ref of the speed dial it occupies.
        /// </summary>
        public void UpdateCdtBoxOn(string c9RefNum, IConnectionState state, IConnectionState previousState, string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType, bool isPriority, bool showPrivacyLock, string buttonContentString)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                bool val = StateService.UpdateCdtBoxOn(c9RefNum, state, previousState, buttonLabel, getVolume, audioDeviceType, isPriority, showPrivacyLock, buttonContentString);

                if (MappingService.IsButtonMapped(c9RefNum) && val)
                {
                    bool floatUpdated = FloatService.UpdateTraderFloatState(c9RefNum, Storage.CurrentPage, StateService.ButtonStates[c9RefNum], MappingService.IsOnTheCurrentPage(c9RefNum, Storage.CurrentPage));
                    if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                    {
                        Factory.CurrentMode.OnTraderItemUpdated(c9RefNum, this, floatUpdated);
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread, not on the queue. The Transfer flag is read at once, and
        /// the leg lookups run as separate tasks through TaskFactory.
        /// </summary>
        public void HandleCdtTransferKeyPressed(IDialPadItem item, bool isKeyDown)
        {
            // Transfer acts on key down only; key up does nothing.
            if (!isKeyDown)
                return;

            // The CDT manager is resolved on first use, not when the service is built.
            if (_cdtManager == null)
                _cdtManager = _containerProvider.Resolve<ICdtManager>();

            // A press with no item toggles transfer. With no legs it arms transfer, with only leg
            // one it warns, and with both it completes.
            if (item == null)
            {
                // Example: transfer not armed and both legs null, so the task sets Transfer to
                // true; a second press while it is armed clears the flag at once.
                if (!AudioDeviceManager.Transfer)
                {
                    TaskFactory.StartNew(async () =>
                    {
                        var (one, two) = await ButtonStore.Value.GetTransferLegOneAndLegTwo();
                        if (one == null && two == null)
                        {
                            AudioDeviceManager.Transfer = true;
                        }
                        else if (two == null)
                        {
                            _notificationService.Publish("Please create transfer call target before completing", NotificationLevel.Warning);
                        }
                        else
                        {
                            // Leg two is cast to a CDT extension appearance before the transfer is
                            // completed.
                            _cdtManager.CompleteTransfer((ICdtExtensionAppearanceModel)two, InvokeSource.Hardware);
                        }
                    });
                }
                else
                {
                    AudioDeviceManager.Transfer = false;
                }
            }
            else
            {
                // A press on an item while transfer is armed holds that call as the transfer
                // target, then disarms transfer.
                if (AudioDeviceManager.Transfer)
                {
                    TaskFactory.StartNew(async () =>
                    {
                        var relevantCalls = await ButtonStore.Value.GetTransferLegOneAndLegTwo();
                        if (relevantCalls.Item1 != null)
                        {
                            _notificationService.Publish("Please create existing transfer call first", NotificationLevel.Warning);
                            return;
                        }

                        // The cast throws if the item is not a CDT extension appearance.
                        ICdtExtensionAppearanceModel target = (ICdtExtensionAppearanceModel)item;
                        if (!target.CanTransferHold)
                        {
                            _notificationService.Publish("The call cannot be transfer held", NotificationLevel.Warning);
                        }
                        else
                        {
                            _cdtManager.TransferHold(target, InvokeSource.Hardware, true);
                        }

                        // Transfer is disarmed after a hold attempt whether it worked or not. An
                        // early return for an existing leg one leaves it armed.
                        AudioDeviceManager.Transfer = false;
                    });
                }
                else
                {
                    // A key press on an item while transfer is not armed is rejected with an
                    // exception on the caller's thread.
                    throw new InvalidOperationException("Should only be invoked when transfer is flagged");
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the speed dial already has a state cache, so a box-on cannot be
        /// added for an unknown speed dial.
        /// </summary>
        public void AddBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
                                                   {
                                                       if (StateService.ButtonStates.ContainsKey(existingSpeedDial.C9RefNum))
                                                       {
                                                           // A box-on takes over the speed dial's key: the
                                                           // cache is rebuilt from the box-on item under the
                                                           // speed dial's ref.
                                                           StateService.ButtonStates[existingSpeedDial.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(boxOnItem);
                                                           MappingService.AddCdtBoxOn(boxOnItem, existingSpeedDial);
                                                           if (MappingService.IsButtonMapped(existingSpeedDial.C9RefNum))
                                                           {
                                                               var floatUpdated = FloatService.UpdateTraderFloatState(existingSpeedDial.C9RefNum, Storage.CurrentPage, StateService.ButtonStates[existingSpeedDial.C9RefNum],
                                                                                                                      MappingService.IsOnTheCurrentPage(existingSpeedDial.C9RefNum, Storage.CurrentPage));
                                                               // Refresh redraws the whole mode rather than one
                                                               // trader item, and it runs without a board-present
                                                               // check.
                                                               Factory.CurrentMode.Refresh(this);
                                                           }
                                                       }
                                                   });
        }

        /// <summary>
        /// When the speed dial has a cache, the mode is refreshed whether or not its key is mapped.
        /// </summary>
        public void RemoveBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDialItem)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
                                                   {
                                                       if (StateService.ButtonStates.ContainsKey(speedDialItem.C9RefNum))
                                                       {
                                                           // The float is updated while the box-on cache is
                                                           // still stored; the true argument marks this as a
                                                           // removal.
                                                           var floatUpdated = FloatService.UpdateTraderFloatState(speedDialItem.C9RefNum, Storage.CurrentPage, StateService.ButtonStates[speedDialItem.C9RefNum],
                                                                                                                  MappingService.IsOnTheCurrentPage(speedDialItem.C9RefNum, Storage.CurrentPage), true);
                                                           // The speed dial's own cache is then restored under
                                                           // its ref.
                                                           StateService.ButtonStates[speedDialItem.C9RefNum] = _buttonBoardCacheGenerator.GenerateStateCache(speedDialItem);
                                                           MappingService.RemoveCdtBoxOn(existingBoxOnItem, speedDialItem);
                                                           Factory.CurrentMode.Refresh(this);
                                                       }
                                                   });
        }

        /// <summary>
        /// Publishes the event at once with an empty string payload; nothing is queued.
        /// </summary>
        public void GlobalRelease()
        {
            EventAggregator.GetEvent<GlobalRelease>().Publish(string.Empty);
        }

        /// <summary>
        /// Publishes the privacy toggle at once with a null payload.
        /// </summary>
        public void C2CPrivacy()
        {
            EventAggregator.GetEvent<ToggleC2CPrivacy>().Publish(null);
        }

        /// <summary>
        /// Queued at default priority, so PBX updates at high priority can run ahead of it.
        /// </summary>
        public void UpdateButton(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false)
        {
            _concurrentActionPriorityQueue.Enqueue(() => UpdateButtonAction(c9ref, currentState, previousState, label, volume, device, isPriority, isPrivate, isIcmMute));
        }

        private void UpdateButtonAction(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false)
        {
            // A false result from the state service ends the update: no float change and no
            // redraw.
            bool val = StateService.UpdateButtonState(c9ref, currentState, previousState, label, volume, device, isPriority, isPrivate, isIcmMute);

            if (MappingService.IsButtonMapped(c9ref) && val)
            {
                // Example: the ref is mapped, the state changed and its float moved, so
                // OnTraderItemUpdated receives floatUpdated as true.
                var floatUpdated = FloatService.UpdateTraderFloatState(c9ref, Storage.CurrentPage, StateService.ButtonStates[c9ref], MappingService.IsOnTheCurrentPage(c9ref, Storage.CurrentPage));
                //Float Update does not need to publish on Cloud Hub
                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory.CurrentMode.OnTraderItemUpdated(c9ref, this, floatUpdated);
                }
            }
        }

        /// <summary>
        /// Always asks the hardware device interface to set the preselection LEDs, whatever board
        /// is open.
        /// </summary>
        public void PreselectionChanged(AudioDeviceTarget deviceTarget)
        {
            _concurrentActionPriorityQueue.Enqueue(() => { Device.SetPreselectionLeds(); });
        }

        /// <summary>
        /// Example: a new connected call is added and delayResetTicker becomes true. A disconnect
        /// for a call that is not stored changes nothing in the list, yet it is still recalculated
        /// and passed to the mode with isDisconnected set.
        /// </summary>
        public void UpdatePbxItem(IPbxCallItem item, bool isDisconnected)
        {
            // High priority puts call changes ahead of ordinary state updates in the queue.
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // A call just added to the active list sets delayResetTicker; a repeat connected
                // update for a known call leaves it false.
                var delayResetTicker = false;
                // The list works as a set: a disconnect removes a known call once, a new connected
                // call is added once, and repeats change nothing.
                if (Storage.ActiveCallModels.Contains(item) && isDisconnected)
                {
                    Storage.ActiveCallModels.Remove(item);
                }
                else if (!Storage.ActiveCallModels.Contains(item) && !isDisconnected)
                {
                    Storage.ActiveCallModels.Add(item);
                    delayResetTicker = true;
                }

                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    // Materialised once, so the float loop and the mode work on the same items.
                    var pbxButtonBoxPrintItems = PbxCalculator.GetItemsByCall(item, delayResetTicker, isDisconnected).ToList();
                    var floatUpdated = false;
                    if (item.AllowFloat)
                    {
                        foreach (var pbxButtonBoxPrintItem in pbxButtonBoxPrintItems)
                        {
                            // The float update runs for every item, and floatUpdated records
                            // whether any of those updates reported a change.
                            floatUpdated = FloatService.UpdatePbxFloatState(Storage.CurrentPage, ButtonBox.InRange(pbxButtonBoxPrintItem.BoardIndex, Storage.CurrentPage), pbxButtonBoxPrintItem) || floatUpdated;
                        }
                    }
                    //Float Update does not need to publish on Cloud Hub
                    Factory.CurrentMode.OnPbxItemUpdated(item, pbxButtonBoxPrintItems, this, isDisconnected, floatUpdated);
                }
            }, QueuePriority.High);
        }

        /// <summary>
        /// Shows live text, such as a conference label, on the hardware keys mapped to a PBX call.
        /// The early checks run on the caller's thread before anything is queued.
        /// </summary>
        public void UpdatePbxItem(IPbxCallItem item, string text)
        {
            // A null or empty text does nothing, so it never blanks a key label.
            if (string.IsNullOrEmpty(text))
                return;

            // Live labels go to the hardware only; when the on-screen board is the context or none
            // is set, nothing is sent.
            if (!(_currentContext is IUsbServiceNew))
                return;

            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var fired = false;
                // Asked with both flags false, so the ticker is not delayed and the call is
                // treated as still connected.
                var items = PbxCalculator.GetItemsByCall(item, false, false);
                foreach (var mappedItem in items)
                {
                    // Only keys on the current page are sent; null entries and keys on other pages
                    // are skipped.
                    if (mappedItem != null && ButtonBox.InRange(mappedItem.BoardIndex, Storage.CurrentPage))
                    {
                        // Only keys labelled "CONF" take the live text; other keys mapped to the
                        // same call keep their label.
                        if (mappedItem.Label.Equals("CONF", StringComparison.CurrentCultureIgnoreCase))
                        {
                            fired = true;

                            // The board index is converted to the button-box index that the packet
                            // builder expects.
                            var traderIndex = TraderButton.ToButtonBoxIndex(mappedItem.BoardIndex);
                            var btn         = ButtonBox.GetButton(text, traderIndex, _logService);
                            // The packet goes to the key's position within its own page, not to
                            // its absolute board index.
                            _usbServiceNew.SendToDevice(ButtonBox.RelativeIndex(ButtonBox.ToPage(mappedItem.BoardIndex), mappedItem.BoardIndex), mappedItem.ToPbxButtonBoxPacket(btn));
                        }
                    }
                }

                if (fired)
                {
                    // The "CONF" label holds for three seconds, then a normal connected update for
                    // the same call redraws the key from current state.
                    TaskFactory.DelayAndContinue(TimeSpan.FromSeconds(3), task => { UpdatePbxItem(item, false); });
                }
            });
        }


        /// <summary>
        /// Raised by InvokePbxButtonPressed with the parameter passed unchanged.
        /// </summary>
        public event Action<PbxButtonPressedParameter> PbxButtonPressed;

        /// <summary>
        /// Raises the event synchronously on the caller's thread; when no one is subscribed it does
        /// nothing.
        /// </summary>
        public void InvokeButtonPressed(int boardIndex, bool isKeyDown, bool isFloat)
        {
            ButtonPressed?.Invoke(boardIndex, isKeyDown, isFloat);
        }


        public void InvokePbxButtonPressed(PbxButtonPressedParameter parameter)
        {
            PbxButtonPressed?.Invoke(parameter);
        }

        /// <summary>
        /// Queued at high priority, and it redraws only the replay part of the mode.
        /// </summary>
        public void UpdateReplay(bool replaying)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.Replaying = replaying;
                if ((_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
                {
                    Factory.CurrentMode.RefreshReplay(this);
                }
            }, QueuePriority.High);
        }

        /// <summary>
        /// Returns null when no group has that ref, and the first match when several do.
        /// </summary>
        public IGroupDialPadItem GetGroupById(string groupRef)
        {
            return GroupStore.Value.Groups.FirstOrDefault(g => g.GroupRef == groupRef);
        }

        /// <summary>
        /// These device overloads draw only on the on-screen board; hardware packets go through
        /// _usbServiceNew.SendToDevice instead.
        /// </summary>
        public void SendToDevice(int onPageIndex, clo_packet_button_box_t btncfg)
        {
            // The on-screen board gets drawing calls only while it is open.
            if (VirtualButtonBoardService.IsOpen)
            {
                VirtualButtonBoardService.RefreshButton(onPageIndex, btncfg);
            }
        }

        public void SendToDevice(clo_packet_leds_t led)
        {
            // LED packets are forwarded without the IsOpen check that the other overloads make.
            VirtualButtonBoardService.RefreshLedLight(led);
        }

        public void SendToDevice(clo_packet_ticker_t ticker)
        {
            if (VirtualButtonBoardService.IsOpen)
            {
                VirtualButtonBoardService.RefreshTicker(ticker);
            }
        }

        /// <summary>
        /// On the on-screen board this becomes a redraw of the given page.
        /// </summary>
        public void SwitchBacklight(bool isEnabled, byte pageIndex)
        {
            if (VirtualButtonBoardService.IsOpen)
            {
                VirtualButtonBoardService.RefreshPage(pageIndex);
            }
        }

        public bool TryFindDevice()
        {
            // Only the on-screen board counts as found here.
            return VirtualButtonBoardService.IsOpen;
        }

        /// <summary>
        /// Closes the device when the Windows session ends, in the same way as a log-off.
        /// </summary>
        void OnSessionEnding(object s, System.Windows.SessionEndingCancelEventArgs e)
        {
            OnLogOff();
        }
    }
}
