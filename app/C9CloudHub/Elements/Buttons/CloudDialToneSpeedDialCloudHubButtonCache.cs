/*
 * Keeps a snapshot of one speed-dial dial-pad item and turns it into a button packet for the USB
 * button board. Sync copies the item's label, content, line appearance model, requesting flag,
 * always-box-on flag, Cdt state, priority, hold recall, privacy, audio device, extension, instance
 * and volume into cached fields, and reports whether any of them moved. ToCloudHubPacket then
 * reads only those cached values plus the hub storage to pick colours, blink, device text and
 * icons. The packet reflects only what the last Sync stored, so Sync must run before it for a
 * change to show.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using static C9CloudHub.Contracts.CloudHubSettings;


namespace C9CloudHub.Elements.Buttons
{
    public class CloudDialToneSpeedDialCloudHubButtonCache : CloudHubButtonCacheItem<CdtState, ICdtSpeedDialViewModel>
    {
        /// <summary>
        /// Copied from the contact's AlwaysBoxOn in Sync, and with no contact it keeps its last
        /// value. When no line appearance model is held, it switches the idle device text to the
        /// NonMulticastHoot default and puts BOX-ON in the right text.
        /// </summary>
        private bool _alwaysBoxOn;
        /// <summary>
        /// Last line appearance model seen in Sync. Null means no line is attached, which sends
        /// ToCloudHubPacket to the requesting/idle branch instead of the Cdt state branches.
        /// </summary>
        private ICdtExtensionAppearanceModel _appearanceModel;
        /// <summary>
        /// Both start empty and are joined into _rightText at the end of Sync.
        /// </summary>
        private string _extension = string.Empty;
        private string _instanceString = string.Empty;
        private bool _isRequesting;
        /// <summary>
        /// Right-hand info text, made of the extension followed by the instance suffix. It is
        /// rebuilt only when Sync detects a change.
        /// </summary>
        private string _rightText = string.Empty;

        public CloudDialToneSpeedDialCloudHubButtonCache(ICdtSpeedDialViewModel underlying) : base(underlying)
        {
        }

        /// <summary>
        /// Drives the recall blink in the IHold/AllHold and AllHeld branches, and is refreshed from
        /// the line appearance model in Sync.
        /// </summary>
        public bool IsHoldRecall { get; set; }

        /// <summary>
        /// Builds the packet in three steps. It first sets default colours and icons, then runs one
        /// branch of the if/else chain to override them, and finally encodes texts and icons into
        /// fixed-size fields. The chain checks registration first, then a missing model, then the
        /// Cdt state in a fixed order. Only the first matching branch runs, so a state that is both
        /// offline and ringing shows as offline.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = new ButtonUsbPacket
            {
                Header = ButtonUsbPacket.ButtonHeader,
                PageNumber = 1,
                ButtonNumber = (byte) buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            // Replaces the header from the initializer so that the event flag is set alongside the
            // button header.
            packet.Header = ButtonUsbPacket.ButtonHeader | ButtonUsbPacket.HeaderButtonEvent;
            var backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            var borderColor = backgroundColor;
            packet.InfoLeft.TextColor = packet.TextColor;

            // Default device text from the target last stored by Sync. Some branches replace it,
            // and the greyed branches blank it.
            var box = AudioDeviceTarget.ToShortString();

            var rightIcons = new List<Icon>();

            var rightInfoString = _rightText;

            var leftIcons = new List<Icon>();

            // Volume is only refreshed in Sync while a line appearance model exists, so the muted
            // icon needs both a model and a volume below 1. Otherwise the speed-dial icon is
            // shown. Either way leftIcons holds exactly one entry, which the greyed branches
            // overwrite at index 0.
            if (Volume < 1 && Underlying.LineAppearanceModel != null)
            {
                leftIcons.Add(Icon.VolumeMuted);
            }
            else
            {
                leftIcons.Add(Icon.Speedial);
            }

            if (IsPrivacy)
            {
                rightIcons.Add(Icon.LockButton);
            }


            // An unregistered hub overrides everything else, whatever the Cdt state: grey border
            // and text, no device text, the offline icon, no lock icon and no right text.
            if (!cloudHubService.Storage.IsCdtRegistered)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightGrey];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                box = string.Empty;
                leftIcons[0] = Icon.SpeeddialOffline;
                rightIcons.Clear();
                rightInfoString = string.Empty;
            }
            else if (_appearanceModel == null)
            {
                // With no line yet, a requesting button shows in-use and blinks. Otherwise it is
                // idle and shows the default device for the call type chosen by _alwaysBoxOn.
                if (_isRequesting)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Background];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Border];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.InUse_Blink, false);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Background];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Border];
                    if (_alwaysBoxOn)
                    {
                        box = cloudHubService.Storage.DefaultDeviceLookUp[CallType.NonMulticastHoot].ToShortString();
                    }
                    else
                    {
                        box = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
                    }
                }

                // BOX-ON replaces the extension text in both the requesting and the idle case.
                if (_alwaysBoxOn)
                {
                    rightInfoString = "BOX-ON";
                }
            }
            else if (ConnectionState.IsOffline)
            {
                // Same greyed look as the unregistered case, but this branch is only reached when
                // a line appearance model exists.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightGrey];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                box = string.Empty;
                leftIcons[0] = Icon.SpeeddialOffline;
                rightIcons.Clear();
                rightInfoString = string.Empty;
            }
            else if (ConnectionState.IsAllBusy)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Border];
            }
            else if (ConnectionState.IsUBusy)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RemoteActive_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RemoteActive_Border];
                // Remote use shows the default CloudDialTone device instead of the synced target,
                // and it blinks only when the storage flag allows.
                box = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(CloudHubSettings.Color.RemoteActive_Blink, false);
                }
            }
            else if (ConnectionState.IsPreRing || ConnectionState.IsPeerPreRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Border];
                packet = packet.ApplyBlink(CloudHubSettings.Color.InUse_Blink, false);
            }
            else if (ConnectionState.IsIRing || ConnectionState.IsGRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Border];
                packet = packet.ApplyBlink(CloudHubSettings.Color.InUse_Blink, false);
            }
            else if (ConnectionState.IsURing)
            {
                // Priority is copied from the extension view model in Sync, and it picks
                // critical-ring colours over normal ring colours.
                if (IsPriority)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.CriticalRing_Background];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.CriticalRing_Border];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.CriticalRing_Blink, false);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Ring_Background];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Ring_Border];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.Ring_Blink, false);
                }
            }
            else if (ConnectionState.IsIHold || ConnectionState.IsAllHold)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Border];
                if (IsHoldRecall)
                {
                    // The second argument is true only for the hold-recall blinks; the in-use,
                    // remote and ring blinks pass false.
                    packet = packet.ApplyBlink(CloudHubSettings.Color.HoldRecall_Blink, true);
                }
            }
            else if (ConnectionState.IsUTransferHold)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Border];
            }
            else if (ConnectionState.IsUConferenceHold)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold2_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold2_Border];
            }
            else if (ConnectionState.IsAllHeld)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold2_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold2_Border];
                if (IsHoldRecall)
                {
                    packet = packet.ApplyBlink(CloudHubSettings.Color.Hold2Recall_Blink, true);
                }

                // Shows the default CloudDialTone device rather than the synced target.
                box = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
            }
            else if (ConnectionState.IsITransferHold)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Border];
            }
            else if (ConnectionState.IsIConferenceHold)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Hold_Border];
            }
            else
            {
                // Any state not matched above falls back to idle colours.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Border];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;

            // Each text is cut to its own character limit taken from Constants.
            packet.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            packet.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            packet.InfoLeft.Info = box.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            packet.InfoRight.Info = rightInfoString.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, false);
            packet.InfoLeft.Opacity = 255;
            // The icon arrays hold one and two slots, and any slot with no icon stays zero. The
            // Take calls below keep the lists from overrunning them; here the lock is the only
            // right icon that can appear.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];
            var leftTaken = leftIcons.Take(1).ToList();
            var rightTaken = rightIcons.Take(2).ToList();

            for (var i = 0; i < leftTaken.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte) leftTaken[i];
            }

            for (var i = 0; i < rightTaken.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte) rightTaken[i];
            }

            return packet;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Compares each cached value with the underlying item, overwrites it when it differs, and
        /// returns true if at least one changed so the caller can resend the button. The line
        /// appearance model is stored first because the Cdt state and priority checks below read
        /// the stored copy.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var isChanged = false;

            var buttonContent = Underlying.ButtonContentString;

            // object.Equals accepts null on either side, so attaching or detaching a model counts
            // as a change.
            if (!object.Equals(_appearanceModel, Underlying.LineAppearanceModel))
            {
                _appearanceModel = Underlying.LineAppearanceModel;
                isChanged = true;
            }

            if (_isRequesting != Underlying.IsRequesting)
            {
                _isRequesting = Underlying.IsRequesting;
                isChanged = true;
            }

            var contactInfo = Underlying.Contact;

            // Without a contact, the always-box-on flag keeps its previous value.
            if (contactInfo != null)
            {
                if (_alwaysBoxOn != contactInfo.AlwaysBoxOn)
                {
                    _alwaysBoxOn = contactInfo.AlwaysBoxOn;
                    isChanged = true;
                }
            }

            // With no model, or a model whose state is null, ConnectionState keeps its last value.
            var underlyingState = ((ICdtStateHolder) _appearanceModel)?.State;
            CdtState value;
            if (underlyingState != null)
            {
                value = ((ICdtStateHolder) _appearanceModel).State;
                if (!ConnectionState.AreEqual(value))
                {
                    ConnectionState = value;
                    isChanged = true;
                }
            }


            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                isChanged = true;
            }

            if (_appearanceModel != null && IsPriority != _appearanceModel.ExtensionViewModel.Priority)
            {
                IsPriority = _appearanceModel.ExtensionViewModel.Priority;
                isChanged = true;
            }

            if (Underlying.LineAppearanceModel != null && IsHoldRecall != Underlying.LineAppearanceModel.IsHoldRecall)
            {
                IsHoldRecall = Underlying.LineAppearanceModel.IsHoldRecall;
                isChanged = true;
            }

            // While requesting, the item's Privacy flag is used. Otherwise the model's
            // ShowPrivacyLock wins, falling back to Privacy when there is no model.
            var isPrivacy = !Underlying.IsRequesting ? Underlying.LineAppearanceModel?.ShowPrivacyLock ?? Underlying.Privacy : Underlying.Privacy;

            if (IsPrivacy != isPrivacy)
            {
                IsPrivacy = isPrivacy;
                isChanged = true;
            }

            if (ButtonContent != buttonContent)
            {
                ButtonContent = buttonContent;
                isChanged = true;
            }

            // Device target rule: with no line, use the default CloudDialTone device. In a
            // resumable state, use the item's device if ShouldRememberDevice is on, otherwise the
            // default. In any other state, use the item's own device.
            if (Underlying.LineAppearanceModel == null)
            {
                if (cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone] != AudioDeviceTarget)
                {
                    AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone];
                    isChanged = true;
                }
            }
            else
            {
                if (ConnectionState.CanResume())
                {
                    var target = cloudHubService.Storage.ShouldRememberDevice
                        ? Underlying.AudioDeviceType
                        : cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone];
                    if (target != AudioDeviceTarget)
                    {
                        AudioDeviceTarget = target;
                        isChanged = true;
                    }
                }
                else if (AudioDeviceTarget != Underlying.AudioDeviceType)
                {
                    AudioDeviceTarget = Underlying.AudioDeviceType;
                    isChanged = true;
                }
            }

            var extension = Underlying.LineAppearanceModel?.ExtensionViewModel.ExtensionNumber ?? string.Empty;
            // A null model makes the comparison false, so the suffix is empty. For example,
            // InstanceId 3 gives x3, and with extension 204 the right text becomes 204x3.
            var instanceString = Underlying.LineAppearanceModel?.InstanceId > 0
                ? $"x{Underlying.LineAppearanceModel.InstanceId}"
                : string.Empty;

            if (_extension != extension)
            {
                _extension = extension;
                isChanged = true;
            }

            if (_instanceString != instanceString)
            {
                _instanceString = instanceString;
                isChanged = true;
            }

            // Volume is left untouched when there is no model, which the mute check in
            // ToCloudHubPacket relies on.
            if (Underlying.LineAppearanceModel != null && Volume != Underlying.LineAppearanceModel.GetVolume())
            {
                Volume = Underlying.LineAppearanceModel.GetVolume();
                isChanged = true;
            }

            // Both parts are compared above, so any change to them already sets isChanged and the
            // joined text stays current.
            if (isChanged) _rightText = _extension + _instanceString;

            return isChanged;
        }
    }
}
