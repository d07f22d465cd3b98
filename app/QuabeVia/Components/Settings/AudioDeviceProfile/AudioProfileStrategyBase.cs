/*
 * Builds and configures audio items for three destinations (microphone, left handset, right
 * handset) and applies a stored audio profile to them. Concrete strategies implement the abstract
 * entry points and reuse the protected helpers, which copy the profile's boost, noise reduction,
 * chosen input and output adapters and default-device flags onto an item. When an item ends up
 * without an input or output, the public check methods fill it from the adapter marked as system
 * default or from the default device reported by the gateway service. Init must run before any
 * helper that reads AudioProfileService or AudioDeviceManager, because both stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using QuabeVia.Components.Settings.AudioWizardNew;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using Prism.Ioc;
namespace QuabeVia.Components.Settings.AudioDeviceProfile
{
    /// <summary>
    /// Holds the injected services for derived strategies and the shared helpers that map profile
    /// settings onto audio items.
    /// </summary>
    public abstract class AudioProfileStrategyBase : IAudioProfileStrategy
    {
        private readonly IAudioProfileService _audioProfileService;
        /// <summary>
        /// Upper limit for the microphone boost copied from a profile. Values above it are clamped
        /// to it in SetAudioAdapters.
        /// </summary>
        private const int MAX_AUDIO_BOOST = 24;

        protected ILogService LogService { get; }
        protected IApplicationSettingsCacheService ApplicationSettingsCacheService { get; }
        protected IAudioControl AudioControl { get; }
        protected IAudioService AudioService { get; }
        protected IUserPreferenceCacheService UserPreferenceCacheService { get; }
        protected IUserInfoCacheService UserInfoCacheService { get; }        
        protected IContainerProvider Container { get; }        
        protected ICloudHubService CloudHubService { get; }        
        protected IVdiModeService VdiModeService { get; }        
        protected ITaskFactory TaskFactory { get; }
        protected IGatewayService GatewayService { get; }

        protected AudioProfileStrategyBase(
            ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IAudioControl audioControl,
            IAudioService audioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,            
            IContainerProvider container,
            ICloudHubService cloudHubService,
            IVdiModeService vdiModeService,
            ITaskFactory taskFactory,
            IGatewayService gatewayService,
            IAudioProfileService audioProfileService)
        {
            // This injected profile service goes only into each new AudioItem built by
            // CreatePlainAudioItem. TrySetMatchedProfile uses the separate AudioProfileService
            // property set by Init instead.
            _audioProfileService = audioProfileService;
            GatewayService = gatewayService;
            LogService = logService;
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            AudioControl = audioControl;
            AudioService = audioService;
            UserPreferenceCacheService = userPreferenceCacheService;
            UserInfoCacheService = userInfoCacheService;            
            Container = container;
            CloudHubService = cloudHubService;            
            VdiModeService = vdiModeService;
            TaskFactory = taskFactory;            
        }

        /// <summary>
        /// Both properties are null until Init assigns them. CreatePlainAudioItem passes
        /// AudioDeviceManager into new items, and TrySetMatchedProfile dereferences both, so Init
        /// has to come first.
        /// </summary>
        protected IAudioProfileService AudioProfileService { get; private set; }
        protected IAudioDeviceManager AudioDeviceManager { get; private set; }

        /// <summary>
        /// Init with the audio profile service and the audio device manager
        /// </summary>
        /// <param name="audioProfileService"></param>
        /// <param name="audioDeviceManager"></param>
        public void Init(IAudioProfileService audioProfileService, IAudioDeviceManager audioDeviceManager)
        {
            AudioProfileService = audioProfileService;
            AudioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Derived strategies build or update the item for a destination. The ref SyncResult lets
        /// them add flags, for example from CheckDefaultForMicInput, back to the caller.
        /// </summary>
        public abstract IAudioItem CreateAudioItem(IAudioProfile audioProfile, AudioDeviceTarget audioDeviceType,
            IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item,
            ref SyncResult syncResult);
        public abstract void HandleUsbEventChange(IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs,
            IList<IWindowAudioDeviceAdapter> outputs);
        public abstract void SyncAudioItem(IAudioProfile audioProfile, IList<IWindowAudioDeviceAdapter> inputs,
            IList<IWindowAudioDeviceAdapter> outputs, IAudioItem item);
        public abstract void SelectedProfileChanged(IAudioProfile selectedAudioProfile, ObservableCollection<IWindowAudioDeviceAdapter> inputDevices, 
            ObservableCollection<IWindowAudioDeviceAdapter> outputDevices);

        /// <summary>
        /// Create a simple microphone, left handset, or right handset audio item
        /// </summary>
        /// <param name="audioDeviceType"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        protected IAudioItem CreatePlainAudioItem(AudioDeviceTarget audioDeviceType, IAudioItem item)
        {
            // if not exist, create new
            if (item == null)
            {
                // Runs only when no item was passed in, so an existing item is returned as it is
                // and keeps its state. Each case differs only in display name, engine device and
                // noise-reduction setting key; every other argument is the same set of services.
                switch (audioDeviceType)
                {
                    case AudioDeviceTarget.Microphone:
                        item = new AudioItem("Microphone", WebRtcEngine.Desktop, WebRtcEngineDevice.Microphone,
                            WebRtcEngineDevice.MicrophoneNoiseReductionLevel, audioDeviceType, AudioControl, LogService,
                            ApplicationSettingsCacheService, AudioService, Container, UserPreferenceCacheService, 
                            AudioDeviceManager, UserInfoCacheService, CloudHubService, VdiModeService, TaskFactory,
                            _audioProfileService);
                        break;
                    case AudioDeviceTarget.LeftHandset:
                        item = new AudioItem("Left Handset",
                            WebRtcEngine.Desktop, WebRtcEngineDevice.LeftHandset,
                            WebRtcEngineDevice.LeftHandsetNoiseReductionLevel, audioDeviceType, AudioControl, LogService,
                            ApplicationSettingsCacheService, AudioService, Container, UserPreferenceCacheService, 
                            AudioDeviceManager, UserInfoCacheService, CloudHubService, VdiModeService, TaskFactory,
                            _audioProfileService);
                        break;
                    case AudioDeviceTarget.RightHandset:
                        item = new AudioItem("Right Handset",
                            WebRtcEngine.Desktop, WebRtcEngineDevice.RightHandset,
                            WebRtcEngineDevice.RightHandsetNoiseReductionLevel, audioDeviceType, AudioControl, LogService,
                            ApplicationSettingsCacheService, AudioService, Container, UserPreferenceCacheService,
                            AudioDeviceManager, UserInfoCacheService, CloudHubService, VdiModeService, TaskFactory,
                            _audioProfileService);
                        break;
                    // Only the three destinations above are supported; any other value throws
                    // instead of returning null.
                    default:
                        // SHOULD NOT HAPPEN
                        throw new ArgumentOutOfRangeException(nameof(audioDeviceType), audioDeviceType, null);
                }
            }
            return item;
        }

        /// <summary>
        /// Set the audio item with the profile in each line
        /// </summary>
        /// <param name="file"></param>
        /// <param name="audioItem"></param>
        /// <param name="inputs"></param>
        /// <param name="outputs"></param>
        protected void SetAudioAdapters(IAudioProfile file, IAudioItem audioItem, 
            IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            // The destination's integer value is the code that the profile's default-device fields
            // are compared against below.
            var destinationCode = (int)audioItem.DeviceDestination;

            if (audioItem.DeviceDestination == AudioDeviceTarget.Microphone)
            {
                audioItem.AllowBoost = true;
                // Clamps from above only: a profile boost of 30 gives 24, while 10 stays 10.
                audioItem.BoostLevel = file.MicrophoneBoost <= MAX_AUDIO_BOOST ? file.MicrophoneBoost : MAX_AUDIO_BOOST;
            }

            // shared settings
            audioItem.SetNoiseReductionLevel(file.GetNoiseReductionLevel(audioItem.DeviceDestination));

            // Sets Input and Output from the profile's stored names and ids before the default
            // flags are worked out.
            SyncDeviceInputOutput(file, audioItem, inputs, outputs);

            // Each flag is true only when the profile's default device code for that call type
            // equals this item's destination code. For example, if DefaultHootDevice equals the
            // microphone's code, only the microphone item gets IsHootDefault.
            audioItem.IsShoutDownDefault = file.DefaultShoutDownDevice == destinationCode;
            audioItem.IsRingDownDefault = file.DefaultRingDownDevice == destinationCode;
            audioItem.IsIntercomDefault = file.DefaultIntercomDevice == destinationCode;
            audioItem.IsClickToCallDefault = file.DefaultPbxDevice == destinationCode;            
            audioItem.IsCloudDialToneDefault = file.DefaultCloudDialToneDevice == destinationCode;
            audioItem.IsTvAudioDefault = file.DefaultTvAudioDevice == destinationCode;            
            audioItem.IsHootDefault = file.DefaultHootDevice == destinationCode;
        }

        /// <summary>
        /// Apply settings from audio profile
        /// </summary>
        /// <param name="file"></param>
        /// <param name="audioItem"></param>
        /// <param name="inputs"></param>
        /// <param name="outputs"></param>
        protected void SyncDeviceInputOutput(IAudioProfile file, IAudioItem audioItem,
            IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            // Logs a warning and returns without touching the item, so the caller keeps whatever
            // devices were set before.
            if (audioItem == null || audioItem.DeviceDestination == null)
            {
                LogService.Warn("Audio item is set to NULL when trying to setting up the input and output devices");
                return;
            }

            // set input
            var inputName = file.GetDeviceName(audioItem.DeviceDestination, true);
            var inputGuid = file.GetDeviceId(audioItem.DeviceDestination, true);

            // set output
            var outputName = file.GetDeviceName(audioItem.DeviceDestination, false);
            var outputGuid = file.GetDeviceId(audioItem.DeviceDestination, false);

            LogService.Info($"Audio profile of device location {audioItem.DeviceDestination}: input [{inputName}] and [{inputGuid}], output [{outputName}] and [{outputGuid}]");

            // An adapter is searched only when both name and id are present. Otherwise Input is
            // left unchanged rather than cleared.
            if (!string.IsNullOrEmpty(inputName) && !string.IsNullOrEmpty(inputGuid))
            {
                // The result is assigned even when no adapter matches, so Input becomes null. A
                // null Input is what CheckDefaultForMicInput later treats as needing the Windows
                // default.
                audioItem.Input = GetWindowAudioDeviceAdapter(inputName, inputGuid, inputs);
                
                if (audioItem.Input == null)
                {
                    LogService.Warn($"Failed to set input device for audio item destination {audioItem.DeviceDestination} setting due to no matching device");
                }
                else
                {
                    LogService.Info($"[{audioItem.DeviceDestination}] input is set to [{audioItem.Input.Guid}] and [{audioItem.Input.Name}]");
                }                
            }
            else
            {
                LogService.Warn($"Failed to set input device for audio item destination {audioItem.DeviceDestination} due to part or all settings are NULL");
            }

            // Output follows the same rules as input, independently: one side can be set while the
            // other is skipped or cleared.
            if (!string.IsNullOrEmpty(outputName) && !string.IsNullOrEmpty(outputGuid))
            {
                audioItem.Output = GetWindowAudioDeviceAdapter(outputName, outputGuid, outputs);

                if (audioItem.Output == null)
                {
                    LogService.Warn($"Failed to set output device for audio item destination {audioItem.DeviceDestination} setting due to no matching device");
                }
                else
                {
                    LogService.Info($"[{audioItem.DeviceDestination}] output is set to [{audioItem.Output.Guid}] and [{audioItem.Output.Name}]");
                }
            }
            else
            {
                LogService.Warn($"Failed to set output device for audio item destination {audioItem.DeviceDestination} due to part or all settings are NULL");
            }
        }

        /// <summary>
        /// Find the window audio device with matching guid or name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="guid"></param>
        /// <param name="adapters"></param>
        /// <returns></returns>
        private IWindowAudioDeviceAdapter GetWindowAudioDeviceAdapter(string name, string guid,
            IList<IWindowAudioDeviceAdapter> adapters)
        {
            // use the first matched one
            return adapters.FirstOrDefault(a => string.Equals(guid, a.Guid,
                       StringComparison.InvariantCultureIgnoreCase)) ??
                   adapters.FirstOrDefault(a => string.Equals(name, a.Name,
                       StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Asks the gateway for the default device string, then returns the first adapter whose
        /// Guid occurs inside that string once both are lower-cased. For example, a default string
        /// "xx-abc-123" matches an adapter with Guid "ABC-123". Returns null when the gateway gives
        /// null or empty, or when no Guid is contained.
        /// </summary>
        protected IWindowAudioDeviceAdapter GetDefaultAudioDevice(IList<IWindowAudioDeviceAdapter> devices, bool isInput)
        {
            LogService.Info($"Obtaining window default device, INPUT = {isInput}");
            var defaultDevice = GatewayService.GetDefaultAudioDevice(isInput);

            if (!string.IsNullOrEmpty(defaultDevice))
            {
                LogService.Info($"WINDOWS default device INPUT={isInput}, DEVICE=[{defaultDevice}]");
                return devices.FirstOrDefault(i => defaultDevice.ToLowerInvariant().Contains(i.Guid.ToLowerInvariant()));
            }

            LogService.Info($"WINDOWS default device INPUT={isInput}, obtained result is either NULL or EMPTY");
            return null;
        }

        /// <summary>
        /// Does nothing unless the item has no input; an item with an input returns the passed
        /// result unchanged. An adapter flagged IsSystemDefault in the list wins; only if none is
        /// flagged does the method ask the gateway.
        /// </summary>
        public SyncResult CheckDefaultForMicInput(IList<IWindowAudioDeviceAdapter> inputDevices, IAudioItem item, SyncResult? syncResult = null)
        {
            // input = null, sync with windows default
            if (item.Input == null)
            {
                try
                {
                    var input = inputDevices.FirstOrDefault(d => d.IsSystemDefault) ?? GetDefaultAudioDevice(inputDevices, isInput: true);
                    if (input != null)
                    {
                        item.Input = input;
                        // Fixed starting mic and boost levels are applied together with the
                        // fallback device, overwriting any levels set earlier.
                        item.MicLevel = 80;
                        item.BoostLevel = 3;

                        syncResult = syncResult | SyncResult.MicInput;
                    }
                    else
                    {
                        syncResult = syncResult | SyncResult.MicInputFailed;
                        LogService.Info($"Failed to set MIC input to windows default device due to no final matched device");
                    }
                }
                catch (Exception e)
                {
                    syncResult = syncResult | SyncResult.MicInputFailed;
                    syncResult = syncResult | SyncResult.MicInput;

                    LogService.Error(e, $"Cannot set MIC INPUT to windows default device");
                }
            }
            return syncResult.GetValueOrDefault();
        }

        /// <summary>
        /// Mirrors CheckDefaultForMicInput for the output side. It only assigns the device and
        /// leaves levels untouched, and an existing Output leaves the result as passed in.
        /// </summary>
        public SyncResult CheckDefaultForMicOutput(IList<IWindowAudioDeviceAdapter> outputDevices, IAudioItem item, SyncResult? syncResult = null)
        {
            // output = null, sync with windows default
            if (item.Output == null)
            {
                try
                {
                    // The list's IsSystemDefault flag is checked first; the gateway lookup runs
                    // only when no adapter carries it.
                    var output = outputDevices.FirstOrDefault(d => d.IsSystemDefault) ?? GetDefaultAudioDevice(outputDevices, isInput: false);
                    if (output != null)
                    {
                        item.Output = output;
                        LogService.Info($"MIC OUTPUT is set to windows default device, NAME=[{output.Name}], GUILD=[{output.Guid}]");
                        syncResult = syncResult | SyncResult.MicOutput;
                    }
                    else
                    {
                        syncResult = syncResult | SyncResult.MicOutputFailed;
                        LogService.Info($"Failed to set MIC OUTPUT to windows default device due to no final matched device");
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the lookup or assignment is logged and recorded as a
                    // failure rather than thrown to the caller.
                    syncResult = syncResult | SyncResult.MicOutputFailed;
                    LogService.Error(e, $"Cannot set MIC OUTPUT to windows default device");
                }
            }
            return syncResult.GetValueOrDefault();
        }

        /// <summary>
        /// Try find matched adapter based on profile id
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="outputs"></param>
        /// <returns></returns>
        protected bool TrySetMatchedProfile(IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs)
        {
            // try to match the ids of the exist device profile to the current, set the device profile
            var matchedProfiles = AudioProfileService.AudioProfileStore.AudioProfiles
                .Where(p => !p.IsCustom 
                            && AudioProfileService.AudioProfileStore.CheckIfAllDevicesAvailable(p, inputs, outputs))
                .ToList();
            if (matchedProfiles.Any())
            {                
                // When several qualify, the first in store order wins. The selection is set
                // through AudioProfileService, while the notification is raised through the device
                // manager's own profile service.
                AudioProfileService.AudioProfileStore.SelectedAudioProfile = matchedProfiles.First();
                AudioDeviceManager.AudioProfileService.AudioProfileStore.DisplaySelectedProfileNotification();

                LogService.Kpi("Exact Audio Device Profile match detected upon device change.");
                return true;
            }
            return false;
        }
    }
}
