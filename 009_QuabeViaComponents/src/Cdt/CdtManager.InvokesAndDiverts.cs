/*
 * Turns speed dial, number, remote and automated presses into calls on cloud dial tone extensions
 * and line appearances, and keeps extension divert settings in step with ExtensionService. Speed
 * dial presses first settle on an outbound extension, taken from the button pad, the contact's
 * default or the default registered extension, and then go to InvokeSpeedDial or InvokeNumber.
 * Remote requests pass a chain of reject checks before reaching InvokeLineAppearance. That method
 * either opens the dial tone dial pad for an idle appearance or hands an action request to the
 * button store's connection strategy. The divert methods send CdtUserExtensionDivertStatuses to
 * ExtensionService, adjust the matching Extensions view models, and recompute UseCdtDivertIcon
 * from all Extensions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Dial;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.ButtonBoard.Extensibility;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.ExtensionAppearances.Container;
using QuabeVia.Components.PinnedContacts;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;
using QuabeVia.Interfaces;
using QuabeVia.Interfaces.RemoteTransmit;
using Prism.Ioc;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Makes sure the speed dial holds a usable extension and returns false only when no
        /// default outbound registered extension exists. The choice order is: the current
        /// registered selection, then the extension named by the button pad if registered, then the
        /// default outbound extension.
        /// </summary>
        private bool SetExtensionForSpeedDial(ICdtSpeedDialViewModel speedDialModel, ICallWellDialPadButtonPad buttonPad)
        {
            // This is fetched before anything else, so with no default registered extension the
            // press is rejected even if the speed dial's own extension is registered.
            var defaultOutboundExtension = GetDefaultOutboundRegisteredExtension();

            if (defaultOutboundExtension == null)
            {
                DisplayError("Speed dial press ignored. Failed to allocate registered outbound extension.");
                _logService.Info("Speed dial press ignored. Failed to allocate registered outbound extension.");
                return false;
            }

            // use default resolver
            if (buttonPad == null)
            {
                // With no button pad, a registered selection is kept and an unregistered one falls
                // through to the default extension.
                if (speedDialModel.SelectedExtension.IsRegistered)
                    return true;
            }
            else
            {
                var indicatedExtension = OutboundExtensions.FirstOrDefault(e => e.ExtensionNumber.Equals(buttonPad.GetExtension()));
                // && binds tighter than ||, so a pad that allows changing extension always counts
                // as agreeing. Example: the pad names "200", the selection is a registered "100"
                // and DisableChangingExtension is true, so this is false and the registered "200"
                // replaces the selection below.
                var useIndicatedExtension = indicatedExtension != null &&
                                            string.Equals(speedDialModel.SelectedExtension.ExtensionNumber, indicatedExtension.ExtensionNumber, StringComparison.InvariantCultureIgnoreCase) ||
                                            !buttonPad.DisableChangingExtension;

                if (speedDialModel.SelectedExtension.IsRegistered && useIndicatedExtension)
                    return true;

                // The pad's extension wins only when it is among OutboundExtensions and is
                // registered; otherwise the default is used.
                if (indicatedExtension != null && indicatedExtension.IsRegistered)
                {
                    speedDialModel.SelectedExtension = indicatedExtension;
                    return true;
                }
            }

            // replace extension
            speedDialModel.SelectedExtension = defaultOutboundExtension;
            return true;
        }

        public void InvokeSpeedDial(ContactInfo contact, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null, ICallWellDialPadButtonPad buttonpad = null)
        {
            // Matches by the Contact reference via ==, so only a speed dial built on this same
            // contact object is found.
            var contactSpeedDial = SpeedDials.FirstOrDefault(sd => sd.Contact == contact);

            if (contactSpeedDial != null)
            {
                // Click mode is used for a contact that has a speed dial, and box-on comes from
                // the contact's AlwaysBoxOn rather than from the pad.
                InvokeSpeedDial(contactSpeedDial,
                    CloudDialToneInvokeMode.Click,
                    invokeSource,
                    deviceTarget,
                    null,
                    buttonpad,
                    contact.AlwaysBoxOn,
                    recordingOnDemand: buttonpad?.RecordingOnDemand);
                return;
            }

            // The pad's extension, when given, wins over the contact's default, compared as an
            // exact ordinal string. If neither names an outbound extension, the default registered
            // extension is used.
            var fallbackOutboundExtension = OutboundExtensions.FirstOrDefault(ex => string.Equals(buttonpad?.GetExtension() ?? contact.DefaultOutboundExtension, ex.ExtensionNumber)) ?? GetDefaultOutboundRegisteredExtension();

            if (fallbackOutboundExtension == null)
            {
                DisplayError("Speed dial press ignored. Failed to allocate registered outbound extension.");
                _logService.Info("Speed dial press ignored. Failed to allocate registered outbound extension.");
                return;
            }

            // preferredAppearance is a string here, so this goes through the overload that looks
            // the appearance up by C9RefNum.
            InvokeNumber(fallbackOutboundExtension,
                phoneNumber: contact.PreferredNumber,
                invokeSource,
                privacy: buttonpad?.Privacy,
                speedDial: null,
                deviceTarget: deviceTarget,
                recordingOnDemand: buttonpad?.RecordingOnDemand,
                preferredAppearance: buttonpad?.PreferredLineAppearance,
                boxOn: contact.AlwaysBoxOn);
        }

        /// <summary>
        /// Overload to accommodate string instead of Appearance
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="phoneNumber"></param>
        /// <param name="invokeSource"></param>
        /// <param name="privacy"></param>
        /// <param name="recordingOnDemand"></param>
        /// <param name="deviceTarget"></param>
        /// <param name="speedDial"></param>
        /// <param name="preferredAppearance"></param>
        public void InvokeNumber(ICdtExtensionViewModel extension,
            string phoneNumber,
            InvokeSource invokeSource,
            bool? privacy = null,
            bool? recordingOnDemand = null,
            AudioDeviceTarget? deviceTarget = null,
            ICdtSpeedDialViewModel speedDial = null,
            string preferredAppearance = null,
            bool boxOn = false,
            ICallHistoryEntry redialFrom = null,
            InitiateCall callRequest = null)
        {
            // Exact ordinal match on C9RefNum. When preferredAppearance is null, only an
            // appearance whose C9RefNum is also null matches, so a null model is usually passed
            // on.
            var preferredAppearanceModel = extension.Appearances.FirstOrDefault(a => string.Equals(a.C9RefNum, preferredAppearance));

            InvokeNumber(extension, phoneNumber, invokeSource, privacy, recordingOnDemand, deviceTarget, speedDial, preferredAppearanceModel, boxOn, redialFrom, callRequest);
        }

        /// <summary>
        /// Returns the extension of the aggressive leg-1 button when that button sits on the target
        /// device and wraps a CdtExtensionAppearanceModel; otherwise it returns the given extension
        /// unchanged.
        /// </summary>
        private ICdtExtensionViewModel SetLeg1Extension(ICdtExtensionViewModel extension, AudioDeviceTarget? deviceTarget)
        {
            var aggressiveLeg1 = ButtonStore.GetCloudDialToneLeg1();
            // Without an explicit device, the comparison uses the cloud dial tone default device.
            var targetDevice = deviceTarget ?? AudioDeviceManager.CloudDialToneDefaultDevice;
            if (aggressiveLeg1 != null && aggressiveLeg1.Device == targetDevice)
            {
                if (aggressiveLeg1.Underlying is CdtExtensionAppearanceModel aggressiveAppearance)
                {
                    extension = aggressiveAppearance.ExtensionViewModel;
                }
            }

            return extension;
        }

        /// <summary>
        /// Builds box-on details straight from a speed dial, or asks the user through the box-on
        /// child window and waits for the answer. Returns null when no IBoxOnViewModel can be
        /// resolved.
        /// </summary>
        private async Task<BoxOnInfo> GetBoxOnInformation(AudioDeviceTarget? deviceTarget, ICdtSpeedDialViewModel speedDial, ICdtExtensionAppearanceModel preferredAppearance)
        {
            BoxOnInfo boxOnInfo = null;

            // The KPI entry is written before either path, so it is logged even if the dialog
            // later yields nothing.
            _logService.Kpi("Box-On button created");

            if (speedDial != null)
            {
                // With no device given, the default device for CallType.Call is used rather than
                // the dial tone device.
                boxOnInfo = new BoxOnInfo
                {
                    SpeedDial = speedDial,
                    TargetDevice = deviceTarget ?? AudioDeviceManager.GetDefaultDevice(CallType.Call)
                };
            }
            else
            {
                var viewModel = _containerProvider.Resolve<IBoxOnViewModel>();

                if (viewModel != null)
                {
                    var tcs = new TaskCompletionSource<BoxOnInfo>();

                    // The view model gets the completion source and the preferred appearance's
                    // label, or an empty string when there is no appearance.
                    viewModel.Init(tcs, preferredAppearance?.ButtonLabel ?? string.Empty);

                    // The view is opened only by publishing its type; this method learns the
                    // outcome solely when the view model completes the source.
                    EventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(BoxOnView));

                    // Suspends until the source is completed. A faulted or cancelled source makes
                    // this await throw instead of reaching the lines below.
                    await tcs.Task;

                    if (tcs.Task.IsCompleted)
                    {
                        boxOnInfo = tcs.Task.Result;
                    }
                }
            }

            return boxOnInfo;
        }

        /// <summary>
        /// Gate for remote-control requests: every refusal is answered with a reject message
        /// through the remote controller manager, and only a request that passes all checks reaches
        /// InvokeLineAppearance.
        /// </summary>
        public void RemoteInvoke(ICdtExtensionAppearanceModel appearance, CloudDialToneInvokeMode invokeMode, Google.Protobuf.IMessage callRequest, bool flipPrivacy = false)
        {
            // && binds tighter than ||, so reconnecting rejects any mode, while an offline or idle
            // appearance is rejected only for Click.
            if (invokeMode == CloudDialToneInvokeMode.Click && (appearance.State.IsOffline || appearance.State.IsIdle) || _gatewayService.Reconnecting)
            {
                // Reconnecting is checked first, so an idle appearance during a reconnect is
                // reported as Reconnecting, not Idle.
                var rejectionCode = _gatewayService.Reconnecting ? RejectionCode.Reconnecting : RejectionCode.Idle;
                var rejectMessage = CdtRemoteHandler.GetRejectMessage(callRequest, rejectionCode, null);
                _remoteControllerManager.Value.SendReject(rejectMessage);
                _logService.Info($"Button ignored state={appearance.State}");
                return;
            }

            if (invokeMode == CloudDialToneInvokeMode.Click && appearance.ShowPrivacyLock)
            {
                _remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.PrivacyLocked, null));
                return;
            }

            // Rejected when box-on details are set, or when an unsupervised appearance was joined
            // through another button.
            if (appearance.BoxOnInfo != null || appearance.StateMachine == CloudDialToneStateMachine.Unsupervised && appearance.JoinedUnsupervisedViaOther)
            {
                _remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.Disabled, "Button is disabled"));
                return;
            }

            if (Equals(appearance.ClickHandlerMode, ClickHandlerMode.Disabled))
            {
                _remoteControllerManager.Value.SendReject(CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.Disabled, "Button is disabled"));
                return;
            }

            // InvokeLineAppearance repeats the reconnect and disabled checks without sending
            // rejects, so these checks here are what tell the remote side.
            InvokeLineAppearance(appearance, InvokeSource.RemoteTransmit, invokeMode,
                flipPrivacy: flipPrivacy,
                callRequest: callRequest);
        }

        /// <summary>
        /// Acts on a line appearance press according to its state. Unsupervised appearances go to
        /// the unsupervised conference strategy, idle ones open the dial tone dial pad, and busy
        /// ones go to box-on or the normal connection strategy.
        /// </summary>
        public void InvokeLineAppearance(ICdtExtensionAppearanceModel lineAppearance, InvokeSource invokeSource,
            CloudDialToneInvokeMode invokeMode = CloudDialToneInvokeMode.Normal,
            AudioDeviceTarget? audioDeviceTarget = null,
            bool fromCloudhub = false,
            bool flipPrivacy = false,
            bool boxOn = false,
            bool? recordingOnDemand = null,
            Google.Protobuf.IMessage callRequest = null)
        {
            // Every invocation is dropped while the gateway reconnects; only a log entry marks it.
            if (_gatewayService.Reconnecting)
            {
                _logService.Info($"Button ignored due to service reconnecting state={lineAppearance.State}, clickHandlerMode={lineAppearance.ClickHandlerMode})");
                return;
            }

            if (Equals(lineAppearance.ClickHandlerMode, ClickHandlerMode.Disabled))
            {
                // A disabled button shows an error only for exclusive U conference or U transfer
                // holds; other disabled states are only logged.
                if (lineAppearance.State.IsUConferenceHold || lineAppearance.State.IsUTransferHold)
                    DisplayError("Unable to barge. Call is in exclusive hold.");
                else
                {
                    _logService.Info($"Button ignored state={lineAppearance.State}, clickHandlerMode={lineAppearance.ClickHandlerMode})");
                }
                return;
            }
            else if (lineAppearance.State.IsPeerRing && lineAppearance.PeerBoxOnState == CdtBoxState.BoxOn)
            {
                // A ringing peer call that is boxed-on cannot be barged.
                DisplayError("Unable to barge the box-on ringing call");

                _logService.Info("User tried to barge on to the ringing box-on call");
                return;
            }

            if (lineAppearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                // The invoked-extension request and KPI are sent only if the strategy reports the
                // unsupervised conference as done.
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtUnsupervisedConferenceActionRequest(lineAppearance, invokeMode, audioDeviceTarget, invokeSource, recordingOnDemand)
                {
                    ExecuteResult = (x) =>
                    {
                        if (x.UnsupervisedConferenceDone)
                        {
                            var extension = lineAppearance.ExtensionViewModel;

                            SendInvokedExtensionRequest(extension);

                            _logService.Kpi("InvokeExtension for " + extension.ExtensionNumber);
                        }
                    }
                });
                return;
            }

            // Drop on an idle appearance falls through both branches below and does nothing.
            if (lineAppearance.State.IsIdle && invokeMode != CloudDialToneInvokeMode.Drop)
            {
                var targetDevice = audioDeviceTarget ?? AudioDeviceManager.GetTargetDevice(CallType.DialTone);

                // If the trader dial pad is already open it is reused at its current position, and
                // the device computed above is ignored.
                if (_buttonStore.Value.GetTraderDialPadService().IsDialPadOpen())
                {
                    // With flipPrivacy the dial pad gets the inverse of the appearance's privacy;
                    // otherwise null leaves privacy unchanged.
                    _buttonStore.Value.ToggleDialToneDialPad(
                        ToggleDialToneDialPadFrom.DialTone,
                        _buttonStore.Value.GetTraderDialPadService().OpenPosition,
                        extensionNumber: lineAppearance.ExtensionViewModel.ExtensionNumber,
                        callerId: null,
                        fromCloudhub,
                        c9RefNum: lineAppearance.C9RefNum,
                        privacy: flipPrivacy ? (!lineAppearance.Privacy) : (bool?)null,
                        recordingOnDemand: recordingOnDemand);
                }
                else
                {
                    _buttonStore.Value.ToggleDialToneDialPad(
                        ToggleDialToneDialPadFrom.DialTone,
                        targetDevice,
                        extensionNumber: lineAppearance.ExtensionViewModel.ExtensionNumber,
                        callerId: null,
                        fromCloudhub,
                        c9RefNum: lineAppearance.C9RefNum,
                        privacy: flipPrivacy ? (!lineAppearance.Privacy) : (bool?)null,
                        recordingOnDemand: recordingOnDemand);
                }
                return;
            }

            if (!lineAppearance.State.IsIdle)
            {
                // Together with the next block, the appearance's remembered device is used in
                // IHold, AllHold, ITransferHold or IConferenceHold. This applies only when no
                // device was given, PreSelectedDevice casts to -1 and ShouldRememberDevice is set.
                if (!audioDeviceTarget.HasValue && (int)AudioDeviceManager.PreSelectedDevice == -1 && lineAppearance.ShouldRememberDevice)
                {
                    if (lineAppearance.State.IsITransferHold || lineAppearance.State.IsIConferenceHold)
                    {
                        audioDeviceTarget = lineAppearance.AudioDeviceType;
                    }
                }

                // If remembered device present, use that one, unless device is explicitly denoted
                if (!audioDeviceTarget.HasValue && (int)AudioDeviceManager.PreSelectedDevice == -1 && lineAppearance.ShouldRememberDevice)
                {
                    if (lineAppearance.State.IsAllHold || lineAppearance.State.IsIHold)
                    {
                        audioDeviceTarget = lineAppearance.AudioDeviceType;
                    }
                }

                // boxOn skips the connection strategy entirely and carries any remembered device
                // chosen above.
                if (boxOn)
                {
                    // BeginInvoke queues the box-on on the dispatcher, so this method returns
                    // before it runs.
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => _buttonStore.Value.PerformBoxOn(lineAppearance, invokeMode, audioDeviceTarget, invokeSource)));
                    return;
                }

                // The request's result is ignored.
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(lineAppearance, invokeMode, audioDeviceTarget, invokeSource, false, recordingOnDemand: recordingOnDemand)
                {
                    ExecuteResult = (x) => {  }
                });
            }
        }

        /// <summary>
        /// Asks the service for the divert status of every known extension and copies the returned
        /// values back onto the matching view models.
        /// </summary>
        public async Task LoadExtensionDivertStatus()
        {
            var allExt = Extensions.Select(x => new CdtUserExtensionDivertStatus
            {
                ExtensionId = x.ExtensionId
            });

            var extensions = new CdtUserExtensionDivertStatuses
            {
                Extensions = { allExt }
            };
            // A null result leaves all local statuses and UseCdtDivertIcon as they were.
            var result = await ExtensionService.LoadDivertStatuses(extensions);

            if (result == null)
            {
                _logService.Error("Failed to load CDT Divert Status");
                return;
            }

            foreach (var extension in result.Extensions)
            {
                // Returned entries whose ExtensionId matches no local extension are skipped.
                var extVm = Extensions.FirstOrDefault(x => x.ExtensionId == extension.ExtensionId);

                if (extVm != null)
                {
                    extVm.DivertStatus = extension.DivertStatus;

                    // An empty or null target keeps the locally held target, so only the status is
                    // always overwritten.
                    if (!string.IsNullOrEmpty(extension.DivertTarget))
                    {
                        extVm.DivertTarget = extension.DivertTarget;
                    }
                }
            }

            // The divert icon shows when at least one extension is diverting.
            UseCdtDivertIcon = Extensions.Any(extension => extension.DivertStatus);
        }

        /// <summary>
        /// Saves the divert status the view model already holds for one extension. extensionId must
        /// match an entry in Extensions, since its properties are read without a null check.
        /// </summary>
        public async Task<bool> DivertExtension(long extensionId)
        {
            var extension = Extensions.FirstOrDefault(x => x.ExtensionId == extensionId);

            var dtos = new CdtUserExtensionDivertStatuses
            {
                Extensions =
                {
                    new CdtUserExtensionDivertStatus
                    {
                        // The status sent is the one currently on the view model, not a toggled
                        // value.
                        DivertStatus = extension.DivertStatus,
                        ExtensionId = extension.ExtensionId,
                        DivertTarget = extension.DivertTarget
                    }
                }
            };

            // On success the local model already matches what was saved, so only the icon and KPI
            // are updated.
            var isSaved = await ExtensionService.SaveDivertStatusesAsync(dtos);

            if (isSaved)
            {
                UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);
                _logService.Kpi($"CDT Extension {extension.ExtensionNumber} Divert Status is {extension.DivertStatus}");

                return true;
            }

            // On failure the status is inverted, so the view model ends opposite to what was sent.
            // Example: true was sent and the save failed, so it becomes false.
            extension.DivertStatus = !extension.DivertStatus;

            DisplayError($"Extension {extension.ExtensionNumber}: failed to change divert status");

            _logService.Kpi($"Extension {extension.ExtensionNumber}: failed to change divert status");
            return false;
        }

        /// <summary>
        /// Saves the whole extension DTO to change its divert target, and on success records the
        /// new target as the previous one.
        /// </summary>
        public async Task<bool> SaveCdtDivertTarget(ICdtExtensionViewModel extVm)
        {
            var isSaved = await ExtensionService.SaveAsync(extVm.ToDto());

            if (isSaved)
            {
                _logService.Kpi("CDT Extension " + extVm.ExtensionNumber + " Divert Target changes to " + extVm.DivertTarget + " from " + extVm.PreviousDivertTarget);
                // Keeping PreviousDivertTarget equal after a save lets DivertAllExtensions skip
                // extensions whose target has not changed. After a failure the old value stays, so
                // a later call sends the target again.
                extVm.PreviousDivertTarget = extVm.DivertTarget;
                return true;
            }

            _logService.Kpi("CDT Extension " + extVm.ExtensionNumber + ": unable to change Divert Target to " + extVm.DivertTarget + " from " + extVm.PreviousDivertTarget);
            return false;
        }

        /// <summary>
        /// Sets one divert status on every extension flagged Divert with a single service call,
        /// then saves changed targets one by one.
        /// </summary>
        public async Task<bool> DivertAllExtensions(bool allCdtExtensionsDiverting)
        {
            // Each current DivertTarget is sent with the new status; extensions without the Divert
            // flag are left out of the request.
            var ext = Extensions.Where(x => x.Divert).Select(x => new CdtUserExtensionDivertStatus
            {
                DivertStatus = allCdtExtensionsDiverting,
                ExtensionId = x.ExtensionId,
                DivertTarget = x.DivertTarget
            });

            var dtos = new CdtUserExtensionDivertStatuses
            {
                Extensions = { ext }
            };

            var isSaved = await ExtensionService.SaveDivertStatusesAsync(dtos);

            // When the batch save fails, no local status or target is touched.
            if (!isSaved)
            {
                DisplayError("Failed to change divert status for all Extensions");

                _logService.Kpi("Failed to change divert status for all Extensions");
                return false;
            }

            foreach (var extension in Extensions.Where(x => x.Divert))
            {
                extension.DivertStatus = allCdtExtensionsDiverting;

                // A target is saved only when more than one target is offered and it differs from
                // the last saved one. Each save is awaited in turn, and its result does not affect
                // the true returned below.
                if (extension.DivertTargetList.Count > 1 && !extension.DivertTarget.Equals(extension.PreviousDivertTarget))
                {
                    await SaveCdtDivertTarget(extension);
                }
            }

            // Recomputed over all Extensions, including those left out of the batch.
            UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);

            return true;
        }

        public void AutoDropLineAppearance(ICdtExtensionAppearanceModel button)
        {
            // Drop request from Automation with no device, sent through the same connection
            // strategy as user presses.
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(button, CloudDialToneInvokeMode.Drop, null, InvokeSource.Automation, false));
        }

        public void AutoDropConfHoldLineAppearance(ICdtExtensionAppearanceModel button)
        {
            // Unlike AutoDropLineAppearance, this sends a Click-mode request, not Drop, through
            // the connection strategy.
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(button, CloudDialToneInvokeMode.Click, null, InvokeSource.Automation, false));
        }
    }
}
