/*
 * Carries out user call actions on cloud dial tone line appearances and extensions, such as
 * conference split, far-end mute, ending a conference, hold, local mute, tones, recording, the
 * primary extension and leaving an SFU conference. Requests take one of several paths: some are
 * queued on the gateway, some go through the button store's connection strategy, some go straight
 * to the instant message service, and SFU cleanup goes out as REST calls. Lookups search every
 * appearance of every extension in Extensions, and registration is tracked in the shared
 * RegisterCount.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILogService = C9Logging.Contracts.ILogService;

namespace C9CallTypes.CloudDialTone.Services
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        public async Task SplitLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource)
        {
            // The button store builds the split request from the appearance; a null result means
            // there is nothing to split, and the method returns before anything is queued.
            var requestParameterForConferenceSplit = await _buttonStore.Value.GetRequestParameterForConferenceSplit(appearance);
            // A direct cast, so a non-null result of any other type throws InvalidCastException
            // here, while null passes through to the check below.
            CdtConferenceSplitRequest actionRequest = (CdtConferenceSplitRequest)requestParameterForConferenceSplit;
            if (actionRequest == null)
                return;

            // The switch runs later on the gateway queue, not on the caller's thread, so the
            // method can finish before the split is sent.
            _gatewayService.RunOnGatewayQueue(e =>
            {
                switch (actionRequest.ConferenceAction)
                {
                    case CdtInstantMessageService.CdtConferenceAction.Disconnect:
                        // A plain disconnect sends only the second leg's model to be split off the
                        // conference.
                        _cdtInstantMessageService.RequestSplitConferenceLeg(actionRequest.LegTwoModel);
                        break;
                        case CdtInstantMessageService.CdtConferenceAction.DisconnectSfu:
                        // An SFU disconnect passes the whole request, since it carries more than
                        // the one leg.
                        _cdtInstantMessageService.DisconnectSfu(actionRequest);
                        break;
                    default:
                        _logService.Error("Unsupported CdtConferenceAction for ConferenceSplit");
                    break;
                }
            });
        }

        public void SplitUnsupervisedLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource)
        {
            // The KPI entry is written right away, before the queued split request has run.
            _logService.Kpi($"CDT Participant Removed via {invokeSource}");

            _gatewayService.RunOnGatewayQueue(e =>
            {
                _cdtInstantMessageService.RequestSplitUnsupervisedConferenceLeg(appearance);
            });
        }

        public void EndUnsupervisedConference(InvokeSource invokeSource, ICdtExtensionAppearanceModel appearance)
        {
            _logService.Kpi($"End Conference for All invoked via {invokeSource}");

            // Ending goes through the connection strategy with EndConference mode, and the SFU
            // meeting is deleted only in the ExecuteResult callback, after the strategy reports
            // its result.
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(
                new CdtActionRequest(appearance, CloudDialToneInvokeMode.EndConference, null, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        // A null LastKnownConferenceId is sent as an empty meetingId, not left out
                        // of the query.
                        var query = new Dictionary<string, string>
                        {
                            {"cmd", "meeting"},
                            {"action", "sfu"},
                            {"meetingId", appearance.LastKnownConferenceId ?? "" }
                        };

                        _restCallService.DeleteAsync(query);
                    }
                });
        }

        public void ToggleConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource)
        {
            // The local flag is set first and in every state, so an appearance in any other state
            // machine changes only this flag and sends no request.
            appearance.IsFarendMuted = mute;

            if (appearance.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
            {
                // As leg-one supervisor, the appearance is both the conference owner and the leg
                // being changed.
                var changeRequest = new CdtConferenceChangeRequest
                {
                    LegOneModel = appearance,
                    LegToChangeModel = appearance,
                    ConferenceAction = mute ? CdtInstantMessageService.CdtConferenceAction.Mute : CdtInstantMessageService.CdtConferenceAction.UnMute
                };
                _logService.Info($"Requesting mute {appearance.C9RefNum} - {changeRequest.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(changeRequest);
            }
            else if (appearance.StateMachine == CloudDialToneStateMachine.Leg2Supervisor)
            {
                // As leg-two supervisor, the conference is addressed through its leg one, while
                // the change still targets this appearance.
                var changeRequest = new CdtConferenceChangeRequest
                {
                    LegOneModel = appearance.ConferenceLegOne,
                    LegToChangeModel = appearance,
                    ConferenceAction = mute ? CdtInstantMessageService.CdtConferenceAction.Mute : CdtInstantMessageService.CdtConferenceAction.UnMute
                };
                _logService.Info($"Requesting mute {appearance.C9RefNum} - {changeRequest.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(changeRequest);
            }
        }

        public void ToggleUnsupervisedConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource)
        {
            // Only unsupervised appearances act here; in any other state this method does nothing,
            // not even log.
            if (appearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                _logService.Kpi($"CDT Participant {(mute ? "Muted" : "Un-muted")} via {invokeSource}");
                
                // No LegOneModel is set for unsupervised conferences; only the leg to change is
                // given.
                var changeRequest = new CdtConferenceChangeRequest
                {
                    LegToChangeModel = appearance,
                    ConferenceAction = mute ? CdtInstantMessageService.CdtConferenceAction.Mute : CdtInstantMessageService.CdtConferenceAction.UnMute
                };

                _logService.Info($"Requesting mute {appearance.C9RefNum} - {changeRequest.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(changeRequest);
            }
        }

        public ICdtExtensionAppearanceModel GetActiveConnectionForDevice(AudioDeviceTarget deviceTarget)
        {
            // Returns the first fully busy appearance on the device, in Extensions order and then
            // appearance order, or null if none matches.
            return Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => 
                a.State.IsAllBusy &&
                a.AudioDeviceType == deviceTarget
            ); ;
        }

        public ICdtExtensionAppearanceModel GetConnectionForDialToneOnDevice(AudioDeviceTarget deviceTarget)
        {
            // Also takes appearances in either ringing state (IsIRing or IsGRing), so a ringing
            // call on the device can be found as well as an active one.
            return Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a =>
                (a.State.IsAllBusy || a.State.IsIRing || a.State.IsGRing) &&
                a.AudioDeviceType == deviceTarget
            ); ;
        }

        public bool UseCdtDivertIcon
        {
            get => _useCdtDivertIcon;
            set => SetProperty(ref _useCdtDivertIcon, value);
        }

        /// <summary>
        /// A counter instead of a flag, so several registrations can overlap: for example, two
        /// registrations and one unregistration leave a count of 1, and the manager stays
        /// registered.
        /// </summary>
        public void UpdateRegistry(bool registered)
        {
            if (registered)
            {
                RegisterCount++;
            }
            else
            {
                RegisterCount--;
            }

            // A count of zero or below, including a negative count from extra unregistrations,
            // counts as unregistered.
            IsRegistered = RegisterCount > 0;
        }

        public void HoldCall(ICdtExtensionAppearanceModel button, InvokeSource invokeSource)
        {
            // The remember-device preference is copied onto the appearance before the hold request
            // is invoked, so it is in place when the hold is handled.
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(button, CloudDialToneInvokeMode.HoldCall, null, invokeSource));
        }

        public void ToggleMute(ICdtExtensionAppearanceModel appearance)
        {
            // Nothing is sent when the current state does not allow muting.
            if (appearance.State.CanMute())
            {
                // The new value is the inverse of the appearance's current IsMuted, so a stale
                // flag gives the wrong direction.
                bool toggle = !appearance.IsMuted;
                _gatewayService.MuteChannel(appearance.C9RefNum, toggle);
            }
        }

        public void ToggleMuteForce(ICdtExtensionAppearanceModel appearance, bool mute)
        {
            // Unlike ToggleMute, this skips the CanMute check and sets the given value.
            _gatewayService.MuteChannel(appearance.C9RefNum, mute);
        }

        public void DndToggled(bool on)
        {
            _soundPlayer.SetDialToneDoNotDisturb(on);
        }
        public void DisplayError(string message, bool allowToast = false, string toastMessage = "", string toastDetail = "")
        {
            _notificationService.ToastOrPublish(message, NotificationLevel.Error, toastMessage, toastDetail, true, false, false, null, allowToast);
        }

        public ICdtExtensionViewModel GetPrimaryExtension()
        {
            // Falls back to the first outbound extension when none is marked primary, and returns
            // null when there are none.
            return OutboundExtensions.FirstOrDefault(e => e.IsPrimary) ?? OutboundExtensions.FirstOrDefault();
        }

        public string GetContactNameByNumber(string number, string name, string previousName)
        {
            // get name based on number for missed call item
            if (!String.IsNullOrEmpty(number))
            {
                // Checks mobile, business and home phone in that order, ignoring case but with no
                // other number normalizing, so "+1 555" and "1555" do not match.
                var contactDetail = ContactsRepository.Contacts.FirstOrDefault(c => string.Equals(c.MobilePhone, number, StringComparison.InvariantCultureIgnoreCase) ||
                                                                                    string.Equals(c.BusinessPhone, number, StringComparison.InvariantCultureIgnoreCase) ||
                                                                                    string.Equals(c.HomePhone, number, StringComparison.InvariantCultureIgnoreCase)) as ContactInfo;

                // The "as" cast gives null for a matching entry that is not a ContactInfo, so the
                // lookup then falls back to the given names.
                if (contactDetail != null)
                    return contactDetail.Name;
            }

            // get name from missed call item if contact is not found based on number
            if (!String.IsNullOrEmpty(name))
                return name;

            // get name from previous missed call item
            if (!String.IsNullOrEmpty(previousName))
                return previousName;

            // Only reached when the number found no contact and both names are null or empty.
            return "Unknown Caller";
        }

        /// <summary>
        /// Sets the given extension as primary and saves the state
        /// If the save fails reset the extension to non-primary and keep the previous as primary
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="previousExtension"></param>
        public async Task<bool> SetPrimaryExtension(ICdtExtensionViewModel extension, ICdtExtensionViewModel previousExtension)
        {
            // The flags are flipped before saving so that ToDto captures the new primary state.
            extension.IsPrimary = true;
            previousExtension.IsPrimary = false;

            var isSuccess = await ExtensionService.SaveAsync(extension.ToDto());

            if (isSuccess)
            {
                // The previous extension is saved only after the new one succeeds; its result is
                // not checked, so the return value reflects only the first save.
                await ExtensionService.SaveAsync(previousExtension.ToDto());
            }

            if (isSuccess)
            {
                // Each speed dial picks its default extension again now that the primary has
                // changed.
                foreach (ICdtSpeedDialViewModel speedDial in SpeedDials)
                {
                    speedDial.SetDefaultSelectedExtension();
                }
            }
            else
            {
                // The rollback restores both in-memory flags only; nothing is saved again.
                extension.IsPrimary = false;
                previousExtension.IsPrimary = true;
            }

            return isSuccess;
        }

        public void AcceptCallAsync(string appearanceC9Ref)
        {
            // Runs synchronously: the appearance with the matching C9RefNum is found and its
            // InvokeCommand is executed as if its button were pressed.
            var appearance = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.C9RefNum == appearanceC9Ref) as IUiButtonPressAware;
            // Does nothing if no appearance matches or it is not IUiButtonPressAware.
            appearance?.InvokeCommand.Execute(null);
        }
        public void SilenceCall(string appearanceC9Ref)
        {
            // Only the notification sound for that appearance is stopped; the call itself is left
            // as it is.
            _soundPlayer.StopNotification(appearanceC9Ref);
        }

        public void UnSubscribe(IList<ICdtExtensionViewModel> extensions)
        {
            // Each extension unsubscribes before the button store drops the connections for the
            // same extension IDs.
            foreach (var extension in extensions)
            {
                extension.UnSubscribe();
            }

            _buttonStore.Value.RemoveCdtConnections(extensions.Select(ex => ex.Id).ToList());
        }

        public void PlayTone(ICdtExtensionAppearanceModel appearance, string filename, double volume)
        {
            // The tone is tied to the appearance as leg one, with the file name and volume passed
            // through unchanged.
            var request = new CdtConferencePlayToneRequest
            {
                LegOneModel = appearance,
                FileName = filename,
                Volume = volume
            };

            _logService.Info($"Play Tone in {appearance.C9RefNum} - {filename} volume={volume}");
            _cdtInstantMessageService.RequestPlayTone(request);
        }

        public void UpdateRecording(ICdtExtensionAppearanceModel appearance)
        {
            // Sends the appearance's current IsRecordingOn value, so the caller sets that flag
            // before calling.
            var request = new CdtConferenceUpdateRecordingRequest
            {
                LegOneModel = appearance,
                Recording = appearance.IsRecordingOn
            };

            _logService.Info($"Update Recording State of {appearance.C9RefNum} - {request.Recording}");
            _cdtInstantMessageService.RequestUpdateRecording(request);
        }

        public void DisconnectFromSfu(ISfuActionResult result)
        {
            // Without a conference ID no request is sent.
            if (string.IsNullOrEmpty(result.ConferenceId))
            {
                return;
            }

            var query = new Dictionary<string, string>
            {
                {"cmd", "conference"},
                {"action", "sfu"},
                {"conferenceId", result.ConferenceId ?? "" }
            };

            // If some connections stay in the SFU, the conference is patched to keep just those
            // participants; otherwise the whole SFU conference is deleted.
            if (result.ConnectionsToRemainInSfu.Any())
            {
                var participantDto = new ParticipantsDto();

                foreach (var connection in result.ConnectionsToRemainInSfu)
                {
                    participantDto.Participants.Add(new C9Ref(connection.Id));
                }

                // CamelCaseNamingStrategy(false, true) camel-cases property names, even ones given
                // an explicit name, but leaves dictionary keys as they are.
                var jsonString = JsonConvert.SerializeObject(participantDto, new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy(false, true)
                    },
                });

                // The call is not awaited, so this method returns before the PATCH completes.
                _restCallService.PatchAsync<SocketResponseInfo>(query, "Failed to obtain CONF SFU info", jsonString, true);
            }
            else
            {
                _restCallService.DeleteAsync(query);
            }
        }

        public bool UseUnsupervisedConference { get; private set; }

        public IEnumerable<CallStatus> GetRemoteStatus()
        {
            // LINQ runs lazily, so the appearances are read again each time the result is
            // enumerated, not when this method is called.
            return Extensions.SelectMany(x => x.Appearances).Where(a => a.CanSendRemoteStatus()).Select(a => a.GetRemoteStatus());
        }

        public void UpdateIconOnIsProvisionedChange()
        {
            // The divert icon is shown when at least one extension is both provisioned and
            // diverting.
            UseCdtDivertIcon = Extensions.Any(x => x.IsProvisioned && x.DivertStatus);
        }

        public IDialToneConnection GetCloudDialToneLeg1()
        {
            // Passes the request straight to the connection store.
            return _connectionStore.GetCloudDialToneLeg1();
        }
    }
}
