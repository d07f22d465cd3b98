/*
 * Drives the on-screen button board window and is the view model that window binds to. Incoming
 * packets arrive through RefreshButton, RefreshTicker, RefreshPage and RefreshLedLight and update
 * bindable state. Each key command does not act directly; it enqueues an action on the button
 * board service's ConcurrentActionPriorityQueue, which hands the press or release to the current
 * mode. Init must supply the button board service before Open or any command runs, because all of
 * them dereference it. Open creates the 24 buttons and the window the first time and re-shows it
 * later; Close clears the buttons and marks the board closed through the same queue.
 */
using C9ButtonBoard.Contracts;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    public class VirtualButtonBoardService : BindableBase, IVirtualButtonBoardService
    {
        private readonly IVirtualButtonBoardView _virtualButtonBoardView;
        /// <summary>
        /// Stays null until Init is called with a non-null service.
        /// </summary>
        private IButtonBoardService _buttonBoardService;
        private ObservableCollection<IVirtualButtonBoardButton> _buttons;
        private string _tickerText;
        private bool _isOpen;
        private int _page;
        private bool _leftHandsetOn;
        private bool _rightHandsetOn;
        private bool _microphoneOn;
        private bool _indicatorOn;
        /// <summary>
        /// Null until the first Open; the window is then kept and re-shown, because closing it only
        /// hides it.
        /// </summary>
        private VirtualButtonBoardView _virtualButtonBoardWindow;
        private string _tickerJson;

        public VirtualButtonBoardService(IVirtualButtonBoardView virtualButtonBoardView)
        {
            _virtualButtonBoardView = virtualButtonBoardView;


            // Both key-down and key-up arrive here; IsKeyDown tells the current mode which edge it
            // is. The press is matched to a stored button by page index, and FirstOrDefault passes
            // null on if none matches.
            SoftButtonPressed = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    var button = _buttonBoardService.Storage.CurrentButtons
                        .FirstOrDefault(x => x.Mapping.PageIndex == b.Button.Index);

                    _buttonBoardService.Factory.CurrentMode.OnButtonPressed(button, _buttonBoardService, b.IsKeyDown);
                });
            });

            // The auxiliary key commands follow the same pattern: queue the action and call the
            // matching handler of the current mode with the service and the key edge.
            HandsetCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxHandsetToggled(_buttonBoardService, b.IsKeyDown);
                });
            });
            TransferCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxTransferToggled(_buttonBoardService, b.IsKeyDown);
                });
            });
            ReleaseCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxReleaseToggled(_buttonBoardService, b.IsKeyDown);
                });
            });

            HoldCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxHoldToggled(_buttonBoardService, b.IsKeyDown);
                });
            });
            ToggleCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxMicToggled(_buttonBoardService, b.IsKeyDown);
                });
            });

            UpArrowCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxUpArrowToggled(_buttonBoardService, b.IsKeyDown);
                });
            });
            DownArrowCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxDownArrowToggled(_buttonBoardService, b.IsKeyDown);
                });
            });

            MenuCommand = new DelegateCommand<VirtualButtonBoardButtonCommandParameter>((b) =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                {
                    _buttonBoardService.Factory.CurrentMode.OnAuxMenuToggled(_buttonBoardService, b.IsKeyDown);
                });
            });
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetProperty(ref _isOpen, value); }
        }

        /// <summary>
        /// Null until the first Open fills it with 24 buttons, so RefreshButton and Close rely on
        /// Open having run.
        /// </summary>
        public ObservableCollection<IVirtualButtonBoardButton> Buttons
        {
            get => _buttons;
            set
            {
                SetProperty(ref _buttons, value);
            }
        }

        public string TickerText
        {
            get { return _tickerText; }
            private set { SetProperty(ref _tickerText, value); }
        }
        public string TickerJson
        {
            get { return _tickerJson; }
            private set { SetProperty(ref _tickerJson, value); }
        }

        public ICommand SoftButtonPressed { get; }
        public ICommand HandsetCommand { get; }
        public ICommand TransferCommand { get; }
        public ICommand HoldCommand { get; }
        public ICommand ReleaseCommand { get; }
        public ICommand ToggleCommand { get; }
        public ICommand UpArrowCommand { get; }
        public ICommand DownArrowCommand { get; }
        public ICommand MenuCommand { get; }
        public int Page
        {
            get { return _page; }
            private set => SetProperty(ref _page, value);
        }

        public void RefreshButton(int boardIndex, clo_packet_button_box_t btncfg)
        {
            // The board index is 1-based: index 1 updates Buttons[0], and 24 updates the last
            // button; 0 or 25 would throw.
            Buttons[boardIndex - 1].Sync(btncfg);
        }

        public void RefreshTicker(clo_packet_ticker_t ticker)
        {
            // Only an enable flag of exactly 1 shows the ticker; any other value clears both the
            // text and its JSON.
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

        public void RefreshPage(int page)
        {
            Page = page;
        }

        /// <summary>
        /// Index 0 to 3 selects left handset, right handset, microphone or indicator; any other
        /// index changes nothing.
        /// </summary>
        public void RefreshLedLight(clo_packet_leds_t lcd)
        {
            var enabled = lcd.enable == 1;
            if (lcd.index == 0)
            {
                LeftHandsetOn = enabled;
                return;
            }
            if (lcd.index == 1)
            {
                RightHandsetOn = enabled;
                return;
            }
            if (lcd.index == 2)
            {
                MicrophoneOn = enabled;
                return;
            }
            if (lcd.index == 3)
            {
                IndicatorOn = enabled;
                return;
            }
        }

        public bool LeftHandsetOn
        {
            get { return _leftHandsetOn; }
            set => SetProperty(ref _leftHandsetOn, value);
        }
        public bool RightHandsetOn
        {
            get { return _rightHandsetOn; }
            set => SetProperty(ref _rightHandsetOn, value);
        }
        public bool MicrophoneOn
        {
            get { return _microphoneOn; }
            set => SetProperty(ref _microphoneOn, value);
        }
        public bool IndicatorOn
        {
            get { return _indicatorOn; }
            set => SetProperty(ref _indicatorOn, value);
        }

        public bool EnableWhenHardwareMissing { get; set; }


        public void Init(IButtonBoardService buttonBoardService)
        {
            // Only the first non-null service is kept; later calls are ignored once it is set.
            if (_buttonBoardService == null)
                _buttonBoardService = buttonBoardService;
               
        }

        public void Open()
        {
            // The device work is queued rather than run here; it marks the board open and then
            // refreshes the current mode.
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
            {
                IsOpen = true;
                // The cast throws if the device is not an IUsbServiceNew.
                var device = (IUsbServiceNew)_buttonBoardService.Device;
                // Only when the device is not yet connected is it opened, the PBX items
                // recalculated, and the PBX and trader floats for the current page refreshed;
                // floats are built only from items whose call model allows floating.
                if (device.IsConnected == false)
                {
                    device.Open();
                    _buttonBoardService.PbxCalculator.CalculateAll();
                    _buttonBoardService.FloatService.RefreshPbxFloats(_buttonBoardService.Storage.CurrentPage, _buttonBoardService.PbxCalculator.GetAllItems().Where(x => x.CallModel != null && x.CallModel.AllowFloat == true).ToList());
                    _buttonBoardService.FloatService.RefreshTraderFloats(_buttonBoardService.Storage.CurrentPage, _buttonBoardService.MappingService.GetAllTraderMappedCaches(_buttonBoardService.StateService));
                }
                _buttonBoardService.Factory.CurrentMode.Refresh(_buttonBoardService);
            });

            // The first call builds the buttons and the window; the view model is initialised with
            // this service before Show, so bindings find their source.
            if (_virtualButtonBoardWindow == null)
            {
                Buttons = new ObservableCollection<IVirtualButtonBoardButton>();
                // Buttons are numbered 1 to 24 to match the 1-based board index used by
                // RefreshButton.
                for (var i = 1; i <= 24; i++)
                {
                    Buttons.Add(new VirtualButtonBoardButton(i));
                }
                _virtualButtonBoardWindow = (VirtualButtonBoardView)_virtualButtonBoardView;
                _virtualButtonBoardWindow.ViewModel.Init(this);
                _virtualButtonBoardWindow.Show();
            }
            else
            {
                // Later calls reuse the hidden window instead of creating a new one.
                _virtualButtonBoardWindow.Visibility = System.Windows.Visibility.Visible;
                _virtualButtonBoardWindow.Focus();
            }
        }

        public void Close()
        {
            // Close is reached from the window's closing handler, which exists only after Open has
            // created Buttons.
            foreach (var button in Buttons)
            {
                button.Clear();
            }
            TickerJson = string.Empty;

            // IsOpen is cleared through the queue, so it is ordered with other queued board
            // actions.
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
            {
                IsOpen = false;
            });
        }
    }
}
