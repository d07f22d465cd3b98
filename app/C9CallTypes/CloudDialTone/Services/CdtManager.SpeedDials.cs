/*
 * Manages the cloud dial tone speed dials and extensions, and turns speed dial presses into calls.
 * Adding or removing a speed dial keeps the button board caches in step with SpeedDials. Divert
 * notifications are queued onto the dispatcher before they touch extension state. A press either
 * starts a new call through InvokeNumber and DialPhoneNumber, or sends a CdtActionRequest through
 * the button store for a line appearance that already exists. ButtonStore and both press paths
 * read _buttonStore.Value, so they need _buttonStore assigned; OnLogoff releases it.
 */
namespace C9CallTypes.CloudDialTone.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Timers;
    using C9CallTypes.CloudDialTone.Connection;
    using C9CallTypes.CloudDialTone.Contracts;
    using C9CallTypes.CloudDialTone.Contracts.Connection;
    using C9CallTypes.CloudDialTone.Contracts.Services;
    using C9ButtonBoard.Contracts;
    using C9Logging.Contracts;
    using C9Media.Client;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrariRia.Dto;
    using C9RemoteContracts;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Community;
    using DrameNix.Common.Components.CallHistory;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Contacts;
    using C9StateMachine;
    using QuabeVia.Components.ExtensionAppearances;
    using Microsoft.AspNet.SignalR.Client;
    using Unity;
    using Newtonsoft.Json;
    using Prism.Events;
    using Prism.Mvvm;

    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Resets the manager on logoff. Extensions are disposed before the collections are
        /// cleared, and the counters and registration flag are zeroed. Each handler is unsubscribed
        /// before its lazy reference is nulled, because unsubscribing goes through .Value.
        /// </summary>
        public void OnLogoff()
        {
            // Disposal has to happen here, while the extensions are still in the collection that
            // Clear empties below.
            foreach (var ext in this.Extensions) ext.Dispose();

            this.SpeedDials.Clear();
            this.Extensions.Clear();
            this._registerCount = 0;
            this.IsRegistered = false;
            // This must come before the next line, which nulls the reference this line reads
            // through.
            this._buttonStore.Value.OnReleaseCall -= this.ButtonStoreOnOnReleaseCall;
            this._buttonStore = null;
            this._waveFileExpirationManager.Value.WaveFileExpired -= this.RotateAudioRecordingFileByDevice;
            this._waveFileExpirationManager = null;
        }

        public IButtonStore ButtonStore => this._buttonStore.Value;

        /// <summary>
        /// Picks the registered outbound extension to fall back on, preferring a primary one.
        /// Example: A is registered, B is registered and primary, C is primary but unregistered; B
        /// is returned. With only A and C, A is returned. With none registered the result is null,
        /// and callers treat that as a failed press.
        /// </summary>
        public ICdtExtensionViewModel GetDefaultOutboundRegisteredExtension()
        {
            var outboundExtensions = OutboundExtensions.Where(x => x.IsRegistered).ToList();
            return outboundExtensions.FirstOrDefault(e => e.IsPrimary) ?? outboundExtensions.FirstOrDefault();
        }


        public ICdtExtensionViewModel GetExtensionByNumber(string number)
        {
            // string.Equals here is ordinal and case-sensitive. Only the first match is returned
            // when extension numbers repeat.
            return Extensions.FirstOrDefault(e => string.Equals(e.ExtensionNumber, number));
        }

        public event Action OnCdtExtDivertStatusChanged; 

        /// <summary>
        /// Finds the speed dial whose contact Id, as a string, matches c9RefNum ignoring case. An
        /// unknown number returns without changes. The line appearance link and the button board
        /// caches are dropped before the entry leaves SpeedDials.
        /// </summary>
        public void RemoveSpeedDial(string c9RefNum)
        {
            var speedDial = SpeedDials.FirstOrDefault(b => b.Contact.Id.ToString().Equals(c9RefNum, StringComparison.InvariantCultureIgnoreCase));
            if (speedDial == null) return;

            speedDial?.LineAppearanceModel?.UnLink();
            this._buttonBoardService.RemoveCdtSpeedDialCaches(new List<IDialPadItem>{ speedDial});
            this._buttonBoardService.RefreshSetting();
            this.SpeedDials.Remove(speedDial);
        }

        /// <summary>
        /// Returns null when the repository has no contact for the id. Otherwise it builds the
        /// model, adds it to SpeedDials, registers its button board cache and refreshes the board,
        /// in the reverse order of RemoveSpeedDial.
        /// </summary>
        public ICdtSpeedDialViewModel AddSpeedDial(long contactId)
        {
            var contact = this.ContactsRepository.GetContact(contactId);
            if (contact == null) return null;
            var speedDialModel = new CdtSpeedDialModel(this._logService, this._gatewayService, this._buttonStore.Value, this._groupStore.Value, this, this._paginationFloatManager,
                contact as ContactInfo, this._cloudHubService, this._userPreferenceCacheService, this.RecordingOnDemandService, this._uiClickModeService, this._buttonBoardService, this._userInfoCacheService);
            this.SpeedDials.Add(speedDialModel);
            this._buttonBoardService.CreateCdtSpeedDialCaches(new List<IDialPadItem> {speedDialModel});
            this._buttonBoardService.RefreshSetting();
            return speedDialModel;
        }

        public void OnReceiveRealTimeUpdate(DivertNotification divertNotification)
        {
            // BeginInvoke only queues the update on the dispatcher, so this method returns before
            // the extension changes. Notifications are applied in the order they were queued.
            this._dispatcherProvider.Dispatcher.BeginInvoke((Action) (() =>
                                                                         {
                                                                             var ext = this.Extensions.FirstOrDefault(x =>
                                                                                 x.ExtensionId == divertNotification.CdtUserExtensionDivertStatus.ExtensionId);
                                                                             if (ext == null)
                                                                             {
                                                                                 // An unknown extension id is logged and dropped.
                                                                                 // Nothing is raised for it.
                                                                                 this._logService.Warn($"Extension id {divertNotification.CdtUserExtensionDivertStatus.ExtensionId} does not exist.");
                                                                                 return;
                                                                             }

                                                                             ext.DivertStatus = divertNotification.CdtUserExtensionDivertStatus.DivertStatus;
                                                                             ext.DivertTarget = divertNotification.CdtUserExtensionDivertStatus.DivertTarget;
                                                                             // Recomputed over every extension, not only the one
                                                                             // just changed. A diverted extension counts only if
                                                                             // it is provisioned. Example: ext1 is diverted but
                                                                             // unprovisioned and ext2 is not diverted, which
                                                                             // gives false.
                                                                             this.UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);
                                                                             // Raised after the icon flag is set, so subscribers
                                                                             // read the updated state.
                                                                             OnCdtExtDivertStatusChanged?.Invoke();
                                                                         }));
        }

        public void OnReceiveRealTimeUpdate(CdtExtensionDivertLists divertNotification)
        {
            // Queued onto the dispatcher in the same way as the divert status update above.
            this._dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => OnCdtExtDivertStatusNotification(divertNotification)));
        }

        public void OnReceiveRealTimeUpdate(CdtUserExtensionDiverManagement divertNotification)
        {
            this._dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => OnCdtExtDivertManagementNotification(divertNotification)));
        }


        /// <summary>
        /// Handles a speed dial press. With no line appearance yet, it dials a new call. With an
        /// existing appearance, it sends a CdtActionRequest whose callback either switches the
        /// audio device or dials the connection. The selected extension goes back to its default
        /// afterwards.
        /// </summary>
        public void InvokeSpeedDial(ICdtSpeedDialViewModel speedDialModel,
                                    CloudDialToneInvokeMode mode,
                                    InvokeSource invokeSource,
                                    AudioDeviceTarget? deviceTarget = null,
                                    PhoneNumberType? numberType = null,
                                    ICallWellDialPadButtonPad buttonpad = null,
                                    bool boxOn = false,
                                    bool? recordingOnDemand = null)
        {
            // Presses are ignored while the gateway reconnects, when there is no model, or when an
            // existing appearance is not in Standard click mode.
            if (this._gatewayService.Reconnecting || speedDialModel == null ||
                (speedDialModel.LineAppearanceModel != null && !Equals(speedDialModel.LineAppearanceModel.ClickHandlerMode, ClickHandlerMode.Standard)))
            {
                this._logService.Info($"Speed dial press ignored. State={speedDialModel?.LineAppearanceModel?.State}, clickHandlerMode={speedDialModel?.LineAppearanceModel?.ClickHandlerMode}, no speed dial for contact={speedDialModel == null}");
                return;
            }

            // May replace speedDialModel.SelectedExtension. It returns false only when no
            // registered outbound extension exists, and that case has already shown an error.
            if (!this.SetExtensionForSpeedDial(speedDialModel, buttonpad)) return;

            // An explicit number type selects that number from the contact. Otherwise the
            // contact's preferred number is used.
            var number = numberType.HasValue
                ? speedDialModel.Contact.GetPhoneNumber(numberType.Value)
                : speedDialModel.Contact.PreferredNumber;
            
            // The Box-On KPI source is inferred from which arguments arrived. A button pad wins,
            // then a device target, and otherwise the speed dial button itself.
            if(boxOn && invokeSource == InvokeSource.LeftPanel)
            {
                if (buttonpad != null)
                {
                    // If the invoke is because of press on the call well button on a button board node
                    this._logService.Kpi("Box-On " + speedDialModel.C9RefNum + " started from Call Well Speed Dials");
                }
                else if (deviceTarget != null)
                {
                    // Else if the invoke is because of press on the context menu option Box-On on a speed dial
                    this._logService.Kpi("Box-On " + speedDialModel.C9RefNum + " started from Speed Dial context menu");
                }
                else
                {
                    // Else could be the invoke is because of press on the Box-On targeted button on a speed dial
                    this._logService.Kpi("Box-On " + speedDialModel.C9RefNum + " started from Speed Dial button");
                }
            }
            if (speedDialModel.LineAppearanceModel == null)
            {
                // A request is already pending for this speed dial. A second press is forwarded as
                // a Requested response for that request id instead of starting another call.
                if (speedDialModel.IsRequesting && speedDialModel.AppearanceRequest != null)
                {
                    _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(speedDialModel.AppearanceRequest.RequestId, null, CloudDialToneInvokeMode.Requested, null, invokeSource));
                    return;
                }
                // Set before dialing, so a repeat press while the call is being set up takes the
                // branch above.
                speedDialModel.IsRequesting = true;

                if (_buttonStore.Value != null)
                {
                    var dialPadService = _buttonStore.Value.GetTraderDialPadService();
                    var dialPadItem = dialPadService.GetCallWellDialToneDialPadItem();
                    // When the trader dial pad is open on a call well dial tone item, that item
                    // decides the call. It supplies the extension through its preferred appearance
                    // and the device through the pad's open position, and the deviceTarget
                    // argument is not used.
                    if (dialPadService.IsDialPadOpen() && dialPadItem != null)
                    {
                        // The cast yields null for appearances of another type. Those fall through
                        // to the dial through the speed dial's own extension below.
                        var appearanceModel = dialPadItem.DialPadButtonPad.SelectedExtension.Appearances.FirstOrDefault(x => x.C9RefNum.Equals(dialPadItem.DialPadButtonPad.PreferredLineAppearance)) as CdtExtensionAppearanceModel;
                        if (appearanceModel != null)
                        {
                            // An explicit recordingOnDemand argument overrides the button pad's
                            // setting, including an explicit false.
                            this.InvokeNumber(appearanceModel.ExtensionViewModel, number, invokeSource, buttonpad?.Privacy,
                                recordingOnDemand.HasValue ? recordingOnDemand : buttonpad?.RecordingOnDemand, dialPadService.OpenPosition,
                                speedDialModel,
                                dialPadItem.DialPadButtonPad.PreferredLineAppearance,
                                boxOn);
                            // Called here because the return skips the reset at the end of the
                            // method.
                            speedDialModel.SetDefaultSelectedExtension();
                            return;
                        }
                    }

                    // Uses the extension chosen by SetExtensionForSpeedDial, with the button pad's
                    // preferred appearance when one is given.
                    this.InvokeNumber(speedDialModel.SelectedExtension, number, invokeSource, buttonpad?.Privacy,
                        recordingOnDemand.HasValue ? recordingOnDemand : buttonpad?.RecordingOnDemand, deviceTarget,
                        speedDialModel,
                        buttonpad?.PreferredLineAppearance, boxOn);
                }
            }
            else
            { 
                // For a transfer or conference hold, with no target and no preselected device, the
                // appearance's current device is reused so the call resumes where it was.
                if (speedDialModel.LineAppearanceModel.State.IsITransferHold || speedDialModel.LineAppearanceModel.State.IsIConferenceHold)
                {
                    // keep mute status if use mouse drag andd drop to AudioDevice
                    if (deviceTarget == null && AudioDeviceManager.PreSelectedDevice == GatewayDeviceIdType.D8888_GDI_NONE)
                    {
                        deviceTarget=speedDialModel.LineAppearanceModel.AudioDeviceType;
                    }
                }
                // The same reuse applies to hold states, but only when the appearance asks to
                // remember its device. An explicit target or a preselected device always wins.
                if(deviceTarget == null
                  && AudioDeviceManager.PreSelectedDevice == GatewayDeviceIdType.D8888_GDI_NONE
                  && speedDialModel.LineAppearanceModel.ShouldRememberDevice
                  && (speedDialModel.LineAppearanceModel.State.IsAllHold || speedDialModel.LineAppearanceModel.State.IsIHold))
                {
                    deviceTarget = speedDialModel.LineAppearanceModel.AudioDeviceType;
                }
                // fromSpeedDial marks the request's origin for the connection strategy. The result
                // is handled in ExecuteResult, not returned here.
                this._buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(
                    new CdtActionRequest(speedDialModel.LineAppearanceModel,
                                         mode,
                                         deviceTarget,
                                         invokeSource,
                                         fromSpeedDial: true,
                                         fromCloudhub: false,
                                         recordingOnDemand: recordingOnDemand ?? buttonpad?.RecordingOnDemand)
                    {
                        ExecuteResult = new Action<CdtActionResult>(actionResult =>
                        {
                            // Nothing happens unless ToConnect is a CloudDialToneConnection whose
                            // Underlying is a cloud dial tone extension appearance.
                            if (actionResult.ToConnect != null)
                            {
                                var cloudeConnection =
                                    actionResult
                                        .ToConnect as
                                        CloudDialToneConnection;
                                if (cloudeConnection != null)
                                {
                                    var la =
                                        cloudeConnection
                                            .Underlying as
                                            ICdtExtensionAppearanceModel;
                                    if (la != null)
                                    {
                                        // A switching connection only moves audio. The device stop
                                        // is recorded first, then SwitchDevice runs for the
                                        // connection and each child.
                                        if (cloudeConnection.IsSwitching)
                                        {
                                            this._logService.Info($"Calling GatewayService.SwitchDevice Device={cloudeConnection.Device}, C9RefNum={la.C9RefNum}");
                                            this._cloudDialToneActivityRecordService.ToggleDeviceStop(la, new SocketObjectRecorder(la.C9RefNum, RecorderReason.CloudDialToneToggleDeviceStop));
                                            this.OnConnectionAndChildren
                                                (cloudeConnection,
                                                (conn, la2) =>
                                                {
                                                    this._gatewayService.
                                                            SwitchDevice(
                                                                        la2.C9RefNum,
                                                                        conn.Device);
                                                });
                                            
                                            // Notify the view to the toggle ended!
                                            la.DeviceToggling = true;
                                            // Cleared so the next result for this connection dials
                                            // instead of switching again.
                                            cloudeConnection.IsSwitching = false;
                                        }
                                        else
                                        {
                                            this._logService.Info($"Calling GatewayService.CdtConnect Device={actionResult.ToConnect.Device}, C9RefNum={speedDialModel.C9RefNum}");

                                            // Recording is set on the appearance and the gateway
                                            // channel before the dial, so the channel is
                                            // recording-enabled when the call connects.
                                            if (this.RecordingOnDemandService.RecordingOnDemandEnabledForButton(la) )
                                            {
                                                if (actionResult.RecordingOnDemand.HasValue) // ToConnect always has a recording on demand if Record on Demand is enabled
                                                {
                                                    la.RecordingOnDemand = actionResult.RecordingOnDemand.Value;
                                                    la.IsRecordingOn = la.RecordingOnDemand;
                                                    _gatewayService.EnableRecordingForChannel(la.C9RefNum, actionResult.RecordingOnDemand.Value);
                                                }
                                            }

                                            this.OnConnectionAndChildren
                                                (cloudeConnection,
                                                (conn, la2) =>
                                                {
                                                    // The button pad's privacy overrides the
                                                    // appearance's. Mute carries over only when both
                                                    // KeepMute and the appearance's mute are set.
                                                    // Example: KeepMute true with the appearance unmuted
                                                    // dials unmuted.
                                                    this._gatewayService.
                                                        CloudDialToneDial
                                                        (conn.Id,
                                                         string.Empty, 
                                                         true,
                                                         buttonpad?.Privacy ?? la2.Privacy,
                                                         HoldTypeEnum.HoldOff,
                                                         conn.Device,
                                                         actionResult.KeepMute && la2.IsMuted);
                                                });
                                        }
                                    }
                                }
                            }
                        })
                    });
            }

            // Runs after either branch except the early returns above, which reset the selection
            // themselves or leave it untouched.
            speedDialModel.SetDefaultSelectedExtension();
        }

        /// <summary>
        /// Makes sure SelectedExtension is a usable outbound extension, and returns false only when
        /// none is registered. Without a button pad, a transfer hold's extension comes first, then
        /// the current extension if registered. With one, the pad's extension rules apply. Anything
        /// left falls back to the default registered extension.
        /// </summary>
        private bool SetExtensionForSpeedDial(ICdtSpeedDialViewModel speedDialModel, ICallWellDialPadButtonPad buttonPad)
        {
            var regExtesion = GetDefaultOutboundRegisteredExtension();
            if (regExtesion == null)
            {
                // The user sees the error, and the same text is logged below.
                this.DisplayError("Speed dial press ignored. Failed to allocate registered outbound " +
                                  "extension.",
                                  false,
                                  "",
                                  "");
                this._logService.Info("Speed dial press ignored. Failed to allocate registered outbound extension.");
                return false;
            }

            if (buttonPad == null)
            {
                // select existing transfer hold line's extension
                var cdtLeg1IHold = this._connectionStore.GetCloudDialToneLeg1();
                // While leg 1 is on transfer hold, the speed dial is moved to that leg's extension
                // so both calls share it. If it already uses that extension, the registration
                // check below decides.
                if (cdtLeg1IHold != null && cdtLeg1IHold.IsTransferHold())
                {
                    var la = cdtLeg1IHold.Underlying as CdtExtensionAppearanceModel;
                    if (la != null)
                    {
                        if ((ReferenceEquals(speedDialModel.SelectedExtension,
                                            la.ExtensionViewModel) == false))
                        {
                            speedDialModel.SelectedExtension = la.ExtensionViewModel;
                            return true;
                        }
                    }
                }

                // An unregistered current extension falls through to the default at the end.
                if (speedDialModel.SelectedExtension.IsRegistered) return true;
            }
            else
            {
                // The button pad's extension, matched by ordinal equality against outbound
                // extensions only.
                var specificExtension =
                    OutboundExtensions.FirstOrDefault(
                                               e =>
                                                   e.ExtensionNumber.Equals(buttonPad.GetExtension()));
                // && binds tighter than ||. So this is true whenever the pad allows changing the
                // extension, or when the current extension equals the pad's ignoring case.
                // Example: DisableChangingExtension false makes it true even when the numbers
                // differ.
                var alreadyRegisteredExtension = specificExtension != null && string.Equals(speedDialModel.SelectedExtension.ExtensionNumber,
                                                                                            specificExtension.ExtensionNumber,
                                                                                            StringComparison.InvariantCultureIgnoreCase)
                                                 || !buttonPad.DisableChangingExtension;

                // The non-short-circuit & evaluates both sides. With plain bools the result equals
                // that of &&.
                if (speedDialModel.SelectedExtension.IsRegistered & alreadyRegisteredExtension)
                    return true;

                // Otherwise switch to the pad's own extension, but only if it is registered.
                if (specificExtension != null && specificExtension.IsRegistered)
                {
                    speedDialModel.SelectedExtension = specificExtension;
                    return true;
                }
            }

            // Reached when no rule above kept or set a registered extension.
            speedDialModel.SelectedExtension = regExtesion;
            return true;
        }

        public void InvokeSpeedDial(IContactInfo contact,
                                    InvokeSource invokeSource,
                                    AudioDeviceTarget? deviceTarget = null,
                                    ICallWellDialPadButtonPad buttonpad = null)
        {

            // Contacts are matched by reference, so an equal but separate contact object finds no
            // speed dial.
            var speedDial = this.SpeedDials.FirstOrDefault(sd => ReferenceEquals(sd.Contact, contact));
            if (speedDial != null)
                this.InvokeSpeedDial(speedDial,
                                     CloudDialToneInvokeMode.Requested,
                                     invokeSource,
                                     deviceTarget,
                                     buttonpad: buttonpad,
                                     recordingOnDemand: buttonpad?.RecordingOnDemand,
                                     boxOn: contact.AlwaysBoxOn);
            else
            {
                ICdtExtensionViewModel speedDialLineExtension;
                // Without a speed dial, the extension comes from the button pad, else from the
                // contact's default outbound extension. An outbound extension matched this way is
                // used even if it is unregistered. Only a missing match falls back to the default
                // registered extension.
                var preferredExtension = buttonpad?.GetExtension() ?? contact.DefaultOutboundExtension;
                speedDialLineExtension =
                    this.OutboundExtensions.FirstOrDefault(
                                                ex => string.Equals(preferredExtension, ex.ExtensionNumber))
                    ?? GetDefaultOutboundRegisteredExtension();

                if (speedDialLineExtension == null)
                {
                    this.DisplayError("Speed dial press ignored. Failed to allocate registered outbound " +
                                      "extension.",
                                      false,
                                      "",
                                      "");
                    this._logService.Info("Speed dial press ignored. Failed to allocate registered outbound extension.");
                    return;
                }

                // Passes no speed dial model, so nothing here sets or resets a selected extension.
                this.InvokeNumber(speedDialLineExtension, contact.PreferredNumber, invokeSource, buttonpad?.Privacy, buttonpad?.RecordingOnDemand, deviceTarget, null, buttonpad?.PreferredLineAppearance, contact.AlwaysBoxOn);
            }
        }

        /// <summary>
        /// Resolves the appearance on the given extension and hands every argument to
        /// DialPhoneNumber. The speed dial, history entry and call request arguments are forwarded
        /// without being read here.
        /// </summary>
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
            // An ordinal match on the reference number. A null or unmatched preferredAppearance
            // gives a null appearance for the dial to handle.
            var appearance = extension.Appearances.FirstOrDefault(a => string.Equals(a.C9RefNum, preferredAppearance));

            // DialPhoneNumber takes these in a different order from this method's parameters, so a
            // change to either signature must keep the positions matched.
            DialPhoneNumber(redialFrom,
                         appearance,
                         speedDial,
                         extension,
                         boxOn,
                         deviceTarget,
                         phoneNumber,
                         callRequest,
                         invokeSource,
                         privacy,
                         recordingOnDemand);
        }
    }
}
