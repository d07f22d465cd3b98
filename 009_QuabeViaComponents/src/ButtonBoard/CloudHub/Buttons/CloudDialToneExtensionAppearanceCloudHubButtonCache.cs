/*
 * Keeps a cached copy of one extension-appearance model and renders it as a ButtonUsbPacket for
 * the cloud hub. Sync copies each watched value from Underlying into fields and base properties
 * and reports whether any of them changed. When something changed, Sync also rebuilds the
 * right-hand text from the extension and instance. ToCloudHubPacket reads only those cached values
 * plus hub storage settings to choose colors, blinking, icons and info text, so Sync has to run
 * first for the packet to match the model.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using C9StateMachine;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    /// <summary>
    /// Button cache item for one extension appearance, built on the base class with CdtState as the
    /// connection state type.
    /// </summary>
    public class CloudDialToneExtensionAppearanceCloudHubButtonCache: CloudHubButtonCacheItem<CdtState, ICdtExtensionAppearanceModel>
    {
        /// <summary>
        /// Last model reference seen by Sync; a different object, by Equals, marks the item dirty
        /// even if every other value matches.
        /// </summary>
        private ICdtExtensionAppearanceModel _model;

        private string _extension = string.Empty;

        private string _instanceString = string.Empty;

        /// <summary>
        /// Shown as the right info text; it is the extension followed by the instance string, for
        /// example "201" and "x3" give "201x3".
        /// </summary>
        private string _rightText = string.Empty;

        /// <summary>
        /// Self box-on takes priority over every call state except an unregistered hub when
        /// coloring the button.
        /// </summary>
        private CdtBoxState _selfBoxOnState;

        /// <summary>
        /// Peer box-on only changes the right info text to BOX-ON; it never changes colors.
        /// </summary>
        private CdtBoxState _peerBoxOnState;

        /// <summary>
        /// Only compared by reference in Sync to flag a change; packet rendering never reads it.
        /// </summary>
        private CloudDialToneStateMachine _stateMachine;

        /// <summary>
        /// When true, the button is drawn like self box-on, with a black background and box-on
        /// colors.
        /// </summary>
        private bool _joinedViaOther;

        /// <summary>
        /// Copied from the model by Sync; in held states it decides whether and how the button
        /// blinks.
        /// </summary>
        public bool IsHoldRecall { get; set; }

        /// <summary>
        /// Fields start as empty strings, so the first Sync with a non-empty extension or instance
        /// always reports dirty.
        /// </summary>
        public CloudDialToneExtensionAppearanceCloudHubButtonCache(ICdtExtensionAppearanceModel underlying) : base(underlying)
        {

        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {  
            // Starts as white text on an unblinking packet; the state branches below may replace
            // it with a blinking copy.
            var packet = new ButtonUsbPacket
            {
                Header = 1, //Not for button box, but for cloudhub
                PageNumber = 0x01,  //Not for button box, but for identity
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = Colors[Color.WHITE],
                BlinkBackgroundColor = Colors[Color.Black],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };
            // Sets the high bit on top of the initial header, so 1 becomes 0x81.
            packet.Header |= 0x80;

            var black = Colors[Color.Black];
            // The left info text starts in the packet text color; branches that recolor the text
            // set both together.
            packet.InfoLeft.TextColor = packet.TextColor;

            // Forwarding is only shown while idle; during any call the left side keeps the audio
            // target.
            var isFwd = DivertStatus && ConnectionState.IsIdle;
            uint borderColor;
            uint backgroundColor;
            var infoLeft = isFwd ? "FWD" : AudioDeviceTarget.ToShortString();

            List<Icon> rightIconsList = new List<Icon>();
            var infoRight = _rightText;

            List<Icon> leftIconsList = new List<Icon>();
            // Exactly one left icon is always added, so the disabled branches can replace index 0
            // later.
            if (isFwd)
            {
                leftIconsList.Add(Icon.PhoneForward);
            }
            else if (Volume < 1)
            {
                leftIconsList.Add(Icon.MuteSpeaker);
            }
            else
            {
                leftIconsList.Add(Icon.Speaker);
            }

            if (IsPrivacy)
            {
                rightIconsList.Add(Icon.ExtensionLocked);
            }
            if (IsPriority)
            {
                // The priority star appears only when idle or when an incoming ring is in
                // progress.
                if (ConnectionState.IsIdle || ConnectionState.IsURing)
                {
                    rightIconsList.Add(Icon.PriorityStar);
                }
            }


            // Branches are checked in order and the first match wins, so an unregistered hub greys
            // the button out whatever the box-on or call state.
            if (!cloudHubService.Storage.IsCdtRegistered)
            {
                backgroundColor = black;
                borderColor = Colors[Color.CdtNotRegistered];
                packet.TextColor = Colors[Color.CdtRegisteredDarkGrey];
                packet.InfoLeft.TextColor = Colors[Color.CdtRegisteredDarkGrey];
                infoLeft = string.Empty;
                // With Volume 0 the icon becomes MuteSpeakerDisabled; with 1 or more it becomes
                // SpeakerDisabled.
                leftIconsList[0] = Volume < 1 ? Icon.MuteSpeakerDisabled : Icon.SpeakerDisabled;
                // Privacy lock and priority star are dropped, and the right text is blanked; the
                // BOX-ON check below can still set it again.
                rightIconsList.Clear();
                infoRight = string.Empty;
            }
            else if (_selfBoxOnState == CdtBoxState.BoxOn)
            {
                backgroundColor = black;
                borderColor = Colors[Color.CdtBoxOn];
                packet.TextColor = Colors[Color.CdtBoxOn];
                packet.InfoLeft.TextColor = Colors[Color.CdtBoxOn];
            }
            else if (_joinedViaOther)
            {
                backgroundColor = black;
                borderColor = Colors[Color.CdtBoxOn];
                packet.TextColor = Colors[Color.CdtBoxOn];
                packet.InfoLeft.TextColor = Colors[Color.CdtBoxOn];
            }
            else if (ConnectionState.IsIdle)
            {
                backgroundColor = Colors[Color.CdtIdle];
                borderColor = Colors[Color.CdtIdleBorder];
                if (!DivertStatus)
                {
                    // When idle and not diverted, the left text shows the default intercom device
                    // instead of the cached audio target; when diverted it stays "FWD".
                    infoLeft = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
                }
            }
            else if (ConnectionState.IsOffline)
            {
                backgroundColor = black;
                borderColor = Colors[Color.CdtNotRegistered];
                packet.TextColor = Colors[Color.CdtRegisteredDarkGrey];
                packet.InfoLeft.TextColor = Colors[Color.CdtRegisteredDarkGrey];
                infoLeft = string.Empty;
                leftIconsList[0] = Volume < 1 ? Icon.MuteSpeakerDisabled : Icon.SpeakerDisabled;
                rightIconsList.Clear();
                infoRight = string.Empty;
            }
            else if (ConnectionState.IsAllBusy)
            {
                backgroundColor = Colors[Color.CdtInUse];
                borderColor = Colors[Color.CdtInUseBorder];
            }
            else if (ConnectionState.IsUBusy)
            {
                backgroundColor = Colors[Color.CdtCallingMe];
                borderColor = Colors[Color.CdtCallingMeBorder];
                infoLeft = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
                // Blinking for a remote busy call depends on a hub setting; without it the button
                // stays steady.
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    // ApplyBlink returns a packet, so the result must be assigned back or the
                    // blink is lost.
                    packet = packet.ApplyBlink(Color.CdtCallingMeBusyIcon);
                }

            }
            else if (ConnectionState.IsPreRing)
            {
                backgroundColor = Colors[Color.CdtInUse];
                borderColor = Colors[Color.CdtInUseBorder];
                packet = packet.ApplyBlink(Color.CdtCallingOriginatingBusyIcon);
            }
            else if (ConnectionState.IsPeerInitiated || ConnectionState.IsPeerPreRing || ConnectionState.IsPeerRing)
            {
                backgroundColor = Colors[Color.CdtCallingMe];
                borderColor = Colors[Color.CdtCallingMeBorder];
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(Color.CdtCallingMeBusyIcon);
                }
            }
            else if (ConnectionState.IsIRing || ConnectionState.IsGRing)
            {
                backgroundColor = Colors[Color.CdtInUse];
                borderColor = Colors[Color.CdtInUseBorder];
                packet = packet.ApplyBlink(Color.CdtCallingOriginatingBusyIcon);
            }
            else if (ConnectionState.IsURing)
            {
                // An incoming ring uses separate priority colors and blink icon when the extension
                // is marked priority.
                if (IsPriority)
                {
                    backgroundColor = Colors[Color.CdtCallingMePriorityIdle];
                    borderColor = Colors[Color.CdtCallingMePriorityIdleBorder];
                    packet = packet.ApplyBlink(Color.CdtCallingIncomingPriorityIdleIcon);
                    
                }
                else
                {
                    backgroundColor = Colors[Color.CdtCallingMeIdle];
                    borderColor = Colors[Color.CdtCallingMeIdleBorder];
                    packet = packet.ApplyBlink(Color.CdtCallingIncomingIdleIcon);
                    
                }
            }
            else if (ConnectionState.IsIHold || ConnectionState.IsAllHold)
            {
                backgroundColor = Colors[Color.CdtHeld];
                borderColor = Colors[Color.CdtHeldBorder];
                if (IsHoldRecall)
                {
                    // Held calls blink only on hold recall; otherwise they show held colors
                    // without blinking.
                    packet = packet.ApplyBlink(Color.CdtRecallHeldIcon, true);
                }
            }
            else if (ConnectionState.IsUTransferHold)
            {
                backgroundColor = Colors[Color.CdtHeldMe];
                borderColor = Colors[Color.CdtHeldMeBorder];
                infoLeft = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
                packet = packet.ApplyBlink(Color.CdtIncomingXferIcon);
            }
            else if (ConnectionState.IsUConferenceHold)
            {
                backgroundColor = Colors[Color.CdtHeldMe];
                borderColor = Colors[Color.CdtHeldMeBorder];
                infoLeft = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
                packet = packet.ApplyBlink(Color.CdtIncomingXferIcon);
            }
            else if (ConnectionState.IsAllHeld)
            {
                backgroundColor = Colors[Color.CdtHeldMe];
                borderColor = Colors[Color.CdtHeldMeBorder];
                // Unlike the transfer and conference hold cases, IsHoldRecall is passed into the
                // blink here.
                packet = packet.ApplyBlink(Color.CdtIncomingXferIcon, IsHoldRecall);
                infoLeft = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            else if (ConnectionState.IsITransferHold)
            {
                backgroundColor = Colors[Color.CdtHeld];
                borderColor = Colors[Color.CdtHeldBorder];
            }
            else if (ConnectionState.IsIConferenceHold)
            {
                backgroundColor = Colors[Color.CdtHeld];
                borderColor = Colors[Color.CdtHeldBorder];
            }
            else
            {
                // Any state not matched above is drawn with idle colors.
                backgroundColor = Colors[Color.CdtIdle];
                borderColor = Colors[Color.CdtIdleBorder];
            }

            // Runs after all branches, so BOX-ON replaces whatever right text a branch left,
            // including the blank text of the unregistered and offline cases.
            if(_peerBoxOnState == CdtBoxState.BoxOn || _selfBoxOnState == CdtBoxState.BoxOn)
            {
                infoRight = "BOX-ON";
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;

            // Each text is converted with its own byte length: 18 for the label, 25 for the
            // detail, 4 for the left info and 10 for the right info.
            packet.Label = ButtonLabel.GetBytes(18, true);
            packet.Detail = ButtonContent.GetBytes(25, true);
            packet.InfoLeft.Info = infoLeft.GetBytes(4, true);
            packet.InfoRight.Info = infoRight.GetBytes(10);
            packet.InfoLeft.Opacity = 255;

            // Fixed icon slots, one on the left and two on the right; Take caps each list to its
            // slot count, and unfilled slots stay zero.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];
            List<Icon> truncatedLeftIcons = leftIconsList.Take(1).ToList();
            List<Icon> truncatedRightIcons = rightIconsList.Take(2).ToList();
            for (int i = 0; i < truncatedLeftIcons.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)truncatedLeftIcons[i];
            }
            for (int i = 0; i < truncatedRightIcons.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)truncatedRightIcons[i];
            }

            return packet;
        }

        /// <summary>
        /// Always returns null; this item produces no sym button state.
        /// </summary>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Compares each model value with its cached copy, updates the copy when it differs, and
        /// returns true if at least one changed.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {

            var isDirty = false;

            // Privacy and content are read once up front and compared later.
            var privacy = Underlying.ShowPrivacyLock;
            var content = Underlying.ButtonContentString;

            if (!Equals(_model, Underlying))
            {
                _model = Underlying;
                isDirty = true;
            }

            // Connection state is compared with AreEqual rather than by reference.
            if (!Underlying.State.AreEqual(ConnectionState))
            {
                ConnectionState = Underlying.State;
                isDirty = true;
            }

            var label = Underlying.ButtonLabel;
            if (ButtonLabel != label)
            {
                ButtonLabel = label;
                isDirty = true;

            }

            if (IsPriority != Underlying.ExtensionViewModel.Priority)
            {
                IsPriority = Underlying.ExtensionViewModel.Priority;
                isDirty = true;
            }

            if (IsHoldRecall != Underlying.IsHoldRecall)
            {
                IsHoldRecall = Underlying.IsHoldRecall;
                isDirty = true;
            }

            if (IsPrivacy != privacy)
            {
                IsPrivacy = privacy;
                isDirty = true;

            }

            if (ButtonContent != content)
            {
                ButtonContent = content;
                isDirty = true;

            }

            if (_selfBoxOnState != Underlying.SelfBoxOnState)
            {
                _selfBoxOnState = Underlying.SelfBoxOnState;
                isDirty = true;
            }

            if (_peerBoxOnState != Underlying.PeerBoxOnState)
            {
                _peerBoxOnState = Underlying.PeerBoxOnState;
                isDirty = true;
            }

            // Reference comparison: a new state machine instance counts as a change.
            var stateMachine = Underlying.StateMachine;
            if (_stateMachine != stateMachine)
            {
                _stateMachine = stateMachine;
                isDirty = true;
            }

            var joinedViaOther = Underlying.JoinedUnsupervisedViaOther;
            if (_joinedViaOther != joinedViaOther)
            {
                _joinedViaOther = joinedViaOther;
                isDirty = true;
            }

            

            

            // While the call can be resumed, the target is the model's remembered device if
            // ShouldRememberDevice is on, otherwise the default intercom device; in all other
            // states it follows the model directly.
            if (ConnectionState.CanResume())
            {
                var desiredAudioDeviceTarget = cloudHubService.Storage.ShouldRememberDevice ? Underlying.AudioDeviceType: cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom];
                
                if (desiredAudioDeviceTarget != AudioDeviceTarget)
                {
                    AudioDeviceTarget = desiredAudioDeviceTarget;
                    isDirty = true;
                }
            }
            else if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                isDirty = true;
            }

            var extension = Underlying.ExtensionViewModel.ExtensionNumber;
            // The instance id gets an "x" prefix, so InstanceId 3 becomes "x3".
            var instanceString = $"x{Underlying.InstanceId}";

            if (_extension != extension)
            {
                _extension = extension;
                isDirty = true;

            }

            if (_instanceString != instanceString)
            {
                _instanceString = instanceString;
                isDirty = true;

            }

            // GetVolume is called once to compare and again to store.
            if (Volume != Underlying.GetVolume())
            {
                Volume = Underlying.GetVolume();
                isDirty = true;
            }

            if (DivertStatus != Underlying.ExtensionViewModel.DivertStatus)
            {
                DivertStatus = Underlying.ExtensionViewModel.DivertStatus;
                isDirty = true;
            }

            // The right text is rebuilt on any change, including changes unrelated to the
            // extension or instance, which gives the same text when those two are unchanged.
            if (isDirty)
            {
                _rightText = _extension + _instanceString;
            }

            return isDirty;
        }
    }
}
