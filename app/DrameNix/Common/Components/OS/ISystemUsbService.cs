/*
 * Declares one check over a device list that returns a presence bool.
 */
using C9CloudHub.Contracts.Device;
using System.Collections.Generic;

namespace DrameNix.Common.Components.OS
{
    public interface ISystemUsbService
    {
        bool UsbDevicePresent(IList<ICloudHubDevice> devices);
    }
}
