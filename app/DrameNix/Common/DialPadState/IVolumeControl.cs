/*
 * Volume contract: a read-only Volume plus GetVolume and SetVolume, a mute flag and its command, a
 * silence toggle and the ringtone state.
 */
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IVolumeControl
    {
        int Volume { get; }

        bool IsButtonMuted { get; }

        ICommand ToggleMuteButtonVolumeCommand { get; }

        int GetVolume();

        void SetVolume(int volume);

        void ToggleSilence();

        bool RingtoneSilenced { get; }
    }
}
