/*
 * Shared base for locally attached CloudHub HID devices. OpenAsync creates the USB HID port and
 * lets the subclass hook its events through Init. It then waits for the device-arrived event while
 * the port either registers a window handle or checks whether the device is present, and sets
 * IsConnected from whether that event fired. SendToDevice splits a payload into numbered output
 * reports, and Close clears the firmware-upgrade callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public abstract class CloudHubLocalDeviceBase : CloudHubDeviceBase
    {
        protected abstract void Init();

        protected abstract void OnDataReceived(object sender, DataReceivedArgs args);

        /// <summary>
        /// Set by SetUpgradeAwaiter and cleared by Close. The IO device invokes it for replies from
        /// the firmware-upgrade component.
        /// </summary>
        protected Action<ICloudHubDevice, DataReceivedUsbPacket> UpgradeAwaiter;

        protected CloudHubLocalDeviceBase(ILogService logService, ICloudHubDeviceController controller,
            VirtualDevice device, ITaskFactory taskFactory) : base(logService,
            controller, device, taskFactory)
        {
        }

        public virtual void
            SetUpgradeAwaiter(Action<ICloudHubDevice, DataReceivedUsbPacket> upgradeAwaiter)
        {
            UpgradeAwaiter = upgradeAwaiter;
        }

        public override int OpenTimeoutSeconds
        {
            get { return 12; }
        }

        public override int VersionCheckTimeoutSeconds
        {
            get { return 5; }
        }

        public override async Task OpenAsync(CancellationTokenSource cts)
        {
            _logService.Info(
                $"Cloudhub device open start. Creating USB connection handle with ProductID={ProductId}, VendorId={VendorId}.");
            UsbDevice = new UsbHidPort(_logService)
            {
                ProductId = ProductId, VendorId = VendorId
            };

            Init();

            TaskCompletionSource<UsbHidPort> tcs = new TaskCompletionSource<UsbHidPort>();
            // The arrival event completes this source. Later code checks only whether it has
            // completed and never awaits its result.
            EventHandler onDeviceArrived = (u, e) => { tcs.SetResult(u as UsbHidPort); };
            bool result = false;
            try
            {
                UsbDevice.OnSpecifiedDeviceArrived += onDeviceArrived;
                Func<int, Task> waiter = null;
                if (cts != null)
                {
                    // Without a token source no waiter is passed. With one, the first try runs at
                    // once and each later try first waits 1000 ms plus 100 ms per try number, for
                    // example 1300 ms before try 3.
                    waiter = async nOfTries =>
                    {
                        if (nOfTries > 1)
                        {
                            await _taskFactory.Delay(TimeSpan.FromMilliseconds((1000 + nOfTries * 100)),
                                cts.Token);
                        }
                    };
                }

                if (Handle.HasValue)
                {
                    await UsbDevice.RegisterHandleAsync(Handle.Value, waiter);
                }
                else
                {
                    await UsbDevice.CheckDevicePresentAsync(waiter);
                }

                // Opening counts as successful only if the arrival event fired before the
                // registration or presence check returned.
                if (tcs.Task.IsCompleted)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to connect to Cloudhub");
            }
            finally
            {
                if (UsbDevice != null)
                {
                    UsbDevice.OnSpecifiedDeviceArrived -= onDeviceArrived;
                }

                IsConnected = result;
            }

            // A failed open calls Close, so the overriding subclass also releases its port and
            // event handlers.
            if (!IsConnected)
            {
                Close();
                _logService.Info(
                    $"Cloudhub device: Cannot open device ProductID={ProductId}, VendorId={VendorId}.");
            }
            else
            {
                _logService.Info(
                    $"Cloudhub device open finished. Creating USB connection handle with ProductID={ProductId}, VendorId={VendorId}.");
            }
        }

        public override void SendToDevice(byte[] data)
        {
            if (!IsConnected || UsbDevice?.SpecifiedDevice == null)
            {
                return;
            }

            // An expired keep-alive is restarted before sending: it is switched off, the current
            // mode redraws the whole screen, and keep-alive is switched back on.
            if (_controller.CloudHubService.KeepAliveExpired())
            {
                _controller.CloudHubService.KeepAliveRunning = false;
                _logService.Warn("Keep alive timed out, refreshing cloudhub screen and turning on keep alive again");
                _controller.CloudHubService.ModeFactory.CurrentMode?.RefreshAll(_controller.CloudHubService);
                _controller.CloudHubService.ToggleKeepAlive(true);
            }

            // Each report is OutputReportLength bytes. Byte 0 stays zero, byte 1 holds data[0]
            // with the part number shifted into its high nibble, and the remaining bytes carry
            // payload. Example: a 65-byte report carries 63 payload bytes, so 100 bytes of data (a
            // header plus 99) go out as part 0 with 63 bytes and part 1 with 36. Empty data sends
            // nothing.
            byte part = 0;
            int dataLength = UsbDevice.SpecifiedDevice.OutputReportLength - 1;
            int firstPart = dataLength - 1;
            for (int i = 0; i < data.Length;)
            {
                byte[] packet = new byte[dataLength + 1];
                packet[1] = (byte) (data[0] | (part << 4));
                if (part == 0)
                {
                    i++;
                }

                // The final part copies only the bytes that remain, so a one-byte array still
                // sends one report that holds just the header.
                firstPart = ((i + firstPart) > data.Length) ? (data.Length - i) : (dataLength - 1);
                Buffer.BlockCopy(data, i, packet, 2, firstPart);
                if (UsbDevice?.SpecifiedDevice == null)
                {
                    break;
                }

                UsbDevice?.SpecifiedDevice?.SendData(packet);
                part++;
                i += firstPart;
            }
        }

        /// <summary>
        /// Only clears the callback. CloudHubIODevice overrides this method, calls it first, and
        /// then releases the USB port.
        /// </summary>
        public override void Close()
        {
            UpgradeAwaiter = null;
        }
    }
}
