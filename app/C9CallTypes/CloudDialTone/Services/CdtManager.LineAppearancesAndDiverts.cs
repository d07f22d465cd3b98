/*
 * Handles line-appearance button presses and extension divert (call forwarding) settings for the
 * cloud dial tone manager. RemoteInvoke sends a rejection message for each disallowed remote
 * request and passes the rest to InvokeLineAppearance. InvokeLineAppearance routes each press by
 * appearance state: unsupervised and busy appearances go to the button store's connection strategy
 * with a result callback, idle ones open the dial pad, and box-on presses are queued on the
 * dispatcher. The divert methods send DTOs to ExtensionService, update the Extensions view models
 * to match, and recompute UseCdtDivertIcon.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.UserInterfaceControl;
using C9StateMachine;
using QuabeVia.Components.ExtensionAppearances;
using Google.Protobuf;
using Prism.Mvvm;

namespace C9CallTypes.CloudDialTone.Services
{
	public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
	{
		/// <summary>
		/// If leg1 (on the target audio device) is occupied, the new extension is on that extension.
		/// Use the extension on leg1 instead
		/// </summary>
		private ICdtExtensionViewModel SetLeg1Extension(ICdtExtensionViewModel extension, AudioDeviceTarget? deviceTarget)
		{
			// A null deviceTarget falls back to the cloud dial tone default device. If leg1 wraps
			// something other than an extension appearance, the passed extension is returned
			// unchanged.
			var leg1Call = GetCloudDialToneLeg1();
			var target = deviceTarget ?? AudioDeviceManager.CloudDialToneDefaultDevice;
			if (leg1Call != null && leg1Call.Device == target)
			{
				if (leg1Call.Underlying is CdtExtensionAppearanceModel resultAppearance)
				{
					extension = resultAppearance.ExtensionViewModel;
				}
			}
			return extension;
		}

		private async Task<BoxOnInfo> GetBoxOnInformation(AudioDeviceTarget? deviceTarget, ICdtSpeedDialViewModel speedDial, ICdtExtensionAppearanceModel preferredAppearance)
		{
			BoxOnInfo boxOnInfo;
			_logService.Kpi("Box-On button created");
			// With a speed dial, the box-on info is built directly and needs no user input.
			// Without one, the user picks through a dialog seeded with preferredAppearance, and
			// whatever the dialog returns is passed on.
			if (speedDial != null)
			{
				boxOnInfo = new BoxOnInfo
				{
					SpeedDial = speedDial,
					TargetDevice = deviceTarget ?? AudioDeviceManager.GetDefaultDevice(CallType.CloudDialTone)
				};
			}
			else
			{
				boxOnInfo = await _userInterfaceControlService.CreateBoxOnInfoDialogAsync(preferredAppearance);
			}
			return boxOnInfo;
		}

		public void RemoteInvoke(ICdtExtensionAppearanceModel appearance, CloudDialToneInvokeMode invokeMode, IMessage callRequest, bool flipPrivacy = false)
		{
			// && binds tighter than ||, so a reconnecting gateway rejects every mode, while
			// offline or idle appearances are rejected only in Forced mode. For example, a Normal
			// press on an idle appearance passes this check when the gateway is not reconnecting.
			if (invokeMode == CloudDialToneInvokeMode.Forced && (appearance.State.IsOffline || appearance.State.IsIdle) || _gatewayService.Reconnecting)
			{
				// When both conditions hold, Reconnecting wins over InvalidState.
				var rejectionCode = _gatewayService.Reconnecting ? RejectionCode.Reconnecting : RejectionCode.InvalidState;
				var rejectMessage = CdtRemoteHandler.GetRejectMessage(callRequest, rejectionCode, null);
				_remoteControllerManager.Value.SendReject(rejectMessage);
				_logService.Info($"Button ignored state={appearance.State}");
				return;
			}

			if (invokeMode == CloudDialToneInvokeMode.Forced && appearance.ShowPrivacyLock)
			{
				_remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.PrivacyLocked, null));
				return;
			}

			// A pending box-on rejects any mode, and so does an unsupervised appearance joined
			// through another party.
			if (appearance.BoxOnInfo != null || appearance.StateMachine == CloudDialToneStateMachine.Unsupervised && appearance.JoinedUnsupervisedViaOther)
			{
				_remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.Disabled, "Button is disabled"));
				return;
			}

			// This check is repeated here so the remote side receives a rejection;
			// InvokeLineAppearance only logs this case.
			if (Equals(appearance.ClickHandlerMode, ClickHandlerMode.Disabled))
			{
				_remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.Disabled, "Button is disabled"));
				return;
			}

			// callRequest travels with the press so the result handlers can reply to the remote
			// requester.
			InvokeLineAppearance(appearance, InvokeSource.Remote, invokeMode, flipPrivacy: flipPrivacy, callRequest: callRequest);
		}

		public void InvokeLineAppearance(ICdtExtensionAppearanceModel lineAppearance, InvokeSource invokeSource, CloudDialToneInvokeMode invokeMode = CloudDialToneInvokeMode.Normal, AudioDeviceTarget? audioDeviceTarget = null, bool fromCloudhub = false, bool flipPrivacy = false, bool boxOn = false, bool? recordingOnDemand = null, IMessage callRequest = null)
		{
			// While reconnecting, the press is only logged; no error is shown to the user.
			if (_gatewayService.Reconnecting)
			{
				_logService.Info($"Button ignored due to service reconnecting state={lineAppearance.State}, clickHandlerMode={lineAppearance.ClickHandlerMode})");
				return;
			}

			if (Equals(lineAppearance.ClickHandlerMode, ClickHandlerMode.Disabled))
			{
				// A disabled button in conference or transfer hold held by another party gets a
				// visible error; other disabled states are only logged.
				if (lineAppearance.State.IsUConferenceHold || lineAppearance.State.IsUTransferHold)
				{
					DisplayError("Unable to barge. Call is in exclusive hold.");
					return;
				}

				_logService.Info($"Button ignored state={lineAppearance.State}, clickHandlerMode={lineAppearance.ClickHandlerMode})");
				return;
			}

			if (lineAppearance.State.IsPeerRing && lineAppearance.PeerBoxOnState == CdtBoxState.BoxOn)
			{
				DisplayError("Unable to barge the box-on ringing call");
				_logService.Info("User tried to barge on to the ringing box-on call");
				return;
			}

			// This check runs before the idle check, so an unsupervised appearance never opens the
			// dial pad. Its outcome goes to HandleLaOutcomeActions rather than
			// ProcessButtonAction.
			if (lineAppearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
			{
				_buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(
					new CdtUnsupervisedConferenceActionRequest(lineAppearance, invokeMode, audioDeviceTarget, invokeSource, recordingOnDemand)
					{
						ExecuteResult = result => HandleLaOutcomeActions(result, lineAppearance, flipPrivacy, invokeSource, invokeMode, callRequest)
					});
				return;
			}

			// An idle appearance in AutoConferenceDrop mode skips this block and the busy block
			// below, so the call does nothing.
			if (lineAppearance.State.IsIdle && invokeMode != CloudDialToneInvokeMode.AutoConferenceDrop)
			{
				var targetDevice = audioDeviceTarget ?? AudioDeviceManager.GetTargetDevice(CallType.CloudDialTone);
				// Null leaves privacy unchanged; flipPrivacy requests the inverse of the current
				// setting.
				var privacy = flipPrivacy ? !lineAppearance.Privacy : (bool?)null;
				// An open dial pad keeps its own position, so targetDevice is not used in that
				// case.
				if (_buttonStore.Value.GetTraderDialPadService().IsDialPadOpen())
				{
					_buttonStore.Value.ToggleDialToneDialPad(
						ToggleDialToneDialPadFrom.IdleLineAppearance,
						_buttonStore.Value.GetTraderDialPadService().OpenPosition,
						lineAppearance.ExtensionViewModel.ExtensionNumber,
						null,
						fromCloudhub,
						lineAppearance.C9RefNum,
						privacy,
						recordingOnDemand);
					return;
				}

				_buttonStore.Value.ToggleDialToneDialPad(
					ToggleDialToneDialPadFrom.IdleLineAppearance,
					targetDevice,
					lineAppearance.ExtensionViewModel.ExtensionNumber,
					null,
					fromCloudhub,
					lineAppearance.C9RefNum,
					privacy,
					recordingOnDemand);
				return;
			}

			if (!lineAppearance.State.IsIdle)
			{
				if (lineAppearance.State.IsITransferHold || lineAppearance.State.IsIConferenceHold)
				{
					// With no explicit device, no preselected device and ShouldRememberDevice set,
					// resuming a transfer or conference hold reuses the appearance's earlier
					// device.
					if (!audioDeviceTarget.HasValue && AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && lineAppearance.ShouldRememberDevice)
					{
						audioDeviceTarget = lineAppearance.AudioDeviceType;
					}
				}

				if (!audioDeviceTarget.HasValue && AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && lineAppearance.ShouldRememberDevice)
				{
					// The same rule applies to all-hold and hold states. Any other state leaves
					// the device null, and the connection strategy chooses it.
					if (lineAppearance.State.IsAllHold || lineAppearance.State.IsIHold)
					{
						audioDeviceTarget = lineAppearance.AudioDeviceType;
					}
				}

				if (boxOn)
				{
					// BeginInvoke queues AddBoxOnCall, so this method returns before the box-on
					// call is added. callRequest is not passed along on this path.
					_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => AddBoxOnCall(audioDeviceTarget, lineAppearance, invokeMode, invokeSource, flipPrivacy)));
					return;
				}

				// Busy appearances are acted on through the connection strategy, and
				// ProcessButtonAction receives the result.
				_buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(
					new CdtActionRequest(lineAppearance, invokeMode, audioDeviceTarget, invokeSource, false, false, recordingOnDemand)
					{
						ExecuteResult = result => ProcessButtonAction(result, lineAppearance, flipPrivacy, invokeSource, invokeMode, callRequest)
					});
			}
		}

		public async Task LoadExtensionDivertStatus()
		{
			// The request carries only extension IDs; the service fills in status and target.
			var extensionDtos = Extensions.Select(x => new CdtUserExtensionDivertStatus {ExtensionId = x.ExtensionId});
			var request = new CdtUserExtensionDivertStatuses();
			request.Extensions.Add(extensionDtos);
			var result = await ExtensionService.LoadDivertStatuses(request);

			// On a null result, the view models keep their current divert values.
			if (result == null)
			{
				_logService.Error("Failed to load CDT Divert Status");
			}
			else
			{
				foreach (var extension in result.Extensions)
				{
					var dtoVm = Extensions.FirstOrDefault(x => x.ExtensionId == extension.ExtensionId);
					if (dtoVm != null)
					{
						dtoVm.DivertStatus = extension.DivertStatus;
						// An empty target from the service does not overwrite a locally known
						// target.
						if (!string.IsNullOrEmpty(extension.DivertTarget))
						{
							dtoVm.DivertTarget = extension.DivertTarget;
						}
					}

					// True when at least one provisioned extension is diverting. It is reassigned
					// for each returned extension, so with an empty result list it keeps its
					// previous value.
					UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);
				}
			}
		}

		public async Task<bool> DivertExtension(long extensionId)
		{
			// An unknown ID returns false with no error shown.
			var extension = Extensions.FirstOrDefault(x => x.ExtensionId == extensionId);

			if (extension == null)
			{
				return false;
			}

			// The status already on the view model is flipped back because nothing can be saved
			// without a target.
			if (extension.DivertTarget == null)
			{
				extension.DivertStatus = !extension.DivertStatus;
				DisplayError("Extension " + extension.ExtensionNumber + ": no Forwarding Number available");
				_logService.Warn("Extension " + extension.ExtensionNumber + ": Divert toggle should not be available if no target is available. This might be caused by a missing CdtUserExtensionDiverManagement CTI notification");
				return false;
			}

			var extensionDto = new CdtUserExtensionDivertStatuses();
			// Sends a single-entry request carrying the status currently on the view model.
			extensionDto.Extensions.Add(new CdtUserExtensionDivertStatus {DivertStatus = extension.DivertStatus, ExtensionId = extension.ExtensionId, DivertTarget = extension.DivertTarget});
			var result = await ExtensionService.SaveDivertStatusesAsync(extensionDto);
			if (result)
			{
				UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);
				_logService.Kpi($"CDT Extension {extension.ExtensionNumber} Divert Status is {extension.DivertStatus}");
				return true;
			}

			// A failed save flips the local status back, so the toggle shows the last state the
			// service accepted.
			extension.DivertStatus = !extension.DivertStatus;
			DisplayError("Extension " + extension.ExtensionNumber + ": failed to change divert status");
			_logService.Kpi("Extension " + extension.ExtensionNumber + ": failed to change divert status");
			return false;
		}

		public async Task<bool> SaveCdtDivertTarget(ICdtExtensionViewModel extVm)
		{
			// PreviousDivertTarget is advanced only on success, so a failed attempt is logged
			// against the last saved target.
			var result = await ExtensionService.SaveAsync(extVm.ToDto());
			if (result)
			{
				var previousDivertTarget = extVm.PreviousDivertTarget;
				extVm.PreviousDivertTarget = extVm.DivertTarget;
				_logService.Kpi("CDT Extension " + extVm.ExtensionNumber + " Divert Target changes to " + extVm.DivertTarget + " from " + previousDivertTarget);
				return true;
			}

			_logService.Kpi("CDT Extension " + extVm.ExtensionNumber + ": unable to change Divert Target to " + extVm.DivertTarget  + " from " + extVm.PreviousDivertTarget);
			return false;
		}

		public async Task<bool> DivertAllExtensions(bool allCdtExtensionsDiverting)
		{
			// Only extensions with an enabled divert toggle are included, and each gets the same
			// status.
			var extensionDtos = Extensions.Where(x => x.IsDivertToggleEnabled).Select(x => new CdtUserExtensionDivertStatus {DivertStatus = allCdtExtensionsDiverting, ExtensionId = x.ExtensionId,DivertTarget = x.DivertTarget});
			var request = new CdtUserExtensionDivertStatuses();
			request.Extensions.Add(extensionDtos);
			var result = await ExtensionService.SaveDivertStatusesAsync(request);
			if (!result)
			{
				DisplayError("Failed to change divert status for all Extensions");
				_logService.Kpi("Failed to change divert status for all Extensions");
				return false;
			}

			// Local statuses change only after the service accepts the batch.
			foreach (var extension in Extensions.Where(x => x.IsDivertToggleEnabled))
			{
				extension.DivertStatus = allCdtExtensionsDiverting;
				// Targets are then saved one by one for extensions that have more than one target
				// choice and whose target differs from the last saved one. Those results do not
				// affect this method's return value.
				if (extension.DivertTargetList.Count > 1 && !extension.DivertTarget.Equals(extension.PreviousDivertTarget))
				{
					await SaveCdtDivertTarget(extension);
				}
			}

			UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);
			return true;
		}

		public void AutoDropLineAppearance(ICdtExtensionAppearanceModel button)
		{
			// No device and no ExecuteResult callback are given, so the connection strategy picks
			// the device and the outcome is not handled here.
			_buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(
				new CdtActionRequest(
					button,
					CloudDialToneInvokeMode.AutoConferenceDrop,
					null,
					InvokeSource.Auto));
		}

		public void AutoDropConfHoldLineAppearance(ICdtExtensionAppearanceModel button)
		{
			// Forced mode with source Auto is used to drop an appearance held in conference hold.
			_buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(
				new CdtActionRequest(
					button,
					CloudDialToneInvokeMode.Forced,
					null,
					InvokeSource.Auto));
		}
	}
}
