/*
 * Joins a conference from a press, with the latching, device and favorites arguments optional.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IConferencable
    {
        void CloudHubButtonJoinConference(bool pressed, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false);
    }
}
