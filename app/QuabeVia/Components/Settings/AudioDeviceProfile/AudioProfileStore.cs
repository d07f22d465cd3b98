/*
 * Keeps a user's list of audio device profiles, which profile is selected, and one custom profile,
 * and stores them as indented JSON in a folder under local application data. Login must run first:
 * it creates the folder, picks the file name by VDI mode, loads and sorts the profiles, and makes
 * sure a custom entry exists. A caller then sets the baseline with InitSelectedAudioProfile. The
 * private _saved snapshot holds the selected profile's last saved state. It drives IsDirty and
 * lets selection, rename, create and delete put a profile back to its saved values while unsaved
 * edits go elsewhere. Save and Apply write the file and raise OnAudioProfileSave, and each change
 * is reported through NotifyAudioProfileSuccess and a KPI log.
 */
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.UserInterfaceControl;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MineTra.Components.Gateway;

namespace QuabeVia.Components.Settings.AudioDeviceProfile
{
    public class AudioProfileStore : BindableBase, IAudioProfileStore
    {
        private const string FileName = "AudioProfiles.txt";
        /// <summary>
        /// SetFilePath prepends one of these prefixes to FileName in VDI mode, so each mode reads
        /// and writes its own file, for example VDI_WFO_PROXY_AudioProfiles.txt when the RPC proxy
        /// is in use.
        /// </summary>
        private const string VDI_WFO_PREFIX = "VDI_WFO_";
        private const string VDI_WFO_PROXY_PREFIX = "VDI_WFO_PROXY_";

        private readonly ISystemIOService _ioService;
        private readonly IVdiModeService _vdiModeService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        /// <summary>
        /// Login sets this and it is never null afterwards, because the setter throws on null.
        /// </summary>
        private IAudioProfile _customProfile;
        private bool _isDirty;
        private IAudioProfile _selectedAudioProfile;
        private INotificationService _notificationService;
        private readonly IUserInterfaceControlService _userInterfaceControlService;
        /// <summary>
        /// Snapshot of the selected profile as last saved or selected. It is the baseline for
        /// IsDirty and the source RevertUnsavedChanges rebuilds from.
        /// </summary>
        private AudioProfileDTO _saved;
        private IEnumerable<IAudioProfile> _audioProfiles;
        private readonly string _directory;
        /// <summary>
        /// Set only by Login, so every write through Apply depends on Login having run first.
        /// </summary>
        private string _filePath;
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private SaveStatus _savedNotification;
        private string _successNotification;
        private string _errorNotification;

        public AudioProfileStore(ISystemIOService ioService,
            IVdiModeService vdiModeService, IApplicationSettingsCacheService applicationSettingsCacheService,
            INotificationService notificationService, IUserInterfaceControlService userInterfaceControlService,
            ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _ioService = ioService;
            _vdiModeService = vdiModeService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _notificationService = notificationService;
            _userInterfaceControlService = userInterfaceControlService;
            _directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Dalmemex_Technologies\QuabeVia\other\AudioProfiles");

            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
        }
        
        public event Action OnSelectedProfileChanged;

        public event Action OnAudioProfileSave;

        /// <summary>
        /// Login loads this from the file's SelectedProfileId, and it stays Guid.Empty when there
        /// is no file or it cannot be read. UpdateSelectedProfile overwrites it on each change of
        /// selection.
        /// </summary>
        public Guid PreviousSelectedGuid { get; private set; }

        public IEnumerable<IAudioProfile> AudioProfiles
        {
            get => _audioProfiles;
            private set => SetProperty(ref _audioProfiles, value);
        }

        public string SuccessNotification
        {
            get => _successNotification;
            private set => SetProperty(ref _successNotification, value);
        }

        public bool ExclusiveModeChange { get; set; }

        public void DeleteProfile(IAudioProfile audioProfile)
        {
            var profiles = this.AudioProfiles.ToList();

            // Compared by instance, not by Id, so only the very object currently selected takes
            // this branch.
            if (ReferenceEquals(_selectedAudioProfile, audioProfile))
            {
                // The deleted profile object stays in the list and is turned into the new custom
                // profile. The old custom profile is removed below, so the selection keeps its
                // device settings and there is still exactly one custom entry.
                audioProfile.ChangeToNewCustomProfile();
                _saved = audioProfile.ToDto();
                IsDirty = false;

                profiles.Remove(this.CustomProfile);
                this.AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(profiles));

                this.CustomProfile = audioProfile;
                Save();
            }
            else
            {
                // A profile that is not selected is simply dropped from the in-memory list.
                profiles.Remove(audioProfile);
                this.AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(profiles));
                
