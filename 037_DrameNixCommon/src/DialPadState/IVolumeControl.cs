/*
 * Volume contract: a Volume getter, GetVolume, SetVolume and a silence toggle.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IVolumeControl
    {
        int Volume { get; }
        int GetVolume();
        void SetVolume(int volume);
        void ToggleSilence();
    }
}
