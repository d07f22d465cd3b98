using C9UsbLibrary.Events;
using C9UsbLibrary.Universal;
using System;

namespace C9UsbLibrary
{
    /// <summary>
    /// One opened HID device: its input reports, its removal, and output reports of
    /// OutputReportLength bytes (the report id byte included).
    /// </summary>
    public interface ISpecifiedDevice : IDisposable
    {
        event EventHandler<DataReceivedArgs> DataReceived;
        event EventHandler OnDeviceRemoved;

        DeviceInfo DeviceInfo { get; }
        int OutputReportLength { get; }
        /// <summary>
        /// While set, Dispose leaves the device open.
        /// </summary>
        bool IsDisposeSuppressed { get; set; }

        void SendData(byte[] data);
    }
}
