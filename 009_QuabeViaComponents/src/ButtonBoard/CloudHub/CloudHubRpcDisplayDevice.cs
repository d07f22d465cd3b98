using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9UsbLibrary.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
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
            // A subscriber that claims the data stops the default path; claimed but unhandled data
            // is only logged.
            if (RaiseDataReceived(receivedArgs, out handled))
            {
                if (!handled) LogPacket(receivedArgs.ToPacket());
                return;
            }

            // Other data is only logged, and the logging is queued off the gateway read thread.
            _controller.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                var packet = receivedArgs.ToPacket();
                LogPacket(packet);
            });
        }
    }
}
