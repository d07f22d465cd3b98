/*
 * A view model for a virtual cloud hub keypad. It builds the number pad buttons and one command
 * for each physical control. Each command turns a press or release from the view into a
 * PressButton call on the service supplied through Init. LED and registration state are bindable
 * properties that outside code sets and the view reads.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubViewModel : BindableBase, IVirtualCloudHubViewModel
    {
        /// <summary>
        /// This stays null until Init runs, and every command dereferences it, so Init must come
        /// before any button is pressed.
        /// </summary>
        private IVirtualCloudHubService _virtualCloudHubService;
        private LedUsbPacket _leds;
        private RegistrationUsbPacket _micLight;

        public VirtualCloudHubViewModel()
        {

                    
            // The twelve keys are listed in keypad layout order, with indexes 0 to 11. That index
            // is what the key reports to the service, so "0" reports 10, not 0.
            NumberPadButtons = new ObservableCollection<VirtualCloudHubNumberPadButton>()
            {
                new VirtualCloudHubNumberPadButton("1", string.Empty, (uint)0),
                new VirtualCloudHubNumberPadButton("2", "ABC", (uint)1),
                new VirtualCloudHubNumberPadButton("3", "DEF", (uint)2),

                new VirtualCloudHubNumberPadButton("4", "GHI", (uint)3),
                new VirtualCloudHubNumberPadButton("5", "JKL", (uint)4),
                new VirtualCloudHubNumberPadButton("6", "MNO", (uint)5),

                new VirtualCloudHubNumberPadButton("7", "PQRS", (uint)6),
                new VirtualCloudHubNumberPadButton("8", "TUV", (uint)7),
                new VirtualCloudHubNumberPadButton("9", "WXYZ", (uint)8),

                new VirtualCloudHubNumberPadButton("*", string.Empty, (uint)9),
                new VirtualCloudHubNumberPadButton("0", string.Empty, (uint)10),
                new VirtualCloudHubNumberPadButton("#", string.Empty, (uint)11),
            };

            // All three group commands send ButtonType.Keypad. Group1 omits the index argument,
            // while Group2 and Group3 pass 1 and 2.
            Group1Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.Keypad, p.IsKeyDown);
            });

            Group2Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.Keypad, p.IsKeyDown, 1);
            });

            Group3Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.Keypad, p.IsKeyDown, 2);
            });

            // The left handset, mic and right handset all send HookswitchOff and differ only by
            // the index argument: none, 1 and 2.
            LeftHandsetCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.HookswitchOff, p.IsKeyDown);
            });
            MicCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.HookswitchOff, p.IsKeyDown, 1);
            });
            RightHandsetCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.HookswitchOff, p.IsKeyDown, 2);
            });

            // The parameter's IsKeyDown is forwarded unchanged, so one command reports both the
            // press and the release of a control.
            HoldCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.FlashHook, p.IsKeyDown);
            });

            ReleaseCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.CallReleased, p.IsKeyDown);
            });

            SettingsCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.VolumeSpeakerLeftDown, p.IsKeyDown);
            });

            VolumeDownCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.VolumeMicrophoneLeftDown, p.IsKeyDown);
            });

            VolumeUpCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
            {
                _virtualCloudHubService.PressButton(ButtonType.VolumeMicrophoneLeftUp, p.IsKeyDown);
            });

            // The foreach variable is scoped to each iteration, so every lambda captures its own
            // button and sends that button's Index.
            foreach (var numberPadButton in NumberPadButtons)
            {
                numberPadButton.Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p =>
                {
                    _virtualCloudHubService.PressButton(ButtonType.Number, p.IsKeyDown, numberPadButton.Index);
                });
            }
        }

        public IVirtualCloudHubService VirtualCloudHubService
        {
            get { return _virtualCloudHubService; }
            // SetProperty only raises PropertyChanged when the reference changes. The setter is
            // private, so Init is the only way to supply the service.
            private set { SetProperty(ref _virtualCloudHubService, value); }
        }

        public void Init(IVirtualCloudHubService virtualCloudHubService)
        {
            VirtualCloudHubService = virtualCloudHubService;
        }

        #region Commands

        public ObservableCollection<VirtualCloudHubNumberPadButton> NumberPadButtons { get; }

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

        #endregion

        #region Leds/Status

        /// <summary>
        /// Outside code sets this, and bindings refresh when a different packet instance is
        /// assigned.
        /// </summary>
        public LedUsbPacket Leds
        {
            get { return _leds; }
            set { SetProperty(ref _leds, value); }
        }
        public RegistrationUsbPacket MicLight
        {
            get { return _micLight; }
            set { SetProperty(ref _micLight, value); }
        }
        #endregion
    }
}
