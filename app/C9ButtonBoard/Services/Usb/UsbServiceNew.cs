  /*
   * Drives a USB button board. It opens the device through a factory, switches its backlight and
   * LEDs on, and also passes most outgoing packets to a separate button board service. Each
   * outgoing packet is a marshalled struct copied into a 65-byte buffer and written to the device.
   * Incoming reports are parsed on a shared priority queue, and button-state reports feed a
   * Reactive stream that pairs each map with the one before it, so only changed bits raise button
   * or auxiliary-key calls on the current mode. InitializeContext must be called before Open, and
   * Close or a removal event tears the connection down.
   */
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Linq;
  using System.Reactive.Linq;
  using System.Reactive.Subjects;
  using System.Runtime.InteropServices;
  using System.Threading;
  using C9ButtonBoard.Contracts.Elements.Buttons;
  using C9ButtonBoard.Contracts.Modes;
  using C9ButtonBoard.Contracts.Services;
  using C9ButtonBoard.Contracts.Services.Usb;
  using C9ButtonBoard.Contracts.USB;
  using C9ButtonBoard.Elements.Buttons;
  using C9Logging.Contracts;
  using DrameNix.Common.Components.Audio;
  using DrameNix.Common.Concurrency;
  using C9UsbLibrary;
  using C9UsbLibrary.Events;
  using C9UsbLibrary.Universal;
  using AuxiliaryKey = QuabeVia.Components.ButtonBoard.Usb.AuxiliaryKey;
  using Prism.Mvvm;

namespace C9ButtonBoard.Services.Usb
{
  /// <summary>
  /// UsbService
  /// </summary>
  public class UsbServiceNew : BindableBase, IUsbServiceNew
  {
    private const string EMPTY_BUTTON = "EmptyButton";

    private readonly ILogService _logService;

    private readonly IButtonBoardSettingsService _buttonBoardSettingsService;

    private readonly IUsbPacketEventFilter _usbPacketEventFilter;

    private readonly ITaskFactory _taskFactory;

    private readonly IButtonBoardModeFactory _buttonBoardModeFactory;

    private readonly IButtonBoardButtonStorage _buttonBoardButtonStorage;

    private readonly IAudioDeviceManager _audioDeviceManager;

    private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;

    /// <summary>
    /// Device handle created by TryFindDevice. It stays null when the factory finds nothing, and
    /// every direct send allows for that through a null-conditional call.
    /// </summary>
    private ISpecifiedDevice _specifiedDevice;

    private readonly ISpecifiedDeviceFactory _specifiedDeviceFactory;

    /// <summary>
    /// Subscription made by each successful Initialize. Dispose and OnDeviceRemoved release it
    /// before a new one is made.
    /// </summary>
    private IDisposable _buttonMapStreamSubscription;

    /// <summary>
    /// Set only through InitializeContext. Initialize, the send methods and input handling all
    /// dereference it, so it must be set before Open.
    /// </summary>
    private IButtonBoardService _buttonBoardService;

    private bool _isConnected;

    /// <summary>
    /// Receives the raw 32-bit button map from each button-event packet, and Initialize scans it
    /// into previous/current pairs.
    /// </summary>
    private Subject<uint> ButtonMapStream { get; } = new Subject<uint>();

    public UsbServiceNew(
      ILogService logService,
      ITaskFactory taskFactory,
      IButtonBoardSettingsService buttonBoardSettingsService,
      IButtonBoardSynchronizer buttonBoardSynchronizer,
      IAudioDeviceManager audioDeviceManager,
      IUsbPacketEventFilter usbPacketEventFilter,
      ISpecifiedDeviceFactory specifiedDeviceFactory,
      IButtonBoardModeFactory buttonBoardModeFactory,
      IButtonBoardButtonStorage buttonBoardButtonStorage)
    {
      _logService                 = logService;
      _specifiedDeviceFactory     = specifiedDeviceFactory;
      _buttonBoardSettingsService = buttonBoardSettingsService;
      _usbPacketEventFilter       = usbPacketEventFilter;
      _taskFactory                = taskFactory;
      _buttonBoardModeFactory     = buttonBoardModeFactory;
      _buttonBoardButtonStorage   = buttonBoardButtonStorage;
      _audioDeviceManager         = audioDeviceManager;
      // The queue belongs to the synchronizer, so device input and LED work here run in order with
      // whatever else that synchronizer enqueues.
      _concurrentActionPriorityQueue = buttonBoardSynchronizer.ConcurrentActionPriorityQueue;
    }

