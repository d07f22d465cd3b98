/*
 * Receives gateway data for a display device. Subscribers to the data-received event get the data
 * first; otherwise the packet is only logged on the hub's queue.
 */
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
    public class CloudHubRpcDisplayDevice : CloudHubRpcDeviceBase, ICloudHubDisplayDevice
    {
        public CloudHubRpcDisplayDevice(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory, IGatewayService gatewayService) : 
            base(logService, controller, device, taskFactory, gatewayService)
        {
        }

        protected override void OnDataReceived(int device,
            byte[] data)
        {
            _logService.Info($"OnDataRecieved {Device}");
            var receivedArgs = new DataReceivedArgs(data);
            bool handled;
            // When a subscriber exists, this returns after logging any packet none of them
            // handled, and nothing is queued.
            if (RaiseDataReceived(receivedArgs, out handled))
            {
                if (!handled) LogPacket(receivedArgs.ToPacket());
                return;
            }

            // Unlike the IO device, no handle or empty-data check is made, so data for any gateway
            // handle is logged here.
            _controller.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                var packet = receivedArgs.ToPacket();
                LogPacket(packet);
            });
        }
    }
}
