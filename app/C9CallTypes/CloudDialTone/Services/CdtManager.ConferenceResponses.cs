/*
 * Finishes a conference or transfer between a base call appearance (leg one) and a target
 * appearance (leg two) once its response arrives. Each handler builds a response request with a
 * mode: Cmd for failure, Timeout for missing replies, Ack for success. It passes the request to
 * the button store's connection strategy and acts on the result in the ExecuteResult callback. A
 * valid Ack drives the gateway: leg two is silenced and leg one and its children are redialled on
 * the target device. Failures undo the two-way link between a leg one's ConferenceLegTwos and each
 * leg two's ConferenceLegOne.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9ButtonBoard.Contracts;
using C9CloudHub.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using C9RemoteContracts;
using DrameNix.Common;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ExtensionAppearances;
using Google.Protobuf;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace C9CallTypes.CloudDialTone.Services;

public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable {
	/// <summary>
	/// Only an exact "failed" Result takes the failure branch; any other value, null included, is
	/// handled as a success acknowledgement.
	/// </summary>
	private void ProcessCompleteConferenceResponse(InstantMessage msg) {
		if (msg.Result == "failed") {
			this._logService.Warn("Conference response failed " + msg.Result + " - " + msg.Reason);
			this._notificationService.Publish("Failed to start conference. Reason: " + msg.Reason, NotificationLevel.Warning);
			// The failure still goes through the strategy in Cmd mode, so the strategy decides
			// whether the original request can be matched before any conference links are undone.
			this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferResponseResult>(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, CloudDialToneInvokeMode.Cmd, InvokeSource.Local) {
				ExecuteResult = delegate (CdtConfTransferResponseResult responseResult) {
					// When the strategy matched the request, its own leg models are unlinked on
					// both sides so neither still points at the other.
					if (responseResult.RequestValid) {
						responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
						responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
						return;
					}
					// An unmatched request has no usable leg models, so the appearances are found
					// by searching every extension's appearances for the message's Base and Target
					// reference numbers.
					this._notificationService.Publish(responseResult.FailureReason, NotificationLevel.Warning);
					ICdtExtensionAppearanceModel cdtExtensionAppearanceModel = (from l in (from e in Extensions
																						   from l in e.Appearances
																						   select l)
																				where l.C9RefNum == msg.Base
																				select l).FirstOrDefault();
					ICdtExtensionAppearanceModel cdtExtensionAppearanceModel2 = (from l in (from e in Extensions
																							from l in e.Appearances
																							select l)
																				 where l.C9RefNum == msg.Target
																				 select l).FirstOrDefault();
					// Unlinking needs both appearances; if either reference is not found, the
					// links are left unchanged.
					if (cdtExtensionAppearanceModel != null && cdtExtensionAppearanceModel2 != null) {
						cdtExtensionAppearanceModel.ConferenceLegTwos.Remove(cdtExtensionAppearanceModel2);
						cdtExtensionAppearanceModel2.ConferenceLegOne = null;
					}
				}
			});
			return;
		}

		this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferResponseResult>(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, CloudDialToneInvokeMode.Ack, InvokeSource.Local) {
			ExecuteResult = delegate (CdtConfTransferResponseResult responseResult) {
				if (responseResult.RequestValid) {
					CdtCompleteConferenceTransferRequest originalRequest = responseResult.OriginalRequest;
					ICloudDialToneConnection toConnect = responseResult.ToConnect;
					// The activity record is written only when the strategy asks for it. The cast
					// requires LegOneModel to be the concrete CdtExtensionAppearanceModel and
					// throws otherwise.
					if (responseResult.ShouldGenerateARForAddLeg) {
						this._cloudDialToneActivityRecordService.UpdateCloudDialToneActivityRecord((CdtExtensionAppearanceModel)originalRequest.LegOneModel, new CrAction(Cr.Event, CrEvent.AddConfLeg, CrUcid.None), originalRequest.LegOneModel.LastReceivedSo.GetConfUsers(this._userInfoCacheService.Value.UserName), originalRequest.LegOneModel.LastReceivedSo.DeviceFailureFlag, new SocketObjectRecorder(((CdtExtensionAppearanceModel)originalRequest.LegOneModel).C9RefNum, RecorderReason.CompleteCloudDialToneConferenceRequest));
					}

					// Leg two is moved onto the target connection's device before the dials below,
					// so all legs share that device.
					if (responseResult.Leg2ToSwitchDevice != null) {
						this._gatewayService.SwitchDevice(responseResult.Leg2ToSwitchDevice.Id, responseResult.ToConnect.Device);
					}
					// Leg two is muted and its channel volume set to 0 on the gateway before leg
					// one is redialled.
					this._gatewayService.MuteChannel(originalRequest.LegTwoModel.C9RefNum, mute: true);
					this._gatewayService.DirectSetChannelVolume(originalRequest.LegTwoModel.C9RefNum, 0);
					// TogglePrivacyGateway flips the setting, so it is called only when the two
					// legs differ. Afterwards leg two matches leg one.
					if (originalRequest.LegTwoModel.Privacy != originalRequest.LegOneModel.Privacy) {
						originalRequest.LegTwoModel.TogglePrivacyGateway();
					}
					// Leg one is redialled with an empty number, hold off and leg one's privacy;
					// the final flag is false here and true for the children below.
					this._gatewayService.CloudDialToneDial(originalRequest.LegOneModel.C9RefNum, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.HoldOff, responseResult.ToConnect.Device, false);
					// The cast throws if ToConnect is not a parent connection. Leg two is skipped
					// unless ShouldResumeLeg2 is set. For example, with children A and leg two and
					// ShouldResumeLeg2 false, only A is redialled.
					foreach (IChildConnection item in from c in ((IParentConnection)toConnect).Children
													  where c.Id != originalRequest.LegTwoModel.C9RefNum || responseResult.ShouldResumeLeg2
													  select c) {
						this._gatewayService.CloudDialToneDial(item.Id, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.HoldOff, responseResult.ToConnect.Device, true);
					}
				} else {
					this._notificationService.Publish(responseResult.FailureReason, NotificationLevel.Warning);
					ICdtExtensionAppearanceModel cdtExtensionAppearanceModel = (from l in (from e in Extensions
																						   from l in e.Appearances
																						   select l)
																				where l.C9RefNum == msg.Base
																				select l).FirstOrDefault();
					ICdtExtensionAppearanceModel cdtExtensionAppearanceModel2 = (from l in (from e in Extensions
																							from l in e.Appearances
																							select l)
																				 where l.C9RefNum == msg.Target
																				 select l).FirstOrDefault();
					if (cdtExtensionAppearanceModel != null && cdtExtensionAppearanceModel2 != null) {
						cdtExtensionAppearanceModel.ConferenceLegTwos.Remove(cdtExtensionAppearanceModel2);
						cdtExtensionAppearanceModel2.ConferenceLegOne = null;
					}
				}
			}
		});
	}

	/// <summary>
	/// Each SfuSocketIds entry holds the reply for one socket. A missing reply selects Timeout
	/// first, then any non-"success" reply selects Cmd, otherwise Ack. For example, replies
	/// success, none and failed give Timeout, because the missing check comes first.
	/// </summary>
	private void ProcessCompleteSfuConferenceResponse(CdtCompleteConferenceTransferRequest request) {
		// Both as-casts may yield null. A null baseLeg skips the link cleanup, and the values are
		// still passed to ResetVolumes.
		ICdtExtensionAppearanceModel baseLeg = (request.LegOneConnection.Underlying as ICdtExtensionAppearanceModel);
		ICdtExtensionAppearanceModel legTwo = (request.LegTwoConnection.Underlying as ICdtExtensionAppearanceModel);

		// An entry with no Message also lands here, since null?.Result is not "success". The list
		// is only used once no Message is null.
		List<SfuInfo> list = request.SfuSocketIds.Values.Where((SfuInfo s) => s.Message?.Result != "success").ToList();
		if (request.SfuSocketIds.Values.Any((SfuInfo s) => s.Message == null)) {
			this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtSfuConferenceResponseResult>(new CdtSfuConferenceResponseRequest(request, CloudDialToneInvokeMode.Timeout, InvokeSource.Local) {
				ExecuteResult = delegate (CdtSfuConferenceResponseResult responseResult) {
					if (responseResult.RequestValid) {
						// Decoupling happens only if the strategy asks for it and the link still
						// exists in both directions, so a link that has since changed is left
						// alone.
						if (responseResult.ShouldDecoupleLeg2 && responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Contains(responseResult.OriginalRequest.LegTwoModel) && responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne == responseResult.OriginalRequest.LegOneModel) {
							responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
							responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
						}
					} else if (baseLeg != null) {
						// ToList takes a snapshot so items can be removed from ConferenceLegTwos
						// while iterating. Every leg two of the base is detached.
						foreach (ICdtExtensionAppearanceModel item in baseLeg.ConferenceLegTwos.ToList()) {
							baseLeg.ConferenceLegTwos.Remove(item);
							item.ConferenceLegOne = null;
						}
					}
					if (!string.IsNullOrEmpty(responseResult.FailureReason)) {
						this._notificationService.Publish(responseResult.FailureReason, NotificationLevel.Warning);
					}
					// Volumes are reset whether or not the strategy matched the request.
					this.ResetVolumes(baseLeg, legTwo);
				}
			});
		} else if (list.Any()) {
			// The distinct failing messages are joined with commas for the log, while only the
			// first failing entry's Result is logged.
			string arg = string.Join(", ", (from s in list select s.Message).Distinct());
			this._logService.Warn("Conference response failed " + list.First().Message.Result + " - " + arg);
			this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtSfuConferenceResponseResult>(new CdtSfuConferenceResponseRequest(request, CloudDialToneInvokeMode.Cmd, InvokeSource.Local) {
				ExecuteResult = delegate (CdtSfuConferenceResponseResult responseResult) {
					if (responseResult.RequestValid) {
						if (responseResult.ShouldDecoupleLeg2 && responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Contains(responseResult.OriginalRequest.LegTwoModel) && responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne == responseResult.OriginalRequest.LegOneModel) {
							responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
							responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
						}
					} else if (baseLeg != null) {
						foreach (ICdtExtensionAppearanceModel item in baseLeg.ConferenceLegTwos.ToList()) {
							baseLeg.ConferenceLegTwos.Remove(item);
							item.ConferenceLegOne = null;
						}
					}
					if (!string.IsNullOrEmpty(responseResult.FailureReason)) {
						this._notificationService.Publish(responseResult.FailureReason, NotificationLevel.Warning);
					}
					// Volumes are reset here too, after any notification, whether the request was
					// valid or not.
					this.ResetVolumes(baseLeg, legTwo);
				}
			});
		} else {
			this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtSfuConferenceResponseResult>(new CdtSfuConferenceResponseRequest(request, CloudDialToneInvokeMode.Ack, InvokeSource.Local) {
				ExecuteResult = delegate (CdtSfuConferenceResponseResult responseResult) {
					if (responseResult.RequestValid) {
						// The Ack steps match the plain conference path, plus the volume restores
						// below.
						CdtCompleteConferenceTransferRequest originalRequest = responseResult.OriginalRequest;
						ICloudDialToneConnection toConnect = responseResult.ToConnect;
						if (responseResult.ShouldGenerateARForAddLeg) {
							this._cloudDialToneActivityRecordService.UpdateCloudDialToneActivityRecord((CdtExtensionAppearanceModel)originalRequest.LegOneModel, new CrAction(Cr.Event, CrEvent.AddConfLeg, CrUcid.None), originalRequest.LegOneModel.LastReceivedSo.GetConfUsers(this._userInfoCacheService.Value.UserName), originalRequest.LegOneModel.LastReceivedSo.DeviceFailureFlag, new SocketObjectRecorder(((CdtExtensionAppearanceModel)originalRequest.LegOneModel).C9RefNum, RecorderReason.CompleteCloudDialToneConferenceRequest));
						}
						if (responseResult.Leg2ToSwitchDevice != null) {
							this._gatewayService.SwitchDevice(responseResult.Leg2ToSwitchDevice.Id, responseResult.ToConnect.Device);
						}
						this._gatewayService.MuteChannel(originalRequest.LegTwoModel.C9RefNum, mute: true);
						this._gatewayService.DirectSetChannelVolume(originalRequest.LegTwoModel.C9RefNum, 0);
						if (originalRequest.LegTwoModel.Privacy != originalRequest.LegOneModel.Privacy) {
							originalRequest.LegTwoModel.TogglePrivacyGateway();
						}
						this._gatewayService.CloudDialToneDial(originalRequest.LegOneModel.C9RefNum, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.HoldOff, responseResult.ToConnect.Device, false);
						// After leg one is redialled, its channel volume is restored from the
						// model's stored volume.
						this._gatewayService.DirectSetChannelVolume(originalRequest.LegOneModel.C9RefNum, originalRequest.LegOneModel.GetVolume());
						foreach (IChildConnection item in from c in ((IParentConnection)toConnect).Children
														  where c.Id != originalRequest.LegTwoModel.C9RefNum || responseResult.ShouldResumeLeg2
														  select c) {
							this._gatewayService.CloudDialToneDial(item.Id, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.HoldOff, responseResult.ToConnect.Device, true);
							// Each redialled child is set to volume 0 right after its dial.
							this._gatewayService.DirectSetChannelVolume(item.Id, 0);
						}
					} else {
						// Unlike the plain path, the notification is skipped when the strategy
						// gives no reason.
						if (!string.IsNullOrEmpty(responseResult.FailureReason)) {
							this._notificationService.Publish(responseResult.FailureReason, NotificationLevel.Warning);
						}
						// The base leg's conference links are all cleared, then volumes are reset
						// for both legs.
						if (baseLeg != null) {
							foreach (ICdtExtensionAppearanceModel item2 in baseLeg.ConferenceLegTwos.ToList()) {
								baseLeg.ConferenceLegTwos.Remove(item2);
								item2.ConferenceLegOne = null;
							}
						}
						this.ResetVolumes(baseLeg, legTwo);
					}
				}
			});
		}
	}

	private void ProcessCompleteUnsupervisedConferenceResponse(CdtCompleteConferenceTransferRequest request) {
		// Always sent in Ack mode. RequestValid is read and discarded, so ToConnect and
		// ConnectionToRelease are handled whatever the strategy decided.
		this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConfInstantMessageReceiveResult>(new CdtUnsupervisedConfInstantMessageReceiveRequest(request, CloudDialToneInvokeMode.Ack, InvokeSource.Local) {
			ExecuteResult = delegate (CdtUnsupervisedConfInstantMessageReceiveResult responseResult) {
				_ = responseResult.RequestValid;
				if (responseResult.ToConnect != null) {
					// The cast throws if the underlying object is not a cloud dial tone
					// appearance.
					ICdtExtensionAppearanceModel model = (ICdtExtensionAppearanceModel)responseResult.ToConnect.Underlying;
					// A switching connection is moved to its device instead of being dialled. The
					// device stop is recorded first, and the model is marked as toggling.
					if (responseResult.ToConnect.IsSwitching) {
						this._logService.Info($"Calling GatewayService.SwitchDevice Device={responseResult.ToConnect.Device}, C9RefNum={responseResult.ToConnect.Id}");
						this._cloudDialToneActivityRecordService.ToggleDeviceStop(model, new SocketObjectRecorder(model.C9RefNum, RecorderReason.CloudDialToneToggleDeviceStop));
						this._gatewayService.SwitchDevice(model.C9RefNum, responseResult.ToConnect.Device);
						model.DeviceToggling = true;
						// Clearing IsSwitching makes the switch happen once; a later response for
						// the same connection would dial instead.
						responseResult.ToConnect.IsSwitching = false;
					} else {
						// A connection that is not switching is redialled on its device with hold
						// off and the model's own privacy.
						this._gatewayService.CloudDialToneDial(model.C9RefNum, string.Empty, true, model.Privacy, HoldTypeEnum.HoldOff, responseResult.ToConnect.Device, false);
					}
				}
				// The connection to release is disconnected from its channel after the other leg
				// has been connected or switched.
				if (request.ConnectionToRelease != null) {
					this._gatewayService.DisconnectFromChannel(request.ConnectionToRelease.Id, true);
				}
				// Both legs' volumes are reset from the original request's models, including when
				// ToConnect was null.
				this.ResetVolumes(request.LegOneModel, request.LegTwoModel);
			}
		});
	}
}
