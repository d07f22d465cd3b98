/*
 * Caches what a cloud dial tone extension appearance button should show and renders it as a USB
 * button packet. Sync copies values from Underlying into private fields and base properties,
 * reports whether any of them differed, and rebuilds the right-hand text from the extension and
 * instance. ToCloudHubPacket reads only those cached values plus the service's storage, so it
 * shows the model's state only as of the last Sync. When building the packet, registration is
 * checked first, then self box-on, then joined-via-other, and then the connection state, which
 * picks colours, blinking and the lower text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;

namespace C9CloudHub.Elements.Buttons;

/// <summary>
/// Keeps the last synced model values so that Sync can detect changes and the packet can be built
/// without reading the model again.
/// </summary>
public class CloudDialToneExtensionAppearanceCloudHubButtonCache : CloudHubButtonCacheItem<CdtState, ICdtExtensionAppearanceModel>
{
    /// <summary>
    /// Only compared with Underlying in Sync; when object.Equals finds a difference, that alone
    /// counts as a change.
    /// </summary>
    private ICdtExtensionAppearanceModel _model;
    /// <summary>
    /// When BoxOn, it turns the button green (unless unregistered) and forces the right text to
    /// "BOX-ON".
    /// </summary>
    private CdtBoxState _selfBoxOnState;
    /// <summary>
    /// Affects only the right text: when BoxOn, it forces "BOX-ON" without changing colours.
    /// </summary>
    private CdtBoxState _peerBoxOnState;
    /// <summary>
    /// Used only for change detection in Sync; nothing in this class reads it otherwise.
    /// </summary>
    private CloudDialToneStateMachine _stateMachine;
    /// <summary>
    /// When true and self is not box-on, the button gets the same green styling as box-on.
    /// </summary>
    private bool _joinedViaOther;
    /// <summary>
    /// Joined with _instanceString to build _rightText.
    /// </summary>
    private string _extension = string.Empty;
    private string _instanceString = string.Empty;
    /// <summary>
    /// Rebuilt only when Sync reports a change; ToCloudHubPacket may replace it with "BOX-ON" or
    /// clear it for a single packet without touching this field.
    /// </summary>
    private string _rightText = string.Empty;

    /// <summary>
    /// In the IHold, AllHold and AllHeld states this decides the blink: IHold/AllHold blink only
    /// when it is true, and AllHeld passes it as ApplyBlink's second argument.
    /// </summary>
    public bool IsHoldRecall { get; set; }

    public CloudDialToneExtensionAppearanceCloudHubButtonCache(ICdtExtensionAppearanceModel underlying)
        : base(underlying)
    {
    }

    /// <summary>
    /// Starts from a yellow-text default packet, picks colours, blink and texts from cached state,
    /// then fills in the label, detail, info texts and at most one left icon and two right icons.
    /// </summary>
    public override object ToCloudHubPacket(
        ICloudHubService cloudHubService,
        int buttonPageIndex)
    {
        // These are defaults; branches that call ApplyBlink replace the packet with the value it
        // returns.
        var buttonUsbPacket = new ButtonUsbPacket
        {
            Header = 1,
            PageNumber = 1,
            ButtonNumber = (byte)buttonPageIndex,
            TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW],
            BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
            BlinkDutyCycle = 100,
            BlinkRateHz = 1,
        };

        // The commit bit is OR-ed into the header, so the header value set above is kept.
        buttonUsbPacket.Header |= UsbPacketBytes.CommitBit;

        // The left info text starts with the main text colour; every branch that changes the main
        // colour also sets this one so the two stay the same.
        buttonUsbPacket.InfoLeft.TextColor = buttonUsbPacket.TextColor;

        // "FWD" branding appears only when divert is on and the line is idle; in other states the
        // audio device target is shown.
        var showFwdOnBranding = DivertStatus && ConnectionState.IsIdle;

        uint backgroundColor;
        uint borderColor;
        string textLower = showFwdOnBranding
            ? "FWD"
            : AudioDeviceTarget.ToShortString();
        // Icons for the right info area; only the first two are sent.
        var helpline = new List<CloudHubSettings.Icon>();
        var textRight = _rightText;

        // Exactly one icon is added below, so the unregistered and offline branches can overwrite
        // index 0.
        var textUpperFirstPosition = new List<CloudHubSettings.Icon>();
        if (showFwdOnBranding)
        {
            textUpperFirstPosition.Add(CloudHubSettings.Icon.ForwardDivert);
        }
        else if (Volume < 1)
        {
            textUpperFirstPosition.Add(CloudHubSettings.Icon.Silence);
        }
        else
        {
            textUpperFirstPosition.Add(CloudHubSettings.Icon.Volume);
        }

        if (IsPrivacy)
        {
            helpline.Add(CloudHubSettings.Icon.PrivacyPadLock);
        }

        // The priority icon appears only while idle or in URing, even though IsPriority may be set
        // in other states.
        if (IsPriority)
        {
            if (ConnectionState.IsIdle || ConnectionState.IsURing)
            {
                helpline.Add(CloudHubSettings.Icon.Priority);
            }
        }

        // Unregistered takes precedence over every connection state. It gives white text on black,
        // clears the lower and right texts and the right icons, and swaps a forward icon for
        // volume or silence.
        if (!cloudHubService.Storage.IsCdtRegistered)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightWhite];
            buttonUsbPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            buttonUsbPacket.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            textLower = string.Empty;
            // For example, Volume 0 gives Silence even if divert had chosen ForwardDivert above.
            textUpperFirstPosition[0] = Volume < 1 ? CloudHubSettings.Icon.Silence : CloudHubSettings.Icon.Volume;
            helpline.Clear();
            textRight = string.Empty;
        }
        else if (_selfBoxOnState == CdtBoxState.BoxOn)
        {
            // Self box-on is checked before the connection state, so any call state under box-on
            // shows green.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
            buttonUsbPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
            buttonUsbPacket.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
        }
        else if (_joinedViaOther)
        {
            // Same styling as self box-on, but the right text becomes "BOX-ON" only from the
            // box-on fields.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
            buttonUsbPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
            buttonUsbPacket.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BoxOnGreen];
        }
        else if (ConnectionState.IsIdle)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.VeryDarkGray];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
            // When diverted, the "FWD" text chosen earlier is kept instead of the default device.
            if (!DivertStatus)
            {
                textLower = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
            }
        }
        else if (ConnectionState.IsOffline)
        {
            // Offline is styled exactly like the unregistered case.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightWhite];
            buttonUsbPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            buttonUsbPacket.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            textLower = string.Empty;
            textUpperFirstPosition[0] = Volume < 1 ? CloudHubSettings.Icon.Silence : CloudHubSettings.Icon.Volume;
            helpline.Clear();
            textRight = string.Empty;
        }
        else if (ConnectionState.IsAllBusy)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkYellow];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
        }
        else if (ConnectionState.IsUBusy)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkOrange];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.ORANGE];
            textLower = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
            // Remote busy blinks only when the storage flag enables remote flashing; otherwise it
            // is solid orange.
            if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
            {
                buttonUsbPacket = buttonUsbPacket.ApplyBlink(
                    CloudHubSettings.Color.LightOrange);
            }
        }
        else if (ConnectionState.IsPreRing)
        {
            // Pre-ring always blinks yellow, without the remote-flashing flag.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkYellow];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
            buttonUsbPacket = buttonUsbPacket.ApplyBlink(
                CloudHubSettings.Color.LightYellow);
        }
        else if (ConnectionState.IsPeerInitiated ||
                 ConnectionState.IsPeerPreRing ||
                 ConnectionState.IsPeerRing)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkOrange];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.ORANGE];
            if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
            {
                buttonUsbPacket = buttonUsbPacket.ApplyBlink(CloudHubSettings.Color.LightOrange);
            }
        }
        else if (ConnectionState.IsIRing || ConnectionState.IsGRing)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkYellow];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
            buttonUsbPacket = buttonUsbPacket.ApplyBlink(
                CloudHubSettings.Color.LightYellow);
        }
        else if (ConnectionState.IsURing)
        {
            // A priority ring blinks red; any other ring blinks blue.
            if (IsPriority)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkRed];
                buttonUsbPacket = buttonUsbPacket.ApplyBlink(CloudHubSettings.Color.LightRed);
            }
            else
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightBlue];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkBlue];
                buttonUsbPacket = buttonUsbPacket.ApplyBlink(CloudHubSettings.Color.LightBlue);
            }
        }
        else if (ConnectionState.IsIHold ||
                 ConnectionState.IsAllHold)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkPurple];
            // IHold and AllHold blink only on hold recall, and then pass true as ApplyBlink's
            // second argument.
            if (IsHoldRecall)
            {
                buttonUsbPacket = buttonUsbPacket.ApplyBlink(
                    CloudHubSettings.Color.BrightPurple,
                    true);
            }
        }
        else if (ConnectionState.IsUTransferHold)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTeal];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkTeal];
            textLower = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
            buttonUsbPacket = buttonUsbPacket.ApplyBlink(CloudHubSettings.Color.LightTeal);
        }
        else if (ConnectionState.IsUConferenceHold)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTeal];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkTeal];
            textLower = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
            buttonUsbPacket = buttonUsbPacket.ApplyBlink(CloudHubSettings.Color.LightTeal);
        }
        else if (ConnectionState.IsAllHeld)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTeal];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkTeal];
            // Unlike the hold states above, AllHeld always blinks teal and passes IsHoldRecall
            // through.
            buttonUsbPacket = buttonUsbPacket.ApplyBlink(
                CloudHubSettings.Color.LightTeal,
                IsHoldRecall);
            textLower = cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString();
        }
        else if (ConnectionState.IsITransferHold)
        {
            // Transfer and conference holds on this side stay solid purple with no blink.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkPurple];
        }
        else if (ConnectionState.IsIConferenceHold)
        {
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkPurple];
        }
        else
        {
            // Any state not matched above falls back to the idle grey colours, keeping the texts
            // chosen earlier.
            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.VeryDarkGray];
            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
        }

        // This runs after all branches, so "BOX-ON" wins even in the unregistered or offline cases
        // that cleared the right text; peer box-on sets it without the green styling.
        if (_peerBoxOnState == CdtBoxState.BoxOn || _selfBoxOnState == CdtBoxState.BoxOn)
        {
            textRight = "BOX-ON";
        }

        buttonUsbPacket.BackgroundColor = backgroundColor;
        buttonUsbPacket.BorderColor = borderColor;
        // Each text is converted to bytes with its own maximum length from Constants.
        buttonUsbPacket.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
        buttonUsbPacket.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS);
        buttonUsbPacket.InfoLeft.Info = textLower.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS);
        buttonUsbPacket.InfoRight.Info = textRight.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, false);
        buttonUsbPacket.InfoLeft.Opacity = 255;
        // Icon arrays are sized one and two, matching the Take(1) and Take(2) below so the loops
        // stay in bounds.
        buttonUsbPacket.InfoLeft.Icon = new byte[1];
        buttonUsbPacket.InfoRight.Icon = new byte[2];

        var takeLeftRight = textUpperFirstPosition.Take(1).ToList();
        // If privacy and an idle priority are both set, both icons are sent; with only privacy,
        // the second byte stays 0.
        var takeRight = helpline.Take(2).ToList();

        for (var i = 0; i < takeLeftRight.Count; i++)
        {
            buttonUsbPacket.InfoLeft.Icon[i] = (byte)takeLeftRight[i];
        }

        for (var i = 0; i < takeRight.Count; i++)
        {
            buttonUsbPacket.InfoRight.Icon[i] = (byte)takeRight[i];
        }

        return buttonUsbPacket;
    }

    /// <summary>
    /// No alternate button state is produced for this button type; callers get null.
    /// </summary>
    public override object ToSymButtonState(ICloudHubService cloudHubService)
    {
        return null;
    }

    /// <summary>
    /// Syncs the Underlying model state to this cache item.
    /// </summary>
    public override bool Sync(ICloudHubService cloudHubService)
    {
        // Every tracked value is compared and updated even after one has changed, so the cache is
        // fully current when this returns.
        var changed = false;
        // Privacy and contents are read once here, before any fields are updated.
        var privacyLock = Underlying.ShowPrivacyLock;
        var contents = Underlying.ButtonContentString;

        if (!object.Equals(_model, Underlying))
        {
            _model = Underlying;
            changed = true;
        }

        // Equality goes through ConnectionState.AreEqual rather than a reference check.
        if (!ConnectionState.AreEqual(Underlying.State))
        {
            ConnectionState = Underlying.State;
            changed = true;
        }

        var buttonLabel = Underlying.ButtonLabel;
        if (ButtonLabel != buttonLabel)
        {
            ButtonLabel = buttonLabel;
            changed = true;
        }

        if (IsPriority != Underlying.ExtensionViewModel.Priority)
        {
            IsPriority = Underlying.ExtensionViewModel.Priority;
            changed = true;
        }

        if (IsHoldRecall != Underlying.IsHoldRecall)
        {
            IsHoldRecall = Underlying.IsHoldRecall;
            changed = true;
        }

        if (IsPrivacy != privacyLock)
        {
            IsPrivacy = privacyLock;
            changed = true;
        }

        if (ButtonContent != contents)
        {
            ButtonContent = contents;
            changed = true;
        }

        if (_selfBoxOnState != Underlying.SelfBoxOnState)
        {
            _selfBoxOnState = Underlying.SelfBoxOnState;
            changed = true;
        }

        if (_peerBoxOnState != Underlying.PeerBoxOnState)
        {
            _peerBoxOnState = Underlying.PeerBoxOnState;
            changed = true;
        }

        var stateMachine = Underlying.StateMachine;
        if (_stateMachine != stateMachine)
        {
            _stateMachine = stateMachine;
            changed = true;
        }

        var joinedViaOther = Underlying.JoinedUnsupervisedViaOther;
        if (_joinedViaOther != joinedViaOther)
        {
            _joinedViaOther = joinedViaOther;
            changed = true;
        }

        // A resumable call shows the model's device only when storage says to remember devices;
        // otherwise it shows the default device for cloud dial tone. Other states always take the
        // model's device.
        if (ConnectionState.CanResume())
        {
            var audioTarget = cloudHubService.Storage.ShouldRememberDevice
                ? Underlying.AudioDeviceType
                : cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone];
            if (audioTarget != AudioDeviceTarget)
            {
                AudioDeviceTarget = audioTarget;
                changed = true;
            }
        }
        else if (AudioDeviceTarget != Underlying.AudioDeviceType)
        {
            AudioDeviceTarget = Underlying.AudioDeviceType;
            changed = true;
        }

        var extension = Underlying.ExtensionViewModel.ExtensionNumber;
        // An InstanceId of 3 gives "x3".
        var instance = $"x{Underlying.InstanceId}";

        if (_extension != extension)
        {
            _extension = extension;
            changed = true;
        }

        if (_instanceString != instance)
        {
            _instanceString = instance;
            changed = true;
        }

        // GetVolume is called once for the comparison and again for the value that is stored.
        if (Volume != Underlying.GetVolume())
        {
            Volume = Underlying.GetVolume();
            changed = true;
        }

        if (DivertStatus != Underlying.ExtensionViewModel.DivertStatus)
        {
            DivertStatus = Underlying.ExtensionViewModel.DivertStatus;
            changed = true;
        }

        // The right text is rebuilt only on change; with extension "201" and instance "x3" it
        // becomes "201x3".
        if (changed)
        {
            _rightText = _extension + _instanceString;
        }

        // True when any compared value differed from the cached one.
        return changed;
    }
}
