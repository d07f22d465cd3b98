/*
 * Shared base for CloudHub display modes: it turns hardware key presses (call, context, dial pad,
 * device, volume, hold, release, settings) into actions on the service's storage, audio device
 * manager and button store. It also pushes USB packets for pages, call wells, banners and mic or
 * amp state to every connected device. Most shared state lives in cloudHubService.Storage: the
 * selected call well, the pre-selected device, the dial pad device and entry, and the mic flags.
 * Throughout the code, (AudioDeviceTarget)(-1) stands for "no device". When the current call well
 * changes, the steps run in order: set SelectedCallWell, Sync, send its packet, update navigators,
 * resend the page two header, then refresh LEDs. Concrete modes supply the abstract members, and
 * RepaintCurrentCallWell and RefreshPage are called from the shared code here.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9Theme;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.CallWell;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{

    /// <summary>
    /// Concrete modes derive from this and supply page rendering; the key handling and call well
    /// switching below are shared and may be overridden where virtual.
    /// </summary>
    public abstract class CloudHubModeBase : ICloudHubMode
    {
        /// <summary>
        /// Used for the warning in SendPacket and for the KPI entries logged when the settings and
        /// device keys are pressed.
        /// </summary>
        protected readonly ILogService _logService;
        /// <summary>
        /// Timer source for the current zero-key long press. Each new press of zero cancels and
        /// disposes the previous one, and a release cancels it, so only the latest press can fire
        /// the delayed "+" entry.
        /// </summary>
        protected CancellationTokenSource _zeroDialPadPressCancellationTokenSource;
        /// <summary>
        /// True from a zero-key press until the one-second timer fires or the key is released. The
        /// release sends "0" only while this is still true, so a long press enters "+" and a short
        /// press enters "0", never both.
        /// </summary>
        bool _zeroDialPadButtonPressed;

        /// <summary>
        /// Read by PressSettingsButton: Minimal switches to Full, and any other mode switches to
        /// Minimal.
        /// </summary>
        public abstract CloudHubMode Mode { get; }

        public CloudHubModeBase(ILogService logService)
        {
            _logService = logService;
        }

        public virtual void Render(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            // The page packet is built once, before queueing, and the same object is sent to every
            // device and to both screens.
            var pagePacket = page.ToCloudHubPacket(cloudHubService);

            // Page number 2 is stamped on the page packet and on each row packet below, so all of
            // them address the same page.
            pagePacket.PageNumber = 2;

            // The sending runs later as an action on the service queue; the device list and the
            // row packets are read when that action runs, not when Render is called.
            cloudHubService.QueueService.Queue.Enqueue(() =>
            {
                System.Collections.Generic.IEnumerable<ICloudHubDeviceController> devices = new System.Collections.Generic.List<ICloudHubDeviceController>();
                // Starts from an empty list and only takes GetDevices when it has any element, so
                // with no devices the loop does nothing.
                if (cloudHubService.GetDevices().Any())
                {
                    devices = cloudHubService.GetDevices();
                }

                foreach (var device in devices)
                {
                    device.SendToDevice(VirtualDevice.CloudHubFourCalls, pagePacket);
                    device.SendToDevice(VirtualDevice.CloudHubFunction, pagePacket);

                    // Row packets are fetched per device. Only SimpleCallWellUsbPacket and
                    // BlankRowPacket entries are sent; any other packet type from the page is
                    // skipped here.
                    foreach (var packet in page.GetAllUsbPackets(cloudHubService))
                    {
                        if (packet is SimpleCallWellUsbPacket)
                        {
                            var pktObject = (SimpleCallWellUsbPacket)packet;

                            pktObject.PageNumber = 2;
                            // The row is shifted down by one before sending, e.g. a packet built
                            // for row 1 is sent as row 2.
                            pktObject.Row++;
                            device.SendToDevice(VirtualDevice.CloudHubFourCalls, pktObject);
                            device.SendToDevice(VirtualDevice.CloudHubFunction, pktObject);
                        }

                        if (packet is BlankRowPacket)
                        {
                            var pktObject = (BlankRowPacket)packet;

                            pktObject.PageNumber = 2;
                            pktObject.Row++;
                            device.SendToDevice(VirtualDevice.CloudHubFourCalls, pktObject);
                            device.SendToDevice(VirtualDevice.CloudHubFunction, pktObject);
                        }
                    }
                }
            });


        }

        /// <summary>
        /// Empty in the base; a mode that overrides it adds its own unloading work.
        /// </summary>
        public virtual void OnUnloading(ICloudHubService cloudHubService)
        {
        }

        /// <summary>
        /// Repaints the current call well only when it is a cloud dial tone call well or its
        /// unsupervised conference variant. The Sync result is passed on so the mode repaints just
        /// what Sync reported.
        /// </summary>
        public void UpdateCdtExclusiveHold(ICloudHubService cloudHubService)
        {
            var cdtCallWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubCallWell;

            if (cdtCallWell != null)
            {
                var syncResult = cdtCallWell.Sync(cloudHubService);
                RepaintCurrentCallWell(cloudHubService, cdtCallWell, syncResult);
            }


            // The current call well is fetched again and tested against the second type on its
            // own.
            var cdtUncConfCallWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubUnsupervisedConferenceCallWell;

            if (cdtUncConfCallWell != null)
            {
                var syncResult = cdtUncConfCallWell.Sync(cloudHubService);
                RepaintCurrentCallWell(cloudHubService, cdtUncConfCallWell, syncResult);
            }
        }

        public void UpdateSipDynamicSpeedDials(ICloudHubService cloudHubService, bool isRegistered)
        {
            // An unchanged registration state returns early, so repeated notifications do nothing.
            if (cloudHubService.Storage.IsSipDynamicIntercomRegistered == isRegistered)
                return;

            cloudHubService.Storage.IsSipDynamicIntercomRegistered = isRegistered;

            // With no ready device only the flag is stored. Both pages are refreshed, limited to
            // SipDynamicIntercom buttons, only when a device is ready.
            if (cloudHubService.IsDeviceReady())
            {
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.SipDynamicIntercom);
                RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.SipDynamicIntercom);
            }
        }

        public void UpdateMasterVolume(ICloudHubService cloudHubService, int masterVolume)
        {
            // Nothing is computed or sent until a device is ready.
            if (!cloudHubService.IsDeviceReady())
                return;

            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            // Only a blank current call well is given the master volume here.
            if (callWell.IsBlank)
            {
                // Master volume is scaled by 0.3 and rounded up: 50 gives 15, 7 gives ceil(2.1) =
                // 3, and 0 gives 0.
                var volume = (int)Math.Ceiling(masterVolume * 0.3);

                // We don't want the call wells to be completely muted even if the volume is at min (0).
                if (masterVolume > 0)
                    volume = Math.Max(1, volume);


                // If this returns null, SendPacket drops it.
                var packet = callWell.TryGetVolumePacketOnVolumeChanged(cloudHubService, volume, VolumeChangeSourceType.VolumeButton);
                SendPacket(cloudHubService, VirtualDevice.CloudHubFunction, packet);
            }
        }

        /// <summary>
        /// Common send path for single packets: it goes to the given screen on every device.
        /// </summary>
        protected void SendPacket(ICloudHubService cloudHubService, VirtualDevice screen, object packet)
        {
            if (packet == null)
                return;

            // While recordings are pending nothing is sent at all; the packet is dropped, not kept
            // for later.
            if (cloudHubService.Storage.HasPendingRecordings)
                return;

            foreach (var device in cloudHubService.GetDevices())
            {
                // Pattern matching hands SendToDevice the packet under its concrete type. A new
                // packet type needs its own case here, otherwise it falls to the default branch
                // and is never sent.
                switch (packet)
                {
                    case ButtonUsbPacket button:
                        device.SendToDevice(screen, button);
                        break;
                    case ButtonSimpleUsbPacket buttonSimple:
                        device.SendToDevice(screen, buttonSimple);
                        break;
                    case HistoryButtonUsbPacket history:
                        device.SendToDevice(screen, history);
                        break;
                    case RemoveButtonPacket remove:
                        device.SendToDevice(screen, remove);
                        break;
                    case RowUsbPacket row:
                        device.SendToDevice(screen, row);
                        break;
                    case SimpleCallWellUsbPacket callWell:
                        device.SendToDevice(screen, callWell);
                        break;
                    case BlankRowPacket blankRow:
                        device.SendToDevice(screen, blankRow);
                        break;
                    case VolumeUsbPacket volume:
                        device.SendToDevice(screen, volume);
                        break;
                    case BannerUsbPacket banner:
                        device.SendToDevice(screen, banner);
                        break;
                    default:
                        // The warning is logged once per device, and not at all when there are no
                        // devices.
                        _logService.Warn($"CloudHub packet type {packet} does not have a valid Send method and will have no effect");
                        break;
                }
            }
        }

        /// <summary>
        /// Set the refresh to the combined page two which is the header/navigators/active call well.
        /// </summary>
        protected virtual void HandlePageHeaderAndNavigators(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            // A null page or pending recordings send nothing; otherwise the whole page packet is
            // rebuilt for each device and sent to the page's own target screen.
            if (page != null && !cloudHubService.Storage.HasPendingRecordings)
            {
                foreach (var device in cloudHubService.GetDevices())
                {
                    device.SendToDevice(page.TargetScreen, page.ToCloudHubPacket(cloudHubService));
                }
            }
        }

        /// <summary>
        /// Empty in the base.
        /// </summary>
        public virtual void UpdateNavigators(ICloudHubService cloudHubService)
        {
        }

        /// <summary>
        /// Both key-down and key-up are passed to the page, together with the button's index on
        /// that page.
        /// </summary>
        public virtual void PressCallButton(ICloudHubService cloudHubService, int buttonPageIndex, ICloudHubPage page, bool isKeyDown)
        {
            page.ButtonPressed(cloudHubService, buttonPageIndex, isKeyDown);
        }

        public virtual void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            // Context keys 0 to 2 belong to page one's navigators, and keys 3 and up belong to
            // page two's, re-based by subtracting 3. For example, index 4 selects page two with
            // navigatorIndex 1, which is Middle.
            var pageNavigators = index < 3 ? cloudHubService.Storage.PageOneNavigators : cloudHubService.Storage.PageTwoNavigators;
            var navigatorIndex = index < 3 ? index : (index - 3);

            ICloudHubPageNavigator navigator = null;
            // Only 0, 1 and 2 map to Left, Middle and Right. Index 6 or higher leaves navigator
            // null, and so does an empty slot; either way the press is ignored.
            switch (navigatorIndex)
            {
                case 0: navigator = pageNavigators.Left; break;
                case 1: navigator = pageNavigators.Middle; break;
                case 2: navigator = pageNavigators.Right; break;
            }

            if (navigator != null)
                navigator.Invoke(cloudHubService, pressed);
        }

        /// <summary>
        /// Dial pad keys are entered on release, not on press. Zero is the exception: its press
        /// starts a one-second timer that enters "+" for a long press, and its release enters "0"
        /// only if the timer has not fired.
        /// </summary>
        public virtual void PressDialPadButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            // Maps the hardware key index to the character sent to the dial pad.
            var dialpadString = CloudHubDialPadIndexCharacterMap[index];
            var targetDevice = GetDialPadDevice(cloudHubService);

            // When no dial pad device can be resolved the key does nothing, and zero's timer is
            // not started.
            if (targetDevice == (AudioDeviceTarget)(-1))
                return;

            if (pressed)
            {
                if (dialpadString == "0")
                {
                    // Zero is special, we need to start a long press timer.
                    _zeroDialPadPressCancellationTokenSource?.Cancel();
                    _zeroDialPadPressCancellationTokenSource?.Dispose();
                    _zeroDialPadPressCancellationTokenSource = new System.Threading.CancellationTokenSource();
                    // Captured locally so the callback checks its own press's source, not one that
                    // a later press has replaced.
                    var localToken = _zeroDialPadPressCancellationTokenSource;

                    _zeroDialPadButtonPressed = true;
                    // After 1000 ms the continuation queues the long-press work on the service
                    // queue. Cancelling the token, by a release or a new press, suppresses it.
                    cloudHubService.TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(1000), localToken.Token, _ =>
                    {
                        cloudHubService.QueueService.Queue.Enqueue(() =>
                        {
                            // Checked again inside the queued action, because the key can be
                            // released after the delay ends but before the queue runs this action.
                            if (!localToken.IsCancellationRequested)
                            {
                                // "+" is entered only if the dial pad still resolves to the same
                                // device as at the press. The flag is cleared either way, so the
                                // later release enters nothing.
                                if (GetDialPadDevice(cloudHubService) == targetDevice)
                                {
                                    cloudHubService.ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CloudHub, targetDevice, null, "+");
                                }
                                _zeroDialPadButtonPressed = false;
                            }
                        });
                    });

                    return;
                }
            }
            else if (dialpadString == "0")
            {
                // Release button pressed, cancel any timeout occurring.
                _zeroDialPadPressCancellationTokenSource?.Cancel();

                // Still true means the timer has not fired, so this was a short press and "0" is
                // entered now. If the timer already fired, the release only cancels.
                if (_zeroDialPadButtonPressed)
                {
                    cloudHubService.ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CloudHub, targetDevice, null, dialpadString);
                    _zeroDialPadButtonPressed = false;
                    return;
                }
            }
            else
            {
                // Every key other than zero is entered here, on its release; pressing those keys
                // does nothing.
                cloudHubService.ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CloudHub, targetDevice, null, dialpadString);
            }
        }

        /// <summary>
        /// Resolves the dial pad's device in this order: the existing dial pad device, then the
        /// pre-selected device. Next comes the current call well's device when it wraps a cloud
        /// dial tone or PBX call well item. After that, the default C2C device if C2C is
        /// registered, else the default dial tone device if CDT is registered, else
        /// (AudioDeviceTarget)(-1).
        /// </summary>
        private AudioDeviceTarget GetDialPadDevice(ICloudHubService cloudHubService)
        {
            // If the device was already set, we want to the return it even if the call well has switch.
            if (cloudHubService.Storage.DialPadDevice != (AudioDeviceTarget)(-1))
                return cloudHubService.Storage.DialPadDevice;

            if (cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                return cloudHubService.Storage.PreSelectedDevice;

            var currentCallWell = cloudHubService.Storage.GetCurrentCallWell();
            if (currentCallWell != null)
            {
                // Call wells wrapping any other item kind fall through to the registration
                // defaults below.
                var underlying = currentCallWell.GetUnderlying();

                if (underlying is CloudDialToneCallWellItemBase ||
                    underlying is PbxCallWellItemBase)
                {
                    return currentCallWell.DeviceTarget;
                }
            }

            // C2C wins over CDT when both are registered.
            if (cloudHubService.Storage.IsC2CRegistered)
                return cloudHubService.AudioDeviceManager.GetDefaultDevice(CallType.C2C);

            else if (cloudHubService.Storage.IsCdtRegistered)
                return cloudHubService.AudioDeviceManager.GetDefaultDevice(CallType.DialTone);

            return (AudioDeviceTarget)(-1);
        }

        public virtual void PressSettingsButton(ICloudHubService cloudHubService, bool pressed)
        {
            // The settings key acts only on press.
            if (pressed)
            {
                // A pending pre-select is released before the mode switches.
                if (cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                var switchModeTo = Mode == CloudHubMode.Minimal ? CloudHubMode.Full : CloudHubMode.Minimal;
                cloudHubService.ModeFactory.SwitchMode(switchModeTo);

                _logService.Kpi("Volume key used on CloudHub.");
            }
        }

        /// <summary>
        /// On press the priority is: release a pre-select, else close an open dial pad, else start
        /// lowering the current call well's volume. On release it always stops the volume change on
        /// the current call well, even when the press was used by one of the earlier steps.
        /// </summary>
        public virtual void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                {
                    // While a device is pre-selected, the volume keys release the pre-select instead.
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                    return;
                }

                if (cloudHubService.Storage.DialPadDevice != (AudioDeviceTarget)(-1))
                {
                    // While dialpad is open, the vol key is just an easy way to close it.
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                    return;
                }

                var callWell = cloudHubService.Storage.GetCurrentCallWell();
                callWell.StartChangingVolume(cloudHubService, increase: false);
            }
            else
            {
                var callWell = cloudHubService.Storage.GetCurrentCallWell();
                callWell.StopChangingVolume(cloudHubService);
            }
        }

        /// <summary>
        /// Same steps as PressVolumeDownButton, but with increase: true.
        /// </summary>
        public virtual void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                {
                    // While a device is pre-selected, the volume keys release the pre-select instead.
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                    return;
                }

                if (cloudHubService.Storage.DialPadDevice != (AudioDeviceTarget)(-1))
                {
                    // While dialpad is open, the vol key is just an easy way to close it.
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                    return;
                }

                var callWell = cloudHubService.Storage.GetCurrentCallWell();
                callWell.StartChangingVolume(cloudHubService, increase: true);
            }
            else
            {
                var callWell = cloudHubService.Storage.GetCurrentCallWell();
                callWell.StopChangingVolume(cloudHubService);
            }
        }

        /// <summary>
        /// Acts on press only. It resolves the key's device, then takes the first matching case: a
        /// device toggle armed for the current call well, a call well waiting to complete a
        /// conference (joined through either leg-1 transfer conference type), or the dial pad open
        /// on this same device. Otherwise it pre-selects the device, removes its pre-select, or
        /// switches to its call well.
        /// </summary>
        public virtual void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            if (pressed)
            {
                // Index 0, 1 and 2 map to the left handset, microphone and right handset. Any
                // other index keeps Microphone and logs no KPI entry.
                AudioDeviceTarget deviceTarget = AudioDeviceTarget.Microphone;

                if (index == 0)
                {
                    deviceTarget = AudioDeviceTarget.Left_Handset;
                    _logService.Kpi("Left Handset preselected key used on CloudHub.");
                }
                else if (index == 1)
                {
                    deviceTarget = AudioDeviceTarget.Microphone;
                    _logService.Kpi("Mic preselected key used on CloudHub.");
                }
                else if (index == 2)
                {
                    deviceTarget = AudioDeviceTarget.Right_Handset;
                    _logService.Kpi("Right Handset preselected key used on CloudHub.");
                }

                // An unusable device raises a failure notification, but processing goes on;
                // baseDeviceSupport then blocks toggling or pre-selecting it.
                bool deviceUsable = cloudHubService.AudioDeviceManager.IsDeviceUsable(deviceTarget);
                if (!deviceUsable)
                {
                    cloudHubService.AudioDeviceManager.UpdateNotificationsDeviceFailed(deviceTarget, false);
                }
                // The right handset also needs EnableExtraDevice. A usable right handset with
                // EnableExtraDevice false gives false, while a usable left handset gives true.
                bool baseDeviceSupport = deviceUsable && (cloudHubService.AudioDeviceManager.EnableExtraDevice || deviceTarget != AudioDeviceTarget.Right_Handset);

                var callWell = cloudHubService.Storage.GetCurrentCallWell();

                // A toggle armed for this exact call well is used up by this press. The device is
                // toggled only when supported and when the call well implements
                // ICloudHubCallWellToggle, but ToggleDeviceFrom is cleared either way.
                if (cloudHubService.Storage.ToggleDeviceFrom == callWell)
                {
                    if (baseDeviceSupport)
                    {
                        if (callWell is ICloudHubCallWellToggle toggle)
                        {
                            toggle.ToggleDevice(cloudHubService, deviceTarget);
                        }
                    }

                    cloudHubService.Storage.ToggleDeviceFrom = null;
                }
                else if (cloudHubService.Storage.GetCallwellToCompleteConferenceWith() == callWell)
                {
                    (callWell as PbxCloudHubTransferConferenceLeg1CallWell)?.DeviceButtonPressJoin(cloudHubService, deviceTarget);
                    (callWell as CloudDialToneCloudHubTransferConferenceLeg1CallWell)?.DeviceButtonPressJoin(cloudHubService, deviceTarget);
                }
                else if (cloudHubService.Storage.DialPadDevice == deviceTarget)
                {
                    // Pressing the key of the device whose dial pad is open closes that dial pad.
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                }
                else
                {
                    // A dial pad open on a different device is closed before the new device is
                    // acted on.
                    if (cloudHubService.Storage.DialPadDevice != (AudioDeviceTarget)(-1))
                    {
                        cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);

                        // Might need to release extension of PBX dialpad item that was cleared upon closing.
                        var anyPbxConnectionActive = cloudHubService.ButtonStore.GetConnectionStore().GetAllConnections()
                            .Any(x => x is PbxConnection pc && (pc.InvokeMode == PbxInvokeMode.InviteFarEnd || pc.InvokeMode == PbxInvokeMode.AutoAnswerFarEnd));

                        // Must track pending dial if we are cancelling a dt dialpad progress here.
                        // It will be released by the subsequent call to ToggleDialToneDialPad.
                        var callWellDialToneDialPadItem = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                        // The carried-over values are the item's selected extension number, typed
                        // text and preferred line appearance. This runs only when such an item
                        // exists, no CDT exclusive hold is active, and no PBX connection is in
                        // InviteFarEnd or AutoAnswerFarEnd mode.
                        if (callWellDialToneDialPadItem != null && !cloudHubService.ButtonStore.IsAnyCdtExclusiveHold && anyPbxConnectionActive == false)
                        {
                            cloudHubService.ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Dummy, deviceTarget, callWellDialToneDialPadItem.DialPadButtonPad.SelectedExtension.ExtensionNumber, callWellDialToneDialPadItem.DialPadButtonPad.TextBoxString, true,
                                callWellDialToneDialPadItem.DialPadButtonPad.PreferredLineAppearance);
                        }
                    }

                    // Pressing the key of the device that is already pre-selected releases the
                    // pre-select, so the key works as a toggle.
                    if (cloudHubService.Storage.PreSelectedDevice == deviceTarget)
                    {
                        cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                    }
                    else if (cloudHubService.Storage.GetCallWells().First(c => c.DeviceTarget == deviceTarget).IsBlank)
                    {
                        // Reached when this device's call well is blank; the lookup above uses
                        // First, which throws InvalidOperationException if no call well has this
                        // device target. A supported device is pre-selected by setting its flag on
                        // the audio device manager.
                        if (baseDeviceSupport)
                        {
                            switch (deviceTarget)
                            {
                                case AudioDeviceTarget.Microphone:
                                    cloudHubService.AudioDeviceManager.IsMicrophonePreselected = true;
                                    break;
                                case AudioDeviceTarget.Left_Handset:
                                    cloudHubService.AudioDeviceManager.IsLeftHandsetPreselected = true;
                                    break;
                                case AudioDeviceTarget.Right_Handset:
                                    cloudHubService.AudioDeviceManager.IsRightHandsetPreselected = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Here the device has an active call well: any other pre-select is
                        // released, and then that call well becomes current.
                        if (cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                        {
                            // Must release the pre-select if reporting button pressed from CloudHub.
                            cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                        }

                        SetCurrentCallWell(cloudHubService, deviceTarget);

                        // After the call well has been set the LED's must be refreshed
                        cloudHubService.Storage.Leds.RefreshIfSynced();
                    }
                }
            }
        }

        /// <summary>
        /// Only call wells that implement ICloudHubHoldable react; for others the key does nothing.
        /// </summary>
        public virtual void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                (cloudHubService.Storage.GetCurrentCallWell() as ICloudHubHoldable)?.HoldButtonPress(cloudHubService);
            }
        }

        /// <summary>
        /// Unlike hold, release is sent to whatever call well is current, on press only.
        /// </summary>
        public virtual void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                cloudHubService.Storage.GetCurrentCallWell().ReleaseButtonPress(cloudHubService);
            }
        }

        /// <summary>
        /// Makes the device's call well current. It syncs the call well and, when a device is
        /// ready, sends its packet to the function screen and updates the navigators. The page two
        /// header is sent even when no device is ready. LEDs are not refreshed here; callers such
        /// as PressDeviceButton do that.
        /// </summary>
        public void SetCurrentCallWell(
            ICloudHubService cloudHubService,
            AudioDeviceTarget audioDeviceTarget)
        {
            cloudHubService.Storage.SelectedCallWell = audioDeviceTarget;

            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            // If GetCurrentCallWell returns null, only SelectedCallWell has changed.
            if (callWell != null)
            {
                callWell.Sync(cloudHubService);

                if (cloudHubService.IsDeviceReady())
                {
                    var packet = cloudHubService.Storage.GetCurrentCallWell().ToCloudHubPacket(cloudHubService);
                    SendPacket(cloudHubService, VirtualDevice.CloudHubFunction, packet);

                    cloudHubService.Storage.TryUpdateCallWellNavigators(callWell);
                }

                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }

        /// <summary>
        /// Sends the logo page to both screens of every device directly, bypassing SendPacket, so
        /// pending recordings do not hold it back; then the LEDs are turned off.
        /// </summary>
        public void OnLogOff(ICloudHubService cloudHubService)
        {
            var logoPagePacket = PageUsbPacket.LogoPage();
            foreach (var device in cloudHubService.GetDevices())
            {
                device.SendToDevice(VirtualDevice.CloudHubFourCalls, logoPagePacket);
                device.SendToDevice(VirtualDevice.CloudHubFunction, logoPagePacket);
            }

            cloudHubService.Storage.Leds.TurnOff();
        }

        /// <summary>
        /// Acts only when the given call well is the current one; updates for other call wells are
        /// ignored.
        /// </summary>
        public void RefreshCallDuration(ICloudHubService cloudHubService, ICloudHubCallWell callWell)
        {
            if (callWell == cloudHubService.Storage.GetCurrentCallWell())
            {
                var syncResult = callWell.Sync(cloudHubService);
                // Both NeedsRepaint and a ready device are needed to refresh the LEDs and resend
                // the call well packet.
                if (syncResult.HasFlag(CloudHubCallWellSyncResult.NeedsRepaint) && cloudHubService.IsDeviceReady())
                {
                    if (syncResult.HasFlag(CloudHubCallWellSyncResult.NeedsRepaint))
                    {
                        cloudHubService.Storage.Leds.RefreshIfSynced();
                    }

                    // Send the whole packet if any part of it has changed.
                    var packet = callWell.ToCloudHubPacket(cloudHubService);
                    SendPacket(cloudHubService, VirtualDevice.CloudHubFunction, packet);
                }

                // Header changes update the navigators and resend the page two header even when no
                // device is ready.
                if (syncResult.HasFlag(CloudHubCallWellSyncResult.HeaderChanged))
                {
                    cloudHubService.Storage.TryUpdateCallWellNavigators(callWell);

                    // Refresh the header NOW, just one continuous away.
                    HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        /// <summary>
        /// A real device means the dial pad is open on it with this entry. (AudioDeviceTarget)(-1)
        /// clears DialPadDevice, and the view then moves to a suitable call well.
        /// </summary>
        public void RefreshDialPadProgress(ICloudHubService cloudHubService, string entry, AudioDeviceTarget deviceTarget)
        {
            // Refresh the dialpad with new entry, which may be integrated into the expected call well.
            if (deviceTarget != (AudioDeviceTarget)(-1))
            {
                // The pre-select is released only when the dial pad opens, that is, while
                // DialPadDevice is still none; later entries leave it alone.
                if (cloudHubService.Storage.DialPadDevice == (AudioDeviceTarget)(-1) && cloudHubService.Storage.PreSelectedDevice != (AudioDeviceTarget)(-1))
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                cloudHubService.Storage.DialPadDevice = deviceTarget;
                // True when the entry switches between empty and non-empty, e.g. "" to "5" or "5"
                // to ""; "5" to "56" gives false. When true, HeaderChanged is added to the repaint
                // below.
                var entryOffOrOn = string.IsNullOrEmpty(cloudHubService.Storage.DialPadEntry) != string.IsNullOrEmpty(entry);
                cloudHubService.Storage.DialPadEntry = entry;

                if (cloudHubService.Storage.DialPadDevice != cloudHubService.Storage.SelectedCallWell)
                {
                    // We should switch to the relevant call well now.
                    SetCurrentCallWell(cloudHubService, cloudHubService.Storage.DialPadDevice);
                }
                else
                {
                    // We're already on correct call well, just refresh.
                    var callWell = cloudHubService.Storage.GetCurrentCallWell();
                    callWell.Sync(cloudHubService);
                    RepaintCurrentCallWell(cloudHubService, callWell, entryOffOrOn ? CloudHubCallWellSyncResult.HeaderChanged | CloudHubCallWellSyncResult.NeedsRepaint : CloudHubCallWellSyncResult.NeedsRepaint);
                }
            }
            else
            {
                // Kept so the call well the dial pad was on can be synced below.
                var previousDialPadDevice = cloudHubService.Storage.DialPadDevice;
                cloudHubService.Storage.DialPadDevice = deviceTarget;
                cloudHubService.Storage.DialPadEntry = entry;

                var currentCallWellIsBlank = true;
                var currentCallWellDeviceTarget = (AudioDeviceTarget)(-1);
                // If GetCurrentCallWell throws ArgumentOutOfRangeException, the defaults stand:
                // the call well counts as blank with no device, so the code below switches call
                // wells.
                try { var currentCallWell = cloudHubService.Storage.GetCurrentCallWell(); currentCallWellIsBlank = currentCallWell.IsBlank; currentCallWellDeviceTarget = currentCallWell.DeviceTarget; } catch (ArgumentOutOfRangeException) { }

                // With no pre-select and a blank current call well, the view moves to another call
                // well; otherwise the current one is synced and repainted with both flags.
                if (cloudHubService.Storage.PreSelectedDevice == (AudioDeviceTarget)(-1) && currentCallWellIsBlank)
                {
                    if (previousDialPadDevice != (AudioDeviceTarget)(-1))
                    {
                        // We may need to sync the call well we came from?
                        if (currentCallWellDeviceTarget == previousDialPadDevice && previousDialPadDevice != AudioDeviceTarget.Microphone)
                        {
                            // The call well of the device the dial pad was on is synced again, but
                            // only when it is still current and is not the microphone.
                            var prevCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => c.DeviceTarget == previousDialPadDevice);
                            if (prevCallWell != null)
                            {
                                prevCallWell.Sync(cloudHubService);
                            }
                        }
                    }

                    // We should switch to the first non blank call well now.
                    var nextCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !c.IsBlank);

                    // Takes the first non-blank call well in GetCallWells order, or the microphone
                    // when all are blank.
                    SetCurrentCallWell(cloudHubService, nextCallWell?.DeviceTarget ?? AudioDeviceTarget.Microphone);
                }
                else
                {
                    var callWell = cloudHubService.Storage.GetCurrentCallWell();
                    callWell.Sync(cloudHubService);
                    RepaintCurrentCallWell(cloudHubService, callWell, CloudHubCallWellSyncResult.NeedsRepaint | CloudHubCallWellSyncResult.HeaderChanged);
                }
            }

            // After the dialPad has been updated the LEDs also had to change.
            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Sends the clear packets for rows 1 and 2 (row &lt; 3) through SendPacket to the page's
        /// screen; a null page does nothing.
        /// </summary>
        public void ClearPage(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            if (page != null)
            {
                for (int row = 1; row < 3; row++)
                {
                    foreach (var packet in page.GetClearPagePackets(row))
                    {
                        SendPacket(cloudHubService, page.TargetScreen, packet);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only when the current call well is a PBX call well matching the connection's
        /// call model; other connections are ignored.
        /// </summary>
        public void UpdatePbxCallWellVolume(ICloudHubService cloudHubService, IConnectionUnderlying connectionUnderlying, int volume)
        {
            var pbxCallwell = cloudHubService.Storage.GetCurrentCallWell() as ICloudHubPbxCallWell;

            if (pbxCallwell != null)
            {
                if (connectionUnderlying is ICallModel callModel && pbxCallwell.IsMatched(callModel))
                {
                    // Scaled by 0.3 and truncated, unlike the rounding up in UpdateMasterVolume:
                    // 50 gives 15, while 3 gives 0.
                    var volumeVal = (int)(volume * 0.3);

                    if (cloudHubService.IsDeviceReady())
                    {
                        var packet = cloudHubService.Storage.GetCurrentCallWell().TryGetVolumePacketOnVolumeChanged(cloudHubService, volumeVal, VolumeChangeSourceType.VolumeButton);
                        SendPacket(cloudHubService, VirtualDevice.CloudHubFunction, packet);
                    }
                }
            }
        }

        /// <summary>
        /// Only when a device is ready, each device gets the off packet and then the on packet, in
        /// that order.
        /// </summary>
        public void ResetInternalAmp(ICloudHubService cloudHubService)
        {
            if (cloudHubService.IsDeviceReady())
            {
                CloudHubSettings.RegistrationCommandCodes disableResetPacket = CloudHubSettings.RegistrationCommandCodes.InternalAmpOffPacket;
                CloudHubSettings.RegistrationCommandCodes enableResetPacket = CloudHubSettings.RegistrationCommandCodes.InternalAmpOnPacket;

                var disableResetPacketObject = new RegistrationUsbPacket(CloudHubSettings.DeviceComponent.CloudHub, disableResetPacket);
                var enableResetPacketObject = new RegistrationUsbPacket(CloudHubSettings.DeviceComponent.CloudHub, enableResetPacket);

                foreach (var device in cloudHubService.GetDevices())
                {
                    device.ResetInternalAmp(disableResetPacketObject);
                    device.ResetInternalAmp(enableResetPacketObject);
                }
            }
        }

        /// <summary>
        /// Works out the required mic and relay state and sends it as an explicit on or off code to
        /// each device, only when a device is ready.
        /// </summary>
        public void ToggleMic(ICloudHubService cloudHubService)
        {
            if (cloudHubService.IsDeviceReady())
            {
                // The mic is on only if it is routed to CloudHub (or only the virtual device is
                // connected), MicOn is set, and it is neither muted nor holding; if any condition
                // fails, the off code is sent.
                var micState = (cloudHubService.IsVirtualOnlyConnected() || cloudHubService.Storage.MicInputSetToCloudHub) &&
                                    cloudHubService.Storage.MicOn &&
                                    !cloudHubService.Storage.MicMuted &&
                                    !cloudHubService.Storage.MicHolding;

                RegistrationCommandCodes micStatePacket = micState
                    ? RegistrationCommandCodes.CloudHubMicAndRelayOn
                    : RegistrationCommandCodes.CloudHubMicAndRelayOff;

                var micStatePacketObject = new RegistrationUsbPacket(DeviceComponent.CloudHub, micStatePacket);
                foreach (var device in cloudHubService.GetDevices())
                {
                    device.ToggleMic(micStatePacketObject);
                }
            }
        }

        /// <summary>
        /// Only microphone call wells change the mic flags. A call well without mute or hold
        /// support resets that flag to false, and ToggleMic then sends the resulting state.
        /// </summary>
        public void SetMicMuteState(ICloudHubService cloudHubService, ICloudHubCallWell callWell)
        {
            if (callWell.DeviceTarget == AudioDeviceTarget.Microphone)
            {
                if (callWell is ICloudHubMuteable muteable)
                {
                    if (cloudHubService.Storage.MicMuted != muteable.IsMuted)
                    {
                        cloudHubService.Storage.MicMuted = muteable.IsMuted;
                    }
                }
                else
                {
                    cloudHubService.Storage.MicMuted = false;
                }

                if (callWell is ICloudHubHolding holding)
                {
                    if (cloudHubService.Storage.MicHolding != holding.IsHolding)
                    {
                        cloudHubService.Storage.MicHolding = holding.IsHolding;
                    }
                }
                else
                {
                    cloudHubService.Storage.MicHolding = false;
                }

                ToggleMic(cloudHubService);
            }
        }

        /// <summary>
        /// Stores the pre-selected device and refreshes the LEDs in every case. A real device makes
        /// its call well current and repaints it with the page two header. (AudioDeviceTarget)(-1)
        /// releases the pre-select, and if no dial pad is open and the current call well is blank,
        /// the view moves on.
        /// </summary>
        public virtual void SetDevicePreSelection(ICloudHubService cloudHubService, AudioDeviceTarget selectedDevice)
        {
            cloudHubService.Storage.PreSelectedDevice = selectedDevice;

            if (selectedDevice != (AudioDeviceTarget)(-1))
            {
                // Unlike SetCurrentCallWell, the call well is not synced before its packet is
                // sent.
                cloudHubService.Storage.SelectedCallWell = selectedDevice;

                cloudHubService.Storage.TryUpdateCallWellNavigators(cloudHubService.Storage.GetCurrentCallWell());

                var packet = cloudHubService.Storage.GetCurrentCallWell().ToCloudHubPacket(cloudHubService);
                SendPacket(cloudHubService, VirtualDevice.CloudHubFunction, packet);
                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }
            else if (cloudHubService.Storage.DialPadDevice == (AudioDeviceTarget)(-1) && cloudHubService.Storage.GetCurrentCallWell().IsBlank)
            {
                // Takes the first non-blank call well in GetCallWells order; when all are blank
                // the microphone is used.
                var nextCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !c.IsBlank);
                if (nextCallWell != null)
                {
                    SetCurrentCallWell(cloudHubService, nextCallWell.DeviceTarget);
                }
                else
                {
                    //Force call well trader when no active calls when releasing preSelected device.
                    SetCurrentCallWell(cloudHubService, AudioDeviceTarget.Microphone);
                }
            }

            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Banners go through SendPacket to page two's target screen, so they are dropped while
        /// recordings are pending or when ToCloudHubPacket returns null.
        /// </summary>
        public virtual void SetBanner(ICloudHubService cloudHubService, ICloudHubBanner banner)
        {
            var packet = banner.ToCloudHubPacket();
            SendPacket(cloudHubService, cloudHubService.Storage.PageTwo.TargetScreen, packet);
        }

        /// <summary>
        /// Empty in the base.
        /// </summary>
        public virtual void RefreshHistory(ICloudHubService cloudHubService)
        {
        }

        /// <summary>
        /// The members from here on are supplied by each concrete mode.
        /// </summary>
        public abstract void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false);

        public abstract void UpdatePages(ICloudHubService cloudHubService, System.Collections.Generic.IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache);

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
    }
}
