/*
 * Hardware press taking key down or up and the hardware type, with optional latching, device and
 * favorites, and returning a bool.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IHardwareButtonPressAware
    {
        bool HardwarePress(bool isKeyDown,
            HardwareType hardwareType, bool isLatching = false,
            AudioDeviceTarget? audioDeviceTarget = null,
            bool fromFavorites = false);
    }
}
