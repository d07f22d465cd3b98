/*
 * Reports whether the item's device is in use.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IDeviceStatus
    {
        bool DeviceInUse { get;  }
    }
}
