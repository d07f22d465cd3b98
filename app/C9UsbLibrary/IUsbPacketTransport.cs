using C9UsbLibrary.Events;
using System;
using System.Threading.Tasks;

namespace C9UsbLibrary
{
    /// <summary>
    /// A link to one USB device that sends and receives fixed-length packets. PacketLength is the
    /// size of one packet on the link, and HasReportIdPrefix tells whether each packet starts with
    /// a report id byte.
    /// </summary>
    public interface IUsbPacketTransport : IDisposable
    {
        event EventHandler<DataReceivedArgs> DataReceived;
        event EventHandler DeviceRemoved;
        event EventHandler DataSend;

        UsbTransportKind Kind { get; }
        string Description { get; }
        int PacketLength { get; }
        bool HasReportIdPrefix { get; }
        bool DeviceFound { get; }
        int? LastOpenWin32Error { get; }
        string LastOpenErrorMessage { get; }

        /// <summary>
        /// Opens the device; the window handle, when given, receives its arrival and removal
        /// notifications. Returns false when the device is not found.
        /// </summary>
        Task<bool> OpenAsync(nint? windowHandle);
        bool TrySendData(byte[] data);
        bool BeginSendData(byte[] data);
    }
}
