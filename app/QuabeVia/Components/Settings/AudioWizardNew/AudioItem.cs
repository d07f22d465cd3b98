/*
 * Holds one audio-device slot (microphone, left handset or right handset) as a bindable view model
 * for the audio settings screen, and pushes user changes out to the audio engine, the selected
 * audio profile, the audio service and the cloud hub. Choosing an input or output device writes
 * its name and GUID into the profile, refreshes the matching engine device only when the audio
 * service's current device differs, and recomputes usability. Each change in usability goes to the
 * device manager, the cloud hub and a reactive subject that reports device failures. Volume,
 * boost, noise reduction and per-call-type default flags are each stored in the profile, followed
 * by a dirty check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using C9CallTypes.Pbx.Services.SipServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;

namespace QuabeVia.Components.Settings.AudioWizardNew
{		
    public class AudioItem : BindableBase, IAudioItem
    {
	    private readonly ILogService _logService;
	    private readonly IProcessorManager _processorManager;
	    private readonly IAudioControl _audioControl;
	    private readonly IAudioService _audioService;
	    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
	    private readonly IUserInfoCacheService _userInfoCacheService;
	    private readonly IAudioDeviceManager _audioDeviceManager;
	    private readonly ICloudHubService _cloudHubService;
	    private readonly IVdiModeService _vdiModeService;
	    private readonly ITaskFactory _taskFactory;
	    private readonly IAudioProfileService _audioProfileService;
	    private string _header;
        private bool _allowSetDefault;
        private int _boostLevel;
        private IWindowAudioDeviceAdapter _input;
        private int _inputLevel;
        private bool _isClickToCallDefault;
        private bool _isRingDownDefault;
	    private bool _isShoutDownDefault;
	    private bool _isIntercomDefault;
        private int _micLevel;
	    private NoiseReductionLevel _noiseReductionLevel;
	    private bool _disableNoiseReduction;
        private IWindowAudioDeviceAdapter _output;
        private int _outputLevel;
	    private AudioDeviceTarget _deviceDestination;
        private bool _isCloudDialToneDefault;
	    /// <summary>
	    /// Off and Normal are always offered; the constructor appends High to them.
	    /// </summary>
	    public List<NoiseReductionLevel> NoiseReductionSettings { get; }

	    /// <summary>
	    /// Sets the level and raises change notification without passing through the property
	    /// setter, so no profile write, engine refresh or KPI log takes place.
	    /// </summary>
	    public void SetNoiseReductionLevel(NoiseReductionLevel noiseReductionLevel)
	    {
		    _noiseReductionLevel = noiseReductionLevel;
		    RaisePropertyChanged(nameof(NoiseReductionLevel));
	    }

	    /// <summary>
	    /// The constructor resolves the processor manager only when the dial-tone product is Pbx at
	    /// construction time, and builds the noise-reduction choices. It then splits usability
	    /// reports into an immediate path and a delayed path.
	    /// </summary>
	    public AudioItem(string header, WebRtcEngine deviceType, WebRtcEngineDevice engineDeviceType, WebRtcEngineDevice inputEngineDeviceType, AudioDeviceTarget deviceDestination, IAudioControl audioControl, ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IAudioService audioService, IContainerProvider container, IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager,
			 IUserInfoCacheService userInfoCacheService, ICloudHubService cloudHubService, IVdiModeService vdiModeService, ITaskFactory taskFactory, IAudioProfileService audioProfileService)
        {
	        _logService = logService;
	        _audioControl = audioControl;
	        _audioService = audioService;
	        _userPreferenceCacheService = userPreferenceCacheService;
	        _audioDeviceManager = audioDeviceManager;
	        _userInfoCacheService = userInfoCacheService;
	        _cloudHubService = cloudHubService;
	        _vdiModeService = vdiModeService;
	        _taskFactory = taskFactory;
	        _audioProfileService = audioProfileService;
	        AudioBoostChangedCommand = new DelegateCommand<DependencyPropertyChangedValues>(sliderValues =>
	        {
		        _logService.Kpi($"Microphone Boost updated: {sliderValues.OldValue}dB to {sliderValues.NewValue}dB");
	        });

            Header = header;
            DeviceType = deviceType;
            EngineDeviceType = engineDeviceType;
	        InputEngineDeviceType = inputEngineDeviceType;
            DeviceDestination = deviceDestination;

            if (_userPreferenceCacheService?.General?.DialToneProduct == DialPlanProduct.Pbx)
	        {
		        _processorManager = container.Resolve<IProcessorManager>();
	        }

	        NoiseReductionSettings = new List<NoiseReductionLevel>()
	        {
		        NoiseReductionLevel.Off,
		        NoiseReductionLevel.Normal
	        };

	        // High is withheld only for the microphone slot on a media service older than the
	        // high-suppression minimum; handset slots always get it.
	        if (deviceDestination != AudioDeviceTarget.Microphone || _vdiModeService.SupportedOnMediaServiceVersion(VdiModeService.MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION))
	        {
		        NoiseReductionSettings.Add(NoiseReductionLevel.High);
	        }

	        // When the device becomes usable, the manager is told at once.
	        _updateNotificationsDeviceFailedSubject.Where(isUsable => isUsable)
		        .Subscribe(_ => _audioDeviceManager.UpdateNotificationsDeviceFailed(DeviceDestination));
	        // Failure reports are throttled: a call happens only after 3000 ms pass with no newer
	        // failure report, so a burst of failures gives one call. The two filtered streams are
	        // throttled separately, so a Usable report within those 3 seconds does not cancel the
	        // delayed call.
	        _updateNotificationsDeviceFailedSubject.Where(isUsable => !isUsable)
		        .Throttle(TimeSpan.FromMilliseconds(3000))
		        .Subscribe(_ => _audioDeviceManager.UpdateNotificationsDeviceFailed(DeviceDestination));
        }

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

	    /// <summary>
	    /// Re-read from preferences on each access, so it follows changes to the dial-tone product
	    /// after construction.
	    /// </summary>
	    public bool AllowCloudDialTone => _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone;
        private bool _hasInputDeviceFailure;
		public bool HasInputDeviceFailure
		{
			get => _hasInputDeviceFailure;
			set
			{
				if (SetProperty(ref _hasInputDeviceFailure, value))
				{
					// Recomputes IsUsable only when the flag actually changed.
					SetIsUsable();
				}
			}
		}

		private bool _hasOutputDeviceFailure;
		public bool HasOutputDeviceFailure
		{
			get => _hasOutputDeviceFailure;
			set
			{
				if (SetProperty(ref _hasOutputDeviceFailure, value))
				{
					SetIsUsable();
				}
			}
		}
		public IWindowAudioDeviceAdapter Input
        {
            get { return _input; }
            set
            {
				// Computed before the equality check, from the current Output and the incoming
				// value, so it is refreshed even when the same device is assigned again.
				AllowSetDefault = Output != null && value != null;

                // Reassigning the same device skips persistence and engine refresh. It only
                // re-reads the mic volume from the engine so the slider tracks external changes.
                if (Equals(_input, value))
                {
		            if (_input != null)
		            {
			            var micVolume = _audioControl.GetMicVolume(EngineDeviceType);
			            if (micVolume >= 0)
			            {
				            // The engine volume runs from 0 to 255 and the slider uses percent:
				            // 128 gives 128/255*100 = 50.2, rounded to 50. A negative reading is
				            // ignored.
				            _micLevel = Convert.ToInt32(((double) micVolume / 255) * 100);
				            RaisePropertyChanged(nameof(MicLevel));
			            }
		            }

		            return;
                }

                SetProperty(ref _input, value);
				// A null device counts as a failure. The explicit SetIsUsable after it covers the
				// case where the failure flag did not change, because that setter recomputes only
				// on a change.
				HasInputDeviceFailure = value == null;
		        SetIsUsable();

                // Writes the profile and refreshes the engine device before the mic volume is read
                // back, so the reading comes from the newly selected device.
                RefreshInputDevice();

	            if (_input != null)
	            {
		            var micVolume = _audioControl.GetMicVolume(EngineDeviceType);
		            if (micVolume >= 0)
		            {
			            _micLevel = Convert.ToInt32(((double)micVolume / 255) * 100);
			            RaisePropertyChanged(nameof(MicLevel));
		            }
	            }

                _logService.Log(LogLevel.Roll, $"AudioDeviceSetup: Trader Device Set {DeviceDestination.ToShortString()} Input: {Input?.Guid}");

                // Runs last so the cloud hub sees the fully updated item.
                _audioDeviceManager.UpdateCloudHubMicStorage(this);
            }
        }

        public IWindowAudioDeviceAdapter Output
        {
            get { return _output; }
            set
            {
                // Mirrors the Input setter: defaults can be set only while both sides have a
                // device.
                AllowSetDefault = Input != null && value != null;
                if (Equals(_output, value))
                    return;

                SetProperty(ref _output, value);
		        HasOutputDeviceFailure = value == null;
				SetIsUsable();

                RefreshOutputDevice();

                _logService.Log(LogLevel.Roll, $"AudioDeviceSetup: Trader Device Set {DeviceDestination.ToShortString()} Output: {Output?.Guid}");

                // Only the microphone slot checks device exclusivity when its output changes.
                if (DeviceDestination == AudioDeviceTarget.Microphone)
                {
	                _audioDeviceManager.DeviceExclusivityService.CheckExclusiveDevice();
                }
            }
        }

	    /// <summary>
	    /// The right handset stays TempDisable whenever the extra device is disabled, whatever its
	    /// devices are. Otherwise the slot is Usable only with both devices present and neither
	    /// flagged as failed.
	    /// </summary>
	    public void SetIsUsable()
	    {
		    if (DeviceDestination == AudioDeviceTarget.HandsetRight && !_audioDeviceManager.EnableExtraDevice)
		    {
			    IsUsable = DeviceUsableMode.TempDisable;
			    return;
		    }

		    if (Input != null && Output != null && HasInputDeviceFailure == false && HasOutputDeviceFailure == false)
		    {
			    IsUsable = DeviceUsableMode.Usable;
		    }
		    else
		    {
			    IsUsable = DeviceUsableMode.TempDisable;
		    }
        }

	    public WebRtcEngine DeviceType { get;  }

        public WebRtcEngineDevice EngineDeviceType { get; }

        public int MicLevel
        {
            get { return _micLevel; }
            set
            {
                // Side effects run only on a real change. The order is: sync the manager, set the
                // engine volume, then update the standard processor.
                if (SetProperty(ref _micLevel, value))
                {
					_audioDeviceManager.SyncInputMicLevel(this);
	                // Reverse of the read conversion: 50 percent gives 0.5*255 = 127.5, which
	                // Convert.ToInt32 rounds to the even value 128.
	                var audioLevel = Convert.ToInt32((value / 100.0) * 255);
                    _audioControl.SetMicVolume(EngineDeviceType, audioLevel);
	                // ClickToCallRelated also requires the Pbx dial-tone product, which is the
	                // condition under which the constructor resolved the processor manager. The
	                // processor receives the percent value, not the 0 to 255 engine value.
	                if (ClickToCallRelated() && _processorManager.StandardProcessor != null)
	                {
		                _processorManager.StandardProcessor.UpdateRecordVolume(_micLevel);
	                }
                }
            }
        }

        public int OutputLevel
        {
            get { return _outputLevel; }
            set { SetProperty(ref _outputLevel, value); }
        }

        public int InputLevel
        {
            get { return _inputLevel; }
            set { SetProperty(ref _inputLevel, value); }
        }

        /// <summary>
        /// Each default-flag setter stores the flag and writes the profile only when it is set
        /// true. Clearing a flag leaves the stored default device unchanged.
        /// </summary>
        public bool IsShoutDownDefault
        {
            get { return _isShoutDownDefault; }
            set
	        {
		        SetProperty(ref _isShoutDownDefault, value);
		        if (value)
		        {
					UpdateDefaults(CallType.ShoutDown);
		        }
            }
        }

        public bool IsRingDownDefault
        {
            get { return _isRingDownDefault; }
            set
            {
                SetProperty(ref _isRingDownDefault, value);
                if (value)
                {
					UpdateDefaults(CallType.RingDown);
                }
            }
        }

	    public bool IsIntercomDefault
	    {
		    get { return _isIntercomDefault; }
		    set
		    {
			    SetProperty(ref _isIntercomDefault, value);
			    if (value)
			    {
				    UpdateDefaults(CallType.Intercom);
			    }
		    }
	    }

	    public bool IsClickToCallDefault
        {
            get { return _isClickToCallDefault; }
            set
            {
                SetProperty(ref _isClickToCallDefault, value);
                if (value)
                {
					UpdateDefaults(CallType.Pbx);
                }
            }
        }

	    public bool IsCloudDialToneDefault
        {
            get { return _isCloudDialToneDefault; }
            set
            {
                SetProperty(ref _isCloudDialToneDefault, value);
                if (value)
                {
					UpdateDefaults(CallType.CloudDialTone);
                }
            }
        }

		private bool _isTvAudioDefault;
		public bool IsTvAudioDefault
		{
			get => _isTvAudioDefault;
			set
			{
				SetProperty(ref _isTvAudioDefault, value);
				if (value)
				{
					UpdateDefaults(CallType.TvAudio);
				}
			}
		}

		private bool _isHootDefault;
		public bool IsHootDefault
		{
			get => _isHootDefault;
			set
			{
				SetProperty(ref _isHootDefault, value);
				if (value)
				{
					UpdateDefaults(CallType.Hoot);
				}
			}
		}

		/// <summary>
		/// Gates whether BoostLevel changes reach the profile and the engine.
		/// </summary>
		public bool AllowBoost { get; set; }

        public int BoostLevel
        {
            get { return _boostLevel; }
            set
            {
                // The value is always stored for binding, but it is persisted and applied only
                // when boost is allowed.
                SetProperty(ref _boostLevel, value);

                if (AllowBoost)
                {
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile.MicrophoneBoost = value;
                    _audioProfileService.AudioProfileStore.CheckIfDirty();

                    // Called on every set, even when the value did not change, so the engine is
                    // always reapplied.
                    _audioControl.SetExtraMicGain(true, value, EngineDeviceType);
                }
            }
        }

	    public NoiseReductionLevel NoiseReductionLevel
	    {
		    get { return _noiseReductionLevel; }
		    set
		    {
			    // Persistence and the KPI log happen only on a real change; SetNoiseReductionLevel
			    // is the path that avoids them.
			    if (SetProperty(ref _noiseReductionLevel, value))
			    {
				    UpdateNoiseReductionSetting((int) value);
			    }
		    }
	    }

	    public bool DisableNoiseReduction
	    {
		    get { return _disableNoiseReduction; }
		    set { SetProperty(ref _disableNoiseReduction, value); }
	    }

	    public WebRtcEngineDevice InputEngineDeviceType { get; }

	    public AudioDeviceTarget DeviceDestination
	    {
		    get => _deviceDestination;
		    set => SetProperty(ref _deviceDestination, value);
	    }

        public bool AllowSetDefault
        {
            get { return _allowSetDefault; }
            set { SetProperty(ref _allowSetDefault, value); }
        }

	    /// <summary>
	    /// The backing value for IsUsable. The getter can report TempDisable for handsets without
	    /// changing this field.
	    /// </summary>
	    private DeviceUsableMode _isUsable;
        /// <summary>
        /// Carries true for Usable and false otherwise into the two constructor subscriptions.
        /// </summary>
        private readonly Subject<bool> _updateNotificationsDeviceFailedSubject = new Subject<bool>();

        public DeviceUsableMode IsUsable
        {
            get
			{
				// For either handset, the manager's TempDisableHandset flag overrides the stored
				// value while it is on.
				if (DeviceDestination == AudioDeviceTarget.HandsetLeft || DeviceDestination == AudioDeviceTarget.HandsetRight)
				{
					if (_audioDeviceManager.TempDisableHandset)
					{
						return DeviceUsableMode.TempDisable;
					}

					return _isUsable;
				}

				return _isUsable;
			}
            set
            {
                // The comparison is with the stored field, not the getter, so a handset override
                // does not suppress notifications.
                if (SetProperty(ref _isUsable, value))
                {
					_audioDeviceManager.UpdatePreSelection(this);
					_cloudHubService.UpdateDeviceUsability(DeviceDestination, value);
					// Feeds the immediate or the throttled notification path set up in the
					// constructor.
					_updateNotificationsDeviceFailedSubject.OnNext(_isUsable == DeviceUsableMode.Usable);
                }
            }
        }

        private bool _isUsed;
        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                // The microphone slot toggles the cloud hub mic on every assignment, even when the
                // value is unchanged.
                SetProperty(ref _isUsed, value);
				if (DeviceDestination == AudioDeviceTarget.Microphone)
				{
					_cloudHubService.ToggleMic(_isUsed);
				}
			}
        }

	    public bool AllowDefaultClickToCall => _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx;

        /// <summary>
        /// True only when this slot is the click-to-call default and the dial-tone product is
        /// currently Pbx.
        /// </summary>
        private bool ClickToCallRelated()
        {
	        return IsClickToCallDefault && AllowDefaultClickToCall;
        }

        /// <summary>
        /// Writes the input device into the profile fields for this slot's destination, then
        /// refreshes the engine device. The refresh is skipped when the audio service already holds
        /// the same GUID and name, both compared case-insensitively. A matching GUID with a
        /// different name still triggers a refresh.
        /// </summary>
        private void RefreshInputDevice()
        {
	        if (Input == null)
				return;

            if (DeviceDestination == AudioDeviceTarget.Microphone)
            {
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.SpeakerInputDevice = Input?.Name;
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.SpeakerInputDeviceGuid = Input?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.ShoutdownInputGuid, Input?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.ShoutdownInput, Input?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

	            // The microphone slot maps to the shoutdown primary device in the audio service.
	            _audioService.RefreshShoutdownPrimary();
            }
            else if (DeviceDestination == AudioDeviceTarget.HandsetLeft)
            {
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetInputDevice = Input?.Name;
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetInputDeviceGuid = Input?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.RingdownInputGuid, Input?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.RingdownInput, Input?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

	            // The left handset maps to the ringdown device and the left-device refresh.
	            _audioService.RefreshDeviceLeft();
            }
            else if (DeviceDestination == AudioDeviceTarget.HandsetRight)
            {
	            _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightInputDevice = Input?.Name;
	            _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightInputDeviceGuid = Input?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.RightHandsetInputGuid, Input?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.RightHandsetInput, Input?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

	            _audioService.RefreshDeviceRight();
			}
		}

        /// <summary>
        /// Output counterpart of RefreshInputDevice, with the same per-destination profile fields,
        /// the same skip rule and the same refresh calls.
        /// </summary>
        private void RefreshOutputDevice()
        {
	        if (Output == null)
				return;

            if (DeviceDestination == AudioDeviceTarget.Microphone)
            {
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.SpeakerOutputDevice = Output?.Name;
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.SpeakerOutputDeviceGuid = Output?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.ShoutdownOuputGuid, Output?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.ShoutdownOuput, Output?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

                _audioService.RefreshShoutdownPrimary();
            }
            else if (DeviceDestination == AudioDeviceTarget.HandsetLeft)
            {
	            _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetOutputDevice = Output?.Name;
	            _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetOutputDeviceGuid = Output?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.RingdownOutputGuid, Output?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.RingdownOutput, Output?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

				_audioService.RefreshDeviceLeft();
            }
            else if (DeviceDestination == AudioDeviceTarget.HandsetRight)
            {
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightOutputDevice = Output?.Name;
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightOutputDeviceGuid = Output?.Guid;
                _audioProfileService.AudioProfileStore.CheckIfDirty();

	            if (string.Equals(_audioService.RightHandsetOutputGuid, Output?.Guid, StringComparison.InvariantCultureIgnoreCase))
	            {
		            if (string.Equals(_audioService.RightHandsetOutput, Output?.Name, StringComparison.InvariantCultureIgnoreCase))
		            {
			            return;
		            }
	            }

				_audioService.RefreshDeviceRight();
			}
        }

	    /// <summary>
	    /// Stores this slot's destination, as an int, as the default device for the given call
	    /// type, and only while both input and output are set. The flag check in each branch relies
	    /// on the caller having already stored the flag.
	    /// </summary>
	    private void UpdateDefaults(CallType callType)
	    {
		    if (!AllowSetDefault)
				return;

			if (callType == CallType.ShoutDown && IsShoutDownDefault)
            {
                _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice = (int)DeviceDestination;
            }

	        if (callType == CallType.RingDown && IsRingDownDefault)
	        {
		        _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultRingDownDevice = (int)DeviceDestination;
	        }

			if (callType == CallType.Intercom && IsIntercomDefault)
	        {
		        _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultIntercomDevice = (int)DeviceDestination;
	        }

	        if (callType == CallType.CloudDialTone && IsCloudDialToneDefault)
	        {
		        _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultCloudDialToneDevice = (int)DeviceDestination;
	        }

	        if (callType == CallType.TvAudio && IsTvAudioDefault)
	        {
		        _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultTvAudioDevice = (int)DeviceDestination;
	        }

	        if (callType == CallType.Hoot && IsHootDefault)
			{
				_audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultHootDevice = (int)DeviceDestination;
	        }

	        // The Pbx default also needs the Pbx dial-tone product, and it is copied to the device
	        // manager as well as the profile.
	        if (callType == CallType.Pbx && ClickToCallRelated())
	        {
				_audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice = (int)DeviceDestination;
				_audioDeviceManager.PbxDefaultDevice = DeviceDestination;
	        }

	        // Runs even when no branch matched, so the store re-evaluates its dirty state on every
	        // call that gets past the first guard.
	        _audioProfileService.AudioProfileStore.CheckIfDirty();
	    }

	    /// <summary>
	    /// Locks the noise-reduction control, writes the level into the profile field for this
	    /// slot, and refreshes the matching engine device. It then unlocks the control after 3000
	    /// ms.
	    /// </summary>
	    private void UpdateNoiseReductionSetting(int noiseReductionLevel)
	    {
		    DisableNoiseReduction = true;

		    _logService.Kpi($"Background Noise Suppression set to {noiseReductionLevel} for {_deviceDestination.ToLongString()}");

		    switch (DeviceDestination)
		    {
			    case AudioDeviceTarget.HandsetLeft:
				    _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetLeftNoiseReduction = noiseReductionLevel;
				    _audioService.RefreshDeviceLeft();
				    break;
			    case AudioDeviceTarget.HandsetRight:
				    _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightNoiseReduction = noiseReductionLevel;
				    _audioService.RefreshDeviceRight();
				    break;
			    // Any destination other than the two handsets is treated as the microphone, using
			    // the shoutdown primary device.
			    default:
				    _audioProfileService.AudioProfileStore.SelectedAudioProfile.MicrophoneNoiseReduction = noiseReductionLevel;
				    _audioService.RefreshShoutdownPrimary();
				    break;
		    }

		    _audioProfileService.AudioProfileStore.CheckIfDirty();

		    // Prevent them from toggling between setting to fast
		    _taskFactory.Delay(TimeSpan.FromMilliseconds(3000)).
			    ContinueWith(task => DisableNoiseReduction = false);
	    }

		public ICommand AudioBoostChangedCommand { get; }
        public ICommand NoiseReductionLevelChangedCommand { get; }

        /// <summary>
        /// Polls the engine meters. A negative reading leaves the previous value in place, and with
        /// no input device the input meter is forced to 0. Input is read from InputEngineDeviceType
        /// and output from EngineDeviceType.
        /// </summary>
        public void UpdateInputOutputLevel()
        {
	        var inputLevel = _audioControl.GetAudioInputLevel(InputEngineDeviceType);
	        if (inputLevel >= 0)
	        {
                if (Input != null)
                {
                    InputLevel = inputLevel;
                }
                else
                {
                    InputLevel = 0;
                }
	        }
	        var outputLevel = _audioControl.GetAudioOutputLevel(EngineDeviceType);
	        if (outputLevel >= 0)
	        {
		        OutputLevel = outputLevel;
	        }
        }

        /// <summary>
        /// Two items match when both their input GUIDs and their output GUIDs are equal, ignoring
        /// case.
        /// </summary>
        public bool IsSameDevice(IAudioItem audioItem)
	    {
		    return string.Equals(Input.Guid, audioItem.Input?.Guid, StringComparison.InvariantCultureIgnoreCase) 
		           && string.Equals(Output.Guid, audioItem.Output?.Guid, StringComparison.InvariantCultureIgnoreCase) ;
	    }

	    /// <summary>
	    /// Resends usability to the manager and the cloud hub and raises a change for the getter,
	    /// even when the stored value is unchanged. This lets a change in the handset override,
	    /// which the setter never sees, reach listeners.
	    /// </summary>
	    public void UpdateTempDisable()
	    {
		    _audioDeviceManager.UpdatePreSelection(this);
		    _cloudHubService.UpdateDeviceUsability(DeviceDestination, IsUsable);
		    RaisePropertyChanged(nameof(IsUsable));
	    }
    }
}
