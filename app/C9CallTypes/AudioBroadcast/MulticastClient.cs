using C9CallTypes.AudioBroadcast.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Models;
using C9CloudHub.Contracts.Services;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CallTypes.AudioBroadcast
{
    /// <summary>
    /// One broadcast channel shown as a dial pad button, with its subscription state, volume and
    /// quick mute.
    /// </summary>
    public class MulticastClient : DialPadItem, IMulticastClient
    {
        private readonly IGatewayService _gatewayService;
        private readonly BroadcastStream _stream;
        private bool _isButtonMuted;
        private int _previousVolume;
        private bool _reconnecting;
        private bool _failedSubscription;
        private bool _subscribed;
        private bool _subscribing;
        private int _voiceLevel;
        protected readonly ILogService _logService;
        private int _volume;
        private ICloudHubService _cloudHubService;

        public MulticastClient(
            BroadcastStream stream,
            IGatewayService gatewayService,
            IBroadcastService broadcastService,
            IAudioDeviceManager audioDeviceManager,
            ICloudHubService cloudHubService,
            IUIClickModeService uiClickModeService, 
            ILogService logService)
        {
            AudioDeviceManager = audioDeviceManager;
            BroadcastService = broadcastService;
            UIClickModeService = uiClickModeService;
            _stream = stream;
            _gatewayService = gatewayService;
            _cloudHubService = cloudHubService;
            // A new client starts at volume 20, which is also the value quick unmute falls back
            // to.
            _volume = 20;
            _logService = logService;

            // A non-AudioDeviceTarget argument becomes null, so the service picks the device.
            InvokeAction = o => BroadcastService.SubscribeAsync(this, o as AudioDeviceTarget?);
            ToggleMuteButtonVolumeCommand = new DelegateCommand(ToggleMuteButtonVolume);
        }

        /// <summary>
        ///     The broadcast client services
        /// </summary>
        public IBroadcastService BroadcastService { get; }

        /// <summary>
        ///     The audio device manager 
        /// </summary>
        public IAudioDeviceManager AudioDeviceManager { get; }

        public ICommand ToggleMuteButtonVolumeCommand { get; }

        public bool Subscribed
        {
            get => _subscribed;
            set => SetProperty(ref _subscribed, value);
        }

        /// <summary>
        ///     The current speaker voice level
        /// </summary>
        public int VoiceLevel
        {
            get => _voiceLevel;
            set => SetProperty(ref _voiceLevel, value);
        }

        public bool Subscribing
        {
            get => _subscribing;
            set => SetProperty(ref _subscribing, value);
        }

        /// <summary>
        ///     Indicates if button should be muted
        /// </summary>
        public bool IsButtonMuted
        {
            get => _isButtonMuted;
            private set => SetProperty(ref _isButtonMuted, value);
        }

        /// <summary>
        ///     The current volume of the client
        /// </summary>
        public int Volume
        {
            get => _volume;
            set
            {
                // The old value is captured before SetProperty so that it can become the mute
                // restore point.
                var prev = _volume;
                // Side effects run only when the value actually changes; setting the same volume
                // again does nothing.
                if (SetProperty(ref _volume, value))
                {
                    _previousVolume = prev;
                    // The gateway call is not awaited, so the local volume is updated even if the
                    // gateway update fails.
                    _gatewayService.SetChannelVolumeAsync(C9RefNum, value);
                    _cloudHubService.UpdateButton(this, false);
                    // Any path to zero, including the slider, marks the button muted.
                    IsButtonMuted = value == 0;
                }
            }
        }

        /// <summary>
        /// Switches between zero and the remembered volume.
        /// </summary>
        private void ToggleMuteButtonVolume()
        {
            if(IsButtonMuted)
            {
                // A remembered volume below 1 restores 20, so unmute never leaves the channel
                // silent. Example: muted from 0 gives 20, muted from 35 gives 35.
                Volume = _previousVolume < 1 ? 20 : _previousVolume;
                // The setter has just stored the muted 0 as the previous volume; clearing it keeps
                // the next mute from restoring zero.
                _previousVolume = 0;
                _logService.Kpi("Quick unmute used on volume slider in context menu");
            }
            else
            {
                // Set before the setter runs; the setter then overwrites it with the same pre-mute
                // value.
                _previousVolume = Volume;
                Volume = 0;
                _logService.Kpi("Quick mute used on volume slider in context menu");
            }
        }

        /// <summary>
        ///     The ip address for the stream
        /// </summary>
        public string Ip => _stream.Ip;

        /// <summary>
        ///     The port for the stream
        /// </summary>
        public int Port => _stream.Port;

        /// <summary>
        ///     The speaker volume when connected.
        /// </summary>
        public double OutputSpeaker { get; set; }

        public string Codec => _stream.Codec;

        public bool Reconnecting
        {
            get => _reconnecting;
            set => SetProperty(ref _reconnecting, value);
        }

        /// <summary>
        /// Multicast Clients will always be able to be toggled in normal search menu mode
        /// </summary>
        public override bool CanSearchResultToggle => true;

        public bool FailedSubscription
        {
            get => _failedSubscription;
            set => SetProperty(ref _failedSubscription, value);
        }

        public int ConnectionFailedCount { get; set; }

        /// <summary>
        /// The label to displayed for this client
        /// </summary>
        public override string ButtonLabel => _stream.ChannelName;

        /// <summary>
        /// Broadcast buttons do not latch, so this call always throws.
        /// </summary>
        protected override Task ToggleIsLatching()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///     The C9RefNum for this client
        /// </summary>
        public override string C9RefNum => _stream.ChannelId;

        /// <summary>
        /// The channel assciated with this broadcast
        /// </summary>
        public string VcName => _stream.ChannelId;

        public override CallType CallType => CallType.AudioBroadcast;

        /// <summary>
        /// Fixed ordering priority for broadcast entries among dial pad items.
        /// </summary>
        public override int SortPriority => 8;

        /// <summary>
        /// Handles a hardware button press. Only key down events are processed, which ensures one subscription
        /// per press and prevents duplicate subscriptions from the down and up events.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = default, bool fromFavorites = false)
        {
            // Key-up is ignored and the subscribe task is not awaited.
            if (isKeyDown)
            {
                BroadcastService.SubscribeAsync(this, audioDeviceTarget);
            }

            // Always returns false, whatever the key state or hardware type.
            return false;
        }

        public AudioDeviceTarget AudioDeviceTarget => AudioDeviceType;
    }
}
