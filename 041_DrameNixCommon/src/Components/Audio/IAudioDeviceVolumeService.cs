/*
 * Holds microphone, left and right handset volumes, with tracking calls for the settings view and
 * call-well, log on and off hooks, and InitAudioDeviceManager to bind a manager.
 */
namespace DrameNix.Common.Components.Audio
{
    public interface IAudioDeviceVolumeService
    {
        void TrackAudioSettingsVolume(bool settingsOpen);
        void TrackCallWellVolume(bool micExist, bool lhsExist, bool rhsExist);
        int MicVolume { get; set; }
        int LhsVolume { get; set; }
        int RhsVolume { get; set; }
        void OnLogoff();
        void OnLogOn();
        void InitAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
    }
}
