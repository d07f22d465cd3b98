/*
 * Drives a device with two displays, LEDs and hardware buttons from shared hub state, and serves
 * as the base that each concrete mode extends. Button handlers (dial pad, device, volume,
 * settings, hold, release, context) read and change cloudHubService.Storage: the selected call
 * well, the dial pad device and the preselected device. They then repaint through
 * SetCurrentCallWell, RepaintCurrentCallWell and HandlePageHeaderAndNavigators. Much of the output
 * goes through SendPacket, which drops null packets, sends nothing while recordings are pending,
 * and picks the typed SendToDevice overload for each connected device. Render and the delayed
 * zero-key action do their work on the service's queue rather than on the caller's thread.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Subclasses must implement the abstract page and call-well members; the virtual button
    /// handlers hold default behavior that a mode can override.
    /// </summary>
    public abstract class CloudHubModeBase : ICloudHubMode
    {
        #region Protected Fields

        protected readonly ILogService _logService;
        /// <summary>
        /// Holds the timer for the current zero-key long press. Each new zero press cancels,
        /// disposes and replaces it, and a zero release cancels it so the delayed '+' is not
        /// entered.
        /// </summary>
        protected System.Threading.CancellationTokenSource _zeroDialPadPressCancellationTokenSource;

        #endregion Protected Fields

        #region Private Fields

        /// <summary>
        /// True from a zero press until either the one-second timer fires or the key is released;
        /// on release it decides whether a plain '0' is still owed.
        /// </summary>
        private bool _zeroDialPadButtonPressed;

        #endregion Private Fields

        #region Protected Constructors

        public CloudHubModeBase(ILogService logService)
        {
            _logService = logService;
        }

        #endregion Protected Constructors

        #region Public Properties

        /// <summary>
        /// Read by PressSettingsButton to decide which mode the settings key switches to.
        /// </summary>
        public abstract CloudHubMode Mode { get; }

        #endregion Public Properties

        #region Public Abstract Methods

        /// <summary>
        /// Each mode fills in the abstract members below. RefreshPage and RepaintCurrentCallWell
        /// are also called from this base class, so their overrides run inside the shared button
        /// and dial pad flows.
        /// </summary>
        public abstract void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false);

        public abstract void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache);

        public abstract void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false);

        public abstract void RefreshAll(ICloudHubService cloudHubService);

        public abstract void UpdateFloatViewport(ICloudHubService cloudHubService);

        public abstract void UpdateDefaultDevice(ICloudHubService cloudHubService, CallType callType, AudioDeviceTarget defaultDevice);

        public abstract void OnLoaded(ICloudHubService cloudHubService);

        public abstract void SetCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem);

        public abstract void UpdatePbxIsRegistered(ICloudHubService cloudHubService, bool isRegistered);

        public abstract void UpdateCdtIsRegistered(ICloudHubService cloudHubService, bool isRegistered);

        public abstract void PressFunctionButton(ICloudHubService cloudHubService, uint index, bool pressed);

        public abstract void UpdateCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem);

        public abstract void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem);

        public abstract void RepaintCurrentCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem, CloudHubCallWellSyncResult syncResult);

        public abstract void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume);

        public abstract void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget);

        public abstract void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes);

        public abstract FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd);

        #endregion Public Abstract Methods

        #region Public Methods

        public virtual void Render(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            // Built once, at call time, and reused for every device and both displays.
            PageUsbPacket firstPagePacket = page.ToCloudHubPacket(cloudHubService);

            //Ensure this packet and all follow up packets are sent from page 2 so the device only updates page two and not the damaged page one cached artifacts
            firstPagePacket.PageNumber = 2;

            // The sending happens later on the service's queue, so Render returns before any
            // packet reaches a device, and the call-well and blank-row packets reflect page state
            // when the action runs.
            cloudHubService.QueueService.Queue.Enqueue(() =>
            {
                // Starts empty so the loop does nothing when no device is connected; GetDevices is
                // fetched for the loop only when it reports at least one.
                IEnumerable<ICloudHubDeviceController> devices = new List<ICloudHubDeviceController>();

                if (cloudHubService.GetDevices().Any())
                {
                    devices = cloudHubService.GetDevices();
                }

                foreach (ICloudHubDeviceController device in devices)
                {
                    // The header goes to both displays of each device, followed by the page's
                    // call-well and blank-row packets; other packet kinds returned by
                    // GetAllUsbPackets are not sent here.
                    device.SendToDevice(VirtualDevice.DisplayOne, firstPagePacket);
                    device.SendToDevice(VirtualDevice.DisplayTwo, firstPagePacket);

                    // Packets are requested again for every device, inside the loop.
                    var packets = page.GetAllUsbPackets(cloudHubService);

                    foreach (var packet in packets)
                    {
                        // Example: a call-well packet built for row 0 is sent as page 2, row 1,
                        // directly beneath the header.
                        if (packet is SimpleCallWellUsbPacket callWellPacket)
                        {
                            callWellPacket.PageNumber = 2;
                            //Page Header occupies row zero on logical page 2, so CallWell packets must be on row one
                            callWellPacket.Row += 1;
                            device.SendToDevice(VirtualDevice.DisplayOne, callWellPacket);
                            device.SendToDevice(VirtualDevice.DisplayTwo, callWellPacket);
                        }

                        if (packet is BlankRowPacket blankRowPacket)
                        {
                            blankRowPacket.PageNumber = 2;
                            //Page Header occupies row zero on logical page 2, so BlankRow packets must be on row one
                            blankRowPacket.Row += 1;
                            device.SendToDevice(VirtualDevice.DisplayOne, blankRowPacket);
                            device.SendToDevice(VirtualDevice.DisplayTwo, blankRowPacket);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Empty by default; modes override it for their own teardown.
        /// </summary>
        public virtual void OnUnloading(ICloudHubService cloudHubService)
        {
        }

        public void UpdateCdtExclusiveHold(ICloudHubService cloudHubService)
        {
            // Does nothing unless the current call well supports the exclusive-hold update;
            // otherwise the well is resynced and its result decides what RepaintCurrentCallWell
            // redraws.
            if (cloudHubService.Storage.GetCurrentCallWell() is ICloudHubUpdateCdtExclusiveHold exclusiveHoldWell)
            {
                CloudHubCallWellSyncResult syncResult = exclusiveHoldWell.Sync(cloudHubService);

                // For now, we only support a partial resync on the Bottom LED.
                // Sending any arbitrary CallWell packets results in undefined
                // behavior that cannot be relied on to process consistently.
                RepaintCurrentCallWell(cloudHubService, exclusiveHoldWell, syncResult);
            }
        }

        public void UpdateSipDynamicSpeedDials(ICloudHubService cloudHubService, bool isRegistered)
        {
            // Acts only on a change of registration state, so repeated reports of the same value
            // cause no repaint.
            if (cloudHubService.Storage.IsSipDynamicIntercomRegistered != isRegistered)
            {
                cloudHubService.Storage.IsSipDynamicIntercomRegistered = isRegistered;

                if (cloudHubService.IsDeviceReady())
                {
                    // Both pages are refreshed for intercom entries only; this is skipped while
                    // the device isn't ready, though the stored flag is still updated.
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.Intercom);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.Intercom);
                }
            }
        }

        public void UpdateMasterVolume(ICloudHubService cloudHubService, int masterVolume)
        {
            // Volume is shown only while the current call well is blank; otherwise nothing is
            // sent.
            if (cloudHubService.IsDeviceReady())
            {
                ICloudHubCallWell callWell = cloudHubService.Storage.GetCurrentCallWell();
                if (callWell.IsBlank)
                {
                    // Scales to 30 percent, rounded up: 50 gives ceil(15.0) = 15, 7 gives
                    // ceil(2.1) = 3, and 0 stays 0. Any positive volume ends at 1 or more, e.g. 1
                    // gives ceil(0.3) = 1.
                    int calculatedMasterVolume = (int)System.Math.Ceiling(masterVolume * .3);
                    if (masterVolume > 0)
                    {
                        calculatedMasterVolume = System.Math.Max(1, calculatedMasterVolume);
                    }

                    // The packet goes to DisplayTwo, and SendPacket drops it if the well returns
                    // null.
                    object volumePacket = callWell.TryGetVolumePacketOnVolumeChanged(cloudHubService, calculatedMasterVolume, 8);
                    SendPacket(cloudHubService, VirtualDevice.DisplayTwo, volumePacket);
                }
            }
        }

        /// <summary>
        /// Drops null packets, which lets callers forward the result of a Try... call unchecked,
        /// and sends nothing while recordings are pending. The switch matches the runtime type so
        /// the matching SendToDevice overload is used for each packet kind.
        /// </summary>
        protected void SendPacket(ICloudHubService cloudHubService, VirtualDevice screen, object packet)
        {
            if (packet == null || cloudHubService.Storage.HasPendingRecordings)
            {
                return;
            }

            foreach (ICloudHubDeviceController device in cloudHubService.GetDevices())
            {
                switch (packet)
                {
                    case ButtonUsbPacket button:
                        device.SendToDevice(screen, button);
                        break;

                    case ButtonSimpleUsbPacket simpleButton:
                        device.SendToDevice(screen, simpleButton);
                        break;

                    case HistoryButtonUsbPacket historyButton:
                        device.SendToDevice(screen, historyButton);
                        break;

                    case RemoveButtonPacket removeButton:
                        device.SendToDevice(screen, removeButton);
                        break;

                    case RowUsbPacket row:
                        device.SendToDevice(screen, row);
                        break;

                    case SimpleCallWellUsbPacket simpleCallWellUsbPacket:
                        device.SendToDevice(screen, simpleCallWellUsbPacket);
                        break;

                    case BlankRowPacket blankRowPacket:
                        device.SendToDevice(screen, blankRowPacket);
                        break;

                    case VolumeUsbPacket volumeUsbPacket:
                        device.SendToDevice(screen, volumeUsbPacket);
                        break;

                    case BannerUsbPacket bannerUsbPacket:
                        device.SendToDevice(screen, bannerUsbPacket);
                        break;

                    // Unrecognised types are logged once per connected device and are never sent.
                    default:
                        _logService.Warn($"CloudHub packet type {packet} does not have a valid Send method and will have no effect");
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the page's header packet for each device and sends it to the page's own target
        /// screen; a null page or pending recordings skip it.
        /// </summary>
        protected virtual void HandlePageHeaderAndNavigators(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            if (page is null || cloudHubService.Storage.HasPendingRecordings)
            {
                return;
            }

            foreach (ICloudHubDeviceController device in cloudHubService.GetDevices())
            {
                device.SendToDevice(page.TargetScreen, page.ToCloudHubPacket(cloudHubService));
            }            
        }

        public virtual void UpdateNavigators(ICloudHubService cloudHubService)
        {
            // Needed for modes that have a navigator structure
        }

        /// <summary>
        /// By default the press and release go to the page, which maps the button index itself.
        /// </summary>
        public virtual void PressCallButton(ICloudHubService cloudHubService, int buttonPageIndex, ICloudHubPage page, bool isKeyDown)
        {
            page.ButtonPressed(cloudHubService, buttonPageIndex, isKeyDown);
        }

        /// <summary>
        /// Indexes 0 to 2 address page one's navigators and 3 to 5 address page two's, each in the
        /// order left, middle, right. Example: index 4 gives adjustedIndex 1, the middle navigator
        /// of page two; index 7 gives 4, matches no case, and the press is ignored.
        /// </summary>
        public virtual void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            ICloudHubPageNavigators navigators = index < 3 ? cloudHubService.Storage.PageOneNavigators : cloudHubService.Storage.PageTwoNavigators;
            uint adjustedIndex = index < 3 ? index : index - 3;

            ICloudHubPageNavigator navigator = null;

            switch (adjustedIndex)
            { 
                case 0:
                    navigator = navigators.Left;
                    break;
                case 1:
                    navigator = navigators.Middle;
                    break;
                case 2:
                    navigator = navigators.Right;
                    break;
            }

            // An unset navigator is skipped.
            navigator?.Invoke(cloudHubService, pressed);
        }

        /// <summary>
        /// Digits other than zero are entered on release only; pressing them does nothing. Zero
        /// works as a long-press key: held for a second it enters '+', and released sooner it
        /// enters '0'.
        /// </summary>
        public virtual void PressDialPadButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            var character = CloudHubSettings.CloudHubDialPadIndexCharacterMap[index];
            // With no device to dial on (see GetDialPadDevice), presses and releases are both
            // ignored.
            AudioDeviceTarget targetDevice = GetDialPadDevice(cloudHubService);

            if (targetDevice == AudioDeviceTarget.None)
            {
                return;
            }
                
            if (pressed)
            {
                if (character == "0")
                {
                    // Cancels and disposes any earlier pending long press so that only the newest
                    // press can fire.
                    _zeroDialPadPressCancellationTokenSource?.Cancel();
                    _zeroDialPadPressCancellationTokenSource?.Dispose();
                    _zeroDialPadPressCancellationTokenSource = new System.Threading.CancellationTokenSource();
                    // The closure keeps this particular source, so a later press that replaces the
                    // field cannot make this timer's callback check the wrong token.
                    var localToken = _zeroDialPadPressCancellationTokenSource;

                    _zeroDialPadButtonPressed = true;

                    // After 1000 ms the work is queued rather than run on the timer thread.
                    // Cancellation is checked again inside the queued action because a release can
                    // cancel it between the end of the delay and the action running.
                    System.Threading.Tasks.Task taskChain = cloudHubService.TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(1000), localToken.Token, _ => {
                        cloudHubService.QueueService.Queue.Enqueue(() =>
                            {
                                if (!localToken.IsCancellationRequested)
                                {
                                    // '+' is entered only if dialing still targets the same device
                                    // as at press time. The flag is cleared either way, so the
                                    // later release enters no '0'.
                                    if (GetDialPadDevice(cloudHubService) == targetDevice)
                                    {
                                        cloudHubService.ButtonStore.ToggleDialToneDialPad(
                                            ToggleDialToneDialPadFrom.Other, targetDevice, null, "+", true, null);
                                    }

                                    _zeroDialPadButtonPressed = false;
                                }
                            });
                        });

                    return;
                }
            }
            else 
            {
                if (character == "0")
                {
                    // Releasing before the timer fires cancels it and enters '0'; releasing after
                    // it fired finds the flag false and adds nothing.
                    _zeroDialPadPressCancellationTokenSource?.Cancel();
                    if (_zeroDialPadButtonPressed)
                    {
                        cloudHubService.ButtonStore.ToggleDialToneDialPad(
                            ToggleDialToneDialPadFrom.Other, targetDevice, null, "0", true, null);

                        _zeroDialPadButtonPressed = false;
                    }

                    return;
                }

                // Every other key enters its character once, on release.
                cloudHubService.ButtonStore.ToggleDialToneDialPad(
                    ToggleDialToneDialPadFrom.Other, targetDevice, null, character, true, null);
            }
        }

        /// <summary>
        /// If there is a dial pad device, returns that. If there is preselected device, return that. If there is a current callwell, return it 
        /// if the supporting mode allows it. Otherwise, return the current call type default otherwise a Bad device target.
        /// </summary>
        /// <param name="cloudHubService"></param>
        /// <returns></returns>
        private AudioDeviceTarget GetDialPadDevice(ICloudHubService cloudHubService)
        {
            // Order of checks: the active dial pad device, the preselected device, the current
            // call well when it allows it, the intercom default when C2C is registered, then the
            // cloud dial tone default when CDT is registered. When both C2C and CDT are
            // registered, the intercom default wins because it is tested first.
            if (cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.None)
            {
                return cloudHubService.Storage.DialPadDevice;
            }

            if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
            {
                return cloudHubService.Storage.PreSelectedDevice;
            }

            ICloudHubCallWell callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is not null && callWell.AllowGetDialPadDevice)
            {
                return callWell.DeviceTarget;
            }

            else if (cloudHubService.Storage.IsC2CRegistered)
            {
                return cloudHubService.AudioDeviceManager.GetDefaultDevice(CallType.Intercom);
            }
            else if (cloudHubService.Storage.IsCdtRegistered)
            {
                return cloudHubService.AudioDeviceManager.GetDefaultDevice(CallType.CloudDialTone);
            }
            else
            {
                return AudioDeviceTarget.None;
            }
        }

        public virtual void PressSettingsButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                // Toggles between MasterVolume and Launchpad; from any other mode the key goes to
                // MasterVolume. Any preselected device is released before the switch.
                CloudHubMode newMode = (Mode == CloudHubMode.MasterVolume) ? CloudHubMode.Launchpad : CloudHubMode.MasterVolume;
                cloudHubService.ModeFactory.SwitchMode(newMode);
                _logService.Kpi("Volume key used on CloudHub.");
            }
        }

        /// <summary>
        /// On press only one action happens, in this order: a preselection is released, else an
        /// open dial pad is closed, else the current well starts lowering its volume. Release
        /// always stops the volume change on the current well, even if the press did something
        /// else.
        /// </summary>
        public virtual void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }
                else if (cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                }
                else
                {
                    cloudHubService.Storage.GetCurrentCallWell().StartChangingVolume(cloudHubService, false);
                }
            }
            else
            {
                cloudHubService.Storage.GetCurrentCallWell().StopChangingVolume(cloudHubService);
            }
        }

        /// <summary>
        /// Same precedence as PressVolumeDownButton, with the volume raised instead.
        /// </summary>
        public virtual void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }
                else if (cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                }
                else
                {
                    cloudHubService.Storage.GetCurrentCallWell().StartChangingVolume(cloudHubService, true);
                }
            }
            else
            {
                cloudHubService.Storage.GetCurrentCallWell().StopChangingVolume(cloudHubService);
            }
        }

        public virtual void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            if (pressed)
            {
                // Index 0 is the left handset, 1 the microphone and 2 the right handset; any other
                // index keeps the microphone default and logs no KPI.
                AudioDeviceTarget deviceTarget = AudioDeviceTarget.Microphone;
                if (index == 0)
                {
                    deviceTarget = AudioDeviceTarget.LeftHandset;                    
                    _logService.Kpi("Left Handset preselected key used on CloudHub.");
                }
                else if (index == 1)
                {
                    deviceTarget = AudioDeviceTarget.Microphone;
                    _logService.Kpi("Mic preselected key used on CloudHub.");

                }
                else if (index == 2)
                {
                    deviceTarget = AudioDeviceTarget.RightHandset;
                    _logService.Kpi("Right Handset preselected key used on CloudHub.");
                }
                                
                // An unusable device raises a failure notification, but the flow continues because
                // some branches below act regardless of usability.
                bool isDeviceUsable = cloudHubService.AudioDeviceManager.IsDeviceUsable(deviceTarget);

                if (!isDeviceUsable)
                {
                    cloudHubService.AudioDeviceManager.UpdateNotificationsDeviceFailed(deviceTarget);
                }

                // The right handset also needs EnableExtraDevice; e.g. a usable right handset is
                // treated as not allowed while that setting is off.
                bool isDeviceUsableAndAllowed = isDeviceUsable && (cloudHubService.AudioDeviceManager.EnableExtraDevice || deviceTarget != AudioDeviceTarget.RightHandset);

                ICloudHubCallWell currentCallWell = cloudHubService.Storage.GetCurrentCallWell();
                
                // Highest priority is a pending toggle request on the current well. The press
                // picks the toggle target, and the request is cleared even when the toggle could
                // not run.
                if (cloudHubService.Storage.ToggleDeviceFrom == currentCallWell)
                {
                    if (isDeviceUsableAndAllowed &&  currentCallWell is ICloudHubCallWellToggle toggleableCallWell)
                    {
                        toggleableCallWell.ToggleDevice(cloudHubService, deviceTarget);
                    }

                    cloudHubService.Storage.ToggleDeviceFrom = null;
                    return;
                }

                ICloudHubCallwellToCompleteConferenceWith callwellToCompleteConferenceWith = cloudHubService.Storage.GetCallwellToCompleteConferenceWith();
                // Next comes completing a conference with the current well, which that well
                // handles itself.
                if (callwellToCompleteConferenceWith is not null && ReferenceEquals(callwellToCompleteConferenceWith, currentCallWell))
                {
                    callwellToCompleteConferenceWith.DeviceButtonPressJoin(cloudHubService, deviceTarget);
                    return;
                }

                // Pressing the device that is already dialing closes the dial pad.
                if (cloudHubService.Storage.DialPadDevice == deviceTarget)
                {
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                    return;
                }
                else if (cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.None)
                {
                    // To move dialing to another device, the preferred line appearance is read
                    // before closing, then a fresh empty dial pad opens on the pressed device
                    // unless a CDT or PBX exclusive hold exists. There is no return, so execution
                    // falls through to the preselect checks.
                    var preferredLineAppearance = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem()?.DialPadButtonPad.PreferredLineAppearance;
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);

                    if (!cloudHubService.ButtonStore.IsAnyCdtExclusiveHold && !cloudHubService.ButtonStore.IsAnyPbxExclusiveHold)
                    {
                        cloudHubService.ButtonStore.ToggleDialToneDialPad(
                            ToggleDialToneDialPadFrom.Other, deviceTarget, null, string.Empty, true, preferredLineAppearance);
                    }
                }

                // Pressing the preselected device again cancels the preselection. Otherwise a
                // blank well for that device leads to preselecting it, and a busy well becomes the
                // current one. First requires a call well for every device target, or it throws.
                if (cloudHubService.Storage.PreSelectedDevice == deviceTarget)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }
                else if (cloudHubService.Storage.GetCallWells().First(c => c.DeviceTarget == deviceTarget).IsBlank)
                {
                    if (isDeviceUsableAndAllowed)
                    {
                        // Sets the flag for the pressed device only; an unusable or disallowed
                        // device is not preselected, and the method returns either way.
                        switch (deviceTarget)
                        {
                            case AudioDeviceTarget.Microphone:
                                cloudHubService.AudioDeviceManager.IsMicrophonePreselected = true;
                                break;

                            case AudioDeviceTarget.LeftHandset:
                                cloudHubService.AudioDeviceManager.IsLeftHandsetPreselected = true;
                                break;

                            case AudioDeviceTarget.RightHandset:
                                cloudHubService.AudioDeviceManager.IsRightHandsetPreselected = true;
                                break;
                        }
                    }

                    return;
                }
                else
                {
                    // For a busy well, any preselection is dropped before that well becomes
                    // current, and the LEDs are refreshed afterwards.
                    if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                    {
                        cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                    }
                    SetCurrentCallWell(cloudHubService, deviceTarget);

                    cloudHubService.Storage.Leds.RefreshIfSynced();
                }
            }
        }

        public virtual void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Holding applies only to wells implementing ICloudHubHoldable; release events are
            // ignored.
            if (pressed && cloudHubService.Storage.GetCurrentCallWell() is ICloudHubHoldable holdableWell)
            {
                holdableWell.HoldButtonPress(cloudHubService);
            }
        }

        public virtual void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Acts on press only, on whichever well is current.
            if (pressed)
            {
                cloudHubService.Storage.GetCurrentCallWell().ReleaseButtonPress(cloudHubService);
            }
        }

        public virtual void SetCurrentCallWell(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget)
        {
            // GetCurrentCallWell reads SelectedCallWell, so the new well is fetched after the
            // assignment. Its packet and navigators are sent only when the device is ready, but
            // the page-two header is always attempted.
            cloudHubService.Storage.SelectedCallWell = audioDeviceTarget;

            var newWell = cloudHubService.Storage.GetCurrentCallWell();
            if (newWell != null)
            {
                newWell.Sync(cloudHubService);

                if (cloudHubService.IsDeviceReady())
                {
                    //Always Send updates to page one
                    object packet = cloudHubService.Storage.GetCurrentCallWell().ToCloudHubPacket(cloudHubService, 8);
                    SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);

                    cloudHubService.Storage.TryUpdateCallWellNavigators(newWell);
                }

                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }

        public void OnLogOff(ICloudHubService cloudHubService)
        {
            // Built once and sent to both displays of every device, bypassing SendPacket, so
            // pending recordings do not block it; the LEDs are turned off afterwards.
            PageUsbPacket packet = PageUsbPacket.LogoPage();

            foreach (ICloudHubDeviceController device in cloudHubService.GetDevices())
            {
                device.SendToDevice(VirtualDevice.DisplayOne, packet);
                device.SendToDevice(VirtualDevice.DisplayTwo, packet);
            }

            cloudHubService.Storage.Leds.TurnOff();
        }

        public void RefreshCallDuration(ICloudHubService cloudHubService, ICloudHubCallWell callWell)
        {
            // Only the current well is handled; calls for other wells are ignored. Sync's flags
            // decide the work: RefreshUi, with a ready device, refreshes the LEDs and resends the
            // well's packet, and RefreshNavigators updates the navigators and the page-two header.
            if (callWell == cloudHubService.Storage.GetCurrentCallWell())
            {
                var syncResult = callWell.Sync(cloudHubService);

                if (syncResult.HasFlag(CloudHubCallWellSyncResult.RefreshUi) && cloudHubService.IsDeviceReady())
                {
                    if (syncResult.HasFlag(CloudHubCallWellSyncResult.RefreshUi))
                    {
                        cloudHubService.Storage.Leds.RefreshIfSynced();
                    }

                    //Always Send updates to page one
                    object packet = callWell.ToCloudHubPacket(cloudHubService, 8);
                    SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
                }

                if (syncResult.HasFlag(CloudHubCallWellSyncResult.RefreshNavigators))
                {
                    cloudHubService.Storage.TryUpdateCallWellNavigators(callWell);
                    HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        public void RefreshDialPadProgress(ICloudHubService cloudHubService, string entry, AudioDeviceTarget deviceTarget)
        {            
            // We are dialing
            if (deviceTarget != AudioDeviceTarget.None)
            {
                // A preselection is released only as dialing starts, not on each later key,
                // because DialPadDevice is already set after the first call.
                if (cloudHubService.Storage.DialPadDevice == AudioDeviceTarget.None && cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                cloudHubService.Storage.DialPadDevice = deviceTarget;

                // True when the entry moves between empty and non-empty, e.g. from "" to "5" or
                // from "5" to "".
                var entryChanged = string.IsNullOrEmpty(cloudHubService.Storage.DialPadEntry) != string.IsNullOrEmpty(entry);

                cloudHubService.Storage.DialPadEntry = entry;
                
                // If dialing is on a device other than the selected well, that well becomes
                // current and repaints through SetCurrentCallWell; otherwise the current well is
                // resynced and repainted in place.
                if (cloudHubService.Storage.DialPadDevice != cloudHubService.Storage.SelectedCallWell)
                {
                    SetCurrentCallWell(cloudHubService, cloudHubService.Storage.DialPadDevice);
                }
                else
                {
                    var callWellItem = cloudHubService.Storage.GetCurrentCallWell();
                    callWellItem.Sync(cloudHubService);
                    RepaintCurrentCallWell(cloudHubService, callWellItem, entryChanged ? CloudHubCallWellSyncResult.RefreshUi : CloudHubCallWellSyncResult.RefreshUi);
                }
            }
            // We are no longer dialing
            else
            {
                // The old device is kept so the well that was dialing can be found below.
                var previousDialPadDevice = cloudHubService.Storage.DialPadDevice;
                cloudHubService.Storage.DialPadDevice = deviceTarget;
                cloudHubService.Storage.DialPadEntry = entry;

                // Dialing is no longer taking place. If we don't have a preselect and no callwells are actively in use..
                bool isCallWellBlank = cloudHubService.Storage.GetCurrentCallWell()?.IsBlank ?? true;

                // With no preselection and a blank current well, focus moves to the first
                // non-blank well, or to the microphone when every well is blank. Otherwise the
                // current well just resyncs and repaints.
                if (cloudHubService.Storage.PreSelectedDevice == AudioDeviceTarget.None && isCallWellBlank)
                {
                    // The well that was dialing is resynced first, but only while it is still the
                    // current one and isn't the microphone well.
                    if (previousDialPadDevice != AudioDeviceTarget.None && cloudHubService.Storage.GetCurrentCallWell()?.DeviceTarget == previousDialPadDevice
                            && previousDialPadDevice != AudioDeviceTarget.Microphone)
                    {
                        //Then we need to update that callwell to attempt to reset its navigator state, if applicable
                        var callWellItem = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => c.DeviceTarget == previousDialPadDevice);
                        if (callWellItem != null)
                        {
                            callWellItem.Sync(cloudHubService);
                        }
                    }

                    var firstNonBlankCallwell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !c.IsBlank);
                    SetCurrentCallWell(cloudHubService, firstNonBlankCallwell?.DeviceTarget ?? AudioDeviceTarget.Microphone);
                }
                else
                {
                    ICloudHubCallWell currentCallWell = cloudHubService.Storage.GetCurrentCallWell();
                    currentCallWell.Sync(cloudHubService);
                    RepaintCurrentCallWell(cloudHubService, currentCallWell, CloudHubCallWellSyncResult.RefreshUi);
                }
            }

            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        public virtual void OnClearCallHistory(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
        {
            //Most modes do not implement call types, but can override this function and use the passed call types param since this is what 
            //is called when the UPPER_HISTORY pseudokey is selected on the dial pad
        }

        public void ClearPage(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            // Asks the page for removal packets for the arguments 1 and 2 and sends each one to
            // the page's target screen. A null page does nothing, and SendPacket drops the packets
            // while recordings are pending.
            if (page is not null)
            {
                for (int i = 1; i < 3; i++)
                {
                    IEnumerable<RemoveButtonPacket> clearPagePackets = page.GetClearPagePackets(i);
                    foreach (RemoveButtonPacket clearPagePacket in clearPagePackets)
                    {
                        SendPacket(cloudHubService, page.TargetScreen, clearPagePacket);
                    }
                }
            }
        }

        public virtual void UpdatePbxCallWellVolume(ICloudHubService cloudHubService, IConnectionUnderlying connectionUnderlying, int volume)
        {
            // Runs only when the current well is a PBX well that accepts this connection.
            if (cloudHubService.Storage.GetCurrentCallWell() is ICloudHubPbxCallWell pbxCallWell &&
                pbxCallWell.CanUpdatePbxCallWellVolume(connectionUnderlying))
            {
                // The cast truncates rather than rounding up: 50 gives 15, 7 gives 2, and 3 gives
                // 0.
                int calculatedVolume = (int)(volume * .3); // 30% tops for PBX
                if (cloudHubService.IsDeviceReady())
                {
                    object packet = pbxCallWell.TryGetVolumePacketOnVolumeChanged(cloudHubService, calculatedVolume, 8);
                    SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
                }
            }
        }

        public void ResetInternalAmp(ICloudHubService cloudHubService)
        {
            // Sends two registration packets for the onboard speaker to each device, in this
            // order: the implant command, then the volume-defaults command.
            if (cloudHubService.IsDeviceReady())
            {
                var speakerComponent = CloudHubSettings.DeviceComponent.OnBoardSpeaker;
                var resetCommandCode = CloudHubSettings.RegistrationCommandCodes.OnboardSpeakerImplant;
                var preResetCommandCode = CloudHubSettings.RegistrationCommandCodes.OnboardSpeakerVolumeDefaults;

                RegistrationUsbPacket resetOnboardSpeakerPacket = new(speakerComponent, resetCommandCode);
                RegistrationUsbPacket preResetOnboardSpeakerPacket = new(speakerComponent, preResetCommandCode);

                foreach (ICloudHubDeviceController device in cloudHubService.GetDevices())
                {
                    device.ResetInternalAmp(resetOnboardSpeakerPacket);
                    device.ResetInternalAmp(preResetOnboardSpeakerPacket);
                }
            }
        }

        public void ToggleMic(ICloudHubService cloudHubService)
        {
            // Passes no state; each device sets its mic LED itself, after SetMicMuteState has
            // updated storage.
            if (cloudHubService.IsDeviceReady())
            {
                foreach (ICloudHubDeviceController device in cloudHubService.GetDevices())
                {
                    device.SetMicLed();
                }
            }
        }

        public void SetMicMuteState(ICloudHubService cloudHubService, ICloudHubCallWell callWell)
        {
            // Only the microphone well affects the stored mic state. Muted and holding are copied
            // from the well, and a well without those capabilities counts as not muted and not
            // holding. The LED refresh follows; any other well changes nothing.
            if (callWell.DeviceTarget == AudioDeviceTarget.Microphone)
            {
                if (callWell is ICloudHubMuteable muteableWell)
                {
                    if(cloudHubService.Storage.MicMuted != muteableWell.IsMuted)
                    {
                        cloudHubService.Storage.MicMuted = muteableWell.IsMuted;
                    }
                }
                else
                {
                    cloudHubService.Storage.MicMuted = false;
                }

                if(callWell is ICloudHubHolding holdingWell)
                {
                    if(cloudHubService.Storage.MicHolding != holdingWell.IsHolding)
                    {
                        cloudHubService.Storage.MicHolding = holdingWell.IsHolding;
                    }
                }
                else
                {
                    cloudHubService.Storage.MicHolding = false;
                }

                ToggleMic(cloudHubService);
            }
        }

        public virtual void SetDevicePreSelection(ICloudHubService cloudHubService, AudioDeviceTarget selectedDevice)
        {
            // A real selection makes that device's well current without syncing it and without
            // checking device readiness, then sends its packet and the page-two header. Clearing
            // the selection (None) with no dial pad open and a blank current well moves focus to
            // the first non-blank well, or to the microphone. The LEDs are refreshed in every
            // case.
            cloudHubService.Storage.PreSelectedDevice = selectedDevice;

            if (selectedDevice != AudioDeviceTarget.None)
            {
                cloudHubService.Storage.SelectedCallWell = selectedDevice;
                cloudHubService.Storage.TryUpdateCallWellNavigators(cloudHubService.Storage.GetCurrentCallWell());
                object packet = cloudHubService.Storage.GetCurrentCallWell().ToCloudHubPacket(cloudHubService, 8);
                SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }
            else if (cloudHubService.Storage.DialPadDevice == AudioDeviceTarget.None && cloudHubService.Storage.GetCurrentCallWell().IsBlank)
            {
                var nonBlankCallwell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !c.IsBlank);
                if (nonBlankCallwell is not null)
                {
                    SetCurrentCallWell(cloudHubService, nonBlankCallwell.DeviceTarget);
                }
                else
                {
                    SetCurrentCallWell(cloudHubService, AudioDeviceTarget.Microphone);
                }
            }

            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        public virtual void SetBanner(ICloudHubService cloudHubService, ICloudHubBanner banner)
        {
            // The banner packet is built first and sent only when page two has a target screen;
            // the null-conditional access skips the send when the service, storage or page is
            // missing.
            BannerUsbPacket packet = banner.ToCloudHubPacket();           
            if (cloudHubService?.Storage?.PageTwo?.TargetScreen is not null)
            {
                SendPacket(cloudHubService, cloudHubService.Storage.PageTwo.TargetScreen, packet);
            }
        }
        
        /// <summary>
        /// Refreshes history for the page. Implementation is only provided for modes that actually support history like Launchpad and Master Volume
        /// For all other modes this gets dispatched here but sinks which will then have no effect
        /// </summary>
        /// <param name="cloudHubService"></param>
        public virtual void RefreshHistory(ICloudHubService cloudHubService)
        { 
    
        }
        #endregion Public Methods
    }
}
