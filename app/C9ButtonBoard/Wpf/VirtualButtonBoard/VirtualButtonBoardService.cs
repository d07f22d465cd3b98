/*
 * Backs the on-screen copy of the button board. It exposes 24 bindable keys, a ticker, a page
 * number and four LED flags, and the board service pushes device packets into them through the
 * Refresh methods. Each key or aux command, and the board-side work of Open and Close, is queued
 * on the synchronizer's priority queue so that it runs through the current mode in order with
 * other board actions. Init must run before Open and before any command executes, and Open must
 * run before RefreshButton or Close, because those use the Buttons collection that Open first
 * builds.
 */
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Services.Usb;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Services;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public class VirtualButtonBoardService : BindableBase, IVirtualButtonBoardService
    {
        private readonly IVirtualButtonBoardView _virtualButtonBoardView;
        /// <summary>
        /// This is the concrete window, kept after the first Open. Its being non-null is what tells
        /// Open to reuse the window instead of creating the keys again.
        /// </summary>
        private VirtualButtonBoardView _virtualButtonBoardWindow;
        public VirtualButtonBoardService(IVirtualButtonBoardView virtualButtonBoardView)
        {
            _virtualButtonBoardView = virtualButtonBoardView;
            // Each command only enqueues work, and _buttonBoardService is read when the queued
            // action runs. The soft key is matched by looking for a stored button whose
            // Mapping.PageIndex equals the virtual key's Index. If none matches, null is passed to
            // the mode.
            SoftButtonPressed = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                    _buttonBoardService.Factory.CurrentMode.OnButtonPressed(_buttonBoardService.Storage.CurrentButtons.FirstOrDefault(x => x.Mapping.PageIndex == b.Button.Index), _buttonBoardService, b.IsKeyDown));
            });
            // The aux keys each map to one mode handler, and they pass along the press or release
            // flag set by the behaviour.
            HandsetCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxHandsetToggled(_buttonBoardService, b.IsKeyDown)));
            TransferCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxTransferToggled(_buttonBoardService, b.IsKeyDown)));
            ReleaseCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxReleaseToggled(_buttonBoardService, b.IsKeyDown)));
            HoldCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxHoldToggled(_buttonBoardService, b.IsKeyDown)));
            ToggleCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxMicToggled(_buttonBoardService, b.IsKeyDown)));
            UpArrowCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxUpArrowToggled(_buttonBoardService, b.IsKeyDown)));
            DownArrowCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxDownArrowToggled(_buttonBoardService, b.IsKeyDown)));
            MenuCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>(b => _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => _buttonBoardService.Factory.CurrentMode.OnAuxMenuToggled(_buttonBoardService, b.IsKeyDown)));
        }
        private bool _isOpen;
        public bool IsOpen { get { return _isOpen; } set { SetProperty(ref _isOpen, value); } }
        private ObservableCollection<IVirtualButtonBoardButton> _buttons;
        public ObservableCollection<IVirtualButtonBoardButton> Buttons { get { return _buttons; } set { SetProperty(ref _buttons, value); } }
        private string _tickerText;
        public string TickerText { get { return _tickerText; } private set { SetProperty(ref _tickerText, value); } }
        private string _tickerJson;
        public string TickerJson { get { return _tickerJson; } private set { SetProperty(ref _tickerJson, value); } }
        public ICommand SoftButtonPressed { get; }
        public ICommand HandsetCommand { get; }
        public ICommand TransferCommand { get; }
        public ICommand HoldCommand { get; }
        public ICommand ReleaseCommand { get; }
        public ICommand ToggleCommand { get; }
        public ICommand UpArrowCommand { get; }
        public ICommand DownArrowCommand { get; }
        public ICommand MenuCommand { get; }


        private int _page;
        public int Page { get { return _page; } private set { SetProperty(ref _page, value); } }
        /// <summary>
        /// boardIndex counts from 1 while the collection counts from 0, so board index 1 updates
        /// Buttons[0] and index 24 updates Buttons[23]. Any index outside 1 to 24 throws.
        /// </summary>
        public void RefreshButton(int boardIndex, clo_packet_button_box_t btncfg)
        {
            Buttons[boardIndex - 1].Sync(btncfg);
        }
        /// <summary>
        /// Only an enable value of exactly 1 shows the ticker. Any other value clears both the text
        /// and the JSON.
        /// </summary>
        public void RefreshTicker(clo_packet_ticker_t ticker)
        {
            if (ticker.enable == 1)
            {
                TickerText = ticker.text;
                TickerJson = JsonConvert.SerializeObject(ticker);
            }
            else
            {
                TickerText = TickerJson = string.Empty;
            }
        }
        public void RefreshPage(int page) => Page = page;
        private bool _leftHandsetOn;
        public bool LeftHandsetOn { get { return _leftHandsetOn; } set { SetProperty(ref _leftHandsetOn, value); } }
        private bool _rightHandsetOn;
        public bool RightHandsetOn { get { return _rightHandsetOn; } set { SetProperty(ref _rightHandsetOn, value); } }
        private bool _microphoneOn;
        public bool MicrophoneOn { get { return _microphoneOn; } set { SetProperty(ref _microphoneOn, value); } }
        private bool _indicatorOn;
        public bool IndicatorOn { get { return _indicatorOn; } set { SetProperty(ref _indicatorOn, value); } }
        /// <summary>
        /// Only four LED indexes are mapped, and packets for any other LED are ignored. An enable
        /// value other than 1 turns the matching flag off.
        /// </summary>
        public void RefreshLedLight(clo_packet_leds_t lcd)
        {
            var on = lcd.enable == 1;
            if (lcd.index == LEDS_t.led_auxLeft_handset) LeftHandsetOn = on;
            else if (lcd.index == LEDS_t.led_auxRight_handset) RightHandsetOn = on;
            else if (lcd.index == LEDS_t.led_auxMicrophone) MicrophoneOn = on;
            else if (lcd.index == LEDS_t.led_indicator) IndicatorOn = on;
        }
        public bool EnableWhenHardwareMissing { get; set; }
        IButtonBoardService _buttonBoardService;
        /// <summary>
        /// The first call wins, and later calls keep the original service.
        /// </summary>
        public void Init(IButtonBoardService buttonBoardService)
        {
            if (_buttonBoardService != null)
            {
                return;
            }
            _buttonBoardService = buttonBoardService;
        }
        /// <summary>
        /// The queued part marks the board open. If the device is not connected yet, it opens the
        /// device, recalculates all PBX items and refreshes the PBX and trader floats for the
        /// current page. In every case it then has the current mode redraw the board. The window
        /// part runs straight away on the calling thread.
        /// </summary>
        public void Open()
        {
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
            {
                IsOpen = true;
                var dev = (IUsbServiceNew)_buttonBoardService.Device;
                if (!dev.IsConnected)
                {
                    dev.Open();
                    _buttonBoardService.PbxCalculator.CalculateAll();
                    // Only items that have a call model allowing floats are passed to the float
                    // refresh.
                    _buttonBoardService.FloatService.RefreshPbxFloats(
                        _buttonBoardService.Storage.CurrentPage, _buttonBoardService.PbxCalculator.GetAllItems().Where(x => x.CallModel != null && x.CallModel.AllowFloat).ToList());
                    _buttonBoardService.FloatService.RefreshTraderFloats(
                        _buttonBoardService.Storage.CurrentPage, _buttonBoardService.MappingService.GetAllTraderMappedCaches(_buttonBoardService.StateService));
                }
                _buttonBoardService.Factory.CurrentMode.Refresh(_buttonBoardService);
            });
            // On the first Open, this creates keys numbered 1 to 24, hands this service to the
            // window's view model and shows the window. Later calls only unhide and focus the same
            // window, so the keys keep their objects across close and reopen.
            if (_virtualButtonBoardWindow == null)
            {
                Buttons = new ObservableCollection<IVirtualButtonBoardButton>();
                for (var i = 1; i <= 24; i++)
                {
                    Buttons.Add(new VirtualButtonBoardButton(i));
                }
                _virtualButtonBoardWindow = (VirtualButtonBoardView)_virtualButtonBoardView;
                _virtualButtonBoardWindow.ViewModel.Init(this);
                _virtualButtonBoardWindow.Show();
                return;
            }
            _virtualButtonBoardWindow.Visibility = Visibility.Visible;
            _virtualButtonBoardWindow.Focus();
        }
        /// <summary>
        /// The keys and the ticker JSON are blanked at once on the caller's thread. IsOpen is
        /// cleared through the queue, so actions queued earlier still run while the board counts as
        /// open.
        /// </summary>
        public void Close()
        {
            foreach (var b in Buttons)
            {
                b.Clear();
            }
            TickerJson = string.Empty;
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(
                () =>
                {
                    IsOpen = false;
                });
        }
    }
}
