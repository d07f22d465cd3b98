/*
 * Represents the CloudHub display as a locally opened USB device built on CloudHubLocalDeviceBase.
 * Init wires the transport's receive, removal and send events, Close unwires them and disposes the
 * transport, and a removal event leads to Close. An incoming packet is consumed by
 * RaiseDataReceived, or else it is queued on the service's queue. There, bootloader packets go to
 * the upgrade awaiter and all other packets are logged.
 */
using System;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using C9UsbLibrary.Events;

namespace C9CloudHub.Device
{
	public class CloudHubDisplayDevice : CloudHubLocalDeviceBase, ICloudHubDisplayDevice
	{
		public CloudHubDisplayDevice(ILogService logService,
			ICloudHubDeviceController controller,
			VirtualDevice device,
			ITaskFactory taskFactory)
			: base(logService, controller, device, taskFactory)
		{
		}

		protected override void Init()
		{
			// The null check lets Init run with no transport set. Removing each handler before
			// adding it keeps a single subscription if Init runs twice on the same transport.
			if (UsbDevice != null)
			{
				UsbDevice.DataReceived -= OnDataReceived;
				UsbDevice.DeviceRemoved -= OnSpecifiedDeviceRemoved;
				UsbDevice.DataSend -= OnDataSend;
				UsbDevice.DataReceived += OnDataReceived;
				UsbDevice.DeviceRemoved += OnSpecifiedDeviceRemoved;
				UsbDevice.DataSend += OnDataSend;
			}
		}

		public override void Close()
		{
			_logService.Info($"Cloudhub display device close start. ProductID={ProductId}, VendorId={VendorId}.");
			// base.Close clears the upgrade awaiter first, so a bootloader packet still waiting in
			// the queue is dropped rather than delivered.
			base.Close();

			if (UsbDevice != null)
			{
				UsbDevice.DataReceived -= OnDataReceived;
				UsbDevice.DeviceRemoved -= OnSpecifiedDeviceRemoved;
				UsbDevice.DataSend -= OnDataSend;
			}

			try
			{
				UsbDevice?.Dispose();
			}
			catch (Exception ex)
			{
				_logService.Error(ex, $"Error disposing Cloudhub display device. ProductID={ProductId}, VendorId={VendorId}.");
			}
			finally
			{
				// Runs even when Dispose throws, so the device always ends disconnected with no
				// transport reference.
				UsbDevice = null;
				IsConnected = false;
				_logService.Info($"Cloudhub display device close finished. ProductID={ProductId}, VendorId={VendorId}.");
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
			if (RaiseDataReceived(args, out var handledBeforeLogging))
			{
				if (!handledBeforeLogging)
				{
					LogPacket(args.ToPacket());
				}
				return;
			}

			var localArgs = args;
			// The rest of the handling is deferred to the service's queue instead of running in
			// the event handler.
			_controller.CloudHubService.QueueService.Queue.Enqueue(() =>
				{
					var usbPacket = localArgs.ToPacket();
					if (usbPacket.Component == DeviceComponent.COMPONENT_BOOTLOADER)
					{
						UpgradeAwaiter?.Invoke(this, usbPacket);
						return;
					}
					LogPacket(usbPacket);
				});
		}

		private void OnSpecifiedDeviceRemoved(object sender, EventArgs e)
		{
			UsbRemoved();
			Close();
		}
	}
}
