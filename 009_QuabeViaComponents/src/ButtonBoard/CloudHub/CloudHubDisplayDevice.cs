/*
 * Wraps a USB display device of the CloudHub board, listening to its data, send and removal events
 * and routing incoming packets. Received data first goes through RaiseDataReceived. Packets it
 * does not claim are queued on the CloudHub service's queue, where upgrade packets go to
 * UpgradeAwaiter and all others are logged. Close detaches the handlers, disposes the USB device
 * and clears it, and both device removal and Dispose lead to Close.
 */
using System;
using C9UsbLibrary.Events;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System.Collections.Generic;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Concurrency;
using DataReceivedArgs = C9UsbLibrary.Events.DataReceivedArgs;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubDisplayDevice : CloudHubLocalDeviceBase, ICloudHubDisplayDevice
    {
        public CloudHubDisplayDevice(ILogService logService,
            ICloudHubDeviceController controller,
            VirtualDevice device,
            ITaskFactory taskFactory) : base(logService, controller, device, taskFactory)
        {
        }

        protected override void Init()
        {
            // Each handler is detached before it is attached, so running Init more than once on
            // the same device never leaves a handler subscribed twice.
            if (UsbDevice != null)
            {
                UsbDevice.OnDataReceived -= OnDataReceived;
                UsbDevice.OnSpecifiedDeviceRemoved -= OnSpecifiedDeviceRemoved;
                UsbDevice.OnDataSend -= OnDataSend;

                UsbDevice.OnDataReceived += OnDataReceived;
                UsbDevice.OnSpecifiedDeviceRemoved += OnSpecifiedDeviceRemoved;
                UsbDevice.OnDataSend += OnDataSend;
            }
        }

        public override void Close()
        {
            _logService.Debug($"Cloudhub display device close start. ProductID={ProductId}, VendorId={VendorId}.");
            // base.Close runs first, before the handlers are detached and the device is disposed.
            base.Close();

            if (UsbDevice != null)
            {
                UsbDevice.OnDataReceived -= OnDataReceived;
                UsbDevice.OnSpecifiedDeviceRemoved -= OnSpecifiedDeviceRemoved;
                UsbDevice.OnDataSend -= OnDataSend;
            }

            // A dispose error is logged and swallowed, and the finally block still clears
            // UsbDevice and IsConnected, so the object always ends up disconnected.
            try
            {
                UsbDevice?.Dispose();
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Error disposing Cloudhub display device. ProductID={ProductId}, VendorId={VendorId}.");
            }
            finally
            {
                UsbDevice = null;
                IsConnected = false;

                _logService.Debug($"Cloudhub display device close finished. ProductID={ProductId}, VendorId={VendorId}.");
            }
        }
        public override void Dispose()
        {
            Close();
        }

        private void OnDataSend(object sender, EventArgs e)
        {
        }

        protected override void OnDataReceived(object sender, DataReceivedArgs args)
        {
            // When RaiseDataReceived reports that it handled the data, nothing is queued, and the
            // packet is logged only when the out result is false.
            if (RaiseDataReceived(args, out var result))
            {
                if (!result)
                {
                    LogPacket(args.ToPacket());
                }
                return;
            }
            // The packet is decoded inside the queued action, so decoding and dispatch happen when
            // the queue runs it rather than inside this event handler.
            var localArgs = args;
            _controller.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                var packet = localArgs.ToPacket();
                // Upgrade packets go only to UpgradeAwaiter and are not logged, and they are
                // dropped silently when no awaiter is set.
                if (packet.Component == CloudHubSettings.DeviceComponent.Upgrade)
                {
                    UpgradeAwaiter?.Invoke(this, packet);
                    return;
                }
                LogPacket(packet);
            });
        }

        /// <summary>
        /// When this device is removed it is closed, which detaches the handlers and disposes it.
        /// </summary>
        private void OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            Close();
        }
    }
}