    public string InitializedDeviceName { get; private set; }

    public event Action<string> DeviceInitialized;

    public bool IsConnected
    {
      get => _isConnected;

      // SetProperty from BindableBase raises PropertyChanged only when the value actually changes.
      private set => SetProperty(ref _isConnected, value);
    }

    public void InitializeContext(IButtonBoardService buttonBoardService)
    {
      _buttonBoardService = buttonBoardService;
    }

    /// <summary>
    /// Only the board matching KnownDevices.C9ButtonBoard is acted on. An arrival waits one second
    /// on the calling thread before opening, and a removal closes. isAdded reports that the board
    /// arrived, even when it was already connected or Open failed.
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

        return;
      }

      if (deviceInfo.Equals(KnownDevices.C9ButtonBoard))
      {
        Close();
      }
    }

    /// <summary>
    /// Clears the device name, switches the backlight and LED 3 off at once rather than through the
    /// queue, marks the service disconnected and then releases the device in Dispose.
    /// </summary>
    public void Close()
    {
      InitializedDeviceName = string.Empty;

      SwitchBacklight(false, 1);
      SwitchLedAction(3, 0);

      IsConnected = false;

      Dispose();
    }

    public bool Open()
    {
      // If Initialize has not finished within 3000 ms, Wait throws OperationCanceledException. The
      // empty catch swallows it and IsConnected keeps its previous value.
      var cancellationTokenSource = new CancellationTokenSource();

      cancellationTokenSource.CancelAfter(3000);

      // While the cloud hub is connected, the USB board is not opened at all and Open reports
      // false.
      if (_buttonBoardButtonStorage.IsCloudHubConnected)
      {
        return false;
      }

      try
      {
        var result = false;

        var task = _taskFactory.StartNew(Initialize);

        task.Wait(cancellationTokenSource.Token);

        if (task.IsCompleted)
        {
          result = task.Result;
        }

        // Only a successful initialization sends the status request, raises DeviceInitialized with
        // the name set in Initialize and marks the service connected, in that order.
        if (result)
        {
          SetStatus();

          DeviceInitialized?.Invoke(InitializedDeviceName);

          IsConnected = true;
        }
      }
      catch (Exception)
      {
        // Blank
      }

      // Returns the current IsConnected value, which is the earlier state when this attempt did
      // not succeed.
      return IsConnected;
    }

    /// <summary>
    /// Does nothing when no device was found. Otherwise it detaches the event handlers first so no
    /// further input is processed, switches the backlight and LEDs 0 to 3 off with direct sends,
    /// queues blanking of every current button, then disposes the device and the subscription.
    /// </summary>
    public void Dispose()
    {
      if (_specifiedDevice == null)
      {
        return;
      }

      _specifiedDevice.DataReceived -= OnDataReceived;
      _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;

      SwitchBacklight(false, 1);
      SwitchLedAction(2, 0);
      SwitchLedAction(0, 0);
      SwitchLedAction(1, 0);
      SwitchLedAction(3, 0);

      if (_concurrentActionPriorityQueue != null && _concurrentActionPriorityQueue.IsStarted)
      {
        // Blanking runs later on the queue at high priority, and only if the queue has started.
        // Each current button is overwritten with an empty button at its own page and box index,
        // which also reaches the button board service through SendToDevice.
        _concurrentActionPriorityQueue.Enqueue(() =>
        {
          var buttons = _buttonBoardButtonStorage.CurrentButtons;

          foreach (var button in buttons)
          {
            SendToDevice(button.Mapping.PageIndex,
                         ButtonBoardEmptyButton.MakeEmptyButton(string.Empty,
                                                                button.Mapping.ButtonBoxIndex,
                                                                _logService)
            );
          }
        }, QueuePriority.High);
      }

      _specifiedDevice?.Dispose();

      _buttonMapStreamSubscription?.Dispose();
    }

    /// <summary>
    /// LED indices follow the audio preselection: 2 for the microphone, 0 for the left handset and
    /// 1 for the right handset. The first preselected source in that order blinks and the other two
    /// go off, and with none preselected all three go off. Each change goes through SwitchLed, so
    /// nothing is sent until the queue has started.
    /// </summary>
    public void SetPreselectionLeds()
    {
      if (_audioDeviceManager.IsMicrophonePreselected)
      {
        SwitchLed(2, 1, true);
        SwitchLed(0, 0, false);
        SwitchLed(1, 0, false);
      }
      else if (_audioDeviceManager.IsLeftHandsetPreselected)
      {
        SwitchLed(0, 1, true);
        SwitchLed(1, 0, false);
        SwitchLed(2, 0, false);
      }
      else if (_audioDeviceManager.IsRightHandsetPreselected)
      {
        SwitchLed(1, 1, true);
        SwitchLed(0, 0, false);
        SwitchLed(2, 0, false);
      }
      else
      {
        SwitchLed(2, 0, false);
        SwitchLed(0, 0, false);
        SwitchLed(1, 0, false);
      }
    }

    /// <summary>
    /// Each public overload marshals its struct into a device report. The button, LED and ticker
    /// overloads also pass the struct to the button board service, while LCD and status packets go
    /// to the device only.
    /// </summary>
    public void SendToDevice(int onPageIndex, clo_packet_button_box_t btncfg)
    {
      SendToDevice(Marshal.SizeOf(btncfg), ptr =>
      {
        Marshal.StructureToPtr(btncfg, ptr, true);
      });

      _buttonBoardService.SendToDevice(onPageIndex, btncfg);
    }

    public void SendToDevice(clo_packet_leds_t led)
    {
      SendToDevice(Marshal.SizeOf(led), ptr =>
      {
        Marshal.StructureToPtr(led, ptr, true);
      });

      _buttonBoardService.SendToDevice(led);
    }

    public void SendToDevice(clo_packet_lcd_t lcd)
    {
      SendToDevice(Marshal.SizeOf(lcd), ptr =>
      {
        Marshal.StructureToPtr(lcd, ptr, true);
      });
    }

    public void SendToDevice(clo_packet_ticker_t ticker)
    {
      SendToDevice(Marshal.SizeOf(ticker), ptr =>
      {
        Marshal.StructureToPtr(ticker, ptr, true);
      });

      _buttonBoardService.SendToDevice(ticker);
    }

    public void SendToDevice(clo_packet_status_t status)
    {
      SendToDevice(Marshal.SizeOf(status), ptr =>
      {
        Marshal.StructureToPtr(status, ptr, true);
      });
    }

    /// <summary>
    /// Builds one 65-byte report. Byte 0 is zero and the marshalled struct is copied in from byte
    /// 1, with any unused tail left at 0xFF. For example, a 10-byte struct fills bytes 1 to 10
    /// while bytes 11 to 64 stay 0xFF, so the struct must fit in 64 bytes. The unmanaged block
    /// exists only for StructureToPtr and is freed before sending.
    /// </summary>
    private void SendToDevice(int size, Action<IntPtr> action)
    {
      if (action == null)
      {
        return;
      }

      var buffer = new byte[65];

      buffer[0] = 0;

      for (var i = 1; i < 65; i++)
      {
        buffer[i] = 0xFF;
      }

      var unmanagedPointer = Marshal.AllocHGlobal(size);

      action(unmanagedPointer);

      Marshal.Copy(unmanagedPointer, buffer, 1, size);

      Marshal.FreeHGlobal(unmanagedPointer);

      _specifiedDevice?.SendData(buffer);
    }

    /// <summary>
    /// Runs on the task started by Open. When TryFindDevice succeeds, it lights the backlight and
    /// LED 3, restores the preselection LEDs and starts the button-map subscription; any exception
    /// or a missing device returns false. If only the button board service found a device,
    /// _specifiedDevice stays null, so direct sends are skipped and only the forwarded calls take
    /// effect.
    /// </summary>
    private bool Initialize()
    {
      try
      {
        if (TryFindDevice())
        {
          SwitchBacklight(true, 1);
          SwitchLedAction(3, 1);

          SetPreselectionLeds();

          InitializedDeviceName = "C9ButtonBoard";

          // Scan keeps the last map as Previous. Emitting 0x10 then 0x0 yields {0, 0x10} and then
          // {0x10, 0}, so the handler can XOR each pair to find the changed bits.
          _buttonMapStreamSubscription = ButtonMapStream.Scan(new ButtonMapAccumulator
                                                              {
                                                                Previous = 0x0u,
                                                                Current  = 0x0u
                                                              },
                                                              (source, accumulate) => new ButtonMapAccumulator
                                                              {
                                                                Previous = source.Current,
                                                                Current  = accumulate
                                                              }).Subscribe(WhenButtonBitArrayStream);

          return true;
        }
      }
      catch
      {
        // Blank
      }

      return false;
    }

    private void SetStatus()
    {
      // Command 165 is also the packet type that OnDataReceived hands to SaveInfo.
      var status = new clo_packet_status_t
      {
        command = 165
      };

      SendToDevice(status);
    }

    private void WhenButtonBitArrayStream(ButtonMapAccumulator buttons)
    {
      // Input is dropped entirely while USB input is disabled in the desktop settings.
      if (_buttonBoardService.DesktopSettingsService.IsUsbInputDisabled())
      {
        // Blank
      }
      else
      {
        var buttonMap = _usbPacketEventFilter.ModifyStuckButton(buttons, 0);

        // Changed bits compare the filtered current map with the raw previous map.
        var changedMap = buttonMap ^ buttons.Previous;

        var current = buttonMap.ToBitArray();
        var changedBitArray = changedMap.ToBitArray();

        // 0xF000000F covers the low and high four bits and 0x0FFFFFF0 the 24 bits between them.
        // Auxiliary keys are handled only when every change falls in the outer group: changedMap
        // 0x00000001 goes to AuxiliaryKeyPress, while 0x00000021 goes to the button loop below and
        // its auxiliary bit is not reported.
        if ((changedMap & 0xF000000Fu) != 0 && (changedMap & 0x0FFFFFF0u) == 0)
        {
          AuxiliaryKeyPress(current, changedBitArray);

          return;
        }

        // Indices 4 through 27 match the middle mask. Each changed index is passed to the current
        // mode with its new pressed state.
        var buttonNumbers = Enumerable.Range(4, 24).Where(x => changedBitArray[x]);

        foreach (var buttonNumber in buttonNumbers)
        {
          _buttonBoardModeFactory.CurrentMode.PressButton(buttonNumber, _buttonBoardService, current[buttonNumber]);
        }
      }
    }

    /// <summary>
    /// Checks each auxiliary key, using its enum value as the bit index, and calls its handler only
    /// if that bit changed. A bit that changed and is now set is a press and calls with true; one
    /// that changed and is now clear is a release and calls with false. An unchanged bit matches
    /// neither case, so its handler is skipped. The transfer, hold, release, page and menu keys
    /// also record a KPI entry.
    /// </summary>
    private void AuxiliaryKeyPress(BitArray current, BitArray changed)
    {
      Action<AuxiliaryKey, Action<bool>> caller = (k, a) =>
      {
        var isPressed  = changed[(int) k] && current[(int) k];
        var isReleased = (changed[(int) k] != current[(int) k]) && !current[(int) k];

        if (isPressed || isReleased)
        {
          a(!isReleased);
        }
      };

      caller(AuxiliaryKey.Handset, pressed =>
      {
        _buttonBoardModeFactory.CurrentMode.OnAuxHandsetToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.Transfer, pressed =>
      {
        _logService.Kpi("Transfer used");

        _buttonBoardModeFactory.CurrentMode.OnAuxTransferToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.Hold, pressed =>
      {
        _logService.Kpi("Hold used");

        _buttonBoardModeFactory.CurrentMode.OnAuxHoldToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.Release, pressed =>
      {
        _logService.Kpi("Release used");

        _buttonBoardModeFactory.CurrentMode.OnAuxReleaseToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.Toggle, pressed =>
      {
        _buttonBoardModeFactory.CurrentMode.OnAuxMicToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.UpArrow, pressed =>
      {
        _logService.Kpi("Page Up used");

        _buttonBoardModeFactory.CurrentMode.OnAuxUpArrowToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.DownArrow, pressed =>
      {
        _logService.Kpi("Page Down used");

        _buttonBoardModeFactory.CurrentMode.OnAuxDownArrowToggled(_buttonBoardService, pressed);
      });

      caller(AuxiliaryKey.Menu, pressed =>
      {
        _logService.Kpi("Menu used");

        _buttonBoardModeFactory.CurrentMode.OnAuxMenuToggled(_buttonBoardService, pressed);
      });
    }

    /// <summary>
    /// Creates the device for the board's vendor and product IDs. When the factory returns null,
    /// the result comes from the button board service's own search instead. Handlers are removed
    /// before being added, so repeated calls leave one handler of each kind.
    /// </summary>
    private bool TryFindDevice()
    {
      _specifiedDevice = _specifiedDeviceFactory.Create(KnownDevices.C9ButtonBoard.VendorId,
                                                        KnownDevices.C9ButtonBoard.ProductId);

      if (_specifiedDevice == null)
      {
        return _buttonBoardService.TryFindDevice();
      }

      _specifiedDevice.DataReceived -= OnDataReceived;
      _specifiedDevice.DataReceived += OnDataReceived;

      _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;
      _specifiedDevice.OnDeviceRemoved += OnDeviceRemoved;

      return true;
    }

    /// <summary>
    /// Parsing is queued so it runs in order with the LED and button work on the shared queue.
    /// Data[1] is the packet type, and byte 0 is skipped, just as outgoing reports carry a leading
    /// zero byte.
    /// </summary>
    private void OnDataReceived(object sender, DataReceivedArgs args)
    {
      ((IConcurrentActionQueue) _concurrentActionPriorityQueue).Enqueue(() =>
      {
        var packetType = args.Data[1];

        if (packetType == 136)
        {
          // The copied array is pinned only long enough for PtrToStructure to read a
          // clo_packet_event_t from it, then freed. The resulting button map is pushed into the
          // scan stream.
          var handle = GCHandle.Alloc(args.Data.Skip(1).ToArray(), GCHandleType.Pinned);

          var states = (clo_packet_event_t) Marshal.PtrToStructure(handle.AddrOfPinnedObject(),
                                                                   typeof(clo_packet_event_t));

          handle.Free();

          ButtonMapStream.OnNext(states.button_map);

          return;
        }

        if (packetType == 165)
        {
          // Type 165 passes the whole raw report, leading byte included, to the settings service
          // together with the device info. Other packet types are ignored.
          _buttonBoardSettingsService.SaveInfo(args.Data, _specifiedDevice.DeviceInfo);
        }
      });
    }

    /// <summary>
    /// Acts only while connected. It detaches and disposes the current device, sets
    /// IsDisposeSuppressed afterwards, and drops the button-map subscription so Open can create a
    /// fresh one. It then tries to reopen and clears the first-install flag whatever Open returns.
    /// </summary>
    private void OnDeviceRemoved(object sender, EventArgs e)
    {
      if (!IsConnected)
      {
        return;
      }

      if (_specifiedDevice != null)
      {
        _specifiedDevice.DataReceived    -= OnDataReceived;
        _specifiedDevice.OnDeviceRemoved -= OnDeviceRemoved;

        _specifiedDevice.Dispose();

        _specifiedDevice.IsDisposeSuppressed = true;
      }

      _buttonMapStreamSubscription?.Dispose();

      Open();

      _buttonBoardSettingsService.IsFirstInstall = false;
    }

    /// <summary>
    /// Enabled means enable 1 with brightness 200, and disabled means 0 and 0, for the given page.
    /// The LCD packet itself is not forwarded, so the button board service gets the same change
    /// through its own SwitchBacklight call.
    /// </summary>
    public void SwitchBacklight(bool isEnabled, byte pageIndex)
    {
      var lcd = new clo_packet_lcd_t
      {
        command = 83
      };

      if (isEnabled)
      {
        lcd.enable     = 1;
        lcd.brightness = 200;
      }
      else
      {
        lcd.enable     = 0;
        lcd.brightness = 0;
      }

      lcd.page_index = pageIndex;

      SendToDevice(lcd);

      _buttonBoardService.SwitchBacklight(isEnabled, pageIndex);
    }

    /// <summary>
    /// Queued form of SwitchLedAction at high priority. If the queue is missing or not started, the
    /// request is dropped rather than sent directly.
    /// </summary>
    private void SwitchLed(int index, byte isEnabled, bool blink = false)
    {
      if (_concurrentActionPriorityQueue == null || !_concurrentActionPriorityQueue.IsStarted)
      {
        return;
      }

      _concurrentActionPriorityQueue.Enqueue<int, byte, bool>(SwitchLedAction, index, isEnabled, blink, QueuePriority.High);
    }

    /// <summary>
    /// Sends at once on the calling thread. Blinking sets a period of 8 with a fixed duty of 4;
    /// without blinking the period is 0.
    /// </summary>
    private void SwitchLedAction(int index, byte isEnabled, bool blink = false)
    {
      var led = new clo_packet_leds_t
      {
        command             = 82,
        index               = (byte)index,
        enable              = isEnabled,
        blink_duty          = 0x4,
        blink_period        = (byte)(blink ? 0x8 : 0x0),
        green_on_intensity  = 100
      };

      SendToDevice(led);
    }

    /// <summary>
    /// Because of Conditional("DEBUG"), calls to these logging helpers are removed, arguments
    /// included, from builds that do not define DEBUG.
    /// </summary>
    [Conditional("DEBUG")]
    private void LogInput(clo_packet_button_box_t btncfg)
    {
      _logService.Trace("UsbService Input: "
                      + $"index: {btncfg.index}, "
                      + $"command: {btncfg.command}, "
                      + $"line1: {btncfg.line1_text}, line2: {btncfg.line2_text}, line3: {btncfg.line3_text},line4: {btncfg.line4_text},"
                      + $"blink rate: {btncfg.blink_rate},"
                      + $"bkg_rgb_off: {btncfg.bkg_rgb_off},"
                      + $"bkg_rgb_on: {btncfg.bkg_rgb_on},"
                      + $"border_rgb_off: {btncfg.border_rgb_off},"
                      + $"border_rgb_on: {btncfg.border_rgb_on},"
                      + $"text_rgb_off: {btncfg.text_rgb_off},"
                      + $"text_rgb_on: {btncfg.text_rgb_on}"
      );
    }

    [Conditional("DEBUG")]
    private void LogInput(clo_packet_leds_t led)
    {
      _logService.Trace($"UsbService Input: led.index: {led.index}, led.blink_duty: {led.blink_duty}, led.command: {led.command}, led.enable: {led.enable}, led.green_on_intensity: {led.green_on_intensity}");
    }

    [Conditional("DEBUG")]
    private void LogInput(clo_packet_lcd_t lcd)
    {
      _logService.Trace($"UsbService Input: lcd.brightness: {lcd.brightness}, lcd.command: {lcd.command}, lcd.enable: {lcd.enable}, lcd.page_index {lcd.page_index}");
    }

    [Conditional("DEBUG")]
    private void LogInput(clo_packet_ticker_t ticker)
    {
      _logService.Trace($"UsbService Input: ticker.enable: {ticker.enable}, ticker.index: {ticker.index}, ticker.text: {ticker.text}");
    }

    [Conditional("DEBUG")]
    private void LogButton(string actionButton, int index, string name, string c9RefNum)
    {
      _logService.Trace($"{actionButton} invoked on index: {index}, name: {name}, name: {c9RefNum}");
    }

    [Conditional("DEBUG")]
    private void LogButtonBoardNotFound()
    {
      _logService.Trace("C9ButtonBoard not found");
    }
  }
}
