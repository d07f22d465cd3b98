/*
 * Drives a physical CloudHub USB HID device: it hooks the HID port's data and removal events once
 * the base class has created the port, and removes them on close. Each incoming report is first
 * offered to RaiseDataReceived. Reports left unclaimed are queued on the CloudHub service queue
 * and dispatched by device component: to status handling, to the firmware-upgrade callback, or to
 * key and plug-event handling that forwards button presses to the controller.
 */
using System;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubIODevice : CloudHubLocalDeviceBase, ICloudHubIODevice
    {
        public CloudHubIODevice(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device,
            ITaskFactory taskFactory) : base(logService, controller, device, taskFactory)
        {
        }

        /// <summary>
        /// base.Close runs first and drops the upgrade callback. Handlers are removed before
        /// disposal, and the finally block clears the port and the connected flag even if disposal
        /// throws.
        /// </summary>
        public override void Close()
        {
            _logService.Debug(
                $"Cloudhub IO device close start. ProductID={ProductId}, VendorId={VendorId}.");
            base.Close();
            if (UsbDevice != null)
            {
                UsbDevice.OnDataReceived -= OnDataReceived;
                UsbDevice.OnSpecifiedDeviceRemoved -= OnSpecifiedDeviceRemoved;
            }

            try
            {
                UsbDevice?.Dispose();
            }
            catch (Exception e)
            {
                _logService.Error(
                    $"Error disposing Cloudhub IO device. ProductID={ProductId}, VendorId={VendorId}.");
            }
            finally
            {
                UsbDevice = null;
                IsConnected = false;
                _logService.Debug(
                    $"Cloudhub IO device close finished. ProductID={ProductId}, VendorId={VendorId}.");
            }
        }

        /// <summary>
        /// The stored handle makes OpenAsync register for notifications on that window instead of
        /// checking for presence, so it has to be set before opening.
        /// </summary>
        public void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            Handle = windowHandle;
        }

        public override void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Removing the handlers before adding them keeps exactly one subscription of each if Init
        /// runs again on the same port.
        /// </summary>
        protected override void Init()
        {
            UsbDevice.OnDataReceived -= OnDataReceived;
            UsbDevice.OnSpecifiedDeviceRemoved -= OnSpecifiedDeviceRemoved;
            UsbDevice.OnDataReceived += OnDataReceived;
            UsbDevice.OnSpecifiedDeviceRemoved += OnSpecifiedDeviceRemoved;
        }

        private void OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            throw new NotSupportedException();
        }

        protected override void OnDataReceived(object sender, DataReceivedArgs args)
        {
            // A true result means a subscriber took the report. It is logged here only if that
            // subscriber did not log it.
            if (RaiseDataReceived(args, out bool isPacketLogged))
            {
                if (!isPacketLogged)
                {
                    LogPacket(args.ToPacket());
                }

                return;
            }

            DataReceivedArgs localArgs = args;
            // The remaining handling runs later on the service queue, in order with other queued
            // CloudHub work, rather than on the USB callback.
            _controller.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                DataReceivedUsbPacket dataResult = localArgs.ToPacket();
                DataReceivedKeysPacket keysPacket = dataResult.Packet;

                if (keysPacket == null)
                {
                    LogPacket(args.ToPacket());
                }
                else if (dataResult.Component == CloudHubSettings.DeviceComponent.PENBOARD)
                {
                    RaiseStatusDataReceived(dataResult, out bool isStatusPacketLogged);
                    if (!isStatusPacketLogged)
                    {
                        LogPacket(args.ToPacket());
                    }
                }
                // FirmwareUpgrade
                else if (dataResult.Component == CloudHubSettings.DeviceComponent.DFU_APP)
                {
                    UpgradeAwaiter?.Invoke(this, dataResult);
                }
                else if (dataResult.Component == CloudHubSettings.DeviceComponent.IOREP)
                {
                    // Each key is first tested as a plug event. The first match raises the handset
                    // event and ends processing of the whole report, so any later keys are
                    // skipped.
                    foreach (uint key in keysPacket.Keys)
                    {
                        if (Enum.IsDefined(typeof(CloudHubSettings.PlugEventCodes), (CloudHubSettings.PlugEventCodes) (int) key))
                        {
                            RaiseHandsetPlugEvent((CloudHubSettings.PlugEventCodes) key);
                            return;
                        }

                        CloudHubButton button =
                            CloudHubSettings.CloudHubButtons.FirstOrDefault(b => b.Located(key));

                        if (button != null)
                        {
                            _logService.Trace(
                                $"CloudhubTrace=Cloudhub {button.ButtonType} key pressed at index {button.Index}.");
                            // A button is located by its codes. A key equal to DownCode is a
                            // press, and any other matching code is a release.
                            bool isDown = button.DownCode == key;
                            _controller.PressButton(button.ButtonType, isDown, button.Index);
                        }
                        else
                        {
                            // An unknown key is logged and then throws inside the queued work,
                            // which stops the rest of this report's keys.
                            LogPacket(args.ToPacket());
                            throw new Exception($"Unmapped button {key}");
                        }
                    }
                }
                else
                {
                    LogPacket(args.ToPacket());
                }
            });
        }
    }
}
