using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Handles presses coming from physical devices or the touch screen.
    /// </summary>
    public interface IHardwareButtonPressAware
    {
        /// <summary>
        /// Returns false if we reach a state where we cannot press any more buttons
        /// </summary>
        /// <param name="isKeyDown"></param>
        /// <param name="hardwareType"></param>
        /// <param name="isLatching"></param>
        /// <param name="audioDeviceTarget"></param>
        /// <param name="fromFavorites"></param>
        /// <returns></returns>
        bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false);
    }
}
