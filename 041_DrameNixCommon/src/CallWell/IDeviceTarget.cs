/*
 * Exposes one AudioDeviceTarget for any object tied to a device.
 */
using MineTra.Contracts;

namespace DrameNix.Common.CallWell
{
    public interface IDeviceTarget
    {
        AudioDeviceTarget DeviceTarget { get; }
    }
}
