/*
 * Drives a physical USB button board, or its virtual counterpart, from call, intercom, group, PBX
 * and CDT state changes raised elsewhere in the application. Most state-change methods do not
 * touch the board directly: they enqueue an action on the concurrent priority queue, and that
 * action updates the shared Storage and StateService caches, adjusts MappingService and
 * FloatService, and then asks Factory.CurrentMode to redraw. Redraws are sent only while the USB
 * board is connected or the virtual board is open, and no cloud hub has taken over the board. The
 * active device link lives in _currentContext and is installed, opened and closed by the connect,
 * power, USB hot-plug, cloud hub and log-off paths, which queue a SyncContext so the board is
 * redrawn from current state. Key presses flow the other way, out through the ButtonPressed and
 * PbxButtonPressed events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Extensions;
using DalbeDex.Common.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using C9CallTypes.Intercom.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Extensions;
using DrameNix.Common.Pbx;
using DrameNix.Common.Services;
using C9StateMachine;
using C9StateMachine.Extensions;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ButtonBoard.UsbNew;
using C9UsbLibrary.Universal;
using Microsoft.Win32;
using DrameNix.Contracts;
using Prism.Events;
using Prism.Ioc;
using NuGet;
using QuabeVia.Components.ButtonBoard.Usb;
using C9Logging.Contracts;
using C9CallTypes.Group.Contracts;

namespace QuabeVia.Components.ButtonBoard
{
    public class ButtonBoardService : IButtonBoardService, IButtonPressedService, IDisposable
    {
        #region Fields

        private readonly ILogService _logService;
        private readonly IUsbServiceNew _usbServiceNew;
        /// <summary>
        /// Held while a USB device change is reconciled, so two hot-plug notifications cannot swap
        /// or close _currentContext at the same time.
        /// </summary>
        private readonly object _locker;
        /// <summary>
        /// Most board work is deferred to this queue rather than run on the caller's thread;
        /// mapping and PBX refreshes are queued with QueuePriority.High, the rest with the default
        /// priority.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
        /// <summary>
        /// The device link that currently receives output; null after CloseContext clears it, which
        /// is why most uses go through the null-conditional operator.
        /// </summary>
        private IButtonBoardContext _currentContext;
        /// <summary>
        /// Created on the first PBX exclusive-mode error and reused for later tickers.
        /// </summary>
        private ButtonBoardTickerService _buttonBoardTickerService;
        private readonly IVirtualButtonBoardService _virtualButtonBoardService;
        private readonly IContainerProvider _containerProvider;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Resolved from the container on the first transfer key press and cached for later
        /// presses.
        /// </summary>
        private ICdtManager _cdtManager;
        /// <summary>
        /// Lazy, so the master volume controller is only created the first time global mute is
        /// toggled.
        /// </summary>
        private Lazy<IMasterVolumeController> _masterVolumeController;

        #endregion
        #region Public Properties

        #endregion
        #region Interface property

        public IButtonStore ButtonStore { get; private set; }
        /// <summary>
        /// Written only by OnDialPadStateChanged, inside a queued action, before the current mode
        /// is told to redraw the dial pad.
        /// </summary>
        public DialPadMode DialPadState { get; private set; }

        public void ToggleGlobalMute()
        {
            // Runs on the caller's thread; unlike SetMasterVolume it does not go through the queue
            // or trigger a board refresh.
            _masterVolumeController.Value.MasterVolumeMute();
        }

        public void SetMasterVolume(int volume)
        {
            // The volume is stored first so that the Refresh call that follows reads the new value
            // when it redraws.
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.MasterVolume = volume;
                Factory.CurrentMode?.Refresh(this);
            });
        }

        /// <summary>
        /// Returns true only when the local board link is connected and the cloud hub is not; for
        /// example anyDeviceConnection true gives false, while false reconnects the local board if
        /// needed and returns its connection state.
        /// </summary>
        public bool CloudHubConnected(bool anyDeviceConnection)
        {
            Storage.IsCloudHubConnected = anyDeviceConnection;
            // A cloud hub takes over the board, so an open local link is closed on the queue and
            // the method reports that the local board is not in use.
            if (Storage.IsCloudHubConnected)
            {
                if (_currentContext?.IsConnected == true)
                {
                    _concurrentActionPriorityQueue.Enqueue(() => { _currentContext?.Close(); });
                }

                return false;
            }

            // With the hub gone, the local board is reconnected only if a button store was ever
            // supplied, since ConnectToDevice needs one to map buttons.
            if (_currentContext?.IsConnected != true)
            {
                if (ButtonStore != null)
                {
                    ConnectToDevice(ButtonStore);
                }
            }

            // Resyncs without remapping: the mapping is unchanged, only the board output has to be
            // redrawn after the hub releases it.
            SyncContext(ButtonStore, false);
            // Read right after ConnectToDevice, which opens the context synchronously, while the
            // resync itself is still waiting in the queue.
            return _currentContext?.IsConnected ?? false;
        }

        public void UpdateCdtRegistration(bool isRegistered)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Only a real change in registration triggers a redraw, so repeated notifications
                // with the same value cost nothing.
                if (Storage.IsCdtRegistered != isRegistered)
                {
                    Storage.IsCdtRegistered = isRegistered;
                    Factory?.CurrentMode.Refresh(this);
                }
            });
        }

        public void OnIntercomDirectoryOpen(bool intercomDirectoryOpen)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.IsIntercomDirectoryOpen = intercomDirectoryOpen;

                // Both the directory flag and the redraw are skipped-safe: the flag is always
                // stored, but the button is only redrawn when a board is present and no cloud hub
                // owns it.
                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory?.CurrentMode?.OnIntercomDirectoryButtonChanged(this);
                    }
                }
            });
        }

        /// <summary>
        /// The reference number is not used here; any intercom call status change simply redraws
        /// the intercom directory button.
        /// </summary>
        public void OnIntercomCallStatusChanged(string c9RefNum)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory?.CurrentMode?.OnIntercomDirectoryButtonChanged(this);
                    }
                }
            });
        }

        public void OnC2CDnDChanged(bool isOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // The flag is stored even while no board is present, so a later full refresh can
                // pick it up.
                Storage.IsC2CDnD = isOn;

                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory?.CurrentMode?.OnC2CDnDChanged(this);
                    }
                }
            });
        }

        /// <summary>
        /// Both dial pad toggles call straight into the button store on the caller's thread without
        /// going through the queue; they require ButtonStore to have been set by ConnectToDevice.
        /// </summary>
        public void ToggleDialPad(ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension)
        {
            ButtonStore.ToggleDialToneDialPad(toggleFrom, device, extension);
        }

        public void ToggleDynamicGroupIntercomDialPad(AudioDeviceTarget device)
        {
            ButtonStore.ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.DynamicIntercomMenu, device);
        }

        public void OnIntercomDnDChanged(bool isDnd)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Stored unconditionally; the board only hears about it while a board is present
                // and no cloud hub is connected.
                Storage.IsIntercomDnD = isDnd;

                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory?.CurrentMode?.OnIntercomDndUpdated(this);
                    }
                }
            });
        }

        public IDndService DndService { get; }

        public void OnDialPadStateChanged(DialPadMode mode)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Unlike the other handlers this one has no board or cloud hub guard; the current
                // mode is notified whenever the factory has one.
                DialPadState = mode;
                Factory?.CurrentMode?.OnDialPadStateUpdated(this);
            });
        }

        public void OnC2CPrivacyChanged(bool isOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Comparing first avoids redrawing privacy indicators when the value has not
                // changed.
                if (Storage.IsC2CPrivacyOn != isOn)
                {
                    Storage.IsC2CPrivacyOn = isOn;

                    if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                    {
                        if (!Storage.IsCloudHubConnected)
                        {
                            Factory?.CurrentMode?.OnC2CPrivacyUpdated(this);
                        }
                    }
                }
            });
        }

        public void SyncContext(IButtonStore buttonStore, bool syncMapping = true)
        {
            // Queued with high priority so a resync runs ahead of ordinary state updates waiting
            // in the queue.
            _concurrentActionPriorityQueue.Enqueue(() => { SyncContextAction(buttonStore, syncMapping); }, QueuePriority.High);
        }

        /// <summary>
        /// Must run on the queue: SyncContext queues it, and ButtonDeleted calls it directly from
        /// inside an already queued action to avoid queueing a second resync.
        /// </summary>
        private void SyncContextAction(IButtonStore buttonStore, bool syncMapping)
        {
            // A full remap rebuilds function, group, button, PBX and CDT mappings in this order
            // from the button store and stored lists; callers pass false when only the output
            // needs redrawing.
            if (syncMapping)
            {
                MappingService.Sync();
                MappingService.MapFunctions();
                MappingService.MapGroups(buttonStore.Groups);
                MappingService.MapButtons(buttonStore.Buttons);
                MappingService.MapPbxItems(Storage.Contacts, Storage.Extensions);
                MappingService.MapCdtItems(Storage.CdtSpeedDials, Storage.CdtExtensions);
            }

            // The mode factory is reset even when no board is present, so the mode state starts
            // fresh before any redraw.
            Factory.Reset(this);
            if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
            {
                if (!Storage.IsCloudHubConnected)
                {
                    // PBX positions are recalculated before the floats are refreshed, since the
                    // float list is taken from the calculator's freshly computed items; only items
                    // whose call model allows floating are passed.
                    PbxCalculator.CalculateAll();
                    FloatService.RefreshPbxFloats(Storage.CurrentPage, PbxCalculator.GetAllItems()
                        .Where(x => x.CallModel != null && x.CallModel.AllowFloat).ToList()); 
                    FloatService.RefreshTraderFloats(Storage.CurrentPage, MappingService.GetAllTraderMappedCaches(StateService));
                    // The full mode refresh comes last so it draws the recalculated PBX items and
                    // refreshed floats.
                    Factory.CurrentMode.Refresh(this);
                }
            }
        }

        private void OnPbxExclusiveModeError(string message)
        {
            // Only shown for the NetworkC2CDial dial tone product and only while a board is
            // present and not taken over by a cloud hub; otherwise the error is ignored.
            if (UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.NetworkC2CDial &&
                (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen) && !Storage.IsCloudHubConnected)
            {
                if (_buttonBoardTickerService == null)
                {
                    _buttonBoardTickerService = new ButtonBoardTickerService(this, TaskFactory);
                }

                // Shows the message on the board's ticker through ButtonBoardTickerService.
                _buttonBoardTickerService.StartTicker("Device U/A for C2C", true, 1);
            }
        }

        /// <summary>
        /// Shared by both public RefreshPbx overloads and always called from inside their queued
        /// actions; it notifies OnPbxItemsUpdated rather than doing a full mode refresh.
        /// </summary>
        private void RefreshPbx()
        {
            if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
            {
                if (!Storage.IsCloudHubConnected)
                {
                    PbxCalculator.CalculateAll();
                    FloatService.RefreshPbxFloats(Storage.CurrentPage, PbxCalculator.GetAllItems()
                        .Where(x => x.CallModel != null && x.CallModel.AllowFloat).ToList());
                    Factory.CurrentMode.OnPbxItemsUpdated(this);
                }
            }
        }

        #endregion
        #region Interface Properties
        /// <summary>
        /// Always the USB service, even when output is going to the virtual board.
        /// </summary>
        public IDevice Device => _usbServiceNew;
        public IButtonBoardMappingService MappingService { get; }
        public IButtonStateService StateService { get; }
        public IButtonBoardButtonStorage Storage { get; }
        public IPbxButtonBoardLocationCalculator PbxCalculator { get; }
        public IFloatServiceNew FloatService { get; }
        public IButtonBoardModeFactory Factory { get; }
        public IUserPreferenceCacheService UserPreferenceCacheService { get; }
        public IUserInfoCacheService UserInfoCacheService { get; }
        public IExtensionInfoCacheService ExtensionInfoCacheService { get; }
        public IDesktopSettingsService DesktopSettingsService { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }
        public IVirtualButtonBoardService VirtualButtonBoardService => _virtualButtonBoardService;
        public IButtonBoardSynchronizer ButtonBoardSynchronizer { get; }
        public IEventAggregator EventAggregator { get; }
        public IPbxStartManager PbxStartManager { get; }
        public ITaskFactory TaskFactory { get; }
        public IBroadcastService BroadcastService { get; }

        #endregion
        #region Interface Methods

        /// <summary>
        /// A null list leaves that stored list untouched, while an empty list clears it; for
        /// example passing contacts and null extensions replaces only the contacts.
        /// </summary>
        public void RefreshPbx(IList<IPbxButtonBoardItem> contacts, IList<IPbxButtonBoardItem> extensions)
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

                // The settings event is raised from inside the queued action before the PBX items
                // are remapped and redrawn.
                RefreshButtonBoardSetting?.Invoke(this, null);
                MappingService.MapPbxItems(Storage.Contacts, Storage.Extensions);
                RefreshPbx();
            }, QueuePriority.High);
        }

        /// <summary>
        /// Stores the registration and Cisco flags, then remaps the PBX items already in storage
        /// before redrawing them.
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
        /// Remaps the CDT items only; unlike the PBX refreshes it does not trigger a redraw of the
        /// board.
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
        /// Makes the USB service the current context and opens it synchronously, then queues a full
        /// resync with remapping; the result of opening is not checked here.
        /// </summary>
        public void ConnectToDevice(IButtonStore buttonStore)
        {
            ButtonStore = buttonStore;
            TrySetContext(_usbServiceNew);
            SyncContext(buttonStore);
        }

        #endregion
        #region EventHandlers

        /// <summary>
        /// Power events close the board link on suspend and reopen and redraw it on resume.
        /// </summary>
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    // On resume the link is rebuilt through ConnectToDevice only when it is not
                    // connected and a button store is known; Open and a resync without remapping
                    // follow in either case.
                    if (_currentContext?.IsConnected != true)
                    {
                        if (ButtonStore != null)
                        {
                            ConnectToDevice(ButtonStore);
                        }
                    }

                    _currentContext?.Open();
                    SyncContext(ButtonStore, false);
                    break;
                case PowerModes.Suspend:
                    _currentContext?.Close();
                    break;
            }
        }

        private void OnUsbDeviceChanged(DeviceInfo deviceInfo)
        {
            // Events for any other USB device are ignored.
            if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
            {
                lock (_locker)
                {
                    // The context is reconciled before it is told about the change, so a removal
                    // closes and clears it and no change is then reported.
                    ReconcileContext(deviceInfo);
                    var deviceChanged = false;
                    // The context reports through deviceChanged whether the change affects it; it
                    // stays false when no context is set.
                    _currentContext?.OnDeviceChanged(deviceInfo, out deviceChanged);

                    //To Update Extension LED
                    if (deviceChanged)
                    {
                        // A resync without remapping redraws the board, which brings the extension
                        // LEDs up to date.
                        SyncContext(ButtonStore, false);
                    }
                }
            }
        }

        /// <summary>
        /// On removal the current context is closed only if it is the USB service; on arrival the
        /// USB service is installed as the current context but not opened here.
        /// </summary>
        private void ReconcileContext(DeviceInfo deviceInfo)
        {
            if (!deviceInfo.IsAdded)
            {
                if (deviceInfo.Equals(KnownDevices.C9ButtonBoard) && _currentContext is IUsbServiceNew)
                {
                    CloseContext(_currentContext);
                }

                return;
            }

            if (!deviceInfo.Equals(KnownDevices.C9ButtonBoard))
            {
                return;
            }
            IButtonBoardContext context = null;
            if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
            {
                context = _usbServiceNew;
            }

            // ResetContext closes this context before installing it, so the DeviceInitialized
            // handler is never attached twice.
            ResetContext(context);
        }

        #endregion

        public event Action<int, bool, bool> ButtonPressed;
        public event Action<string> DeviceInitialized;

        /// <summary>
        /// Null while no device context is set.
        /// </summary>
        public string InitializedDeviceName => _currentContext?.InitializedDeviceName;

        /// <summary>
        /// Detaches this service's handlers from the current context and from system power events;
        /// the context itself is not closed here.
        /// </summary>
        public void Dispose()
        {
            if (_currentContext != null)
            {
                _currentContext.DeviceInitialized -= OnDeviceInitialized;
            }

            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }

        /// <summary>
        /// Closes the board link but keeps the context installed, so a later Open can reuse it.
        /// </summary>
        public void OnLogOff()
        {
            _currentContext?.Close();
        }

        /// <summary>
        /// Raised on the queue by the PBX and CDT refreshes, and on the caller's thread by
        /// RefreshSetting.
        /// </summary>
        public event EventHandler RefreshButtonBoardSetting;

        public void UpdateGroup(string groupRef, string groupName, bool ptt)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // The state service reports whether anything changed; only a change in a group
                // that is mapped to a button causes a redraw of that one group item.
                if (StateService.UpdateGroupState(groupRef, ptt, groupName))
                {
                    if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                    {
                        if (!Storage.IsCloudHubConnected && MappingService.IsButtonMapped(groupRef))
                        {
                            Factory.CurrentMode.OnGroupItemUpdated(groupRef, this);
                        }
                    }
                }
            });
        }

        public void UpdateGroups(ICollection<IGroupDialPadItem> groups)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Each group is handled like a single UpdateGroup call; the mapping check uses the
                // group reference while the state and redraw use the group's reference number.
                foreach (var group in groups)
                {
                    if (StateService.UpdateGroupState(group.C9RefNum, group.PushToTalk, group.ButtonLabel))
                    {
                        if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                        {
                            if (!Storage.IsCloudHubConnected && MappingService.IsButtonMapped(group.GroupRef))
                            {
                                Factory.CurrentMode.OnGroupItemUpdated(group.C9RefNum, this);
                            }
                        }
                    }
                }
            });
        }

        public void InitializeCdt(IList<IDialPadItem> speedDials, IList<IAppearanceExtension<IAppearance>> extensions)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Both CDT lists are replaced, not merged, before the mapping is rebuilt from
                // them.
                Storage.CdtSpeedDials.Clear();
                Storage.CdtSpeedDials.AddRange(speedDials);
                Storage.CdtExtensions.Clear();
                Storage.CdtExtensions.AddRange(extensions);

                // Only CdtSpeedDialModel items get state caches, and an existing cache is kept so
                // any live state it holds is not overwritten.
                foreach (var item in speedDials.OfType<CdtSpeedDialModel>())
                {
                    if (!StateService.ButtonStates.ContainsKey(item.C9RefNum))
                    {
                        StateService.ButtonStates[item.C9RefNum] = item.GenerateStateCache();
                    }
                }

                MappingService.MapCdtItems(Storage.CdtSpeedDials, Storage.CdtExtensions);
            });
        }

        public void CreateCdtButtonCaches(IAppearanceExtension<IAppearance> extension)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Extensions that are not CDT extension view models are ignored completely,
                // including the refresh.
                if (extension is ICdtExtensionViewModel cdtExtension)
                {
                    foreach (var appearance in cdtExtension.Appearances)
                    {
                        if (!StateService.ButtonStates.ContainsKey(appearance.C9RefNum))
                        {
                            StateService.ButtonStates[appearance.C9RefNum] = appearance.GenerateStateCache();
                        }
                    }

                    Factory.CurrentMode.Refresh(this);
                }
            });
        }

        public void RemoveCdtButtonCaches(IAppearanceExtension<IAppearance> extension)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (extension is ICdtExtensionViewModel cdtExtension)
                {
                    foreach (var appearance in cdtExtension.Appearances)
                    {
                        // Removes the cache for each appearance of the extension, then redraws the
                        // board without it.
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
                // Appends to the stored speed dials rather than replacing them, then creates
                // caches only for speed dials that have none.
                Storage.CdtSpeedDials.AddRange(cdtSpeedDials);

                foreach (var item in cdtSpeedDials.OfType<CdtSpeedDialModel>())
                {
                    if (!StateService.ButtonStates.ContainsKey(item.C9RefNum))
                    {
                        StateService.ButtonStates[item.C9RefNum] = item.GenerateStateCache();
                    }
                }

                MappingService.AddCdtSpeedDials(cdtSpeedDials);

                Factory.CurrentMode.Refresh(this);
            });
        }

        public void RemoveCdtSpeedDialCaches(IList<IDialPadItem> cdtSpeedDials)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Only CdtSpeedDialModel items are removed from storage and state; the board is
                // redrawn afterwards in any case.
                foreach (var item in cdtSpeedDials.OfType<CdtSpeedDialModel>())
                {
                    Storage.CdtSpeedDials.Remove(item);
                    StateService.ButtonStates.Remove(item.C9RefNum);
                }

                Factory.CurrentMode.Refresh(this);
            });
        }

        public void RefreshSetting()
        {
            // Raised directly on the caller's thread, not through the queue.
            RefreshButtonBoardSetting?.Invoke(this, null);
        }

        public void ButtonCreated(IButtonDialPadItem button)
        {
            // Buttons that are not view models get no state cache and are not queued at all.
            if (button is IButtonViewModel buttonViewModel)
            {
                _concurrentActionPriorityQueue.Enqueue(() =>
                {
                    // An existing cache is updated in place from the view model's current values,
                    // while a new button gets a freshly generated cache.
                    if (StateService.ButtonStates.ContainsKey(button.C9RefNum))
                    {
                        StateService.UpdateButtonState(button.C9RefNum, buttonViewModel.GetCurrentState(),
                            buttonViewModel.GetPreviousState(), buttonViewModel.ButtonLabel,
                            buttonViewModel.GetVolume(), buttonViewModel.AudioDeviceType, buttonViewModel.Priority,
                            buttonViewModel.GetPrivacy());
                    }
                    else
                    {
                        StateService.ButtonStates[buttonViewModel.C9RefNum] = buttonViewModel.GenerateStateCache();
                    }

                    // Ad hoc intercoms are registered with the mapping service so they can be
                    // given a board position.
                    if (button is IIntercomViewModelBase intercomViewModelBase && intercomViewModelBase.IntercomType == IntercomType.AdhocIntercom)
                    {
                        MappingService.AddAdhocIntercom(button.C9RefNum);
                    }

                });
            }
        }

        /// <summary>
        /// Removes the button's state cache; ad hoc intercoms are dropped from the mapping
        /// directly, while any other mapped button forces a full remap and redraw so the board no
        /// longer shows it.
        /// </summary>
        public void ButtonDeleted(IButtonDialPadItem button, IButtonStore buttonStore)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (StateService.ButtonStates.ContainsKey(button.C9RefNum))
                {
                    StateService.ButtonStates.Remove(button.C9RefNum);
                }

                if (button is IIntercomViewModelBase intercomViewModelBase && intercomViewModelBase.IntercomType == IntercomType.AdhocIntercom)
                {
                    MappingService.RemoveAdhocIntercom(button.C9RefNum);
                }
                else
                {
                    if (MappingService.IsButtonMapped(button.C9RefNum))
                    {
                        SyncContextAction(buttonStore, true);
                    }
                }
            });
        }

        public void ButtonLabelChanged(IButtonDialPadItem button)
        {
            // Unmapped buttons are skipped before any work is queued, since their labels never
            // appear on the board.
            if (MappingService.IsButtonMapped(button.C9RefNum))
            {
                if (button is IButtonViewModel buttonViewModel)
                {
                    UpdateButton(buttonViewModel.C9RefNum, buttonViewModel.GetCurrentState(),
                    buttonViewModel.GetPreviousState(), buttonViewModel.ButtonLabel, buttonViewModel.GetVolume(),
                    buttonViewModel.AudioDeviceType, buttonViewModel.Priority, buttonViewModel.GetPrivacy());
                }
            }
        }

        /// <summary>
        /// Group states are always overwritten from the store, whereas button caches are only
        /// created for buttons that have none, so live button state survives a repeated call.
        /// </summary>
        public void InitializeButtonAndGroupStates(IButtonStore buttonStore)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                foreach (var group in buttonStore.Groups)
                {
                    StateService.GroupStates[group.C9RefNum] =
                        new GroupButtonStateCache(group.ButtonLabel, group.PushToTalk);
                }

                foreach (var button in buttonStore.Buttons)
                {
                    if (!StateService.ButtonStates.ContainsKey(button.C9RefNum))
                    {
                        if (button is IButtonViewModel buttonViewModel)
                        {
                            StateService.ButtonStates[buttonViewModel.C9RefNum] = buttonViewModel.GenerateStateCache();
                        }
                    }
                }
            });
        }

        #region TraySetup

        /// <summary>
        /// Installs the given context and opens it; the caller must pass a non-null context because
        /// Open is called on the field that was just set.
        /// </summary>
        private bool TrySetContext(IButtonBoardContext context)
        {
            ResetContext(context);
            return _currentContext.Open();
        }

        #endregion

        #region ResetAndClose

        /// <summary>
        /// Closes the given context first so its handler is detached, then makes it current and
        /// attaches DeviceInitialized once; a null context leaves nothing current only if the
        /// current one was also null.
        /// </summary>
        private void ResetContext(IButtonBoardContext context)
        {
            CloseContext(context);
            if (context == null)
            {
                return;
            }

            _currentContext = context;
            _currentContext.DeviceInitialized += OnDeviceInitialized;
        }

        /// <summary>
        /// Clears _currentContext only when the closed context is the current one, so closing some
        /// other context leaves the current link alone.
        /// </summary>
        private void CloseContext(IButtonBoardContext context)
        {
            if (context != null)
            {
                context.DeviceInitialized -= OnDeviceInitialized;
                context.Close();
            }

            if (_currentContext == context)
            {
                _currentContext = null;
            }
        }

        /// <summary>
        /// Forwards the context's initialization to this service's own DeviceInitialized
        /// subscribers.
        /// </summary>
        private void OnDeviceInitialized(string name)
        {
            DeviceInitialized?.Invoke(name);
        }

        #endregion

        /// <summary>
        /// Changes in the state cache drive the redraw: a mapped appearance, or one whose extension
        /// is mapped, is passed to the float service, and its reset result goes to the current
        /// mode.
        /// </summary>
        public void UpdateCdtAppearance(string c9ref, string extensionId, IConnectionState state, IConnectionState previousState,
            string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString,
            bool boxedOn, bool joinedUnsupervisedViaOther)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var updated = StateService.UpdateCdtAppearance(c9ref, state, previousState, buttonLabel, volume,
                                                                    audioDeviceType, isPriority, isHoldRecall, isPrivate,
                                                                    buttonContentString, boxedOn, joinedUnsupervisedViaOther);

                // The single & evaluates both mapping checks and the updated flag; the state
                // service has already been updated above whether or not the appearance is mapped.
                if ((MappingService.IsButtonMapped(c9ref) || MappingService.IsButtonMapped(extensionId)) & updated)
                {
                    // The float service receives the refreshed cache and whether the button sits
                    // on the current page, and returns whether the float was reset.
                    var isReset = FloatService.UpdateTraderFloatState(c9ref, Storage.CurrentPage, StateService.ButtonStates[c9ref], MappingService.IsOnTheCurrentPage(c9ref, Storage.CurrentPage));

                    if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                    {
                        if (!Storage.IsCloudHubConnected)
                        {
                            Factory.CurrentMode.OnTraderItemUpdated(c9ref, this, isReset);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as UpdateCdtAppearance, but only the speed dial's own reference number is
        /// checked for a mapping.
        /// </summary>
        public void UpdateCdtSpeedDial(string c9RefNum, IConnectionState state, IConnectionState previousState,
            string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool showPrivacyLock, string buttonContentString,
            bool isRequesting, bool hasUnderlying, bool alwaysBoxOn)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var updated = StateService.UpdateCdtSpeedDial(c9RefNum, state, previousState, buttonLabel, getVolume,
                                                            audioDeviceType, isPriority, isHoldRecall, showPrivacyLock, buttonContentString, isRequesting, hasUnderlying, alwaysBoxOn);

                if (MappingService.IsButtonMapped(c9RefNum) & updated)
                {
                    var isReset = FloatService.UpdateTraderFloatState(c9RefNum, Storage.CurrentPage, StateService.ButtonStates[c9RefNum], MappingService.IsOnTheCurrentPage(c9RefNum, Storage.CurrentPage));

                    if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                    {
                        if (!Storage.IsCloudHubConnected)
                        {
                            Factory.CurrentMode.OnTraderItemUpdated(c9RefNum, this, isReset);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as UpdateCdtSpeedDial, applied to a box-on item through the state service's
        /// box-on update.
        /// </summary>
        public void UpdateCdtBoxOn(string c9RefNum, IConnectionState state, IConnectionState previousState,
            string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType, bool isPriority, bool showPrivacyLock,
            string buttonContentString)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var updated = StateService.UpdateCdtBoxOn(c9RefNum, state, previousState, buttonLabel, getVolume, audioDeviceType,
                                                          isPriority, showPrivacyLock, buttonContentString);

                if (MappingService.IsButtonMapped(c9RefNum) & updated)
                {
                    var isReset = FloatService.UpdateTraderFloatState(c9RefNum, Storage.CurrentPage, StateService.ButtonStates[c9RefNum], MappingService.IsOnTheCurrentPage(c9RefNum, Storage.CurrentPage));

                    if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                    {
                        if (!Storage.IsCloudHubConnected)
                        {
                            Factory.CurrentMode.OnTraderItemUpdated(c9RefNum, this, isReset);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Only key-down presses count; a null item means the transfer key itself, a non-null item
        /// means a line chosen while the transfer flag is set.
        /// </summary>
        public void HandleCdtTransferKeyPressed(IDialPadItem item, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }

            if (_cdtManager == null)
            {
                _cdtManager = _containerProvider.Resolve<ICdtManager>();
            }

            if (item == null)
            {
                // A second press while transfer is flagged cancels it.
                if (AudioDeviceManager.Transfer)
                {
                    AudioDeviceManager.Transfer = false;
                    return;
                }
                else // Has to consult appearances
                {
                    TaskFactory.StartNew(async () =>
                    {
                        var transferRefs = await ButtonStore.GetTransferLegOneAndLegTwo();

                        // With no legs the press arms transfer; with leg one but no leg two the
                        // user is warned; with leg two the transfer is completed against it.
                        if (transferRefs.Item1 == null && transferRefs.Item2 == null)
                        {
                            AudioDeviceManager.Transfer = true;
                        }
                        else if (transferRefs.Item2 == null)
                        {
                            _notificationService.Publish(
                                "Please create transfer call target before completing",
                                NotificationLevel.Warning, true, false);
                        }
                        else
                        {
                            _cdtManager.CompleteTransfer((ICdtExtensionAppearanceModel)transferRefs.Item2, InvokeSource.Hardware);
                        }
                    });
                }
            }
            else
            {
                // Selecting a line is only valid after the transfer key has armed transfer.
                if (!AudioDeviceManager.Transfer)
                {
                    throw new InvalidOperationException("Should only be invoked when transfer is flagged");
                }

                TaskFactory.StartNew(async () =>
                {
                    var transferRefs = await ButtonStore.GetTransferLegOneAndLegTwo();

                    // If a leg one already exists the warning is shown and the transfer flag stays
                    // set; otherwise the flag is cleared whether or not the hold succeeds.
                    if (transferRefs.Item1 != null)
                    {
                        _notificationService.Publish(
                            "Please create existing transfer call first",
                            NotificationLevel.Warning, true, false);
                    }
                    else
                    {
                        var selectedItem = (ICdtExtensionAppearanceModel)item;

                        if (selectedItem.CanTransferHold)
                        {
                            _cdtManager.TransferHold(selectedItem, InvokeSource.Hardware, true);
                        }
                        else
                        {
                            _notificationService.Publish(
                                "The call cannot be transfer held",
                                NotificationLevel.Warning, true, false);
                        }

                        AudioDeviceManager.Transfer = false;
                    }
                });
            }
        }

        public void AddBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                // Use the cached state from boxOnItem so that state information is accurate.
                if (StateService.ButtonStates.ContainsKey(existingSpeedDial.C9RefNum))
                {
                    // The speed dial's cache is replaced only if it already exists; boxOnItem must
                    // be a CdtBoxOnExtensionAppearanceModel or the cast throws inside the queued
                    // action.
                    StateService.ButtonStates[existingSpeedDial.C9RefNum] = ((CdtBoxOnExtensionAppearanceModel)boxOnItem).GenerateStateCache();

                    MappingService.AddCdtBoxOn(boxOnItem, existingSpeedDial);

                    if (MappingService.IsButtonMapped(existingSpeedDial.C9RefNum))
                    {
                        FloatService.UpdateTraderFloatState(existingSpeedDial.C9RefNum, Storage.CurrentPage, StateService.ButtonStates[existingSpeedDial.C9RefNum], MappingService.IsOnTheCurrentPage(existingSpeedDial.C9RefNum, Storage.CurrentPage));
                        Factory.CurrentMode.Refresh(this);
                    }
                }
            });
        }


        /// <summary>
        /// Reverses AddBoxOn: the float service is updated from the box-on cache, with an extra
        /// true argument, before that cache is replaced by a fresh speed dial cache and the box-on
        /// mapping is removed.
        /// </summary>
        public void RemoveBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDialItem)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                if (StateService.ButtonStates.ContainsKey(speedDialItem.C9RefNum))
                {
                    FloatService.UpdateTraderFloatState(
                        speedDialItem.C9RefNum, 
                        Storage.CurrentPage, 
                        StateService.ButtonStates[speedDialItem.C9RefNum], 
                        MappingService.IsOnTheCurrentPage(speedDialItem.C9RefNum, Storage.CurrentPage), 
                        true);
                    StateService.ButtonStates[speedDialItem.C9RefNum] = ((CdtSpeedDialModel)speedDialItem).GenerateStateCache();
                    MappingService.RemoveCdtBoxOn(existingBoxOnItem, speedDialItem);

                    Factory.CurrentMode.Refresh(this);
                }
            });
        }

        /// <summary>
        /// Queues UpdateButtonAction; isPrivate and isIcmMute default to false when not given.
        /// </summary>
        public void UpdateButton(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                UpdateButtonAction(c9ref, currentState, previousState, label, volume, device, isPriority, isPrivate, isIcmMute);
            });
        }

        private void UpdateButtonAction(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume,
            AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false)
        {
            var updated = StateService.UpdateButtonState(c9ref, currentState, previousState, label, volume, device, isPriority, isPrivate, isIcmMute);
            // The state is always updated first; floats and the board are only touched when the
            // button is mapped and the state actually changed.
            if (MappingService.IsButtonMapped(c9ref) & updated)
            {
                var isReset = FloatService.UpdateTraderFloatState(c9ref, Storage.CurrentPage, StateService.ButtonStates[c9ref],
                    MappingService.IsOnTheCurrentPage(c9ref, Storage.CurrentPage));

                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory.CurrentMode.OnTraderItemUpdated(c9ref, this, isReset);
                    }
                }
            }
        }

        public void PreselectionChanged(AudioDeviceTarget deviceTarget)
        {
            // The LEDs are always set through the USB service on the queue; the target passed in
            // is not used.
            _concurrentActionPriorityQueue.Enqueue(() => { Device.SetPreselectionLeds(); });
        }

        public void UpdatePbxItem(IPbxCallItem item, bool isDisconnected)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                var addPbxCall = false;

                // A tracked call that disconnects is dropped; an untracked live call is added and
                // flagged as new; a tracked live call or an untracked disconnected one leaves the
                // list unchanged.
                if (Storage.ActiveCallModels.Contains(item) & isDisconnected)
                {
                    Storage.ActiveCallModels.Remove(item);
                }
                else if (!Storage.ActiveCallModels.Contains(item) && !isDisconnected)
                {
                    Storage.ActiveCallModels.Add(item);
                    addPbxCall = true;
                }

                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        // The calculator returns the board items affected by this call, taking
                        // into account whether it was just added or disconnected.
                        var changedItems = PbxCalculator.GetItemsByCall(item, addPbxCall, isDisconnected).ToList();
                        var floatUpdated = false;

                        // Floats are only updated for calls that allow floating; otherwise
                        // floatUpdated stays false when the mode is notified.
                        if (item.AllowFloat)
                        {
                            foreach (var changedItem in changedItems)
                            {
                                // The float update runs for every item, and floatUpdated records
                                // whether any of those updates reported a change.
                                floatUpdated = FloatService.UpdatePbxFloatState(Storage.CurrentPage,
                                    ButtonBox.InRange(changedItem.BoardIndex, Storage.CurrentPage), changedItem) || floatUpdated;
                            }
                        }

                        Factory.CurrentMode.OnPbxItemUpdated(item, changedItems, this, isDisconnected, floatUpdated);
                    }
                }
            }, QueuePriority.High);
        }

        /// <summary>
        /// Empty text is ignored, and the text is only sent when the current context is the USB
        /// service, not the virtual board.
        /// </summary>
        public void UpdatePbxItem(IPbxCallItem item, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (_currentContext is IUsbServiceNew context)
            {
                _concurrentActionPriorityQueue.Enqueue(() =>
                {
                    bool conf = false;

                    foreach (var changedItems in PbxCalculator.GetItemsByCall(item, false, false))
                    {
                        // Only items on the current page whose label is CONF, compared
                        // case-insensitively, get the text packet.
                        if (changedItems != null && ButtonBox.InRange(changedItems.BoardIndex, Storage.CurrentPage) && changedItems.Label.Equals("CONF", StringComparison.CurrentCultureIgnoreCase))
                        {
                            conf = true;

                            int btn = TraderButton.ToButtonBoxIndex(changedItems.BoardIndex);

                            var pkt = ButtonBox.GetButton(text, btn, _logService);

                            // The packet is written straight to the USB device, bypassing the
                            // current mode.
                            _usbServiceNew.SendToDevice(ButtonBox.RelativeIndex(ButtonBox.ToPage(changedItems.BoardIndex), changedItems.BoardIndex), changedItems.ToPbxButtonBoxPacket(pkt));
                        }

                    }

                    if (conf)
                    {
                        // Three seconds after any CONF button was overwritten, the regular update
                        // runs for the same call, so the current mode redraws those buttons in
                        // their normal state.
                        TaskFactory.DelayAndContinue(TimeSpan.FromSeconds(3.0), (task) => UpdatePbxItem(item, false));
                    }
                });
            }
        }

        public event Action<PbxButtonPressedParameter> PbxButtonPressed;

        /// <summary>
        /// Raises ButtonPressed on the caller's thread with the board index, key direction and
        /// float flag.
        /// </summary>
        public void InvokeButtonPressed(int boardIndex, bool isKeyDown, bool isFloat)
        {
            ButtonPressed?.Invoke(boardIndex, isKeyDown, isFloat);
        }

        public void InvokePbxButtonPressed(PbxButtonPressedParameter parameter)
        {
            PbxButtonPressed?.Invoke(parameter);
        }

        public void UpdateReplay(bool replaying)
        {
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                Storage.Replaying = replaying;
                if (_usbServiceNew.IsConnected || _virtualButtonBoardService.IsOpen)
                {
                    if (!Storage.IsCloudHubConnected)
                    {
                        Factory.CurrentMode.RefreshReplay(this);
                    }
                }
            }, QueuePriority.High);
        }

        /// <summary>
        /// Matches on GroupRef and returns null when no group matches.
        /// </summary>
        public IGroupDialPadItem GetGroupById(string groupRef)
        {
            return this.ButtonStore.Groups.FirstOrDefault(g => g.GroupRef == groupRef);
        }

        /// <summary>
        /// The session ending is treated like a log-off, which closes the board link.
        /// </summary>
        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            OnLogOff();
        }
    }

}
