/*
 * Conference join from a CloudHub button press. Latching, device and favorites are optional, and
 * false or null by default.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IConferencable
    {
        void CloudHubButtonJoinConference(bool pressed,
            HardwareType hardwareType, bool isLatching = false, MineTra.Contracts.AudioDeviceTarget? audioDeviceTarget = null,
            bool fromFavorites = false);
    }
}
