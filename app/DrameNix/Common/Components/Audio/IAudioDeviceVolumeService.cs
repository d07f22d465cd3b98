/*
 * Holds MicVolume, LhsVolume and RhsVolume, takes tracking hints for the settings view and for
 * which devices exist, and receives its IAudioDeviceManager through InitAudioDeviceManager.
 */
namespace DrameNix.Common.Components.Audio
{
    public interface IAudioDeviceVolumeService
    {
        void TrackAudioSettingsVolume(bool settingsOpen);
        void TrackCallWellVolume(bool micExist, bool lhsExist, bool rhsExist);
        void OnLogoff();
        void OnLogOn();
        int MicVolume { get; set; }
        int LhsVolume { get; set; }
        int RhsVolume { get; set; }
        void InitAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
    }
}
