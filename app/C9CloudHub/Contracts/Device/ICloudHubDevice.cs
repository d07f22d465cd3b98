/*
 * Declares one physical or virtual hub endpoint. It exposes two receive events and a plug-change
 * event, and reports connection state, USB identifiers and timeouts. It has open, close and send
 * operations, USB add and remove notices, and sector-erase and memory-failure counters. It is
 * disposable.
 */
using C9UsbLibrary.Events;
using C9CloudHub.Contracts.Packets;
using System;
using System.Threading.Tasks;

namespace C9CloudHub.Contracts.Device
{
    public interface ICloudHubDevice:IDisposable
    {
        /// <summary>
        /// These events are Func delegates that return bool. If several handlers subscribe,
        /// invoking the event yields only the last handler's result.
        /// </summary>
        event Func<DataReceivedArgs, bool> DataReceived;
        event Func<DataReceivedUsbPacket, bool> StatusDataReceived;
        event Action<CloudHubSettings.PlugEventCodes> HandsetPlugChanged;
        VirtualDevice Device { get; }
        bool IsConnected { get; }
        bool IsOnUsb { get; }
        int VendorId { get;}
        int ProductId { get; }
        int OpenTimeoutSeconds { get; }
        int VersionCheckTimeoutSeconds { get; }
        void SendToDevice(byte[] packet);
        byte SetCurrentSectorErasing(byte value);
        byte GetCurrentSectorErasing();
        Task OpenAsync(System.Threading.CancellationTokenSource cts);
        /// <summary>
        /// When called with no arguments, force defaults to false and the timeout to 10 seconds.
        /// </summary>
        Task OpenAsync(bool force=false, int timeoutSeconds=10/*seconds*/);
        void UsbAdded();
        void UsbRemoved();
        void Close();
        void ResetMemoryFailureCounter();
        bool RetryMemoryFailure();
    }
}
