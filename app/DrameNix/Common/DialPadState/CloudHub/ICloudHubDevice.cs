/*
 * One hub device. It raises raw data, status data and handset plug events, reports connection and
 * USB presence, vendor and product ids and timeouts, and accepts raw byte packets. OpenAsync takes
 * either a cancellation source, or a force flag with a timeout that defaults to 10 seconds.
 */
using C9CloudHub.Contracts;
using C9UsbLibrary.Events;
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubDevice : IDisposable
    {
        /// <summary>
        /// Func-typed events return a value; with several subscribers, invoking the delegate yields
        /// only the last handler's result.
        /// </summary>
        event Func<DataReceivedArgs, bool> DataReceived;
        event Func<DataReceivedUsbPacket, bool> StatusDataReceived;
        event Action<CloudHubSettings.PlugEventCodes> HandsetPlugChanged;
        VirtualDevice Device { get; }
        bool IsConnected { get; }
        bool IsOnUsb { get; }
        int VendorId { get; }
        int ProductId { get; }
        int OpenTimeoutSeconds { get; }
        int VersionCheckTimeoutSeconds { get; }
        void SendToDevice(byte[] packet);
        byte SetCurrentSectorErasing(byte value);
        byte GetCurrentSectorErasing();
        Task OpenAsync(CancellationTokenSource cts);
        Task OpenAsync(bool force = false, int timeoutSeconds = 10);
        void UsbAdded();
        void UsbRemoved();
        void Close();
        void ResetMemoryFailureCounter();
        bool RetryMemoryFailure();
    }
}
