using C9CallTypes.AudioBroadcast.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceLevelDetection;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.EventModels;
using DrameNix.Common.Models;
using DrameNix.Common.RegionRequest;
using DrameNix.Common.Services;
using DrameNix.Common.Utils;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json;
using Prism.Commands;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Windows;
using Timer = System.Timers.Timer;

namespace QuabeVia.Components.Broadcast
{
    /// <summary>
    ///     Multicast client. This receives all of the audio from the Multicast server.
    /// Implements the <see cref="DrameNix.Common.DialPadState.DialPadItem" />
    /// Implements the <see cref="DrameNix.Common.Models.IMulticastClient" />
    /// </summary>
    /// <seealso cref="DrameNix.Common.DialPadState.DialPadItem" />
    /// <seealso cref="DrameNix.Common.Models.IMulticastClient" />
    public class MulticastClient : DialPadItem, IMulticastClient
    {
        private readonly IGatewayService _gatewayService;
        private readonly BroadcastStream _stream;
        private ICloudHubService _cloudHubService;
        private bool _reconnecting;
        private bool _failedSubscription;
        private bool _subscribed;
        private bool _subscribing;
        private int _voiceLevel;
        private int _volume;

        public IApplicationSizeService ApplicationSizeService { get; set; }

        public MulticastClient(BroadcastStream stream,
                               IGatewayService gatewayService,
                               IApplicationSizeService applicationSizeService,
                               IBroadcastService broadcastService,
                               IAudioDeviceManager audioDeviceManager,
                               ICloudHubService cloudHubService,
                               IUIClickModeService uiClickModeService)
        {
            AudioDeviceManager = audioDeviceManager;
            BroadcastService = broadcastService;
            ApplicationSizeService = applicationSizeService;
            UIClickModeService = uiClickModeService;
            _stream = stream;
            _gatewayService = gatewayService;
            _cloudHubService = cloudHubService;
            // Starting volume for a new client; it is never pushed to the gateway here, only when
            // the Volume setter sees a change.
            _volume = 20;

            // The button's invoke path subscribes through the broadcast service, passing the
            // argument on as an audio device target; anything that is not one becomes null.
            InvokeAction = o => { BroadcastService.SubscribeAsync(this, o as AudioDeviceTarget?); };
        }

        public IBroadcastService BroadcastService { get; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        /// <summary>
        ///     Gets or sets a value indicating whether the multicast stream has been subscribed to.
        /// </summary>
        /// <value><c>true</c> if subscribed; otherwise, <c>false</c>.</value>
        public bool Subscribed
        {
            get => _subscribed;
            set => SetProperty(ref _subscribed, value);
        }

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

        public int Volume
        {
            get => _volume;
            set
            {
                // Gateway and cloud hub are updated only when the value actually changes, so
                // setting the same volume again sends nothing.
                if (SetProperty(ref _volume, value))
                {
                    // The returned task is not awaited, so the setter returns before the gateway
                    // applies the volume and any failure is not seen here.
                    _gatewayService.SetChannelVolumeAsync(C9RefNum, value);
                    // Keeps the cloud hub copy of this button in step with the new volume.
                    _cloudHubService.UpdateButton(this);
                }
            }
        }

        /// <summary>
        ///     Gets the ip.
        /// </summary>
        /// <value>The ip.</value>
        public string Ip => _stream.Ip;

        /// <summary>
        ///     Gets the port.
        /// </summary>
        /// <value>The port.</value>
        public int Port => _stream.Port;

        public double OutputSpeaker { get; set; }

        /// <summary>
        ///     Gets the codec.
        /// </summary>
        /// <value>The codec.</value>
        public string Codec => _stream.Codec;

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="MulticastClient" /> is reconnecting.
        /// </summary>
        /// <value><c>true</c> if reconnecting; otherwise, <c>false</c>.</value>
        public bool Reconnecting
        {
            get => _reconnecting;
            set => SetProperty(ref _reconnecting, value);
        }

        public override bool CanSearchResultToggle => true;


        /// <summary>
        ///     Gets or sets a value indicating whether [failed subscription].
        /// </summary>
        /// <value><c>true</c> if [failed subscription]; otherwise, <c>false</c>.</value>
        public bool FailedSubscription
        {
            get => _failedSubscription;
            set => SetProperty(ref _failedSubscription, value);
        }

        public int ConnectionFailedCount { get; set; }

        /// <summary>
        /// The label and reference number both come from the stream, so two clients on one channel
        /// share a C9RefNum and a gateway volume.
        /// </summary>
        public override string ButtonLabel => _stream.ChannelName;

        /// <summary>
        ///     Gets the reference number.
        /// </summary>
        /// <value>The reference number.</value>
        public override string C9RefNum => _stream.ChannelId;

        /// <summary>
        ///     Gets the type of the call.
        /// </summary>
        /// <value>The type of the call.</value>
        public override CallType CallType => CallType.Intercom;

        /// <summary>
        /// Builds the cloud hub cache item for this button and syncs it with the given service
        /// before handing it back.
        /// </summary>
        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            var audioBroadCastCloudHubButtonCache = new AudioBroadCastCloudHubButtonCache(this);
            audioBroadCastCloudHubButtonCache.Sync(cloudHubService);
            return audioBroadCastCloudHubButtonCache;
        }

        public override int SortPriority => 8;

        /// <summary>
        /// Only the key-down edge subscribes; key-up is ignored. Always returns false whatever the
        /// key state or latching flag.
        /// </summary>
        public bool HardwarePress(bool isKeyDown,
                                  HardwareType hardwareType,
                                  bool isLatching = false,
                                  AudioDeviceTarget? audioDeviceTarget = null,
                                  bool fromFavorites = false)
        {
            if (isKeyDown) { BroadcastService.SubscribeAsync(this, audioDeviceTarget); }

            return false;
        }
    }
}
