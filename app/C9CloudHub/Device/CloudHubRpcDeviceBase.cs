/*
 * Provides the CloudHub device used when the hardware is reached through the gateway service
 * instead of local USB. The gateway's HID handle is kept in DeviceHandler. OpenAsync obtains the
 * handle, subscribes to the gateway's read and logoff events and starts reading. Close releases
 * the handle and the read subscription. A gateway logoff closes the device and drops the logoff
 * subscription until the next successful open.
 */
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;

namespace C9CloudHub.Device
{
	public abstract class CloudHubRpcDeviceBase : CloudHubDeviceBase
	{
		/// <summary>
		/// A value of -1 means no gateway device is open. OpenAsync, Close and
		/// ActiveTransportDescription all test for &gt;= 0.
		/// </summary>
		protected int DeviceHandler = -1;
		protected IGatewayService GatewayService { get; }
		protected abstract void OnDataReceived(int device, byte[] data);

		protected CloudHubRpcDeviceBase(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory, IGatewayService gatewayService)
			: base(logService, controller, device, taskFactory)
		{
			GatewayService = gatewayService;
			// Closes the device when the gateway logs off and then unsubscribes; each open hooks it
			// again.
			GatewayService.gatewayLogOff += OnGatewayLogoff;
		}

		private void OnGatewayLogoff()
		{
			Close();
			GatewayService.gatewayLogOff -= OnGatewayLogoff;
		}

		public override int OpenTimeoutSeconds => 32;
		public override int VersionCheckTimeoutSeconds => 8;
		public override string ActiveTransportDescription => DeviceHandler >= 0 ? "RPC HID" : "RPC disconnected";

		/// <summary>
		/// Makes a single open attempt with no retry, and the token source is not consulted.
		/// </summary>
		public override async Task OpenAsync(CancellationTokenSource cts)
		{
			_logService.Info($"Open {Device}");

			// A second open while a handle is held is logged and ignored, so the existing session
			// stays in place.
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
			// Removing before adding keeps exactly one logoff subscription, whether or not an
			// earlier logoff already removed the constructor's subscription.
			GatewayService.gatewayLogOff -= OnGatewayLogoff;
			GatewayService.gatewayLogOff += OnGatewayLogoff;

			GatewayService.hidReadEvent += OnDataReceived;
			GatewayService.StartHidDeviceRead(DeviceHandler);
		}

		public override void SendToDevice(byte[] data)
		{
			_logService.Info($"SendToDevice {Device}");
			if (!IsConnected)
				return;
			
			if (_controller.CloudHubService.KeepAliveExpired())
			{
				_controller.CloudHubService.KeepAliveRunning = false;
				_logService.Warn("Keep alive timed out (RPC), refreshing cloudhub screen and turning on keep alive again");

				_controller.CloudHubService.ModeFactory.CurrentMode?.RefreshAll(_controller.CloudHubService);
				_controller.CloudHubService.ToggleKeepAlive(true);
			}

			GatewayService.WriteToHidDevice(DeviceHandler, data);
		}

		public override void Close()
		{
			// Does nothing when no handle is held, so Close can run from both logoff and Dispose.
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