                // With no unsaved edits, Save can write the whole list and re-sync _saved.
                if (!IsDirty)
                {
                    Save();
                }
                else
                {
                    // The selected profile has unsaved edits, so the file gets its last saved
                    // snapshot instead. The edited version stays in AudioProfiles and IsDirty
                    // stays set.
                    profiles = this.AudioProfiles.ToList();
                    profiles.Remove(this.SelectedAudioProfile);
                    profiles.Add(_saved.ToAudioProfile(_vdiModeService.SupportedOnMediaServiceVersion(VdiModeService.MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION)));
                    Apply(profiles);
                }
            }

            NotifyAudioProfileSuccess("Audio Profile deleted");
            _logService.Kpi("Audio Profile Deleted");

        }

        public void NotifyAudioProfileSuccess(string message)
        {
            // Prism's SetProperty raises a change only when the value differs, so resetting to
            // NotVisible first makes the switch to Visible fire even if the banner was already
            // showing.
            this.Saved = SaveStatus.NotVisible;
            this.SuccessNotification = message;
            this.Saved = SaveStatus.Visible;
        }

        public void DisplaySelectedProfileNotification()
        {
            // Custom profiles produce no login notification; only a named profile gets one, with
            // an action that opens settings.
            if (!this.SelectedAudioProfile.IsCustom)
            {
                this._notificationService.Publish(
                    "Your audio devices are set to the Audio Profile: ",
                    this.SelectedAudioProfile.ProfileName, ". ",
                    "Manage Audio Devices", ".",  
                        () => { this._userInterfaceControlService.OpenSettings(); }, NotificationLevel.Info, true);
                this._logService.Kpi("Exact Audio Device Profile match detected at login.");
            }
        }

        public void NotifyExclusiveModeChange()
        {
            this._notificationService.Publish(
                "Exclusive mode enabled. Audio Profile set to Custom.",
                "Manage Audio Devices", ".",
                () => { this._userInterfaceControlService.OpenSettings(); }, NotificationLevel.Info, true);
        }

        public void RenameProfile(IAudioProfile audioProfile, string name)
        {
            // Renaming works only on the selected instance; any other profile is ignored without
            // notice.
            if (!ReferenceEquals(_selectedAudioProfile, audioProfile))
            {
                return;
            }

            this.SelectedAudioProfile.ProfileName = name;

            var profiles = this.AudioProfiles.ToList();
            profiles.Remove(this.SelectedAudioProfile);
            // The file receives the last saved state under the new name rather than the edited
            // profile. The in-memory selection keeps both its edits and its new name.
            var replacementProfile = _saved.ToAudioProfile(_vdiModeService.SupportedOnMediaServiceVersion(VdiModeService.MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION));
            replacementProfile.ProfileName = name;
            // Updating the baseline with the new name stops the rename alone from counting as a
            // dirty change.
            _saved = replacementProfile.ToDto();
            profiles.Add(replacementProfile);

            Apply(profiles);
            NotifyAudioProfileSuccess("Audio Profile renamed");
            _logService.Kpi("Audio Profile Renamed");
        }

        public SaveStatus Saved
        {
            get => this._savedNotification;
            private set => this.SetProperty(ref this._savedNotification, value);
        }

        public bool IsDirty
        {
            get => this._isDirty;
            set => this.SetProperty(ref this._isDirty, value);
        }

        public void Login()
        {
            if (!this._ioService.DirectoryExists(this._directory))
            {
                this._ioService.CreateDirectory(this._directory);
            }

            // The directory must exist before any write, so it is created first when missing.
            this._filePath = Path.Combine(this._directory, this.SetFilePath());
            IList<IAudioProfile> audioProfiles = new List<IAudioProfile>();
            var selectedGuid = Guid.Empty;

            var highMicNoiseSuppressionSupported = _vdiModeService.SupportedOnMediaServiceVersion(VdiModeService.MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION);

            if (this._ioService.FileExists(this._filePath))
            {
                try
                {
                    // Any read or parse failure, including an empty file that yields a null DTO,
                    // is logged as a warning. Login then carries on with whatever was loaded,
                    // which is an empty list if the profiles were never converted.
                    var dto = JsonConvert.DeserializeObject<AudioProfilesDTO>(
                        this._ioService.FileReadAllText(this._filePath),
                        new JsonSerializerSettings
                        {
                            ContractResolver = new CamelCasePropertyNamesContractResolver(),
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    selectedGuid = dto.SelectedProfileId;

                    audioProfiles = dto.AudioProfiles.Select(a => a.ToAudioProfile(highMicNoiseSuppressionSupported)).ToList();
                }
                catch (Exception ex)
                {
                    _logService.Warn(ex);
                }
            }

            // Also true for an empty list, so a fresh install or an unreadable file still ends up
            // with one default custom profile.
            if (audioProfiles.All(a => !a.IsCustom))
            {
                audioProfiles.Add(new AudioProfile(_applicationSettingsCacheService, highMicNoiseSuppressionSupported));
            }

            this.PreviousSelectedGuid = selectedGuid;

            this.AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(audioProfiles));
            // Sorting puts custom profiles last, so with several custom entries in the file this
            // picks the one whose name sorts first among them.
            this.CustomProfile = this.AudioProfiles.FirstOrDefault(a => a.IsCustom);
           
        }

        public void AutoSave()
        {
            // Only custom profile edits are saved automatically; changes to a named profile wait
            // for an explicit Save.
            if (this.IsDirty && this.SelectedAudioProfile.IsCustom)
            {
                Save();
            }
        }

        public void Save()
        {
            // Hides any visible banner. Save itself shows no success message; callers use
            // NotifyAudioProfileSuccess for that.
            this.Saved = SaveStatus.NotVisible;
            this.SuccessNotification = null;
            Apply();
            // Runs after the write so that the new baseline matches what was written, even if the
            // write failed and was only logged.
            SyncSaved();
        }

        private void Apply(IEnumerable<IAudioProfile> profiles = null)
        {
            try
            {
                // A single argument is returned as is, so this is just _filePath.
                var fileName = Path.Combine(this._filePath);
                this._ioService.WriteAllText(fileName,
                    JsonConvert.SerializeObject(
                        profiles == null ? ToDto() : ToDto(profiles),
                        Formatting.Indented));

                // Raised only after a successful write; failures skip the event and are logged as
                // errors.
                this.OnAudioProfileSave?.Invoke();
            }
            catch (Exception ex)
            {
                this._logService.Error(ex, "Exception when applying Audio Profiles: " + ex.Message);
            }
        }

        /// <summary>
        /// Serializes either the supplied list or AudioProfiles, keeping only AudioProfile
        /// instances, and always records the current selection's Id. It therefore needs
        /// SelectedAudioProfile to be set.
        /// </summary>
        private AudioProfilesDTO ToDto(IEnumerable<IAudioProfile> profiles = null)
        {
            return new AudioProfilesDTO
            {
                AudioProfiles = profiles == null ? this.AudioProfiles.OfType<AudioProfile>()
                    .Select(ap => ap.ToDto()).ToList()
                    : profiles.OfType<AudioProfile>()
                    .Select(ap => ap.ToDto()).ToList(),
                SelectedProfileId = this.SelectedAudioProfile.Id
            };
        }

        private string SetFilePath()
        {
            if (this._vdiModeService.VdiMode == VdiMode.Vdi)
            {
                // Any UseRpcProxy value other than 1 uses the plain VDI prefix.
                return this._vdiModeService.UseRpcProxy != 1 ? VDI_WFO_PREFIX + FileName : VDI_WFO_PROXY_PREFIX + FileName;
            }

            return FileName;
        }

        private static IEnumerable<IAudioProfile> SortProfiles(IList<IAudioProfile> audioProfiles)
        {
            // false sorts before true, so named profiles come first and custom ones last, each by
            // name. For example, Office, Custom (custom) and Home become Home, Office, Custom.
            return audioProfiles.OrderBy(ap => ap.IsCustom).ThenBy(ap => ap.ProfileName);
        }

        public IAudioProfile CustomProfile
        {
            get => this._customProfile;
            private set => this._customProfile = value ?? throw new Exception("custom profile can not be null");
        }

        public IAudioProfile SelectedAudioProfile
        {
            get => this._selectedAudioProfile;
            set
            {
                // Ignores null and re-selecting the same instance, so bindings that write the same
                // value back do not trigger the swap logic.
                if (value == null || ReferenceEquals(this._selectedAudioProfile, value))
                {
                    return;
                }
                UpdateSelectedProfile(this._selectedAudioProfile, value);
            }
        }

        public void InitSelectedAudioProfile(IAudioProfile audioProfile)
        {
            // Writes the backing field directly, bypassing UpdateSelectedProfile, so the list,
            // PreviousSelectedGuid and OnSelectedProfileChanged are left alone while the baseline
            // is reset.
            this._selectedAudioProfile = audioProfile;
            this.IsDirty = false;
            _saved = audioProfile.ToDto();
            RaisePropertyChanged(nameof(SelectedAudioProfile));
        }

        public void CheckIfDirty()
        {
            this.IsDirty = this.SelectedAudioProfile.IsDirty(_saved);
        }

        public void SyncSaved()
        {
            _saved = this.SelectedAudioProfile.ToDto();
            IsDirty = false;
        }

        public void CreateNewAudioProfile(IAudioProfile audioProfile, string name)
        {
            // Rebuilds the current selection from its last saved state before audioProfile is
            // changed. The edits move into the new named profile while the original keeps its
            // saved values.
            var originalOrChanged = RevertUnsavedChanges();

            audioProfile.ChangeToNewNamedProfile(name);
            _saved = audioProfile.ToDto();
            this.IsDirty = false;

            var profiles = this.AudioProfiles.ToList();
            profiles.Add(originalOrChanged);
            this.AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(profiles));
            // If the profile being edited was the custom one, its restored copy takes over as the
            // custom profile, so a custom entry still exists after the original turns into a named
            // one.
            if (originalOrChanged.IsCustom)
            {
                this.CustomProfile = originalOrChanged;
            }
            Save();
            NotifyAudioProfileSuccess("New Audio Profile added");
            _logService.Kpi("New Named Audio Profile Added");
        }

        public void UpdateCustomProfile(IAudioProfile audioProfile)
        {
            // Same pattern as CreateNewAudioProfile, but audioProfile becomes the custom profile
            // and nothing is written to the file here.
            var originalOrChanged = RevertUnsavedChanges();

            audioProfile.ChangeToNewCustomProfile();
            _saved = audioProfile.ToDto();
            IsDirty = false;
            
            var profiles = AudioProfiles.ToList();
            profiles.Add(originalOrChanged);
            // The previous custom object is dropped so the list keeps a single custom entry.
            profiles.Remove(CustomProfile);
            AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(profiles));
            this.CustomProfile = audioProfile;
        }

        private IAudioProfile RevertUnsavedChanges()
        {
            return _saved.ToAudioProfile(_vdiModeService.SupportedOnMediaServiceVersion(VdiModeService.MIN_MEDIA_SERVICE_VERSION_FOR_HIGH_MIC_NOISE_SUPPRESSION));
        }

        private void UpdateSelectedProfile(IAudioProfile current, IAudioProfile selected)
        {
            if (selected.IsCustom)
            {
                // Read before UpdateCustomProfile turns current into the custom profile.
                PreviousSelectedGuid = current.Id;
                // Choosing Custom carries the devices of the profile just left into the custom
                // profile, rather than showing the old custom settings. The object passed as
                // selected is discarded.
                UpdateCustomProfile(current);
                this._selectedAudioProfile = this.CustomProfile;
                RaisePropertyChanged(nameof(SelectedAudioProfile));
            }
            else
            {
                _selectedAudioProfile = selected;
                RaisePropertyChanged(nameof(SelectedAudioProfile));

                var originalOrChanged = this.RevertUnsavedChanges();
                var profiles = AudioProfiles.ToList();
                // Unsaved edits to a named profile are discarded by swapping in its saved
                // snapshot. A custom profile that is being left keeps its edits in the list.
                if (!current.IsCustom && _isDirty)
                {
                    profiles.Remove(current);
                    profiles.Add(originalOrChanged);
                }
                AudioProfiles = new ObservableCollection<IAudioProfile>(SortProfiles(profiles));
                PreviousSelectedGuid = originalOrChanged.Id;
                IsDirty = false;
                // The new selection becomes the baseline only after the previous one has been
                // reverted from the old _saved.
                _saved = selected.ToDto();
            }
            OnSelectedProfileChanged?.Invoke();
        }

        public bool CheckIfAllDevicesAvailable(IAudioProfile audioProfile,
            IList<IWindowAudioDeviceAdapter> inputDevices, IList<IWindowAudioDeviceAdapter> outputDevices)
        {
            if (audioProfile.IsCustom)
            {
                return true;
            }
            // A custom profile always passes. A named profile needs both speaker and left handset
            // devices, and the right handset pair is checked only when ExtraDeviceEnabled is true;
            // the parentheses keep that pair under the && condition.
            if (GetWindowAudioDeviceAdapter(audioProfile.SpeakerInputDevice, audioProfile.SpeakerInputDeviceGuid, inputDevices) == null ||
                GetWindowAudioDeviceAdapter(audioProfile.SpeakerOutputDevice, audioProfile.SpeakerOutputDeviceGuid, outputDevices) == null ||
                GetWindowAudioDeviceAdapter(audioProfile.HandsetInputDevice, audioProfile.HandsetInputDeviceGuid, inputDevices) == null ||
                GetWindowAudioDeviceAdapter(audioProfile.HandsetOutputDevice, audioProfile.HandsetOutputDeviceGuid, outputDevices) == null ||
                audioProfile.ExtraDeviceEnabled && (GetWindowAudioDeviceAdapter(audioProfile.HandsetRightInputDevice, audioProfile.HandsetRightInputDeviceGuid, inputDevices) == null ||
                 GetWindowAudioDeviceAdapter(audioProfile.HandsetRightOutputDevice, audioProfile.HandsetRightOutputDeviceGuid, outputDevices) == null))
            {
                return false;
            }
            return true;
        }

        private IWindowAudioDeviceAdapter GetWindowAudioDeviceAdapter(string name, string guid, IList<IWindowAudioDeviceAdapter> adapters)
        {
            // A device matches on Guid or on Name, case-insensitively, and the first adapter that
            // matches wins.
            return adapters.FirstOrDefault(a => string.Equals(guid, a.Guid, StringComparison.InvariantCultureIgnoreCase) ||
                                                string.Equals(name, a.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        public void LogAudioProfile(IAudioProfile audioProfile, string logReason)
        {
            var logEventBuilder = new LogEventBuilder(_logService);
            // A null profile still produces an Info entry with a distinct message, so its absence
            // shows up in the log.
            if (audioProfile != null)
            {
                logEventBuilder.Message($"Current Audio Profile")
                    .Property("REASON", logReason)
                    .Property("Profile_Name", audioProfile.ProfileName)
                    .Property("GUID", audioProfile.Id.ToString())
                    .Property("MIC_INPUT", audioProfile.SpeakerInputDevice + " and " + audioProfile.SpeakerInputDeviceGuid)
                    .Property("MIC_OUTPUT", audioProfile.SpeakerOutputDevice + " and " + audioProfile.SpeakerOutputDeviceGuid)
                    .Property("LHS_INPUT", audioProfile.HandsetInputDevice + " and " + audioProfile.HandsetInputDeviceGuid)
                    .Property("LHS_OUTPUT", audioProfile.HandsetOutputDevice + " and " + audioProfile.HandsetOutputDeviceGuid)
                    .Property("ADDITIONAL_DEVICE_ENABLED", audioProfile.ExtraDeviceEnabled.ToString())
                    .Property("RHS_INPUT", audioProfile.HandsetRightInputDevice + " and " + audioProfile.HandsetRightInputDeviceGuid)
                    .Property("RHS_OUTPUT", audioProfile.HandsetRightOutputDevice + " and " + audioProfile.HandsetRightOutputDeviceGuid)
                    .Property("MIC_NOISE_REDUCTION", audioProfile.MicrophoneNoiseReduction.ToString())
                    .Property("LHS_NOISE_REDUCTION", audioProfile.HandsetLeftNoiseReduction.ToString())
                    .Property("RHS_NOISE_REDUCTION", audioProfile.HandsetRightNoiseReduction.ToString());
            }
            else
            {
                logEventBuilder
                    .Message($"Current Audio Profile is NULL");
            }

            logEventBuilder.Info();
        }
    }

    public static class AudioProfileDTOExtensions
    {
        /// <summary>
        /// Passes the noise suppression support flag through to the AudioProfile constructor; every
        /// profile built from a snapshot in this store uses it.
        /// </summary>
        public static IAudioProfile ToAudioProfile(this AudioProfileDTO it, bool highMicNoiseSuppressionSupported)
        {
            return new AudioProfile(it, highMicNoiseSuppressionSupported);
        }
    }
}
