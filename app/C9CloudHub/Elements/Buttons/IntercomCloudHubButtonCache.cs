/*
 * Keeps a cached copy of one intercom button's display state, taken from an intercom view model,
 * and turns it into two outputs: a USB button packet and a local-controller ButtonState. Sync
 * compares each cached field with the view model, copies any that differ and returns true if at
 * least one changed. The constructor subscribes to collection events that replace two snapshot
 * lists, and Sync reads those lists to rebuild the participant dictionary. ToCloudHubPacket reads
 * only cached fields and storage. ToSymButtonState also reads the reference number and call start
 * time straight from the view model.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.DialPadState;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9StateMachine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;

using Icon = C9CloudHub.Contracts.CloudHubSettings.Icon;
using C9CallTypes.Intercom;
using QuabeVia.Components.DialBoard.Button;

namespace C9CloudHub.Elements.Buttons
{
    /// <summary>
    /// Cached button state for an intercom view model; the base type supplies ConnectionState,
    /// Volume, labels, priority and privacy fields that the methods below read and write.
    /// </summary>
    public class IntercomCloudHubButtonCache : CloudHubButtonCacheItem<IntercomState, IntercomViewModelBase>
    {
        protected readonly IDispatcherProvider DispatcherProvider;

        /// <summary>
        /// Copied from Underlying.ReceiveCallState in Sync and shown as the right-hand info text of
        /// the USB packet through ToButtonString.
        /// </summary>
        public DrameNix.Common.DialPadState.Models.ReceiveCallMode ReceiveCallMode { get; set; }
        /// <summary>
        /// Only updated when the view model is a DynamicGroupIntercomViewModel; ToSymButtonState
        /// copies it only when it is not null.
        /// </summary>
        public string Note { get; set; }
        public bool IsMuted { get; set; }
        /// <summary>
        /// Changed only by Sync; when the state is UBusy it selects the purple muted colours
        /// instead of the orange ones.
        /// </summary>
        public bool IsIntercomMute { get; private set; }
        /// <summary>
        /// Keyed by the session's Unamef value; Sync swaps in a whole new dictionary when the
        /// contents differ rather than editing this one.
        /// </summary>
        public Dictionary<string, Participant> Participants { get; set; }

        /// <summary>
        /// A value type, so a copy taken out of the dictionary must be written back after it is
        /// changed, and the default Equals compares all five fields by value, which
        /// DictionariesAreEqual relies on.
        /// </summary>
        public struct Participant
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public bool IsMuted { get; set; }
            public string Email { get; set; }
            /// <summary>
            /// Stays at the enum's default for any session that no dynamic group member matches.
            /// </summary>
            public DynamicIntercomConnectionStatus ConnectionStatus { get; set; }
        }

        /// <summary>
        /// Starts as a copy of the view model's collection and is swapped for a new list on each
        /// collection event, never changed in place, so Sync always enumerates a stable copy.
        /// </summary>
        private List<Session> _participantsSnapshot = new List<Session>();
        /// <summary>
        /// Stays empty unless the view model is a DynamicGroupIntercomViewModel; replaced as a
        /// whole list on every MembersCollectionUpdated event.
        /// </summary>
        private List<IDynamicGroupCallMember> _callMembersSnapshot = new List<IDynamicGroupCallMember>();

        public IntercomCloudHubButtonCache(IntercomViewModelBase underlying, IDispatcherProvider dispatcherProvider)
            : base(underlying)
        {
            DispatcherProvider = dispatcherProvider;
            Participants = new Dictionary<string, Participant>();

            // Snapshot participant sessions so Sync reads a copy instead of
            // enumerating the live collection while it is being changed.
            underlying.Participants.CollectionChanged += (s, e) =>
            {
                // Only the field reference is replaced, so a foreach already running in Sync keeps
                // enumerating the list it started with.
                _participantsSnapshot = underlying.Participants.ToList();
            };
            // Taken after subscribing, so any change made after this point also raises the handler
            // and the snapshot is never older than the last change.
            _participantsSnapshot = underlying.Participants.ToList();

            if (underlying is DynamicGroupIntercomViewModel dynamicUnderlying)
            {
                dynamicUnderlying.MembersCollectionUpdated += () =>
                {
                    // ToList with the interface type argument stores the members as
                    // IDynamicGroupCallMember.
                    _callMembersSnapshot = dynamicUnderlying.Members.ToList<IDynamicGroupCallMember>();
                };
                _callMembersSnapshot = dynamicUnderlying.Members.ToList<IDynamicGroupCallMember>();
            }
        }

        /// <summary>
        /// Builds the USB packet in three steps: fixed defaults, then colours, blink and info text
        /// chosen by ConnectionState, then text and icons written into fixed-size byte fields.
        /// ButtonNumber is the index cast to a byte, so in an unchecked context 257 becomes 1.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            C9CloudHub.Contracts.Packets.ButtonUsbPacket packet = new ButtonUsbPacket()
            {
                Header = (byte)UsbRequestHeaders.UpdateButtonState,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.unknown],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.transparent],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            // Both colours are assigned in every branch of the state chain below, which the
            // compiler requires before they are used.
            uint buttonColors;
            uint borderColors;
            // Starts as the button's own audio target; Idle, URing and UBusy replace it with the
            // global intercom default, and Offline clears it.
            string device = AudioDeviceTarget.ToShortString();
            List<Icon> icons = new List<Icon>();
            string callDurationInfoRight = string.Empty;

            // Always holds exactly one icon, which lets the offline branch replace it by index.
            List<Icon> speakerIcon = new List<Icon>();
            // A volume of 0 shows speaker_off; any volume of 1 or above shows speaker.
            if (Volume < 1)
                speakerIcon.Add(Icon.speaker_off);
            else
                speakerIcon.Add(Icon.speaker);

            // priority
            if (IsPriority)
            {
                icons.Add(Icon.priority_high);
            }

            // receive call mode
            // get from new ReceiveCallMode property
            callDurationInfoRight = ReceiveCallMode.ToButtonString();

            // privacy
            if (IsPrivacy)
            {
                icons.Add(Icon.privacy_flag_on);
            }

            // offline
            if (ConnectionState.Equals(IntercomState.Offline))
            {
                buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.transparent];
                borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.offline];

                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.greySmoke];
                // Overwritten later from packet.TextColor, which this branch has also set to
                // greySmoke, so the result is the same.
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.greySmoke];

                device = string.Empty;
                callDurationInfoRight = string.Empty;
                speakerIcon[0] = Volume < 1 ? Icon.speaker_off_disabled : Icon.speaker_disabled;
                icons.Clear();
            }
            // idle
            else if (ConnectionState.Equals(IntercomState.Idle))
            {
                buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.grey];
                borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.greyLight1];

                // use global settings as this userID's dial grid device selector may not correspond
                device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            // callingMe
            else if (ConnectionState.Equals(IntercomState.URing))
            {
                // An incoming call blinks green when it has priority and orange when it does not.
                if (IsPriority)
                {
                    buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.idle];
                    borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.idleLighten];
                    // ApplyBlink's result is assigned back, so the later writes to packet go to
                    // the returned value.
                    packet = packet.ApplyBlink(CloudHubSettings.Color.greenBlink);
                }
                else
                {
                    buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.calling];
                    borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.callingDan];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.orangeBlink);
                }

                device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            // calling them
            else if (ConnectionState.Equals(IntercomState.IRing))
            {
                buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringing];
                borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringingLighten];
                packet = packet.ApplyBlink(CloudHubSettings.Color.yellowBlink);
            }
            // calling busy
            else if (ConnectionState.Equals(IntercomState.IBusy))
            {
                buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringing];
                borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringingLighten];
                packet = packet.ApplyBlink(CloudHubSettings.Color.yellowBlink);
            }
            // connected
            else if (ConnectionState.Equals(IntercomState.UBusy))
            {
                // UBusy uses the muted colours only for IsIntercomMute, not for the IsMuted
                // property.
                if (IsIntercomMute)
                {
                    buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.connectedMuted];
                    borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.connectedMutedLighten];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.purpleBlink);
                }
                else
                {
                    buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.calling];
                    borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.callingDan];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.orangeBlink);
                }

                // use global settings as this userID's dial grid device selector may not correspond
                device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            // default
            else
            {
                buttonColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringing];
                borderColors = CloudHubSettings.Colors[CloudHubSettings.Color.ringingLighten];
            }

            packet.BackgroundColor = buttonColors;
            packet.BorderColor = borderColors;
            // The left info text always takes the main text colour: greySmoke when offline and the
            // unknown colour otherwise.
            packet.InfoLeft.TextColor = packet.TextColor;
            packet.InfoLeft.Opacity = 255;

            // Each text field is converted with its own maximum length constant.
            packet.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            packet.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            packet.InfoLeft.Info = device.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            packet.InfoRight.Info = callDurationInfoRight.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);

            // One left icon slot and two right slots; any slot not filled below stays 0.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            List<Icon> iconsTrimmedL = speakerIcon.Take(1).ToList();
            // Right icons are added priority first and privacy second, so with both on the row is
            // [priority_high, privacy_flag_on]; a third icon would be cut by Take(2).
            List<Icon> iconsTrimmedR = icons.Take(2).ToList();

            for (int i = 0; i < iconsTrimmedL.Count; i++)
                packet.InfoLeft.Icon[i] = (byte)iconsTrimmedL[i];

            for (int i = 0; i < iconsTrimmedR.Count; i++)
                packet.InfoRight.Icon[i] = (byte)iconsTrimmedR[i];

            return packet;
        }

        /// <summary>
        /// Builds the local-controller ButtonState from the cached fields and participants, then
        /// sets ConnectionState and adjusts Device from the same state chain that the packet uses.
        /// </summary>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
           
            // CallStartTime is milliseconds since the Unix epoch in UTC; a start one second after
            // the epoch gives 1000.
            C9LocalController.Protocol.ButtonState buttonState = new C9LocalController.Protocol.ButtonState()
            {
                C9RefNumber = Underlying.C9RefNum,
                Type = C9LocalController.Protocol.ButtonType.Intercom,
                IsMuted = IsMuted,
                Volume = Volume,
                Device = AudioDeviceTarget.ToShortString(),
                CallStartTime = (Underlying.CallDurationStartTime.ToUniversalTime() 
                - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
            };
            // A null label, detail or note is left at whatever ButtonState sets by default instead
            // of being assigned.
            if(ButtonLabel != null)
                buttonState.Label = ButtonLabel;
            if(ButtonContent != null)
                buttonState.Detail = ButtonContent;
            if (Note != null)
                buttonState.Note = Note;

            // Each dictionary entry becomes one ButtonParticipant, and the dictionary key is sent
            // as UserName.
            foreach (var participant in Participants)
            {
                C9LocalController.Protocol.ButtonParticipant p = new C9LocalController.Protocol.ButtonParticipant()
                {
                    User = new C9LocalController.Protocol.IntercomUser()
                    {
                        UserName = participant.Key,
                        FirstName = participant.Value.FirstName,
                        LastName = participant.Value.LastName,
                    },
                    IsMuted = participant.Value.IsMuted
                };

                // Maps the three known statuses one to one; any other value is sent as
                // Unspecified.
                switch (participant.Value.ConnectionStatus)
                {
                    case DynamicIntercomConnectionStatus.Connected:
                        p.ConnectionStatus = C9LocalController.Protocol.IntercomConnectionStatus.Connected;     
                        break;
                
                    case DynamicIntercomConnectionStatus.Disconnected:
                        p.ConnectionStatus = C9LocalController.Protocol.IntercomConnectionStatus.Disconnected;
                        break;

                    case DynamicIntercomConnectionStatus.Pending:
                        p.ConnectionStatus = C9LocalController.Protocol.IntercomConnectionStatus.Pending;
                        break;
                    default:
                        p.ConnectionStatus = C9LocalController.Protocol.IntercomConnectionStatus.Unspecified;
                        break;
                }

                // A null email is sent as an empty string.
                p.User.Email = participant.Value.Email == null ? string.Empty : participant.Value.Email;
                buttonState.Participants.Add(p);
            }


            // offline
            if (ConnectionState.Equals(IntercomState.Offline))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.Offline;
                buttonState.Device = string.Empty;
            }
            // idle
            else if (ConnectionState.Equals(IntercomState.Idle))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.Idle;
                // use global settings as this userID's dial grid device selector may not correspond
                buttonState.Device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            // callingMe
            else if (ConnectionState.Equals(IntercomState.URing))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.URing;
            }
            // calling them
            else if (ConnectionState.Equals(IntercomState.IRing))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.IRing;
            }
            // calling busy
            else if (ConnectionState.Equals(IntercomState.IBusy))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.IBusy;
            }
            // connected
            else if (ConnectionState.Equals(IntercomState.UBusy))
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.UBusy;
            }
            // default
            else
            {
                buttonState.ConnectionState = C9LocalController.Protocol.ConnectionState.Unspecified;

                // use global settings as this userID's dial grid device selector may not correspond
                buttonState.Device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }

            return buttonState;
        }

        // ---------------------------------------------------------------
        // Sync
        // ---------------------------------------------------------------
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // Every field below is checked, so a single Sync picks up all pending differences at
            // once and returns true if any of them was copied.
            bool changed = false;

            if (!ConnectionState.AreEqual(Underlying.State))
            {
                ConnectionState = Underlying.State;
                changed = true;
            }
          
            if (IsIntercomMute != Underlying.IsIntercomMute)
            {
                IsIntercomMute = Underlying.IsIntercomMute;
                changed = true;
            }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                changed = true;
            }

            if (IsPriority != Underlying.Priority)
            {
                IsPriority = Underlying.Priority;
                changed = true;
            }

            if (ReceiveCallMode != Underlying.ReceiveCallState)
            {
                ReceiveCallMode = Underlying.ReceiveCallState;
                changed = true;
            }

            // Sync Participants
            Dictionary<string, Participant> participants = new Dictionary<string, Participant>();
            // Reads the snapshot taken in the constructor or at the last collection change.
            // Dictionary.Add throws on a repeated key, so two sessions with the same key abort the
            // whole Sync.
            foreach (var item in _participantsSnapshot)
            {
                // LastName comes from Uname and the key from Unamef. The participant counts as
                // muted when the mic is off or when Mute is not null.
                Participant participant = new Participant()
                {
                    FirstName = item.FirstName,
                    LastName = item.Uname,
                    IsMuted = !item.IsMicOn() || item.Mute != null
                };
                participants.Add(item.Unamef, participant);
            }

            // Group members only add details to sessions that already exist; a member with no
            // matching session is ignored, and a session with no matching member keeps a null
            // Email and the default status.
            if (Underlying is DynamicGroupIntercomViewModel dynamic)
            {
                // keep the note up to date
                if (Note != dynamic.Note)
                {
                    Note = dynamic.Note;
                    changed = true;
                }

                foreach (var item in _callMembersSnapshot)
                {
                    if (participants.TryGetValue(item.UserName, out Participant participant))
                    {
                        participant.ConnectionStatus = item.ConnectedStatus;
                        participant.Email = item.Email;
                        // Writes the changed struct copy back; without this the status and email
                        // would be lost.
                        participants[item.UserName] = participant;
                    }
                }
            }
           

            // Keeping the old dictionary when nothing changed means no change is reported for
            // participants.
            if (!DictionariesAreEqual(Participants, participants))
            {
                Participants = participants;
                changed = true;
            }

            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                changed = true;
            }

            // GetVolume is read twice, and the value stored is the second read.
            if (Volume != Underlying.GetVolume())
            {
                Volume = Underlying.GetVolume();
                changed = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                changed = true;
            }

            if (IsMuted != Underlying.IsMuted)
             {
                IsMuted = Underlying.IsMuted;
                changed = true;
             }

            return changed;
        }

        /// <summary>
        /// Equal only when both maps have the same count, the same keys in both directions, and a
        /// field-by-field equal Participant for every key; {a} against {b} has equal counts but
        /// fails the key check.
        /// </summary>
        private static bool DictionariesAreEqual(Dictionary<string, Participant> dict1, Dictionary<string, Participant> dict2)
        {
            // Check that both dictionaries have the same number of entries
            if (dict1.Count != dict2.Count)
                return false;

            // Check that both dictionaries have the same keys
            if (!dict1.Keys.All(dict2.ContainsKey) || !dict2.Keys.All(dict1.ContainsKey))
                return false;

            // Check that each key in dict1 has the same value in dict2
            return dict1.All(pair => pair.Value.Equals(dict2[pair.Key]));
        }
    }
}
