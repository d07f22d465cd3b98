// Stands in for the audio settings page's view model, which is in no part: written from
// IAudioWizardViewModel, the settings pages that select it (SettingsViewModel, the template
// selector) and the device pickers that bind to its AudioDeviceManager and C9DeviceManager.
using System.Diagnostics;
using System.Windows.Input;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using Prism.Commands;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    /// <summary>
    /// While the page is shown the profile service knows the view is open (it then holds back its
    /// device notices) and the volume meters are tracked; leaving the page hands the devices back
    /// to the profile service.
    /// </summary>
    public class AudioWizardViewModel : SelectableViewModelBase, IAudioWizardViewModel
    {
        private readonly IAudioProfileService _audioProfileService;

        public AudioWizardViewModel(IAudioDeviceManager audioDeviceManager, IC9DeviceManager c9DeviceManager, IAudioProfileService audioProfileService,
            IAudioControl audioControl, ISoundPlayer soundPlayer, IUserPreferenceCacheService userPreferenceCacheService, IGatewayService gatewayService)
        {
            AudioDeviceManager = audioDeviceManager;
            C9DeviceManager = c9DeviceManager;
            _audioProfileService = audioProfileService;

            RestartMediaCommand = new DelegateCommand(gatewayService.RestartMediaService);
            // The parameter is the audio item whose speaker is tested.
            PlaySpeakerOutputCommand = new DelegateCommand<IAudioItem>(item => audioControl.PlayAudioClip(item.EngineDeviceType));
            PlayNotificationOutputCommand = new DelegateCommand(() =>
                soundPlayer.QuickPlay(userPreferenceCacheService.General.OnHookRingTone, RingCadence.Single, 100.0f, AudioDeviceManager.NotificationDevice));
            OpenWindowsNativePanelCommand = new DelegateCommand(() => Process.Start(new ProcessStartInfo("control", "mmsys.cpl") { UseShellExecute = true }));
            UpdateProfileNameCommand = new DelegateCommand<string>(audioProfileService.UpdateSelectedProfileName);
            DeleteProfileCommand = new DelegateCommand(() =>
                audioProfileService.DeleteProfile(audioProfileService.AudioProfileStore.SelectedAudioProfile, AudioDeviceManager));
        }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public IC9DeviceManager C9DeviceManager { get; }

        public ICommand RestartMediaCommand { get; set; }

        public ICommand PlaySpeakerOutputCommand { get; }

        public ICommand PlayNotificationOutputCommand { get; }

        public ICommand OpenWindowsNativePanelCommand { get; }

        public ICommand UpdateProfileNameCommand { get; }

        public ICommand DeleteProfileCommand { get; }

        public override void OnLoaded()
        {
            base.OnLoaded();
            _audioProfileService.IsViewOpen = true;
            AudioDeviceManager.AudioDeviceVolumeService.TrackAudioSettingsVolume(true);
            IsBusy = false;
        }

        public override bool OnUnloaded()
        {
            _audioProfileService.IsViewOpen = false;
            AudioDeviceManager.AudioDeviceVolumeService.TrackAudioSettingsVolume(false);
            AudioDeviceManager.OnAudioWizardClosed();
            return base.OnUnloaded();
        }
    }
}
