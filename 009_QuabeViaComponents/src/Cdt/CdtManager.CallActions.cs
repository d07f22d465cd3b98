/*
 * Exposes call actions over the appearances of the manager's extensions. It finds appearances by
 * C9RefNum or by state, and passes the work on: hold requests go to the button store's connection
 * strategy, mute changes to the gateway service, tone and recording requests to the instant
 * message service, and SFU conference changes to the REST call service. It also keeps a
 * registration counter, resolves caller names from contacts, and switches the primary extension,
 * undoing the change if the save fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Extensions;
using DrameNix.Common.General;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.DialPadState;
using QuabeVia.Components.Cdt.Button;
using QuabeVia.Components.Cdt.SpeedDial;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.DialBoard.Matrix;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RemoteControl;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        #region Properties

        public ICdtExtensionAppearanceModel GetConnectionForDialToneOnDevice(AudioDeviceTarget deviceTarget)
        {
            // Searches extensions in order and takes the first appearance that is all-busy,
            // I-ringing or G-ringing on the requested audio device, or null when none matches.
            return Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => (a.State.IsAllBusy || a.State.IsIRing || a.State.IsGRing) && a.AudioDeviceType == deviceTarget);
        }

        public bool UseCdtDivertIcon
        {
            get => _useCdtDivertIcon;
            set => SetProperty(ref _useCdtDivertIcon, value);
        }

        public void UpdateRegistry(bool registered)
        {
            // Registrations are counted, not flagged: two registrations followed by one
            // unregistration leave RegisterCount at 1, so IsRegistered stays true until the count
            // drops to zero or below.
            if (registered)
                RegisterCount += 1;
            else
                RegisterCount -= 1;
            IsRegistered = RegisterCount > 0;
        }

        public void HoldCall(ICdtExtensionAppearanceModel button, InvokeSource invokeSource)
        {
            // Copies the user's remember-device-on-hold preference onto the button before the hold
            // request is built and handed to the button store's connection strategy.
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(button, CloudDialToneInvokeMode.HoldTheSelectedTarget, null, invokeSource, false, false));
        }

        public void ToggleMute(ICdtExtensionAppearanceModel appearance)
        {
            // Nothing is sent when the state does not allow muting.
            if (appearance.State.CanMute())
            {
                // Asks the gateway for the opposite of the current IsMuted; IsMuted itself is not
                // changed here.
                var isMute = !appearance.IsMuted;
                _gatewayService.MuteChannel(appearance.C9RefNum, isMute);
            }
        }

        public void ToggleMuteForce(ICdtExtensionAppearanceModel appearance, bool mute)
        {
            // Unlike ToggleMute, this skips the CanMute check and sends the given value as is.
            _gatewayService.MuteChannel(appearance.C9RefNum, mute);
        }

        public void DndToggled(bool on)
        {
            _soundPlayer.SetDialToneDoNotDisturb(on);
        }

        public void DisplayError(string message, bool allowToast = false, string toastMessage = "", string toastDetail = "")
        {
            _notificationService.ToastOrPublish(message, NotificationLevel.UserError, toastMessage, toastDetail, true, false, false, null, allowToast);
        }

        public ICdtExtensionViewModel GetPrimaryExtension()
        {
            // Falls back to the first outbound extension when none is marked primary, and returns
            // null when there are none.
            return OutboundExtensions.FirstOrDefault(e => e.IsPrimary) ?? OutboundExtensions.FirstOrDefault();
        }

        public string GetContactNameByNumber(string number, string name, string previousName)
        {
            if (!string.IsNullOrEmpty(number))
            {
                // Compares the number with each of the three phone fields, ignoring case; the
                // strings must otherwise match exactly.
                var contact = ContactsRepository.Contacts.FirstOrDefault(c => string.Equals(c.MobilePhone, number, StringComparison.InvariantCultureIgnoreCase) || string.Equals(c.BusinessPhone, number, StringComparison.InvariantCultureIgnoreCase) || string.Equals(c.HomePhone, number, StringComparison.InvariantCultureIgnoreCase));
                if (contact != null) return contact.Name;
            }

            // Order of precedence is contact name, then the given name, then previousName, then
            // "Unknown Caller"; e.g. an unmatched number with name "" and previousName "Ann" gives
            // "Ann".
            if (!string.IsNullOrEmpty(name)) return name;
            return !string.IsNullOrEmpty(previousName) ? previousName : "Unknown Caller";
        }

        public async Task<bool> SetPrimaryExtension(ICdtExtensionViewModel extension, ICdtExtensionViewModel previousExtension)
        {
            // Flags are flipped before saving so the DTOs carry the new primary state.
            extension.IsPrimary = true;
            previousExtension.IsPrimary = false;

            var isSuccess = await ExtensionService.SaveAsync(extension.ToDto());
            if (isSuccess)
            {
                // The previous extension is saved only after the new one saves, and this second
                // result does not change the returned value.
                await ExtensionService.SaveAsync(previousExtension.ToDto());
            }

            if (isSuccess)
            {
                foreach (var speedDial in SpeedDials)
                {
                    // Speed dials re-pick their default extension only after a successful save,
                    // since it now depends on the new primary.
                    speedDial.SetDefaultSelectedExtension();
                }
            }
            else
            {
                // Restores both flags when the first save fails, so the view matches what was
                // stored.
                extension.IsPrimary = false;
                previousExtension.IsPrimary = true;
            }

            return isSuccess;
        }

        public void AcceptCallAsync(string appearanceC9Ref)
        {
            // Runs synchronously by executing the matching appearance's InvokeCommand; an unknown
            // reference does nothing.
            var appearance = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.C9RefNum == appearanceC9Ref);
            appearance?.InvokeCommand.Execute(null);
        }

        public void SilenceCall(string appearanceC9Ref)
        {
            // Stops only the notification sound for that reference; the call itself keeps ringing
            // in state.
            _soundPlayer.StopNotification(appearanceC9Ref);
        }


        /// <summary>
        /// Will unsubscribe & remove all connections for each extension.
        /// </summary>
        public void UnSubscribe(IList<ICdtExtensionViewModel> extensions)
        {
            foreach (var extension in extensions)
            {
                extension.UnSubscribe();
            }

            // All extensions are unsubscribed first, then their connections are removed from the
            // button store in one call keyed by extension Id.
            _buttonStore.Value.RemoveCdtConnections(extensions.Select(ex => ex.Id).ToList());
        }

        public void PlayTone(ICdtExtensionAppearanceModel appearance, string filename, double volume)
        {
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
            var request = new CdtConferenceUpdateRecordingRequest
            {
                LegOneModel = appearance,
                Recording = appearance.IsRecordingOn
            };
            _logService.Info($"Update Recording State of {appearance.C9RefNum} - {request.Recording}");
            _cdtInstantMessageService.RequestUpdateRecording(request);
        }

        public void DisconnectFromSfu(CdtActionResult result)
        {
            // Without a conference id there is no SFU conference to change, so nothing is sent.
            if (string.IsNullOrEmpty(result.ConferenceId))
                return;

            var dictionary = new Dictionary<string, string>
            {
                {"cmd", "conference"},
                {"action", "sfu"},
                {"conferenceId", result.ConferenceId},
            };

            // When some connections stay in the SFU, the remaining participant list is PATCHed;
            // otherwise the whole SFU conference is DELETEd.
            if (result.ConnectionsToRemainInSfu.Any())
            {
                var o = new ParticipantsDto();
                foreach (var connection in result.ConnectionsToRemainInSfu)
                {
                    o.Participants.Add(new C9Ref(connection.Id));
                }
                // The naming strategy camel-cases property names even where names are given
                // explicitly, but leaves dictionary keys unchanged.
                var js = JsonConvert.SerializeObject(o, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy(false, true) } });
                _restCallService.PatchAsync<SocketResponseInfo>(dictionary, "Failed to obtain CONF SFU info", js);
            }
            else
            {
                _restCallService.DeleteAsync(dictionary);
            }
        }

        public bool UseUnsupervisedConference { get; private set; }

        public IEnumerable<CallStatus> GetRemoteStatus()
        {
            // Only appearances that pass CanSendRemoteStatus are reported; the query is lazy and
            // is re-run each time it is enumerated.
            return Extensions.SelectMany(x => x.Appearances).Where(a => a.CanSendRemoteStatus()).Select(a => a.GetRemoteStatus());
        }

        #endregion Properties

        private void OnConnectionAndChildren(CloudDialToneConnection connection, Action<CloudDialToneConnection, ICdtExtensionAppearanceModel> toCall)
        {
            // The underlying object is cast with as, so toCall receives null when it is not an
            // appearance model.
            toCall(connection, connection.Underlying as ICdtExtensionAppearanceModel);
            // Only direct children that are CloudDialToneConnection are visited; grandchildren are
            // not reached.
            foreach (var child in connection.Children.OfType<CloudDialToneConnection>())
            {
                toCall(child, child.Underlying as ICdtExtensionAppearanceModel);
            }
        }
    }
}
