/*
 * Plays and stops ringtones, ring-back, intercom and comfort tones through IAudioControl, and
 * tracks every active ringer in AllRingers. Most calls that change AllRingers or the shared flags
 * only enqueue work on one notification queue started in the constructor, so those changes happen
 * in queue order, while the ringer items carry out playing and stopping through CanPlay, Play,
 * TryStop and GetNextPlayableItems. RegisterAudioDeviceManager has to come before OnLogOn, which
 * reads the device manager and subscribes to device-in-use and tone-ended events; OnLogOff
 * unsubscribes, stops what is playing and makes later play requests return early.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.Ringer
{
	public class SoundPlayer : ISoundPlayer
	{
		private readonly IUserPreferenceCacheService _userPreferenceCache;
		private readonly IAudioControl _audioControl;
	    private IAudioDeviceManager _audioDeviceManager;
        private readonly IConcurrentActionPriorityQueue _notificationQueue;

        /// <summary>
        /// Display name to bare file name, handed straight to IAudioControl with no path
        /// resolution; it also holds the call-progress and comfort tones that QuickPlay looks up by
        /// name, and a name missing here makes QuickPlay throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> _ringtones = new Dictionary<string, string>
		{
			{"Plain Ring", "telephone-ring-3.wav"},
			{"Modern Ring 1", "ios7_theme_tone.wav"},
			{"Modern Ring 2", "GTA-Ringtone.wav"},
			{"Brilliant Trilling Ring", "BrilliantTrillingRingx1.wav"},
			{"Classic Bell Ring", "ClassicBellRingx1.wav"},
			{"Classic Digital", "ClassicDigitalx1.wav"},
			{"Classic Rotary", "ClassicRotaryx1.wav"},
			{"Digital Beep", "DigitalBeepx1.wav"},
			{"Light Ring", "LightRingx1.wav"},
			{"Melodic Piano Ring", "MelodicPianoRingx1.wav"},
			{"Modern Ring 3", "ModernRing3x1.wav"},
			{"Plucky Ring", "PluckyRingx1.wav"},
			{"Sharp Trill Beep", "SharpTrillBeepx1.wav"},
			{"Short Burst Ring", "ShortBurstRingx1.wav"},
			{"Staccato Pulse", "StaccatoPulsex1.wav"},
			{"Trill Beep", "TrillBeepx1.wav"},
			// Intercom
			{"ConfirmationTone", @"callEstablishedSingle.wav"},
			{"ErrorTone", @"errorTone.wav"},
			{"CallWaitingTone", @"callWaitTone.wav"},
			{"CallPendingTone", @"callPendingTone.wav"},
			{"HoldRecallTone", @"Hold_Recall_Tone.wav"},
			{"RingBackTone", @"ringbacktone.wav"},
			{"EntranceTone", @"barge_enter_tone.wav"},
			{"ExitTone", @"barge_exit_tone.wav"},
			{"ComfortTone", @"comfort-tone.wav"}
		};
		/// <summary>
		/// Media id of the comfort tone playing on each device, where 0 means none;
		/// StopDtComfortTone relies on 0 to skip devices with nothing to stop.
		/// </summary>
		private readonly Dictionary<AudioDeviceTarget, int> _comfortToneMediaIds = new Dictionary<AudioDeviceTarget, int>
			{
				{AudioDeviceTarget.Speaker, 0}, {AudioDeviceTarget.LeftHandset, 0}, {AudioDeviceTarget.RightHandset, 0}
			};

		/// <summary>
		/// Written only inside queued actions (OnLogOn, SetNotificationDevice); QuickPlay
		/// substitutes it when the caller passes BusyWithNoActiveCall.
		/// </summary>
		private AudioDeviceTarget _notificationDevice;
		/// <summary>
		/// True from OnLogOff until the next OnLogOn; queued play and unsilence actions check it,
		/// while stop and silence actions do not, so stops still run after logoff.
		/// </summary>
		private bool _loggingOff;
		/// <summary>
		/// True while either handset or the microphone is in use; it selects the off-hook rather
		/// than the on-hook tone and cadence.
		/// </summary>
		private bool _isBusy;
	    private readonly IEventGatewayFactory _eventGatewayFactory;

		public SoundPlayer(IConcurrentActionQueueFactory actionQueueFactory, IAudioControl audioControl, IRingtoneService ringtoneService, IUserPreferenceCacheService userPreferenceCache, IEventGatewayFactory eventGatewayFactory)
		{
            _audioControl = audioControl;
			_userPreferenceCache = userPreferenceCache;
            RingtoneService = ringtoneService;
		    _eventGatewayFactory = eventGatewayFactory;

		    // Started at construction, so actions can run before OnLogOn; those that check
		    // _loggingOff see its initial false.
		    _notificationQueue = actionQueueFactory.Create();
            _notificationQueue.Start();

		    AllRingers = new List<IRingerItem>();
            _loggingOff = false;
		}

		/// <summary>
		/// Exposes the internal table itself, not a copy.
		/// </summary>
		public Dictionary<string, string> Ringtones => _ringtones;

	    public IRingtoneService RingtoneService { get; }

		/// <summary>
		/// Any comfort tone on the device is stopped first, even when playback is disabled or the
		/// digit is rejected. Returns 0 when dial-tone playback is off and -1 for a negative digit,
		/// otherwise the gateway's result, with volume taken from the DtmfTonesVolumeDBm0
		/// preference and the device passed as its integer enum value.
		/// </summary>
		public int PlayDtmfToneByGateway(AudioDeviceTarget device, int digit, int freq = 0, int levelq15 = 0, int duration = 150, int direction = 2)
		{
            StopDtComfortTone(device); // Stop comfort tone if running

            if (!_userPreferenceCache.General.IsDialTonePlaybackToneEnabled)
				return 0;

            if (digit < 0) return -1;

		    return _eventGatewayFactory.EventGateway.PlayDtmfTone(digit, freq, _userPreferenceCache.General.DtmfTonesVolumeDBm0, duration, direction, (int)device);
		}

		/// <summary>
		/// Skips disabled playback and the BusyWithNoActiveCall sentinel, and stops any earlier
		/// comfort tone so that only one media id per device is tracked.
		/// </summary>
		public void PlayDtComfortTone(AudioDeviceTarget device)
		{
			if (!_userPreferenceCache.General.IsDialTonePlaybackToneEnabled)
				return;
			if (device == AudioDeviceTarget.BusyWithNoActiveCall)
				return;
            StopDtComfortTone(device);

            // Default to 10% volume of the comfort tone
            _comfortToneMediaIds[device] = QuickPlay("ComfortTone", RingCadence.Continuous, 10, device);
		}

		/// <summary>
		/// Stops the tracked tone, if any, and resets its id to 0, so a second call does nothing.
		/// </summary>
		public void StopDtComfortTone(AudioDeviceTarget device)
		{
			if (device == AudioDeviceTarget.BusyWithNoActiveCall)
				return;
			if (!_comfortToneMediaIds.ContainsKey(device) || _comfortToneMediaIds[device] == 0)
				return;
			QuickStop(device, _comfortToneMediaIds[device]);
			_comfortToneMediaIds[device] = 0;
		}

        // INTERCOM

        public bool IntercomDoNotDisturb { get; private set; }

	    public AudioDeviceTarget NotificationDevice => _notificationDevice;

        /// <summary>
        /// Queued so it is ordered with other ringer changes, and setting the value it already has
        /// does nothing. Clearing the flag starts intercom notifications that now pass CanPlay;
        /// setting it stops playing intercom notifications as a temporary pause, and they stay in
        /// AllRingers so that clearing the flag can start them again.
        /// </summary>
        public void SetIntercomDoNotDisturb(bool isOn)
        {
            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                if (IntercomDoNotDisturb != isOn)
                {
                    IntercomDoNotDisturb = isOn;

                    if (!isOn)
                    {
                        foreach (var notification in  AllRingers.OfType<IntercomURingTone>().Where(x => x.IsNotification))
                            if (notification.CanPlay(this))
                                notification.Play(this, _audioControl, _audioDeviceManager);
                    }
                    else
                    {
                        foreach (var playingNotification in AllRingers.OfType<IntercomURingTone>().Where(x => x.PlayState == PlayState.Playing))
                            playingNotification.TryStop(_audioControl, playingNotification.RingerId, true);
                    }
                }
            });
        }

        public bool IsBusy => _isBusy;

	    public bool DialToneDoNotDisturb { get; private set; }

        /// <summary>
        /// OnLogOn and the device-in-use handler dereference this manager, so it has to be
        /// registered before OnLogOn.
        /// </summary>
        public void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Clearing the flag starts every notification that now passes CanPlay. Setting it stops
        /// playing dial-tone ringers as temporary pauses, and only when at least one was stopped
        /// are the remaining notifications offered a chance to play.
        /// </summary>
        public void SetDialToneDoNotDisturb(bool isOn)
        {
            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                if (DialToneDoNotDisturb != isOn)
                {
                    DialToneDoNotDisturb = isOn;

                    if (!isOn)
                    {
                        foreach (var notification in AllRingers.Where(x => x.IsNotification))
                            if (notification.CanPlay(this))
                                notification.Play(this, _audioControl, _audioDeviceManager);
                    }
                    else
                    {
                        // Materialized so that Any and Except below work on the items that were
                        // playing before TryStop ran, not on a query evaluated again afterwards.
                        var dialToneRingerItems = AllRingers.OfType<DialToneURingTone>().Where(x => x.PlayState == PlayState.Playing).ToList();
                        dialToneRingerItems.ForEach(r => r.TryStop(_audioControl, r.RingerId, true));
                        if (dialToneRingerItems.Any())
                            foreach (var notification in AllRingers.Where(x => x.IsNotification).Except(dialToneRingerItems))
                                if (notification.CanPlay(this))
                                    notification.Play(this, _audioControl, _audioDeviceManager);
                    }
                }
            });
        }

        /// <summary>
        /// Consolidated list of all ringers
        /// </summary>
        public IList<IRingerItem> AllRingers { get; }    

        /// <summary>
        /// Plays from notification/alert device
        /// </summary>
        /// <param name="ringerItem"></param>
        public void PlayNotification(IRingerItem ringerItem)
        {
            // This filter runs on the caller's thread and reads _isBusy outside the queue; a None
            // cadence, or a ring-down tone while the current on/off-hook cadence is None, never
            // reaches the queue.
            if (ringerItem.RingCadence == RingCadence.None || (ringerItem is RingDownURingTone && GetOnOffHookCadence() == RingCadence.None)) return;

            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                ringerItem.PlayingDevice = _notificationDevice;
                // Added even when CanPlay refuses it, so it stays in AllRingers for the
                // do-not-disturb handlers, which scan the list again and start items that pass
                // CanPlay.
                AllRingers.Add(ringerItem);
                if (ringerItem.CanPlay(this)) ringerItem.Play(this, _audioControl, _audioDeviceManager);
            });
        }

        /// <summary>
        /// Stops from notification/alert device
        /// </summary>
        /// <param name="ringerId"></param>
        public void StopNotification(string ringerId)
        {
            _notificationQueue.Enqueue(() =>
            {
                // TryStop is the search predicate and acts as it goes: ringers are tried in list
                // order, the first one that accepts the id is stopped, and any later match is left
                // alone.
                var ringer = AllRingers.FirstOrDefault(c => c.TryStop(_audioControl, ringerId, false));
                if (ringer != null)
                {
                    AllRingers.Remove(ringer);
                    // Items the stopped ringer reports as now playable are started after it has
                    // been removed from AllRingers.
                    var nextPlayableItems = ringer.GetNextPlayableItems(this);
                    foreach (var i in nextPlayableItems)
                        i.Play(this, _audioControl, _audioDeviceManager);
                }
            });
        }

        /// <summary>
        /// Plays from speaker device
        /// </summary>
        /// <param name="audioDeviceTarget"></param>
        /// <param name="ringerItem"></param>
        public void PlayRingBack(AudioDeviceTarget audioDeviceTarget, IRingerItem ringerItem)
        {
            // Unlike PlayNotification, the item joins AllRingers only if CanPlay accepts it, and
            // its PlayingDevice is not set here.
            if (ringerItem.RingCadence == RingCadence.None) return;
            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                if (ringerItem.CanPlay(this)) 
                {
                    AllRingers.Add(ringerItem);
                    ringerItem.Play(this, _audioControl, _audioDeviceManager);
                }
            });
        }

        /// <summary>
        /// Stops from speaker device
        /// </summary>
        /// <param name="ringerId"></param>
        public void StopRingBack(string ringerId)
        {
            _notificationQueue.Enqueue(() =>
            {
                StopRingBackImmediate(ringerId);
            });
        }

        /// <summary>
	    /// Stops from speaker device
	    /// </summary>
	    /// <param name="ringerId"></param>
        public void StopRingBackImmediate(string ringerId)
        {
            // Runs on the caller's thread without the queue and touches AllRingers directly; only
            // non-notification ringers are tried, the first to accept the id wins, and nothing is
            // started in its place.
            var ringer = AllRingers.FirstOrDefault(c => !c.IsNotification && c.TryStop(_audioControl, ringerId, false));
            if (ringer != null)
                AllRingers.Remove(ringer);
        }

        /// <summary>
        /// Stops from speaker device
        /// </summary>
        /// <param name="ringerId"></param>
        public void StopSignalRingBackImmediate(string ringerId)
        {
            // Same steps as StopRingBackImmediate, limited to SignalRingBackTone items.
            var ringer = AllRingers.OfType<SignalRingBackTone>().FirstOrDefault(c => c.TryStop(_audioControl, ringerId, false));
            if (ringer != null)
                AllRingers.Remove(ringer);
        }

        /// <summary>
        /// Plays specifically on the PBX side to notify a user of a recall connection
        /// </summary>
        /// <param name="ringerItem"></param>
        public void PlayHoldRecall(IRingerItem ringerItem)
        {
            // Same queued steps as PlayNotification but without its cadence filter, so a hold
            // recall is added and offered to play whatever the cadence preference.
            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                ringerItem.PlayingDevice = _notificationDevice;
                AllRingers.Add(ringerItem);
                if (ringerItem.CanPlay(this)) ringerItem.Play(this, _audioControl, _audioDeviceManager);
            });
        }

        public void StopHoldRecall(string ringerId)
        {
            _notificationQueue.Enqueue(() =>
            {
                // Stops and removes the first ringer that accepts the id; unlike StopNotification,
                // no next items are started.
                var ringer = AllRingers.FirstOrDefault(c => c.TryStop(_audioControl, ringerId, false));
                if (ringer != null)
                    AllRingers.Remove(ringer);
            });
        }

        /// <summary>
        /// OnToneFinished ends here: the ringer is matched by media id and removed without a
        /// TryStop call, then the items it reports as playable are started.
        /// </summary>
        public void StopByMediaId(int mediaId)
        {
            _notificationQueue.Enqueue(() =>
            {
                var ringer = AllRingers.FirstOrDefault(c => c.MediaId == mediaId);
                if (ringer != null)
                {
                    AllRingers.Remove(ringer);
                    var nextPlayableItems = ringer.GetNextPlayableItems(this);
                    foreach (var i in nextPlayableItems)
                        i.Play(this, _audioControl, _audioDeviceManager);
                }
            });
        }

        /// <summary>
        /// Runs at once, not through the queue, and returns the audio control's media id. Volume is
        /// divided by 100 (10 becomes 0.1, 100 becomes 1), Continuous cadence sets the loop flag,
        /// and the BusyWithNoActiveCall default is replaced by the current notification device.
        /// </summary>
        public int QuickPlay(string ringTone, RingCadence ringCadence, float volume = 100, AudioDeviceTarget device = AudioDeviceTarget.BusyWithNoActiveCall)
        {
            if (device == AudioDeviceTarget.BusyWithNoActiveCall)
                device = _notificationDevice;

            return _audioControl.PlayFileLocally(device, _ringtones[ringTone], ringCadence == RingCadence.Continuous, volume / 100);
        }

        private int PlayOverMic(string ringTone, RingCadence ringCadence, float volume, AudioDeviceTarget device)
        {
            if (device == AudioDeviceTarget.BusyWithNoActiveCall)
                device = _notificationDevice;

            return _audioControl.PlayFileAsMicrophone(true, device, _ringtones[ringTone], ringCadence == RingCadence.Continuous, false, volume / 100);
        }

        public void QuickStop(AudioDeviceTarget device, int mediaId)
        {
            _audioControl.StopPlayFileLocally(mediaId);
        }

        /// <summary>
        /// The first ringer that accepts TrySilence is silenced and the items it then reports as
        /// playable are started; the ringer stays in AllRingers, so UnSilence can find it later.
        /// </summary>
        public void Silence(string ringerId)
        {
            _notificationQueue.Enqueue(() =>
            {
                var ringer = AllRingers.FirstOrDefault(c => c.TrySilence(_audioControl, ringerId));
                var nextPlayableItems = ringer?.GetNextPlayableItems(this);
                if (nextPlayableItems != null)
                    foreach (var i in nextPlayableItems)
                        i.Play(this, _audioControl, _audioDeviceManager);
            });
        }

        /// <summary>
        /// Offers the id and resume volume to each ringer until one accepts TryUnSilence, then
        /// plays it again if CanPlay allows.
        /// </summary>
        public void UnSilence(string ringerId, float volumeToResumeAt)
        {
            _notificationQueue.Enqueue(() =>
            {
                if (_loggingOff) return; // Block anything that comes in after user has logged off

                var ringer = AllRingers.FirstOrDefault(c => c.TryUnSilence(ringerId, volumeToResumeAt));
                if (ringer != null && ringer.CanPlay(this))
                    ringer.Play(this, _audioControl, _audioDeviceManager);
            });
        }

        /// <summary>
        /// The argument is a JSON payload from ToneEnded, read with camel-case property names; for
        /// example {"device":1,"handler":42} gives Handler 42 and queues StopByMediaId(42).
        /// </summary>
        public void OnToneFinished(string id)
        {

            var args = JsonConvert.DeserializeObject<ToneFinishedArg>(id,
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

            StopByMediaId(args.Handler);
        }

        /// <summary>
        /// Equal devices skip the queue entirely; otherwise the switch happens in queue order with
        /// the other ringer work.
        /// </summary>
        public void SetNotificationDevice(AudioDeviceTarget oldDevice, AudioDeviceTarget newDevice)
        {
            if (oldDevice != newDevice)
            {
                _notificationQueue.Enqueue(() =>
                {
                    // Playing notifications are paused and restarted so they move to the new
                    // device at once.
                    _notificationDevice = newDevice;
                    foreach (var n in AllRingers.Where(r => r.IsNotification && r.PlayState == PlayState.Playing))
                    {
                        n.TryStop(_audioControl, n.RingerId, tempPause: true);
                        n.Play(this, _audioControl, _audioDeviceManager);
                    }
                });
            }
        }

        /// <summary>
        /// Handler for OnDeviceInUseChanged, subscribed in OnLogOn. It recomputes busy from the two
        /// handsets and the microphone, and only when that value flips does it restart playing
        /// ring-down and signal-tone notifications, so they play again under the state that
        /// GetOnOffHookRingtone and GetOnOffHookCadence read.
        /// </summary>
        private void AudioDeviceManagerOnOnDeviceInUseChanged(string c9refOfNewConnection)
        {
            _notificationQueue.Enqueue(() =>
            {
                var isOtherDevicesInUse = _audioDeviceManager.LeftHandset?.IsUsed == true ||
                                          _audioDeviceManager.RightHandset?.IsUsed == true ||
                                          _audioDeviceManager.Microphone?.IsUsed == true;

                if (isOtherDevicesInUse != _isBusy)
                {
                    _isBusy = isOtherDevicesInUse;

                    var ringersToRestart = AllRingers
                        .Where(r =>
                        {
                            // Exact type comparison, so subclasses of these two types are not
                            // restarted.
                            if (r.GetType() == typeof(RingDownURingTone) || r.GetType() == typeof(SignalTone))
                                if (r.IsNotification)
                                    return r.PlayState == PlayState.Playing;
                            return false;
                        });

                    foreach (var playRinger in ringersToRestart)
                    {
                        // Making a room for the c9refOfNewConnection allows the connection to take over the ringer. 
                        // Ringers otherwise remain playing until ringerState = idle
                        var makingSpaceForNewConnection = playRinger.RingerId == c9refOfNewConnection && isOtherDevicesInUse; 
                        // For example, ringer "abc" is playing and a handset comes into use for
                        // connection "abc": busy is now true and the ids match, so that ringer is
                        // left as it is; when busy flips back to false, every matching ringer
                        // restarts.
                        if (!makingSpaceForNewConnection)
                        {
                            playRinger.TryStop(_audioControl, playRinger.RingerId, tempPause: true);
                            playRinger.Play(this, _audioControl, _audioDeviceManager);
                        }
                    }
                }
            }); 
        }

        /// <summary>
        /// Off-hook tone while busy, on-hook tone otherwise; _isBusy is read here without the
        /// queue.
        /// </summary>
        public string GetOnOffHookRingtone()
        {
            return _isBusy ? _userPreferenceCache.General.OffHookRingTone : _userPreferenceCache.General.OnHookRingTone;
        }

        /// <summary>
        /// Same choice for cadence, parsed through Cadence, so an unknown preference string gives
        /// Single.
        /// </summary>
        public RingCadence GetOnOffHookCadence()
        {
            return _isBusy
                ? _userPreferenceCache.General.OffHookRing.Cadence()
                : _userPreferenceCache.General.OnHookRing.Cadence();
        }

        /// <summary>
        /// Takes the notification device and busy state from the device manager, subscribes the two
        /// event handlers and re-enables play requests, all in queue order.
        /// </summary>
        public void OnLogOn()
        {
            _notificationQueue.Enqueue(() =>
            {
                _notificationDevice = _audioDeviceManager.NotificationDevice;
                _isBusy = _audioDeviceManager.LeftHandset?.IsUsed == true ||
                          _audioDeviceManager.RightHandset?.IsUsed == true ||
                          _audioDeviceManager.Microphone?.IsUsed == true;


                _audioDeviceManager.OnDeviceInUseChanged += AudioDeviceManagerOnOnDeviceInUseChanged;
                _audioControl.ToneEnded += OnToneFinished;
                _loggingOff = false;

            });
        }

        public void OnLogOff()
        {
            _notificationQueue.Enqueue(() =>
            {
                // Set before anything else, so play and unsilence actions queued after this one
                // return without playing.
                _loggingOff = true; // Block anything that comes in after user has logged off

                _audioControl.ToneEnded -= OnToneFinished;
                _audioDeviceManager.OnDeviceInUseChanged -= AudioDeviceManagerOnOnDeviceInUseChanged;

                //Stop anything that is currently playing
                foreach (var ringer in AllRingers.Where(r => r.PlayState == PlayState.Playing))
                    ringer.TryStop(_audioControl, ringer.RingerId, false);
                // Clearing drops every ringer, including paused or silenced ones that were not
                // stopped above.
                AllRingers.Clear();
            });
        }
    }

    /// <summary>
    /// Payload of ToneEnded as parsed by OnToneFinished; Handler is matched against each ringer's
    /// MediaId.
    /// </summary>
    public class ToneFinishedArg
	{
        public int Device { get; set; }
        public int Handler { get; set; }
    }
}
