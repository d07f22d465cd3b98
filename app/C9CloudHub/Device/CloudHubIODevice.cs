/*
 * Represents the CloudHub input/output device as a locally opened USB device built on
 * CloudHubLocalDeviceBase. Init subscribes to the transport's receive and removal events, removal
 * logs and closes the device, and Close disposes the transport. A packet not consumed by
 * RaiseDataReceived is queued and sorted by component. Status packets go to the status handler,
 * bootloader packets go to the upgrade awaiter, keyboard packets become plug events or button
 * presses on the controller, and anything else is logged.
 */
using System;
using System.Linq;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using C9UsbLibrary.Events;

namespace C9CloudHub.Device
{
	public class CloudHubIODevice : CloudHubLocalDeviceBase, ICloudHubIODevice
	{
		public CloudHubIODevice(ILogService logService,
			ICloudHubDeviceController controller,
			VirtualDevice device,
			ITaskFactory taskFactory)
			: base(logService, controller, device, taskFactory)
		{
		}


		public override void Close()
		{
			_logService.Debug($"Cloudhub IO device close start. ProductID={ProductId}, VendorId={VendorId}.");
			base.Close();

			if (UsbDevice != null)
			{
				UsbDevice.DataReceived -= OnDataReceived;
				UsbDevice.DeviceRemoved -= OnSpecifiedDeviceRemoved;
			}

			try
			{
				UsbDevice?.Dispose();
			}
			catch (Exception)
			{
				_logService.Error($"Error disposing Cloudhub IO device. ProductID={ProductId}, VendorId={VendorId}.");
			}
			finally
			{
				UsbDevice = null;
				IsConnected = false;
				_logService.Debug($"Cloudhub IO device close finished. ProductID={ProductId}, VendorId={VendorId}.");
			}
		}

		public void RegisterUsbDeviceNotification(IntPtr windowHandle)
		{
			// Stores the window handle that the base's TryOpenTransport passes to the transport's
			// OpenAsync, so it only takes effect if set before opening.
			Handle = windowHandle;
		}

		public override void Dispose()
		{
			Close();
		}

		protected override void Init()
		{
			// There is no null check here because the base calls Init right after assigning
			// UsbDevice, so the transport is non-null at that point.
			UsbDevice.DataReceived -= OnDataReceived;
			UsbDevice.DeviceRemoved -= OnSpecifiedDeviceRemoved;

			UsbDevice.DataReceived += OnDataReceived;
			UsbDevice.DeviceRemoved += OnSpecifiedDeviceRemoved;
		}

		private void OnSpecifiedDeviceRemoved(object sender, EventArgs e)
		{
			_logService.Info($"Cloudhub IO device removed. ProductID={ProductId}, VendorId={VendorId}.");
			UsbRemoved();
			Close();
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
			_controller.CloudHubService.QueueService.Queue.Enqueue(() =>
				{
					var usbPacket = localArgs.ToPacket();
					var packet = usbPacket.Packet;
					// A packet with no parsed payload is logged and goes no further.
					if (packet == null)
					{
						LogPacket(args.ToPacket());
						return;
					}

					if (usbPacket.Component == DeviceComponent.COMPONENT_STATUS)
					{
						// Status packets are logged only when RaiseStatusDataReceived reports that
						// nothing handled them.
						RaiseStatusDataReceived(usbPacket, out var handledStatus);
						if (!handledStatus)
						{
							LogPacket(args.ToPacket());
						}
						return;
					}

					if (usbPacket.Component == DeviceComponent.COMPONENT_BOOTLOADER)
					{
						UpgradeAwaiter?.Invoke(this, usbPacket);
						return;
					}

					if (usbPacket.Component == DeviceComponent.COMPONENT_KEYBOARD)
					{
						foreach (var key in packet.Keys)
						{
							// A key whose value is a defined PlugEventCodes member is raised as a
							// handset plug event. The return then ends processing of this packet,
							// so any keys after it are not examined.
							if (Enum.IsDefined(typeof(PlugEventCodes), (PlugEventCodes)key))
							{
								RaiseHandsetPlugEvent((PlugEventCodes)key);
								return;
							}

							var button = CloudHubSettings.CloudHubButtons.FirstOrDefault(b =>
								b.Located(key));
							if (button != null)
							{
								_logService.Trace(
									$"CloudhubTrace=Cloudhub {button.ButtonType} key pressed at index {button.Index}.");
								// pressed is true only when the key equals the button's DownCode.
								// Any other code that Located accepts is reported as a release.
								var pressed = button.DownCode == key;
								_controller.PressButton(button.ButtonType, pressed, button.Index);
							}
							else
							{
								LogPacket(args.ToPacket());
								// An unmapped key is logged and then thrown inside the queued
								// action, which stops the loop before the remaining keys.
								throw new Exception($"Unmapped button {key}");
							}
						}
					}
					else
					{
						// Packets for any other component are only logged.
						LogPacket(args.ToPacket());
					}
				});
		}
	}
}
