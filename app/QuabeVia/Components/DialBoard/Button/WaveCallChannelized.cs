/*
 * Runs the rotation timer for one channelized recording, identified by a button's C9 reference and
 * audio device. On each tick on the gateway queue, it first sends a reconciliation event for the
 * file the button last reported. It then asks the gateway to rotate that reference's recording. If
 * the button implements IRecordingChannelizeable, it passes the new file name back to the button.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrariRia.Dto;

namespace QuabeVia.Components.DialBoard.Button
{
	public class WaveCallChannelized : WaveCallBase
	{
		private readonly string _c9Ref;
		private readonly IDialPadItem _button;
		private readonly ICallRecordReconciliationService _callRecordReconciliationService;

		public WaveCallChannelized(ILogService logService, IDialPadItem button, ITaskFactory taskFactory, int rotationInSeconds, IGatewayService gatewayService, IButtonStore buttonStore, ICallRecordReconciliationService callRecordReconciliationService) : base(logService, button.AudioDeviceType, taskFactory, rotationInSeconds, gatewayService)
		{
			_button = button;
			_callRecordReconciliationService = callRecordReconciliationService;
			_c9Ref = button.C9RefNum;
			// This key uses the button's C9 reference instead of the call type, so it never
			// matches the keys that WaveCall and the manager's Start, Stop and on-demand lookups
			// build.
			Key = $"{button.C9RefNum}|{(int) button.AudioDeviceType}";
		}

		public override void Start()
		{
			RotationCancellationTokenSource?.Cancel();
			RotationCancellationTokenSource?.Dispose();
			RotationCancellationTokenSource = new CancellationTokenSource();
			// A local copy ties this loop to its own source, even after a later Start or Stop
			// replaces the field.
			var localTokenSource = RotationCancellationTokenSource;

			TaskFactory.StartNew(async () =>
			{
				while (true)
				{
					try
					{
						await Task.Delay(TimeSpan.FromSeconds(RotationInSeconds), localTokenSource.Token);

						if (localTokenSource.IsCancellationRequested)
						{
							break;
						}

						GatewayService.RunOnGatewayQueue(_ =>
						{
							if (localTokenSource.IsCancellationRequested)
							{
								// Work already queued when Stop is called exits here without
								// reconciling or rotating.
								return;
							}

							try
							{
								// RecFilename is used when it is not empty; otherwise
								// RecFilenameChannelized is used. If both are null, or
								// LastReceivedSo is null, the placeholder text is used instead.
								var fileToReconcile = (string.IsNullOrEmpty(_button.LastReceivedSo?.RecFilename) ? _button.LastReceivedSo?.RecFilenameChannelized : _button.LastReceivedSo?.RecFilename) ?? "Recording File Not Found";
								// Reconciliation happens before the rotation, so it is sent even
								// if the rotation then returns no file.
								_callRecordReconciliationService.Reconcile(Event.AboutToRotateFile, $"event={Event.AboutToRotateFile}, trigger=WaveCallChannelized, args={fileToReconcile}", fileToReconcile, DrariRia.Dto.RecordingStorage.Unknown);

								var fileName = GatewayService.RotateChannelizedRecordingFile(_c9Ref, (int) Device);
								if (string.IsNullOrEmpty(fileName))
								{
									return;
								}

								// A button that does not implement the interface gets no notice of
								// the new file, but the rotation has already happened.
								if (_button is IRecordingChannelizeable channelizeable)
								{
									var file = Path.GetFileName(fileName);
									_logService.Info($"WaveCallChannelized Task Elapsed. device={Device} c9Ref={_c9Ref} fileName={file} file={fileName}");
									channelizeable.ChannelizedWaveFileExpired(Device, file);
								}
							}
							catch (Exception ex)
							{
								// Errors are logged and swallowed, so the timer keeps running for
								// later ticks.
								_logService.Error(ex, $"Unable to Update Channelized file recording. c9Ref={_c9Ref} device={Device}");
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
