/*
 * Base for CloudHub devices reached through the gateway service rather than direct USB. OpenAsync
 * opens a HID handle through the gateway, subscribes to its read event and starts reading.
 * SendToDevice writes through that handle, and Close releases it and unsubscribes. The handle
 * field doubles as the open flag, and a gateway log-off closes the device so that a later login
 * can open it again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9UsbLibrary.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public abstract class CloudHubRpcDeviceBase : CloudHubDeviceBase
    {
        /// <summary>
        /// Handle returned by the gateway: -1 means not open, and any value of 0 or more means
        /// open.
        /// </summary>
        protected int DeviceHandler = -1;



        protected CloudHubRpcDeviceBase(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory, IGatewayService gatewayService) :
            base(logService, controller, device, taskFactory)
        {
            GatewayService = gatewayService;
            // The handler unsubscribes itself on log-off and is hooked again each time the
            // device is reopened.
            GatewayService.gatewayLogOff += OnGatewayLogoff;
        }

        private void OnGatewayLogoff()
        {
            Close(); // dump USB handle before gateway logs off, so we can reconnect next login
            // Once unsubscribed here, a later log-off reaches this device only after OpenAsync
            // hooks the handler again.
            GatewayService.gatewayLogOff -= OnGatewayLogoff;
        }

        protected IGatewayService GatewayService { get; }
        protected abstract void OnDataReceived(int device, byte[] data);

        public override int OpenTimeoutSeconds => 32;
        public override int VersionCheckTimeoutSeconds => 8;

        public override async Task OpenAsync(CancellationTokenSource cts)
        {
            try
            {
                _logService.Info($"Open {Device}");
                if (DeviceHandler >= 0)
                {
                    _logService.Error($"Cloudhub already opened - {Device}");
                    return;
                }
                DeviceHandler = GatewayService.OpenHidDevice(ProductId, VendorId);
                if (DeviceHandler < 0)
                {
                    _logService.Error($"Failed to connect to Cloudhub - {Device}");
                    return;
                }
                IsConnected = true;
                // Removing before adding keeps a single subscription, even when the constructor's
                // hook is still in place.
                GatewayService.gatewayLogOff -= OnGatewayLogoff;
                GatewayService.gatewayLogOff += OnGatewayLogoff;
                // The gateway's read event passes the handle the data came from, so a subclass can
                // filter by it.
                GatewayService.hidReadEvent += OnDataReceived;
                GatewayService.StartHidDeviceRead(DeviceHandler);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so callers learn of a failed open through
                // IsConnected staying false rather than through an exception.
                _logService.Error(e, $"Error opening Cloudhub - {e.Message}");
            }
        }

        public override void SendToDevice(byte[] data)
        {
            _logService.Info($"SendToDevice {Device}");
            if (!IsConnected) return;
            // RPC version keep alive is when button board timer does not get a packet to ensure connection is still active
            if (_controller.CloudHubService.KeepAliveExpired())
            {
                _controller.CloudHubService.KeepAliveRunning = false;
                _logService.Warn(
                    "Keep alive timed out (RPC), refreshing cloudhub screen and turning on keep alive again");
                _controller.CloudHubService.ModeFactory.CurrentMode?.RefreshAll(_controller.CloudHubService);
                _controller.CloudHubService.ToggleKeepAlive(true);
            }

            GatewayService.WriteToHidDevice(DeviceHandler, data);
        }

        public override void Close()
        {
            // Only an open handle is closed, so repeated Close or Dispose calls do nothing.
            if (DeviceHandler >= 0)
            {
                _logService.Info($"Close {Device}");
                GatewayService.CloseHidDevice(DeviceHandler);
                DeviceHandler = -1;
                GatewayService.hidReadEvent -= OnDataReceived;
                IsConnected = false;
            }
        }

        public override void Dispose()
        {
            Close();
        }
    }
}
