/*
 * View model for an on-screen imitation of the hub's buttons. Each command forwards a press or
 * release to the hub service as a button type, a key-down flag and an index, and each dial-pad
 * button carries its own index. The commands are built in the constructor but read the service
 * field only when they run. Init must therefore supply the service before any button is used, or
 * the call fails on null. Leds and MicLight are bindable state that raises change notifications.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Packets;
    using C9CloudHub.Wpf.VirtualCloudHub;
    using Prism.Commands;
    using Prism.Mvvm;

    public class VirtualCloudHubViewModel : BindableBase, IVirtualCloudHubViewModel
    {
        /// <summary>
        /// This stays null until Init sets it through the VirtualCloudHubService property.
        /// </summary>
        private IVirtualCloudHubService _virtualCloudHubService;
        private LedUsbPacket _leds;
        private RegistrationUsbPacket _micLight;

        public VirtualCloudHubViewModel()
        {
            // Index runs 0 to 11 in keypad order, so "*" is 9, "0" is 10 and "#" is 11. These
            // indexes, not the digit values, are what the dial-pad commands send.
            this.NumberPadButtons = new ObservableCollection<IVirtualCloudHubNumberPadButton>(new[]
            {
                new VirtualCloudHubNumberPadButton("1", string.Empty, 0),
                new VirtualCloudHubNumberPadButton("2", "ABC", 1),
                new VirtualCloudHubNumberPadButton("3", "DEF", 2),
                new VirtualCloudHubNumberPadButton("4", "GHI", 3),
                new VirtualCloudHubNumberPadButton("5", "JKL", 4),
                new VirtualCloudHubNumberPadButton("6", "MNO", 5),
                new VirtualCloudHubNumberPadButton("7", "PQRS", 6),
                new VirtualCloudHubNumberPadButton("8", "TUV", 7),
                new VirtualCloudHubNumberPadButton("9", "WXYZ", 8),
                new VirtualCloudHubNumberPadButton("*", string.Empty, 9),
                new VirtualCloudHubNumberPadButton("0", string.Empty, 10),
                new VirtualCloudHubNumberPadButton("#", string.Empty, 11),
            });

            // The three group buttons share ButtonType.Group and are told apart by index 0, 1 and
            // 2.
            this.Group1Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Group, p.IsKeyDown, 0));
            this.Group2Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Group, p.IsKeyDown, 1));
            this.Group3Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Group, p.IsKeyDown, 2));

            // The handset buttons also share one type: left is 0, mic is 1 and right is 2.
            this.LeftHandsetCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Handset, p.IsKeyDown, 0));
            this.MicCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Handset, p.IsKeyDown, 1));
            this.RightHandsetCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Handset, p.IsKeyDown, 2));

            // Buttons that have a single instance always send index 0.
            this.HoldCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Hold, p.IsKeyDown, 0));
            this.ReleaseCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Release, p.IsKeyDown, 0));
            this.SettingsCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.Settings, p.IsKeyDown, 0));

            this.VolumeDownCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.VolumeDown, p.IsKeyDown, 0));
            this.VolumeUpCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                p => this._virtualCloudHubService.PressButton(ButtonType.VolumeUp, p.IsKeyDown, 0));

            // foreach gives a fresh variable on each pass, so each lambda captures its own button;
            // pressing "5" sends index 4.
            foreach (var numberPadButton in this.NumberPadButtons)
            {
                numberPadButton.Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(
                    p => this._virtualCloudHubService.PressButton(
                        ButtonType.Dialpad,
                        p.IsKeyDown,
                        numberPadButton.Index));
            }
        }

        public IVirtualCloudHubService VirtualCloudHubService
        {
            get => this._virtualCloudHubService;
            // SetProperty raises PropertyChanged only when the value differs, so bindings to the
            // service update after Init.
            private set => this.SetProperty(ref this._virtualCloudHubService, value);
        }

        /// <summary>
        /// Calling this again replaces the service for every existing command, because the commands
        /// read the field when they execute.
        /// </summary>
        public void Init(IVirtualCloudHubService virtualCloudHubService)
        {
            this.VirtualCloudHubService = virtualCloudHubService;
        }

        public ObservableCollection<IVirtualCloudHubNumberPadButton> NumberPadButtons { get; }
        public ICommand Group1Command { get; }

        public ICommand Group2Command { get; }

        public ICommand Group3Command { get; }

        public ICommand LeftHandsetCommand { get; }

        public ICommand MicCommand { get; }

        public ICommand RightHandsetCommand { get; }

        public ICommand HoldCommand { get; }

        public ICommand ReleaseCommand { get; }

        public ICommand SettingsCommand { get; }

        public ICommand VolumeDownCommand { get; }

        public ICommand VolumeUpCommand { get; }

        public LedUsbPacket Leds
        {
            get => this._leds;

            // A change is raised only when the new value is not equal to the current one, so
            // assigning the same packet again notifies nothing.
            set => this.SetProperty(ref this._leds, value);
        }

        public RegistrationUsbPacket MicLight
        {
            get => this._micLight;
            set => this.SetProperty(ref this._micLight, value);
        }
    }
}
