/*
 * Master volume as a settable integer, plus a separate mute call.
 */
namespace C9CloudHub.Contracts.Services
{
    public interface IMasterVolumeController
    {
        int MasterVolume { get; set; }
        void MasterVolumeMute();
    }
}
