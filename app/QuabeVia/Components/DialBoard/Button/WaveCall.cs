/*
 * Runs a repeating timer that asks the gateway to rotate the recording file for one call type and
 * audio device every RotationInSeconds, then reports the new file. Start cancels any earlier loop
 * and creates a fresh token source. Each loop captures its own source, so a later Start or Stop
 * ends only that loop. Each tick runs on the gateway queue. When the dial tone preference is cloud
 * and the returned name contains "cDt", the rotation goes to a call manager that is resolved on
 * first use. Otherwise WaveFileExpired is raised with the bare file name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using QuabeVia.Components.DialBoard.Button;
using Prism.Ioc;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.DialBoard.Button
{
	public class WaveCall : WaveCallBase
	{
		private readonly CallType _callType;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private ICallManager _callManager;
		private readonly IContainerProvider _containerProvider;

		public event EventHandler<WaveFileExpiredArgs> WaveFileExpired;

		public WaveCall(ILogService logService, AudioDeviceTarget device, CallType callType, ITaskFactory taskFactory, int rotationInSeconds, IGatewayService gatewayService, IUserPreferenceCacheService userPreferenceCacheService, IContainerProvider containerProvider, EventHandler<WaveFileExpiredArgs> waveFileExpired) : base(logService, device, taskFactory, rotationInSeconds, gatewayService)
		{
			_callType = callType;
			_userPreferenceCacheService = userPreferenceCacheService;
			_containerProvider = containerProvider;

			// Key is set after _callType is assigned because GetKey reads that field.
			Key = GetKey();
			WaveFileExpired = waveFileExpired;
		}

		public WaveCall(ILogService logService, IDialPadItem button, ITaskFactory taskFactory, int rotationInSeconds, IGatewayService gatewayService, IUserPreferenceCacheService userPreferenceCacheService, IContainerProvider containerProvider, EventHandler<WaveFileExpiredArgs> waveFileExpired) : this(logService, button.AudioDeviceType, button.CallType, taskFactory, rotationInSeconds, gatewayService, userPreferenceCacheService, containerProvider, waveFileExpired)
		{
			Key = GetKey();
		}

		/// <summary>
		/// The key is the connection type, then "|", then the device number; a connection type X on
		/// device 2 gives "X|2". WaveFileExpirationManager builds the same string to find
		/// duplicates, so both formats must match.
		/// </summary>
		private string GetKey()
			=> $"{CallButtonTypes.ConnectionType(_callType)}|{(int) Device}";

		public override void Start()
		{
			RotationCancellationTokenSource?.Cancel();
			RotationCancellationTokenSource?.Dispose();
			RotationCancellationTokenSource = new CancellationTokenSource();
			// The loop captures this local source instead of the field, so replacing or nulling
			// the field does not change which token this loop checks.
			var localTokenSource = RotationCancellationTokenSource;

			TaskFactory.StartNew(async () =>
			{
				while (true)
				{
					try
					{
						// When the token is cancelled, Delay throws TaskCanceledException, and the
						// catch below ends the loop.
						await Task.Delay(TimeSpan.FromSeconds(RotationInSeconds), localTokenSource.Token);

						if (localTokenSource.IsCancellationRequested)
						{
							break;
						}

						GatewayService.RunOnGatewayQueue(_ =>
						{
							// This is checked again because queued work can run after Stop has
							// already cancelled the token.
							if (localTokenSource.IsCancellationRequested)
							{
								return;
							}

							var nativeCallType = CallButtonTypes.NativeAppBridgeCallType(_callType);

							try
							{
								var fileName = GatewayService.RotateRecordingFile(nativeCallType, (int) Device);
								// An empty or null name means no file was rotated, so nothing is
								// reported for this tick.
								if (string.IsNullOrEmpty(fileName))
								{
									return;
								}

								var file = System.IO.Path.GetFileName(fileName);
								_logService.Info($"WaveFileExpiryTimer Timer Elapsed. device={Device} callType={_callType} fileName={fileName} file={file}");

								if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone && fileName.Contains("cDt"))
								{
									if (_callManager == null)
									{
										// The call manager is resolved from the container only
										// once, then cached in _callManager.
										_callManager = _containerProvider.Resolve<ICallManager>();
									}

									// This branch passes the full returned path, while the event
									// below gets only the file name.
									_callManager.OnRecordingFileRotated(this, new WaveFileExpiredArgs(fileName, Device).PbxArgs);
								}
								else
								{
									WaveFileExpired?.Invoke(this, new WaveFileExpiredArgs(file, Device));
								}
							}
							catch (Exception ex)
							{
								// Errors are logged inside the queued action, so one failed
								// rotation does not stop later ticks.
								_logService.Error(ex, $"Unable to Update file recording. callType={_callType} device={Device} nativeCallType={nativeCallType}");
							}
						});
					}
					catch (TaskCanceledException)
					{
						break;
					}
				}
			});
		}
	}
}
