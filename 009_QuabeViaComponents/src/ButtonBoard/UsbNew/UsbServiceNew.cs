/*
 * Drives the USB button board. It opens the device through a factory, packs button, LED, LCD,
 * ticker and status packets into 65-byte reports, and mirrors most of them to the virtual board.
 * Input reports are moved onto the synchronizer's priority queue and decoded there. Each decoded
 * 32-bit button map goes into a subject, where Scan pairs it with the previous map so an XOR shows
 * which bits changed. Changed keys go to the current mode's handlers. The send paths dereference
 * _buttonBoardService, so InitializeContext has to run before Open or any send.
 */
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Audio;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.Usb;
using QuabeVia.Components.ButtonBoard.UsbNew.Buttons;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using System;
using System.Collections;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9UsbLibrary.Universal;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class UsbServiceNew : IUsbServiceNew
    {
        #region Constants

        private const string EMPTY_BUTTON = "EmptyButton";
        #endregion

        #region Instances
        private readonly ILogService _logService;
        private readonly IButtonBoardSettingsService _buttonBoardSettingsService;
        private readonly IUsbPacketEventFilter _usbPacketEventFilter;
        private readonly ITaskFactory _taskFactory;
        private readonly IButtonBoardModeFactory _buttonBoardModeFactory;
        private readonly IButtonBoardButtonStorage _buttonBoardButtonStorage;
        private readonly IAudioDeviceManager _audioDeviceManager;
        /// <summary>
        /// Shared with the synchronizer. Decoding of incoming reports, queued LED changes and
        /// button blanking on Dispose all run as actions on this queue.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;

        /// <summary>
        /// Replaced on each TryFindDevice call and may be null when no hardware was found. The
        /// hardware send then skips the write because of the null-conditional call.
        /// </summary>
        private ISpecifiedDevice _specifiedDevice;
        private readonly ISpecifiedDeviceFactory _specifiedDeviceFactory;

        /// <summary>
        /// Receives every button_map decoded from a 0x88 report. Nothing consumes it until
        /// Initialize creates the Scan subscription.
        /// </summary>
        private Subject<uint> ButtonMapStream { get; } = new Subject<uint>();
        private IDisposable _buttonMapStreamSubscription;
        
        private IButtonBoardService _buttonBoardService;
        #endregion

        #region Events
        /// <summary>
        /// Raised by Open with InitializedDeviceName, only after Initialize succeeds.
        /// </summary>
        public event Action<string> DeviceInitialized;
        #endregion

        #region Constructors
        public UsbServiceNew(ILogService logService, ITaskFactory taskFactory
            , IButtonBoardSettingsService buttonBoardSettingsService
            , IButtonBoardSynchronizer buttonBoardSynchronizer
            , IAudioDeviceManager audioDeviceManager
            , IUsbPacketEventFilter usbPacketEventFilter
            , ISpecifiedDeviceFactory specifiedDeviceFactory
            , IButtonBoardModeFactory buttonBoardModeFactory
            , IButtonBoardButtonStorage buttonBoardButtonStorage)
        {
            _logService = logService;
            _specifiedDeviceFactory = specifiedDeviceFactory;
            _buttonBoardSettingsService = buttonBoardSettingsService;
            _usbPacketEventFilter = usbPacketEventFilter;

            _taskFactory = taskFactory;
            _buttonBoardModeFactory = buttonBoardModeFactory;
            _buttonBoardButtonStorage = buttonBoardButtonStorage;

            _audioDeviceManager = audioDeviceManager;
            _concurrentActionPriorityQueue = buttonBoardSynchronizer.ConcurrentActionPriorityQueue;
        }

        #endregion

        #region Properties
        public string InitializedDeviceName { get; private set; }
        public bool IsConnected { get; private set; }
        #endregion

        public void InitializeContext(IButtonBoardService buttonBoardService)
        {
            _buttonBoardService = buttonBoardService;
        }

        /// <summary>
        /// Reacts only to the known board's device info. isAdded is true for any arrival of that
        /// board, even when it was already connected and Open is skipped. The calling thread is
        /// blocked for one second before the connection check.
        /// </summary>
        public void OnDeviceChanged(DeviceInfo deviceInfo, out bool isAdded)
        {
            isAdded = false;
            if (deviceInfo.IsAdded)
            {

                if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
                {
                    Thread.Sleep(1000);
                    if (!IsConnected)
                    {
                        Open();
                    }

                    isAdded = true;
                }
            }
            else if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
            {
                // Any removal notice for the board closes it, whether or not it is currently
                // connected.
                Close();
            }
        }

        /// <summary>
        /// The backlight and Connected LED are switched off directly rather than through the queue.
        /// IsConnected is cleared before Dispose, which repeats the off commands for every LED.
        /// </summary>
        public void Close()
        {
            InitializedDeviceName = string.Empty;
            SwitchBacklight(false, 1);
            SwitchLedAction((int)LedColor.Connected, 0, false);
            IsConnected = false;
            Dispose();
        }

        /// <summary>
        /// Returns false without trying when the cloud hub is connected. Otherwise Initialize runs
        /// through the task factory, and Wait throws OperationCanceledException after 3000 ms. The
        /// empty catch swallows that, so a timeout or a false result leaves IsConnected as it was.
        /// </summary>
        public bool Open()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfter(3000);
            if (_buttonBoardButtonStorage.IsCloudHubConnected) return false;
            try
            {
                bool initialized = false;
                Task<bool> connectTask = _taskFactory.StartNew(Initialize);
                connectTask.Wait(cancellationTokenSource.Token);
                // A normal return from Wait means the task has finished, so Result is read without
                // blocking.
                if (connectTask.IsCompleted)
                {
                    initialized = connectTask.Result;
                }

                if (initialized)
                {
                    // Sends the 0xA5 status packet. Incoming reports whose command byte is 0xA5
                    // are saved in OnDataReceived.
                    SetStatus();
                    DeviceInitialized?.Invoke(InitializedDeviceName);
                    IsConnected = true;
                }
            }
            catch (Exception) { }

            return IsConnected;
        }

        public void Dispose()
        {
            // Does nothing when no device was ever created.
            if (_specifiedDevice == null)
                return;

            // Handlers are detached first so no further input is processed while the board is
            // being cleared.
            _specifiedDevice.DataReceived -= OnDataReceived;
            _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;

            SwitchBacklight(false, 1);
            SwitchLedAction((int)LedColor.Mic, 0, false);
            SwitchLedAction((int)LedColor.Green, 0, false);
            SwitchLedAction((int)LedColor.Red, 0, false);
            SwitchLedAction((int)LedColor.Connected, 0, false);
            // Blanking is queued, so it runs only if the queue is started, and later on the
            // queue's own thread. Each current button is replaced on its own page with an empty
            // button at the same box index, which also refreshes the virtual board when it is
            // open.
            if (_concurrentActionPriorityQueue != null && _concurrentActionPriorityQueue.IsStarted)
            {
                _concurrentActionPriorityQueue.Enqueue(() =>
                {
                    foreach (var button in _buttonBoardButtonStorage.CurrentButtons)
                    {
                        SendToDevice(button.Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, button.Mapping.ButtonBoxIndex, _logService));
                    }
                }, QueuePriority.Normal);
            }

            _specifiedDevice?.Dispose();
            _buttonMapStreamSubscription?.Dispose();
        }

        /// <summary>
        /// Priority order is microphone (Mic LED), then left handset (Green), then right handset
        /// (Red). The chosen LED is turned on blinking and the other two off, and all three go off
        /// when nothing is preselected. Because it uses SwitchLed, nothing is sent while the queue
        /// is not started.
        /// </summary>
        public void SetPreselectionLeds()
        {
            if (_audioDeviceManager.IsMicrophonePreselected)
            {
                SwitchLed((int)LedColor.Mic, 1, true);
                SwitchLed((int)LedColor.Green, 0, false);
                SwitchLed((int)LedColor.Red, 0, false);
                return;
            }

            if (_audioDeviceManager.IsLeftHandsetPreselected)
            {
                SwitchLed((int)LedColor.Green, 1, true);
                SwitchLed((int)LedColor.Red, 0, false);
                SwitchLed((int)LedColor.Mic, 0, false);
                return;
            }

            if (_audioDeviceManager.IsRightHandsetPreselected)
            {
                SwitchLed((int)LedColor.Red, 1, true);
                SwitchLed((int)LedColor.Green, 0, false);
                SwitchLed((int)LedColor.Mic, 0, false);
                return;
            }

            SwitchLed((int)LedColor.Mic, 0, false);
            SwitchLed((int)LedColor.Green, 0, false);
            SwitchLed((int)LedColor.Red, 0, false);
        }

        /// <summary>
        /// Writes to the hardware first, then redraws the same button on the virtual board, but
        /// only if that board is open.
        /// </summary>
        public void SendToDevice(int onPageIndex, clo_packet_button_box_t btncfg)
        {
            SendToDevice(Marshal.SizeOf(btncfg),
                ptr => { Marshal.StructureToPtr(btncfg, ptr, true); }
            );

            if (_buttonBoardService.VirtualButtonBoardService.IsOpen)
            {
                _buttonBoardService.VirtualButtonBoardService.RefreshButton(onPageIndex, btncfg);
            }
        }

        public void SendToDevice(clo_packet_leds_t led)
        {
            SendToDevice(Marshal.SizeOf(led),
                ptr => { Marshal.StructureToPtr(led, ptr, true); }
            );

            // Unlike the button and ticker overloads, this refreshes the virtual board without
            // checking IsOpen.
            _buttonBoardService.VirtualButtonBoardService.RefreshLedLight(led);
        }

        /// <summary>
        /// Has no virtual mirror of its own; SwitchBacklight refreshes the virtual page after
        /// calling it.
        /// </summary>
        public void SendToDevice(clo_packet_lcd_t lcd)
        {
            SendToDevice(Marshal.SizeOf(lcd),
                ptr => { Marshal.StructureToPtr(lcd, ptr, true); }
            );
        }

        public void SendToDevice(clo_packet_ticker_t ticker)
        {
            SendToDevice(Marshal.SizeOf(ticker),
                ptr => { Marshal.StructureToPtr(ticker, ptr, true); }
            );

            if (_buttonBoardService.VirtualButtonBoardService.IsOpen)
            {
                _buttonBoardService.VirtualButtonBoardService.RefreshTicker(ticker);
            }
        }

        public void SendToDevice(clo_packet_status_t status)
        {
            SendToDevice(Marshal.SizeOf(status),
                ptr => { Marshal.StructureToPtr(status, ptr, true); }
            );
        }

        /// <summary>
        /// Builds one 65-byte report: byte 0 is 0, bytes 1 to 64 are preset to 0xFF, and the
        /// marshalled structure is copied in from byte 1. For example, a 20-byte structure fills
        /// bytes 1 to 20 and leaves bytes 21 to 64 at 0xFF. A structure larger than 64 bytes makes
        /// Marshal.Copy throw. The unmanaged buffer lives only for the copy, and the report is
        /// dropped when there is no device.
        /// </summary>
        private void SendToDevice(int size, Action<IntPtr> action)
        {
            if (action == null)
            {
                return;
            }

            byte[] arr = new byte[65];
            arr[0] = 0;
            for (int i = 1; i < 65; i++)
            {
                arr[i] = 0xFF;
            }

            IntPtr ptr = Marshal.AllocHGlobal(size);
            action(ptr);
            Marshal.Copy(ptr, arr, 1, size);
            Marshal.FreeHGlobal(ptr);

            _specifiedDevice?.SendData(arr);
        }

        /// <summary>
        /// Runs on the task started by Open. TryFindDevice can return true with no hardware when
        /// the virtual board is open, in which case only the virtual side receives the setup sends.
        /// Any exception is swallowed and reported as false.
        /// </summary>
        private bool Initialize()
        {
            try
            {
                if (TryFindDevice())
                {
                    // The backlight for page 1 and the Connected LED are sent directly, while the
                    // preselection LEDs go through the queue.
                    SwitchBacklight(true, 1);
                    SwitchLedAction((int)LedColor.Connected, 1, false);
                    SetPreselectionLeds();
                    InitializedDeviceName = "C9ButtonBoard";
                    // Scan starts from {0, 0}, and each new map becomes Current with the old
                    // Current as Previous. For example, maps 0x10 then 0x30 produce {0, 0x10} and
                    // then {0x10, 0x30}.
                    _buttonMapStreamSubscription = ButtonMapStream
                        .Scan(new ButtonMapAccumulator { Previous = 0, Current = 0 }, (source, accumulate) => new ButtonMapAccumulator() { Previous = source.Current, Current = accumulate })
                        .Subscribe(WhenButtonBitArrayStream);
                    return true;
                }
            }
            catch { }

            return false;
        }

        private void SetStatus()
        {
            // Only the command byte is set; every other field keeps its default.
            var status = new clo_packet_status_t
            {
                command = 0xA5,
            };

            SendToDevice(status);
        }

        private void WhenButtonBitArrayStream(ButtonMapAccumulator buttons)
        {
            // Even when input is disabled, Previous still advances upstream in Scan, so changes
            // made while disabled are never replayed.
            if (_buttonBoardService.DesktopSettingsService.IsUsbInputDisabled())
                return;

            // The filter supplies the bits used as the current state. The XOR compares them
            // against the unfiltered Previous map from Scan.
            var currentBits = _usbPacketEventFilter.ModifyStuckButton(buttons, 0);
            var xorValue = currentBits ^ buttons.Previous; // XOR check.
            var current = currentBits.ToBitArray();
            var changed = xorValue.ToBitArray();

            // Only auxiliary keys changed.
            if ((xorValue & 0xF000000Fu) != 0 && (xorValue & 0x0FFFFFF0u) == 0)
            {
                AuxiliaryKeyPress(current, changed);
                return;
            }

            // Range(4, 24) yields indexes 4 through 27. Each changed button is passed to the
            // current mode with its new state, where true means pressed.
            foreach (var idx in Enumerable.Range(4, 24).Where(x => changed[x]))
            {
                _buttonBoardModeFactory.CurrentMode.PressButton(idx, _buttonBoardService, current[idx]);
            }

            
        }


        /// <summary>
        /// Several auxiliary keys can fire from one report, and they are checked in the fixed order
        /// below. Each AuxiliaryKey value is cast to int and used as the bit index.
        /// </summary>
        private void AuxiliaryKeyPress(BitArray current, BitArray changed)
        {
            var sendMac = new Action<AuxiliaryKey, Action<bool>>((key, action) =>
            {
                // The two conditions together fire for any changed key. changed=1 with current=1
                // reports a press (true), and changed=1 with current=0 reports a release (false).
                // An unchanged key fires neither condition.
                bool isButtonPressedAndKeyIsChanged = changed[(int)key] && current[(int)key];
                bool isButtonReleasedAndKeyIsNotChanged = changed[(int)key] != current[(int)key] && !current[(int)key];
                if (isButtonPressedAndKeyIsChanged ||
                    isButtonReleasedAndKeyIsNotChanged)
                {
                    action(!isButtonReleasedAndKeyIsNotChanged);
                }
            });

            sendMac(AuxiliaryKey.Handset, pressed =>
            {
                _buttonBoardModeFactory.CurrentMode.OnAuxHandsetToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.Transfer, pressed =>
            {
                // The KPI entries are logged on both press and release, so one use logs twice.
                _logService.Kpi("Transfer used");
                _buttonBoardModeFactory.CurrentMode.OnAuxTransferToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.Hold, pressed =>
            {
                _logService.Kpi("Hold used");
                _buttonBoardModeFactory.CurrentMode.OnAuxHoldToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.Release, pressed =>
            {
                _logService.Kpi("Release used");
                _buttonBoardModeFactory.CurrentMode.OnAuxReleaseToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.Toggle, pressed =>
            {
                _buttonBoardModeFactory.CurrentMode.OnAuxMicToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.UpArrow, pressed =>
            {
                _logService.Kpi("Page Up used");
                _buttonBoardModeFactory.CurrentMode.OnAuxUpArrowToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.DownArrow, pressed =>
            {
                _logService.Kpi("Page Down used");
                _buttonBoardModeFactory.CurrentMode.OnAuxDownArrowToggled(_buttonBoardService, pressed);
            });

            sendMac(AuxiliaryKey.Menu, pressed =>
            {
                _logService.Kpi("Menu used");
                _buttonBoardModeFactory.CurrentMode.OnAuxMenuToggled(_buttonBoardService, pressed);
            });
        }

        /// <summary>
        /// When the factory finds no hardware, the result depends on whether the virtual board is
        /// open. That lets the service run against the virtual board alone.
        /// </summary>
        private bool TryFindDevice()
        {
            _specifiedDevice = _specifiedDeviceFactory.Create(
                KnownDevices.C9ButtonBoard.VendorId,
                KnownDevices.C9ButtonBoard.ProductId);

            if (_specifiedDevice == null)
            {
                return _buttonBoardService.VirtualButtonBoardService.IsOpen;
            }

            // Detaching before attaching keeps the handlers single if the factory returns an
            // instance that is already subscribed.
            _specifiedDevice.DataReceived -= OnDataReceived;
            _specifiedDevice.DataReceived += OnDataReceived;
            _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;
            _specifiedDevice.OnDeviceRemoved += OnDeviceRemoved;

            return true;
        }

        /// <summary>
        /// All decoding is deferred onto the shared queue, using the IConcurrentActionQueue Enqueue
        /// without a priority argument. Data[0] is the leading report byte and Data[1] is the
        /// command, and commands other than 0x88 and 0xA5 are ignored.
        /// </summary>
        private void OnDataReceived(object sender, DataReceivedArgs args)
        {
            ((IConcurrentActionQueue)_concurrentActionPriorityQueue).Enqueue(() =>
            {
                if (args.Data[1] == 0x88)
                {
                    // The first byte is skipped and the rest is pinned, so PtrToStructure reads
                    // the event from the command byte onward. The handle is freed before the map
                    // is published.
                    GCHandle handle = GCHandle.Alloc(args.Data.Skip(1).ToArray(), GCHandleType.Pinned);
                    var packetEvent = (clo_packet_event_t)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(clo_packet_event_t));
                    handle.Free();
                    ButtonMapStream.OnNext(packetEvent.button_map);

                }
                else if (args.Data[1] == 0xA5)
                {
                    // Stores the whole raw report, including byte 0, together with the current
                    // device's info.
                    _buttonBoardSettingsService.SaveInfo(args.Data, _specifiedDevice.DeviceInfo);
                }

            });
        }

        /// <summary>
        /// Ignored unless the service believed it was connected.
        /// </summary>
        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            if (!IsConnected)
                return;

            if (_specifiedDevice != null)
            {
                _specifiedDevice.DataReceived -= OnDataReceived;
                _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;
                _specifiedDevice.Dispose();
                // The device is marked as dispose-suppressed after it is disposed, and the old
                // button-map subscription is dropped before Open creates a new one.
                _specifiedDevice.IsDisposeSuppressed = true;
            }

            _buttonMapStreamSubscription?.Dispose();

            // Attempts an immediate reconnect. IsConnected is not reset first, so Open's return
            // value reflects the earlier state if the attempt fails.
            Open();

            _buttonBoardSettingsService.IsFirstInstall = false;
        }

        /// <summary>
        /// Sends LCD command 0x53 directly, without the queue. Enabling sets brightness 200 and
        /// disabling sets 0. The virtual page is refreshed only when the virtual board is open.
        /// </summary>
        public void SwitchBacklight(bool isEnabled, byte pageIndex)
        {
            var lcd = new clo_packet_lcd_t
            {
                command = 0x53,
            };

            if (isEnabled)
            {
                lcd.enable = 1;
                lcd.brightness = 200;
            }
            else
            {
                lcd.enable = 0;
                lcd.brightness = 0;
            }
            lcd.page_index = pageIndex;

            SendToDevice(lcd);

            if (_buttonBoardService.VirtualButtonBoardService.IsOpen)
            {
                _buttonBoardService.VirtualButtonBoardService.RefreshPage(pageIndex);
            }
        }

        /// <summary>
        /// Queued counterpart of SwitchLedAction. The request is dropped when the queue is missing
        /// or not started.
        /// </summary>
        private void SwitchLed(int index, byte isEnabled, bool blink = false)
        {
            if (_concurrentActionPriorityQueue == null || !_concurrentActionPriorityQueue.IsStarted)
                return;

            _concurrentActionPriorityQueue.Enqueue(SwitchLedAction, index, isEnabled, blink, QueuePriority.Normal);
        }

        /// <summary>
        /// Builds LED command 0x52 with blink_duty always 4, green intensity 100, and a
        /// blink_period of 8 when blinking or 0 for steady light.
        /// </summary>
        private void SwitchLedAction(int index, byte isEnabled, bool blink = false)
        {
            var led = new clo_packet_leds_t
            {
                command = 0x52,
                index = (byte)index,
                enable = isEnabled,
                blink_duty = 4,
                blink_period = blink ? (byte)8 : (byte)0,
                green_on_intensity = 100
            };

            SendToDevice(led);
        }

        #region Conditionals
        /// <summary>
        /// Calls to these Conditional("DEBUG") methods, including evaluation of their arguments,
        /// are removed in builds without the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void LogInput(clo_packet_button_box_t btncfg)
        {
            _logService.Trace("UsbService Input: " +
                $"index: {btncfg.index}, " +
                $"command: {btncfg.command}, " +
                "line1: " + btncfg.line1_text + ", line2: " + btncfg.line2_text + ", line3: " + btncfg.line3_text + ",line4: " + btncfg.line4_text + "," +
                $"blink rate: {btncfg.blink_rate}," +
                $"bkg_rgb_off: {btncfg.bkg_rgb_off}," +
                $"bkg_rgb_on: {btncfg.bkg_rgb_on}," +
                $"border_rgb_off: {btncfg.border_rgb_off}," +
                $"border_rgb_on: {btncfg.border_rgb_on}," +
                $"text_rgb_off: {btncfg.text_rgb_off}," +
                $"text_rgb_on: {btncfg.text_rgb_on}");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void LogInput(clo_packet_leds_t led)
        {
            _logService.Trace($"UsbService Input: led.index: {led.index}, led.blink_duty: {led.blink_duty}, led.command: {led.command}, led.enable: {led.enable}, led.green_on_intensity: {led.green_on_intensity}");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void LogInput(clo_packet_lcd_t lcd)
        {
            _logService.Trace($"UsbService Input: lcd.brightness: {lcd.brightness}, lcd.command: {lcd.command}, lcd.enable: {lcd.enable}, lcd.page_index {lcd.page_index}");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void LogInput(clo_packet_ticker_t ticker)
        {
            _logService.Trace($"UsbService Input: ticker.enable: {ticker.enable}, ticker.index: {ticker.index}, ticker.text: {ticker.text}");
        }


        [System.Diagnostics.Conditional("DEBUG")]
        private void LogButton(string actionButton, int index, string name, string c9RefNum)
        {
            _logService.Trace($"{actionButton} invoked on index: {index}, name: {name}, name: {c9RefNum}");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void LogButtonBoardNotFound()
        {
            _logService.Trace("C9ButtonBoard not found");
        }

        #endregion
    }
}
