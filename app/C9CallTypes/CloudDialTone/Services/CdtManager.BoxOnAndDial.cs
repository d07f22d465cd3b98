/*
 * Starts cloud dial tone calls in two ways: joining a peer's box-on call on an existing line
 * appearance, and dialing a number on an extension. Both first fetch box-on information when it is
 * needed, then hand a request to the button store's connection strategy. The real work happens in
 * that request's ExecuteResult callback, once a connection has been chosen. AddBoxOnCall dials
 * through the gateway service on that connection and its children. DialPhoneNumber translates the
 * number through the dial plan, builds a line appearance request and asks the instant message
 * service to lock the line. Failures log, notify or show an error and return without throwing.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace C9CallTypes.CloudDialTone.Services
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Being async void, callers cannot await this or see its exceptions; it returns at the
        /// first await and the rest runs later.
        /// </summary>
        public async void AddBoxOnCall(AudioDeviceTarget? audioDeviceTarget, ICdtExtensionAppearanceModel lineAppearance, CloudDialToneInvokeMode invokeMode = CloudDialToneInvokeMode.Actuate, InvokeSource invokeSource = InvokeSource.LocalRingset, bool flipPrivacy = false)
        {
            // No speed dial is passed here; a null result ends the method without a notification
            // of its own.
            var boxOnInfo = await GetBoxOnInformation(audioDeviceTarget, null, lineAppearance);

            if (boxOnInfo == null)
            {
                return;
            }

            // The state is checked after the await because the line can change while box-on
            // information is fetched: it must still be busy, with the peer in box-on and this side
            // in standard state.
            if (!lineAppearance.State.IsUBusy || lineAppearance.PeerBoxOnState != CdtBoxState.BoxOn || lineAppearance.SelfBoxOnState != CdtBoxState.Standard)
            {
                _notificationService.Publish("Failed to start BOX-ON call, call state has changed", NotificationLevel.Warning);
                return;
            }

            // This KPI is logged only when the call came from the active line menu with an
            // explicit device target.
            if (invokeSource == InvokeSource.ActiveLineMenu && audioDeviceTarget.HasValue)
            {
                _logService.Kpi($"Box-On {lineAppearance.C9RefNum} started from Remote Active Line Appearance context menu");
            }

            // The guard above already requires the peer to be in box-on, so every call that gets
            // this far logs the barge KPI.
            if (lineAppearance.PeerBoxOnState == CdtBoxState.BoxOn)
            {
                _logService.Kpi($"Remote Box-On {lineAppearance.C9RefNum} barged");
            }

            _buttonStore.Value.OnConnectionStrategyInvoke<
                ICloudDialToneConnection, CdtActionResult>(
                new CdtActionRequest(
                    lineAppearance, invokeMode, audioDeviceTarget, invokeSource)
                {
                    ExecuteResult = (actionResult) =>
                    {
                        // Only a CloudDialToneConnection goes on to dial; any other result,
                        // including a null ToConnect, gets the retry warning.
                        if (actionResult.ToConnect is CloudDialToneConnection cloudDialToneConnection)
                        {
                            _logService.Info(string.Format("Calling GatewayService.CdtConnect Device={0}, C9RefNum={1}, Box On", actionResult.ToConnect.Device, lineAppearance.C9RefNum));
                            // The box-on information is stored on the line before any dial request
                            // is sent.
                            lineAppearance.BoxOnInfo = boxOnInfo;
                            // Runs for the connection and each child with an empty number and hold
                            // off; with flipPrivacy set, each line's own privacy is inverted, e.g.
                            // la.Privacy true is sent as false.
                            OnConnectionAndChildren(cloudDialToneConnection, (conn, la) => _gatewayService.CloudDialToneDial(
                                conn.Id,
                                string.Empty,
                                true,
                                flipPrivacy ? !la.Privacy : la.Privacy,
                                HoldTypeEnum.HoldOff,
                                conn.Device,
                                true,
                                true));
                        }
                        else
                        {
                            _notificationService.Publish("Failed to establish BOX-ON connection, please try again.", NotificationLevel.Warning);
                        }                        
                    }
                });
        }

        public async Task DialPhoneNumber(
            DrameNix.Common.Components.CallHistory.ICallHistoryEntry redialFrom,
            ICdtExtensionAppearanceModel preferredAppearance,
            ICdtSpeedDialViewModel speedDial,
            ICdtExtensionViewModel extension,
            bool boxOn,
            AudioDeviceTarget? deviceTarget,
            string phoneNumber,
            InitiateCall callRequest,
            InvokeSource invokeSource,
            bool? privacy,
            bool? recordingOnDemand)
        {
            // A missing socket id ends the call silently; extension itself must be non-null
            // because it is dereferenced here.
            if (string.IsNullOrEmpty(extension.SocketId))
            {
                return;
            }

            BoxOnInfo boxOnInfo = null;
            if (boxOn)
            {
                // Box-on information is only fetched when boxOn is set, and a null result stops
                // the dial.
                boxOnInfo = await GetBoxOnInformation(deviceTarget, speedDial, preferredAppearance);
                if (boxOnInfo == null)
                {
                    return;
                }
            }

            // Only the pre-connect part goes through the dial plan; the post-connect part travels
            // unchanged as PostDial.
            var number = phoneNumber.PreConnectNumber();

            var translatedNumber = _dialPlanService.TranslateDialedNumber(number);

            if (string.IsNullOrEmpty(translatedNumber))
            {
                // When the dial came from a remote initiate-call request, that request is rejected
                // with a Busy code so the remote side is not left waiting.
                if (callRequest != null)
                {
                    var reject = C9CallTypes.CloudDialTone.RemoteControl.CdtRemoteHandler.GetRejectMessage(callRequest, DrariRia.Dto.RejectionCode.Busy, $"Dial Plan has resulted in an empty number. Original Number: {phoneNumber}");

                    _remoteControllerManager.Value.SendReject(reject);
                }

                _logService.Error($"Dial Plan has resulted in an empty number. Original Number: {number}");

                // The error uses the redial form only when a redial entry exists and the call came
                // from call history.
                DisplayError("Call cannot be completed, telephone number is not valid.", redialFrom != null && invokeSource == InvokeSource.CallHistory, "Redial Failed", "");

                // Stopping the speed dial and closing the dial pad resets the UI, which would
                // otherwise stay in its dialing state.
                speedDial?.StopRequest();

                _buttonStore.Value.CloseDialPadCommand.Execute(null);

                return;
            }

            _logService.Info($"Requesting Line Appearance {extension.DisplayName}:{extension.ExtensionNumber} - {extension.Id}");

            var laRequest = new CdtExtensionAppearanceRequest(this)
            {
                VcName = string.Empty,
                Extension = extension,
                PreferredAppearance = preferredAppearance,
                Number = translatedNumber,
                OriginalNumber = number,
                PostDial = phoneNumber.PostConnectNumber(),
                Device = boxOnInfo != null ? boxOnInfo.TargetDevice : deviceTarget,
                SpeedDialInvokedFrom = speedDial,
                Privacy = privacy ?? PrivacyService.IsPrivacyDefaultOn,
                BoxOnInfo = boxOnInfo,
                RecordingOnDemand = recordingOnDemand,
                CtiInitiateCallRequest = callRequest
            };

            if (speedDial != null)
            {
                // The speed dial's privacy changes only when one was passed, but it always
                // receives the request so it can be tied to the call.
                if (privacy.HasValue)
                {
                    speedDial.Privacy = privacy.Value;
                }

                speedDial.AppearanceRequest = laRequest;
            }

            _buttonStore.Value.OnConnectionStrategyInvoke<
                ICloudDialToneConnection,
                CdtLaConnectionRequestResult>(
                    new CdtLaConnectionRequestRequest(
                        laRequest,
                        CloudDialToneInvokeMode.Actuate,
                        laRequest.Device,
                        invokeSource)
                    {
                        ExecuteResult = (result) =>
                        {
                            // A request connection is followed by the lock request; the dial goes
                            // out when the lock is confirmed. Otherwise the speed dial stops.
                            if (result.ToConnect != null)
                            {
                                // preferredAppearance may be null, in which case no reference
                                // number is passed with the lock request.
                                _cdtInstantMessageService.RequestLockLA(laRequest, redialFrom, preferredAppearance?.C9RefNum);
                            }
                            else speedDial?.StopRequest();
                        }
                    });
        }
    }
}
