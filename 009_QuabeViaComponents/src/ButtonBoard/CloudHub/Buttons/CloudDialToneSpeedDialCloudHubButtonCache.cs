/*
 * Keeps a cached copy of a speed-dial view model's display state and turns it into a USB button
 * packet for a cloud hub button board. Sync copies values from Underlying and its line appearance
 * into cached fields and base-class properties, and returns true when any of them changed. When
 * something changed it also rebuilds the right-hand text. ToCloudHubPacket reads that cached
 * state, together with the service's storage and the current line appearance, to pick colors,
 * blink, text and icons. Sync therefore has to run before ToCloudHubPacket, or the packet shows
 * stale values.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    /// <summary>
    /// The base class holds the cached state. ConnectionState is a CdtState and Underlying is the
    /// speed-dial view model being mirrored.
    /// </summary>
    public class CloudDialToneSpeedDialCloudHubButtonCache :  CloudHubButtonCacheItem <C9StateMachine.CdtState, ICdtSpeedDialViewModel>
	{
        /// <summary>
        /// Extension number and "x"-prefixed instance id, both set by Sync; _rightText is their
        /// concatenation.
        /// </summary>
        private string _extension = string.Empty;
        /// <summary>
        /// Stays empty unless the line appearance's InstanceId is above zero.
        /// </summary>
        private string _instanceString = string.Empty;
        /// <summary>
        /// Only recomputed at the end of a Sync that found a change, so it can lag until the next
        /// changing Sync.
        /// </summary>
        private string _rightText = string.Empty;

        /// <summary>
        /// Mirrored from the line appearance in Sync; selects the hold-recall blink in the
        /// IHold/AllHold and AllHeld branches.
        /// </summary>
        public bool IsHoldRecall { get; set; } = false;
	    /// <summary>
	    /// Only updated while Underlying.Contact is non-null, so it keeps its last value when the
	    /// contact goes away.
	    /// </summary>
	    private bool _alwaysBoxOn;
	    /// <summary>
	    /// Null means the speed dial has no line appearance, which sends the packet into the
	    /// idle/requesting branch.
	    /// </summary>
	    private ICdtExtensionAppearanceModel _appearanceModel;
	    /// <summary>
	    /// Cached copy of Underlying.IsRequesting; drives the red blinking look when there is no
	    /// line appearance.
	    /// </summary>
	    private bool _isRequesting = default(bool);

	    public CloudDialToneSpeedDialCloudHubButtonCache(ICdtSpeedDialViewModel underlying) : base(underlying)
	    {
        }

	    /// <summary>
	    /// The if/else chain is ordered by precedence and the first match wins. Unregistered beats
	    /// everything, then "no line appearance", then offline, then the individual call states.
	    /// </summary>
	    public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
	    {
	        //Buttons are always pointed to phone page 1
	        var packet = new ButtonUsbPacket
	        {
	            Header = (byte) UsbPacketHeader.ReportButton,
	            PageNumber = 0x01,
	            ButtonNumber = (byte) buttonPageIndex,
	            TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.GreyDark],
	            BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black],
	            BlinkDutyCycle = 100,
	            BlinkRateHz = 1
	        };

            // Adds the SetPageNumber mask to the ReportButton header bits. The group button does
            // the same in one expression.
            packet.Header |= (byte)UsbPacketMask.SetPageNumber;

            uint backgroundColor;
            // Every branch below overwrites this, so the black starting value never reaches the
            // packet.
            var borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
            // The left info text follows the GreyDark main text unless a branch switches both to
            // white.
            packet.InfoLeft.TextColor = packet.TextColor;

	        string rightPayload;
            // By default the left info shows the cached audio device; some branches replace it
            // with a default device or blank it.
            string leftPayload = AudioDeviceTarget.ToShortString();
	        
	        var iconItems = new List<CloudHubSettings.Icon>();
            // Defaults to extension plus instance, e.g. "204x3", as built by Sync.
            rightPayload = this._rightText;
            //Setup icons
            var LeftInfoItems = new List<CloudHubSettings.Icon>();
	        // With no line appearance the icon is always Vol, even at volume 0. Mute needs both a
	        // volume below 1 and an appearance.
	        if (Volume < 1 && Underlying.LineAppearanceModel != null)
	        {
	            LeftInfoItems.Add(CloudHubSettings.Icon.VolMute);
	        }
	        else
	        {
	            LeftInfoItems.Add(CloudHubSettings.Icon.Vol);
	        }
            // The privacy icon goes to the right-hand icon list, which holds at most two icons.
            if (IsPrivacy)
            {
                iconItems.Add(CloudHubSettings.Icon.Privacy);
            }

            // Not registered overrides every call state. It uses a white-on-black look, blanks the
            // left text and the right text, and clears the right icons. LeftInfoItems has exactly
            // one entry here, so index 0 is safe to replace.
            if (!cloudHubService.Storage.IsCdtRegistered)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Grey];

	            packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
	            packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];

	            leftPayload = string.Empty;
	            LeftInfoItems[0] = CloudHubSettings.Icon.NotRegistered;

	            iconItems.Clear();
                rightPayload = string.Empty;
            }
	        else if (_appearanceModel == null)
	        {
	            // Requesting without an appearance shows red with a blink. Otherwise it shows idle
	            // blue with the default device for Intercom when box-on is set, or for Cdt when it
	            // is not.
	            if (_isRequesting)
	            {
	                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
	                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WhiteBorder];

                    packet = packet.ApplyBlink(CloudHubSettings.Color.HeldWithPlaybackBlink, false);
                }
                else
	            {
	                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueLight];
	                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueBorder];

	                if (_alwaysBoxOn)
	                {
	                    leftPayload = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Intercom].ToShortString();
	                }
	                else
	                {
	                    leftPayload = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt].ToShortString();
	                }
	            }

                // BOX-ON replaces the extension text whether or not the button is requesting.
                if (_alwaysBoxOn)
                {
                    rightPayload = "BOX-ON";
                }
	        }
	        else if (ConnectionState.IsOffline)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Grey];

	            packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
	            packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];

	            leftPayload = string.Empty;
	            LeftInfoItems[0] = CloudHubSettings.Icon.NotRegistered;

	            iconItems.Clear();
	            rightPayload = string.Empty;
            }
	        else if (ConnectionState.IsAllBusy)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WhiteBorder];
	        }
	        else if (ConnectionState.IsUBusy)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Teal];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.TealBorder];
	            leftPayload = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt].ToShortString();

	            // The active-call flash is only applied when storage enables remote active button
	            // flashing.
	            if(cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
	                packet = packet.ApplyBlink(CloudHubSettings.Color.ActiveFlash, false);
            }
	        else if (ConnectionState.IsPreRing || ConnectionState.IsPeerPreRing)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WhiteBorder];

                packet = packet.ApplyBlink(CloudHubSettings.Color.HeldWithPlaybackBlink, false);
            }
	        else if (ConnectionState.IsIRing || ConnectionState.IsGRing)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WhiteBorder];

                packet = packet.ApplyBlink(CloudHubSettings.Color.HeldWithPlaybackBlink, false);
            }
	        else if (ConnectionState.IsURing)
	        {
	            // A ringing line uses green with the recall blink when it is priority, and yellow
	            // with the ring blink when it is not.
	            if (IsPriority)
	            {
	                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Green];
	                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.GreenBorder];

                    packet = packet.ApplyBlink(CloudHubSettings.Color.HeldWithRecallBlink, false);
	            }
	            else
	            {
	                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Yellow];
	                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.YellowBorder];

                    packet = packet.ApplyBlink(CloudHubSettings.Color.RingBlink, false);
	            }
	        }
	        else if (ConnectionState.IsIHold || ConnectionState.IsAllHold)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedLight];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedBorder];

	            // Hold recall passes true to ApplyBlink, unlike the other blinks in this method.
	            if (IsHoldRecall)
                    packet = packet.ApplyBlink(CloudHubSettings.Color.HoldRecall, true);
            }
	        else if (ConnectionState.IsUTransferHold)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedLight];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedBorder];
            }
            else if (ConnectionState.IsUConferenceHold)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedDark];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedDarkBorder];
	        }
	        else if (ConnectionState.IsAllHeld)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedDark];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedDarkBorder];

	            if (IsHoldRecall)
                    packet = packet.ApplyBlink(CloudHubSettings.Color.HeldHoldRecall, true);

	            // The held state shows the default Cdt device rather than the cached
	            // AudioDeviceTarget.
	            leftPayload = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt].ToShortString();
	        }
	        else if (ConnectionState.IsITransferHold)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedLight];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedBorder];

            }
	        else if (ConnectionState.IsIConferenceHold)
	        {
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedLight];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RedBorder];

            }
	        else
	        {
	            // Any state not matched above falls back to the idle blue look.
	            backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueLight];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueBorder];
	        }
	        

            //Setup packet
            packet.BackgroundColor = backgroundColor;
	        packet.BorderColor = borderColor;

	        // Each text field is encoded to a fixed byte width: label 18, detail 25, left info 4,
	        // right info 10. Only the right info passes false as the second argument.
	        packet.Label = ButtonLabel.GetBytes(18, true);
	        packet.Detail = ButtonContent.GetBytes(25, true);
	        packet.InfoLeft.Info = leftPayload.GetBytes(4, true);
	        packet.InfoRight.Info = rightPayload.GetBytes(10, false);

	        packet.InfoLeft.Opacity = 255;
	        // The icon slots are sized 1 (left) and 2 (right). Take(1) and Take(2) below keep the
	        // loops within them. Unused slots stay 0, e.g. privacy alone fills right slot 0 and
	        // leaves slot 1 at 0.
	        packet.InfoLeft.Icon = new byte[1];
	        packet.InfoRight.Icon = new byte[2];

            var leftInfo = LeftInfoItems.Take(1).ToList();
            var rightInfo = iconItems.Take(2).ToList();

            for (var i = 0; i < leftInfo.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte) leftInfo[i];
            }

            for (var i = 0; i < rightInfo.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)rightInfo[i];
            }
            
	        return packet;
	    }

	    /// <summary>
	    /// This button type produces no Sym button state.
	    /// </summary>
	    public override object ToSymButtonState(ICloudHubService cloudHubService)
	    {
	        return null;
	    }

	    /// <summary>
	    /// Each check copies a differing source value into the cache and marks the button dirty.
	    /// The return value tells the caller whether a new packet is needed.
	    /// </summary>
	    public override bool Sync(ICloudHubService cloudHubService)
	    {
	        bool isBad = false;
	        // The content string is read once here and compared near the end.
	        string payload = Underlying.ButtonContentString;

            // Static Equals copes with either side being null, so losing or gaining an appearance
            // counts as a change.
            if (!Equals(_appearanceModel, Underlying.LineAppearanceModel))
	        {
	            _appearanceModel = Underlying.LineAppearanceModel;
	            isBad = true;
	        }

            if (_isRequesting != Underlying.IsRequesting)
	        {
	            _isRequesting = Underlying.IsRequesting;
	            isBad = true;
	        }

	        if (Underlying.Contact != null && _alwaysBoxOn != Underlying.Contact.AlwaysBoxOn)
	        {
	            _alwaysBoxOn = Underlying.Contact.AlwaysBoxOn;
	            isBad = true;
	        }

            // ConnectionState is only replaced when an appearance with a non-null State exists.
            // Otherwise the last state is kept.
            if (Underlying.LineAppearanceModel?.State != null)
	        {
	            var state = Underlying.LineAppearanceModel.State;

                if (!ConnectionState.AreEqual(state))
	            {
	                ConnectionState = state;
	                isBad = true;
	            }
	        }

	        if (ButtonLabel != Underlying.ButtonLabel)
	        {
	            ButtonLabel = Underlying.ButtonLabel;
	            isBad = true;
	        }

	        // Priority and hold recall are only refreshed while an appearance exists, so they keep
	        // their last values without one.
	        if (Underlying.LineAppearanceModel != null && IsPriority != Underlying.LineAppearanceModel.ExtensionViewModel.Priority)
	        {
	            IsPriority = Underlying.LineAppearanceModel.ExtensionViewModel.Priority;
	            isBad = true;
	        }
	        
	        if (Underlying.LineAppearanceModel != null && IsHoldRecall != Underlying.LineAppearanceModel.IsHoldRecall)
	        {
	            IsHoldRecall = Underlying.LineAppearanceModel.IsHoldRecall;
	            isBad = true;
	        }

            // When not requesting, the appearance's ShowPrivacyLock wins and Underlying.Privacy is
            // only the fallback without an appearance. When requesting, Underlying.Privacy is
            // always used.
            var newPrivacyValue = !Underlying.IsRequesting 
                ? Underlying.LineAppearanceModel?.ShowPrivacyLock ?? Underlying.Privacy 
                : Underlying.Privacy;


            if (IsPrivacy != newPrivacyValue)
            {
                IsPrivacy = newPrivacyValue;
                isBad = true;
            }

            if (ButtonContent != payload)
	        {
	            ButtonContent = payload;
                isBad = true;
            }

	        // Without an appearance the target is always the default Cdt device. With one, a
	        // resumable state uses the remembered device if ShouldRememberDevice is set, or the
	        // default Cdt device if not. Any other state takes the view model's own
	        // AudioDeviceType.
	        if (Underlying.LineAppearanceModel == null)
	        {
	            if (cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt] != AudioDeviceTarget)
	            {
	                AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt];
	                isBad = true;
	            }
            }
	        else
	        {
	            if (ConnectionState.CanResume())
	            {

	                var target = cloudHubService.Storage.ShouldRememberDevice ? Underlying.AudioDeviceType : cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Cdt];

                    if (target != AudioDeviceTarget)
	                {
	                    AudioDeviceTarget = target;
	                    isBad = true;
	                }
	            }
	            else if (AudioDeviceTarget != Underlying.AudioDeviceType)
	            {
	                AudioDeviceTarget = Underlying.AudioDeviceType;
	                isBad = true;
	            }
	        }

	        var extensionString = Underlying.LineAppearanceModel?.ExtensionViewModel.ExtensionNumber ?? string.Empty;
	        // InstanceId 3 gives "x3". Zero, or no appearance (the lifted comparison is false),
	        // gives an empty string.
	        var instanceString = Underlying.LineAppearanceModel?.InstanceId > 0 ? $"x{Underlying.LineAppearanceModel.InstanceId}" : string.Empty;

	        if (_extension != extensionString)
	        {
	            _extension = extensionString;
	            isBad = true;
            }

            if (_instanceString != instanceString)
	        {
	            _instanceString = instanceString;
	            isBad = true;
            }

            // Only compared while an appearance exists. The view model's volume is then cached for
            // the mute icon choice.
            if (Underlying.LineAppearanceModel != null && Volume != Underlying.LineAppearanceModel.GetVolume())
	        {
	            Volume = Underlying.LineAppearanceModel.GetVolume();

	            isBad = true;
            }

	        if (isBad)
	        {
	            // The right text is rebuilt here so the packet can use it without recomputing,
	            // e.g. "204" + "x3" = "204x3".
	            _rightText = _extension + _instanceString;
	        }

            return isBad;
	    }
	}
}
