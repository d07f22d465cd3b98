/*
 * IO device that adds USB notification registration against a window handle.
 */
using System;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubIODevice : ICloudHubDevice, IDisposable
    {
        void RegisterUsbDeviceNotification(IntPtr windowHandle);
    }
}
