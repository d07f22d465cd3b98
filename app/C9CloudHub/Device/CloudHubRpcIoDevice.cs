/*
 * Receives gateway data for the IO device and turns it into status events, handset plug events and
 * button presses. Subscribers to the data-received event get the first chance. Otherwise, data for
 * this device's handle is queued on the hub's queue. There, status packets raise the status event
 * wired by the controller, and keyboard packets are matched key by key against the known buttons.
 */
using System;
using System.Linq;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9UsbLibrary.Events;
using C9Logging.Contracts;

// Built on the CloudHub generation the program runs (018), whose RPC controller creates it.
namespace C9CloudHub.Device
{
    public class CloudHubRpcIoDevice : CloudHubRpcDeviceBase, ICloudHubIODevice
    {
        public CloudHubRpcIoDevice(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory, IGatewayService gatewayService) : 
            base(logService, controller, device, taskFactory, gatewayService)
        {
        }

        

        public void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            // This code is for HID USB notification, which we're not using
        }

        public void ParseMessage(ref IntPtr hwnd, ref int msg, ref IntPtr wparam, ref IntPtr lparam, ref bool handled)
        {
            // This code is for HID USB notification, which we're not using
        }


        protected override void OnDataReceived(int device, byte[] data)
        {
            _logService.Info($"OnDataRecieved {Device}");
            var receivedArgs = new DataReceivedArgs(data);
            bool handled;
            if (RaiseDataReceived(receivedArgs, out handled))
            {
                if (!handled) LogPacket(receivedArgs.ToPacket());
                return;
            }

            //just process packets relevant to our open device
            if (device != DeviceHandler || data.Length == 0)
            {
                LogPacket(receivedArgs.ToPacket(), device);
                return;
            }

            // guard rail here to stop grpc bombarding the button board service and making it freeze - add to queue
            _controller.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                var packet = receivedArgs.ToPacket();
                var keysPacket = packet.Packet;
                // A packet with no parsed key payload is logged and dropped, even when it is a
                // status packet.
                if (keysPacket == null)
                {
                    LogPacket(packet);
                    return;
                }

                if (packet.Component == CloudHubSettings.DeviceComponent.COMPONENT_STATUS)
                {
                    RaiseStatusDataReceived(packet, out handled);
                    if (!handled) LogPacket(packet);
                    return;
                }

                if (packet.Component == CloudHubSettings.DeviceComponent.COMPONENT_KEYBOARD)
                {
                    foreach (var key in keysPacket.Keys)
                    {
                        // A key that is a defined plug event code raises the plug event and
                        // returns, so the keys after it in this packet are not processed.
                        if (Enum.IsDefined(typeof(CloudHubSettings.PlugEventCodes),
                            (CloudHubSettings.PlugEventCodes)key))
                        {
                            RaiseHandsetPlugEvent((CloudHubSettings.PlugEventCodes)key);
                            return;
                        }

                        var button =
                            CloudHubSettings.CloudHubButtons.FirstOrDefault(b => b.Located(key));
                        if (button != null)
                        {
                            // Any key the button locates other than its DownCode is passed as a
                            // release, with isDown false.
                            var isDown = button.DownCode == key;
                            _controller.PressButton(button.ButtonType, isDown, button.Index);
                        }
                        else
                        {
                            if (packet.Component == CloudHubSettings.DeviceComponent.COMPONENT_KEYBOARD)
                            {
                                LogPacket(packet);
                                // An unmapped key is logged and then thrown from inside the queued
                                // work item, which also stops the remaining keys.
                                throw new Exception($"Unmapped button {key}");
                            }
                        }
                    }

                    return;
                }

                // Packets from any other component are only logged.
                LogPacket(packet);
            });
        }
    }
}
