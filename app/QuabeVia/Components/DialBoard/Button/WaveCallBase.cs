/*
 * Holds the shared state of a rotation timer: the logger, device, task factory, interval, gateway,
 * and the cancellation source that the subclass Start methods replace. Key identifies a timer to
 * WaveFileExpirationManager, which keeps at most one timer per key. Stop cancels and disposes the
 * current source, then clears it, so a later Start begins with nothing to cancel.
 */
using System.Threading;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.DialBoard.Button
{
	public abstract class WaveCallBase : IWaveCall
	{
		/// <summary>
		/// Subclasses replace this source on each Start; each running loop holds its own reference
		/// to its source.
		/// </summary>
		protected CancellationTokenSource RotationCancellationTokenSource;
		protected readonly ILogService _logService;
		protected readonly AudioDeviceTarget Device;
		protected readonly ITaskFactory TaskFactory;
		protected readonly int RotationInSeconds;
		protected readonly IGatewayService GatewayService;

		public abstract void Start();

		/// <summary>
		/// Only subclass constructors set Key.
		/// </summary>
		public string Key { get; protected set; }

		protected WaveCallBase(ILogService logService, AudioDeviceTarget device, ITaskFactory taskFactory, int rotationInSeconds, IGatewayService gatewayService)
		{
			_logService = logService;
			Device = device;
			TaskFactory = taskFactory;
			RotationInSeconds = rotationInSeconds;
			GatewayService = gatewayService;
		}

		public void Stop()
		{
			RotationCancellationTokenSource?.Cancel();
			RotationCancellationTokenSource?.Dispose();
			// Setting the field to null lets the null-conditional calls in Stop or Start skip a
			// source that is already disposed.
			RotationCancellationTokenSource = null;
		}
	}
}
