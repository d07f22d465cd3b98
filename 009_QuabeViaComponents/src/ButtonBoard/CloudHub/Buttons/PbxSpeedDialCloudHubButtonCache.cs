/*
 * Keeps a cached copy of a PBX speed-dial button's visible state and turns it into a button packet
 * for the cloud hub display. Sync compares the underlying view model and its call model against
 * the cached fields, copies over whatever differs and reports whether anything changed.
 * ToCloudHubPacket then builds the packet from those cached fields, choosing colors, blinking,
 * icons and the small info texts from the registration state and the call state. The packet
 * reflects what the last Sync call cached, except for the null-call check and the hold-recall
 * flag, which are read straight from the underlying call model.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    using MineTra.Contracts;
    using DalbeDex.Common;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using DrameNix.Common.Pbx.Models;
    using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
    using QuabeVia.Components.ExtensionAppearances;
    using QuabeVia.Components.Pbx;
    using System.Collections.Generic;
    using System.Linq;

    public class PbxSpeedDialCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, IPbxSpeedDialViewModel>
    {
        /// <summary>
        /// Extension of the current call, or empty when there is no call; Sync joins it with
        /// _instanceString to build _rightText.
        /// </summary>
        private string _extension = string.Empty;
        private string _instanceString = string.Empty;
        /// <summary>
        /// Text for the right info area, rebuilt from _extension and _instanceString only when Sync
        /// sees a change; for example, extension "201" with an empty instance string gives "201".
        /// </summary>
        private string _rightText = string.Empty;

        /// <summary>
        /// Last call model seen by Sync, used to detect when a call appears, disappears or is
        /// replaced by another.
        /// </summary>
        private ICallModel? _callModel;

        public PbxSpeedDialCloudHubButtonCache(IPbxSpeedDialViewModel underlying)
            : base(underlying)
        {
        }

        /// <summary>
        /// Sync sets this only while the call is in Hold or Transferred; ToCloudHubPacket reads
        /// hold recall from the underlying call model instead of this property.
        /// </summary>
        public bool IsHoldRecall { get; set; } = false;

        public override object? ToCloudHubPacket(ICloudHubService? cloudHubService, int buttonPageIndex)
        {
            // State and hold recall come from the live call model, not the cached fields, so a
            // call that is gone since the last Sync takes the idle branch below whenever the hub
            // is registered.
            var state = this.Underlying.CallModel?.CallState;
            var isHoldRecall = this.Underlying.CallModel?.IsHoldRecall;

            // TextColors, Border and label needed in all cases, so set up the uninitialized packet at the beginning of the method
            ButtonUsbPacket packet = new ButtonUsbPacket()
            {
                Header = HeaderSection.ButtonInfoNoPager,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = Colors[Color.Metallic_Silver],
                BlinkBackgroundColor = Colors[Color.Off],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            packet.Header |= HeaderSection.OverrideButtonBackground;

            var offColor = Colors[Color.Off];

            packet.InfoLeft.TextColor = packet.TextColor;
            // Starts from the cached device target; several branches below replace it with the
            // default C2C device or blank it.
            var audioDeviceString = this.AudioDeviceTarget.ToShortString();
            List<Icon> infoRightIcons = new List<Icon>();
            string rightText = this._rightText;

            List<Icon> infoLeftIcons = new List<Icon>();

            // The muted headset shows only while a call exists and the cached volume is below 1,
            // so volume 0 with no call still shows the plain headset. The left list always holds
            // exactly one icon here, which later branches overwrite by index.
            if (this.Volume < 1 && this.Underlying.CallModel != null)
            {
                infoLeftIcons.Add(Icon.HeadSetMuted);
            }
            else
            {
                // Always add the headset icon if we're not muted
                infoLeftIcons.Add(Icon.HeadSet);
            }

            // Overlay our icon to state mapping
            if (this.IsPrivacy)
            {
                infoRightIcons.Add(Icon.Privacy);
            }

            if (this.IsPriority)
            {
                infoRightIcons.Add(Icon.Star_Red);
            }

            // Branches are checked in order, so an unregistered hub overrides every call state,
            // and a missing live call state is handled before the cached ConnectionState is
            // consulted.
            uint backgroundColor;
            uint borderColor;

            // set up icon and button colors according to the state we're in
            if (!cloudHubService.Storage.IsC2CRegistered)
            {
                // Unregistered gives a greyed-out button with the unregistered headset icon, and
                // the right icons, right text and device text are all cleared.
                backgroundColor = Colors[Color.Off];
                borderColor = Colors[Color.Dark_Gray];
                packet.TextColor = Colors[Color.Medium_Gray];
                packet.InfoLeft.TextColor = Colors[Color.Medium_Gray];
                audioDeviceString = string.Empty;
                infoLeftIcons[0] = Icon.HeadSetUnregistered;
                infoRightIcons.Clear();
                rightText = string.Empty;
            }
            else if (state is null)
            {
                // No live call state gives a neutral grey button that shows the default C2C
                // device.
                backgroundColor = Colors[Color.Grey05];
                borderColor = Colors[Color.Metallic_Silver];
                audioDeviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C].ToShortString();
            }
            else if (this.ConnectionState.Equals(CallUiStates.NotInCall))
            {
                // The cached state says no call while the live call model still has a state: this
                // uses the same greyed look as unregistered, but the headset icon still follows
                // the volume.
                backgroundColor = Colors[Color.Off];
                borderColor = Colors[Color.Dark_Gray];
                packet.TextColor = Colors[Color.Medium_Gray];
                packet.InfoLeft.TextColor = Colors[Color.Medium_Gray];
                audioDeviceString = string.Empty;
                infoLeftIcons[0] = this.Volume < 1 ? Icon.HeadSetMuted : Icon.HeadSet;
                infoRightIcons.Clear();
                rightText = string.Empty;
            }
            else if (this.ConnectionState.Equals(CallUiStates.Connecting))
            {
                backgroundColor = Colors[Color.Yellow];
                borderColor = Colors[Color.Dark_Yellow];
            }
            else if (this.ConnectionState.Equals(CallUiStates.Ringing))
            {
                // Ringing blinks only when remote active button flashing is enabled in storage.
                backgroundColor = Colors[Color.Red];
                borderColor = Colors[Color.Dark_Red];
                audioDeviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C].ToShortString();

                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(Color.Dark_Red, false);
                }
            }
            else if (this.ConnectionState.Equals(CallUiStates.Dialing))
            {
                backgroundColor = Colors[Color.Yellow];
                borderColor = Colors[Color.Dark_Yellow];
                packet = packet.ApplyBlink(Color.Yellow_30, false);
            }
            else if (this.ConnectionState.Equals(CallUiStates.Ended))
            {
                // An ended priority call stays red and other ended calls turn purple; both blink
                // and show the default C2C device.
                if (this.IsPriority)
                {
                    backgroundColor = Colors[Color.Red];
                    borderColor = Colors[Color.Dark_Red];
                    packet = packet.ApplyBlink(Color.Red_30, false);
                }
                else
                {
                    backgroundColor = Colors[Color.TeamsPurple];
                    borderColor = Colors[Color.Dark_TeamsPurple];
                    packet = packet.ApplyBlink(Color.TeamsPurple_30, false);
                }

                audioDeviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C].ToShortString();
            }
            else if (this.ConnectionState.Equals(CallUiStates.Transferring))
            {
                backgroundColor = Colors[Color.Yellow];
                borderColor = Colors[Color.Dark_Yellow];
                packet = packet.ApplyBlink(Color.Yellow_30, false);
            }
            else if (this.ConnectionState.Equals(CallUiStates.Bridging))
            {
                backgroundColor = Colors[Color.Yellow];
                borderColor = Colors[Color.Dark_Yellow];
                packet = packet.ApplyBlink(Color.Yellow_30, false);
                audioDeviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C].ToShortString();
            }
            else if (this.ConnectionState.Equals(CallUiStates.Waiting))
            {
                // Call has been moved to waiting, some action to make the user notice must be taken
                backgroundColor = Colors[Color.Yellow];
                borderColor = Colors[Color.Dark_Yellow];
                // Unlike Dialing, Transferring and Bridging, Waiting passes true as the second
                // ApplyBlink argument.
                packet = packet.ApplyBlink(Color.Yellow_30, true);
            }
            else if (this.ConnectionState.Equals(CallUiStates.Hold))
            {
                // Green
                backgroundColor = Colors[Color.Green];
                borderColor = Colors[Color.Dark_Green];
                // Hold blinks only on hold recall; a plain hold stays solid green.
                if (isHoldRecall == true)
                {
                    packet = packet.ApplyBlink(Color.Green_30, true);
                }
            }
            else if (this.ConnectionState.Equals(CallUiStates.Transferred))
            {
                backgroundColor = Colors[Color.Metallic_Green];
                borderColor = Colors[Color.Dark_Metallic_Green];
                // Transferred always blinks, and the second ApplyBlink argument follows the live
                // hold-recall flag.
                packet = packet.ApplyBlink(Color.Metallic_Green_30, isHoldRecall == true);
                audioDeviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C].ToShortString();
            }
            else if (this.ConnectionState.Equals(CallUiStates.TransferComplete))
            {
                backgroundColor = Colors[Color.Green];
                borderColor = Colors[Color.Dark_Green];
            }
            else if (this.ConnectionState.Equals(CallUiStates.Conference))
            {
                backgroundColor = Colors[Color.Green];
                borderColor = Colors[Color.Dark_Gray];
            }
            else
            {
                // gray - maybe we've never seen this before lets use dark gray
                backgroundColor = Colors[Color.Dark_Gray];
                borderColor = Colors[Color.Medium_Gray];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            // Label and detail come from the fields cached by Sync; the detail is the display
            // number stored in ButtonContent.
            packet.Label = this.ButtonLabel.GetBytes(18, true);
            packet.Detail = this.ButtonContent.GetBytes(25, true);

            packet.InfoLeft.Info = audioDeviceString.GetBytes(4, true);
            packet.InfoRight.Info = rightText.GetBytes(10, false);
            packet.InfoLeft.Opacity = 255;
            // There is one icon slot on the left and two on the right; any slot without an icon
            // keeps the byte value 0.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];
            // Take trims the lists to the slot counts, so with privacy and priority both set, both
            // right slots are filled, and any extra icon would be dropped instead of writing past
            // the array.
            var infoLeftBytes = infoLeftIcons.Take(1).ToList();
            var infoRightBytes = infoRightIcons.Take(2).ToList();

            for (int i = 0; i < infoLeftBytes.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)infoLeftBytes[i];
            }

            for (int i = 0; i < infoRightBytes.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)infoRightBytes[i];
            }

            return packet;
        }

        /// <summary>
        /// Speed-dial buttons produce no sym button state.
        /// </summary>
        public override object? ToSymButtonState(ICloudHubService? cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Returns true when any cached field differed from the underlying model and was updated.
        /// </summary>
        public override bool Sync(ICloudHubService? cloudHubService)
        {
            bool changed = false;
            var callmodel = this.Underlying.CallModel;
            // Privacy is false whenever there is no call; otherwise the call model decides, given
            // whether storage marks the system as Cisco.
            var privacy = callmodel is not null && callmodel.GetPbxSpeedDialPrivacy(cloudHubService.Storage.IsCisco);
            // The display number for the detail text is computed from the call model and the
            // underlying contact, even when the call model is null.
            string rightText = this.Underlying.CallModel.CallModelDisplayNumber(this.Underlying.Contact);

            // First check for updates to callmodel
            if (this._callModel is not null && callmodel is null
                     || this._callModel is null && callmodel is not null
                     || (this._callModel is not null && !this._callModel.Equals(callmodel)))
            {
                // Important - this if statement structure hurts my head and literally everyone else's as well.
                // Essentially, if the line states are different or one is defined and other is not we
                // changed our call state, OR if there is no longer a call model we changed our states
                this._callModel = callmodel;
                // This covers three cases: a call appeared, a call vanished, or a different call
                // model by Equals. Two nulls count as no change.
                changed = true;
            }

            // Null callmodel needs to have its callstate cleared. Callmodel represents a call.
            // No callmodel == no call == no call state.
            if (this._callModel is null && changed)
            {
                // This runs only on the transition to no call, because at this point changed holds
                // only the call-model result.
                this.ConnectionState = CallUiStates.NotInCall;
            }

            // If we've been configured to reach out to a call model and our state is different then update it
            if ((this._callModel is not null) && !(this.ConnectionState.AreEqual(this._callModel.CallState)))
            {
                // Call state changes on the same call model instance are copied here.
                this.ConnectionState = this._callModel.CallState;
                changed = true;
            }

            if (this.ButtonLabel != this.Underlying.ButtonLabel)
            {
                this.ButtonLabel = this.Underlying.ButtonLabel;
                changed = true;
            }

            if (this.Underlying.SelectedExtension is not null && this.IsPriority != this.Underlying.SelectedExtension.Priority)
            {
                // Priority follows the selected extension; with no extension selected, the
                // previous value is kept.
                this.IsPriority = this.Underlying.SelectedExtension.Priority;
                changed = true;
            }

            if (this._callModel is not null)
            {
                // Hold recall is tracked only in Hold and Transferred; in other states the last
                // value is kept.
                if (this.ConnectionState == CallUiStates.Hold
                    || this.ConnectionState == CallUiStates.Transferred)
                {
                    if (this.IsHoldRecall != this._callModel.IsHoldRecall)
                    {
                        this.IsHoldRecall = this._callModel.IsHoldRecall;
                        changed = true;
                    }
                }
            }

            if (privacy != this.IsPrivacy)
            {
                this.IsPrivacy = privacy;
                changed = true;
            }

            if (this.ButtonContent != rightText)
            {
                this.ButtonContent = rightText;
                changed = true;
            }

            // With no call, the device follows the default C2C device. On hold, ToPbxDeviceTarget
            // picks the device from the remember-device setting, the state, the default C2C device
            // and the call's own device. In any other call state, the call's device is used
            // directly.
            if (callmodel is null)
            {
                // C2C
                if (cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C] != this.AudioDeviceTarget)
                {
                    this.AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C];
                    changed = true;
                }
            }
            else if (callmodel.CallState == CallUiStates.Hold)
            {
                var expectedDeviceTarget = C2CExtensions.ToPbxDeviceTarget(cloudHubService.Storage.ShouldRememberDevice, callmodel.CallState, cloudHubService.Storage.DefaultDeviceLookUp[CallType.C2C], callmodel.DeviceTarget);

                if (expectedDeviceTarget != this.AudioDeviceTarget)
                {
                    this.AudioDeviceTarget = expectedDeviceTarget;
                    changed = true;
                }
            }
            else if (this.AudioDeviceTarget != callmodel.DeviceTarget)
            {
                this.AudioDeviceTarget = callmodel.DeviceTarget;
                changed = true;
            }

            // With no call, the extension is empty and InstanceConverter receives null for all
            // three arguments.
            string extensionRightText = callmodel?.Extension ?? string.Empty;
            var newInstanceString = C2CExtensions.InstanceConverter(callmodel?.ExtendedSipInstances, callmodel?.CallInstanceId, callmodel?.NonCiscoDisplayInstanceId);

            if (this._extension != extensionRightText)
            {
                this._extension = extensionRightText;
                changed = true;
            }

            if (this._instanceString != newInstanceString)
            {
                this._instanceString = newInstanceString;
                changed = true;
            }

            // Volume is copied only while a call exists, so it keeps its last value after the call
            // ends and still feeds the headset icon choice in the packet.
            if (this.Underlying.CallModel is not null && this.Volume != this.Underlying.CallModel.Volume)
            {
                this.Volume = this.Underlying.CallModel.Volume;
                changed = true;
            }

            if (changed)
            {
                // Rebuilding only on change is enough, because any change to _extension or
                // _instanceString itself sets changed.
                this._rightText = this._extension + this._instanceString;
            }

            return changed;
        }
    }
}
