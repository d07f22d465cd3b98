/*
 * Exposes the single audio device target an object is bound to.
 */
using MineTra.Contracts;

namespace DrameNix.Common.CallWell
{
    public interface IDeviceTarget
    {
        AudioDeviceTarget DeviceTarget { get; }
    }
}
