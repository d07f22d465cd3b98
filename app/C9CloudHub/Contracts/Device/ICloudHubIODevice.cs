/*
 * Extends the device contract with USB notification registration against a window handle.
 */
using System;

namespace C9CloudHub.Contracts.Device
{
    public interface ICloudHubIODevice: ICloudHubDevice, IDisposable
    {
        void RegisterUsbDeviceNotification(IntPtr windowHandle);
    }
}
