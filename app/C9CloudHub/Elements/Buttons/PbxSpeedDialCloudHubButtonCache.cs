/*
 * Mirrors a PBX speed-dial view model into a cached button and renders it as a USB button packet.
 * Sync compares the underlying call model, label, priority, hold recall, privacy, display number,
 * audio device, extension, instance string and volume with cached values, updates any that differ
 * and reports whether anything changed. When something changed, it also rebuilds the right-hand
 * info text. ToCloudHubPacket then reads those cached values plus registration state to choose
 * colours, blink, icons and text, and encodes the text into fixed-length byte fields. Sync should
 * run before ToCloudHubPacket so the packet reflects current state; ToSymButtonState always yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using MineTra.Contracts;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Utility;

namespace C9CloudHub.Elements.Buttons
{
	public class PbxSpeedDialCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, IPbxSpeedDialViewModel>
	{
		public bool IsHoldRecall { get; set; }
		/// <summary>
		/// Last call model seen by Sync, compared with Equals to detect a new, replaced or cleared
		/// call.
		/// </summary>
		private ICallModel _callModel;

		private string _extension = string.Empty;

		private string _instanceString = string.Empty;

		/// <summary>
		/// Extension followed directly by the instance string, rebuilt in Sync only when something
		/// changed; stays empty until then.
		/// </summary>
		private string _rightText = string.Empty;

		public PbxSpeedDialCloudHubButtonCache(IPbxSpeedDialViewModel underlying) : base(underlying)
		{
		}

		public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
		{
			// Read live from the underlying model rather than the cached IsHoldRecall; null when
			// there is no call, and treated as false below.
			var isHold = Underlying.CallModel?.IsHoldRecall;
			var packet = new ButtonUsbPacket
			{
				Header = 1,
				PageNumber = 1,
				ButtonNumber = (byte)buttonPageIndex,
				TextColor = CloudHubSettings.Colors[Color.WHITE],
				BlinkBackgroundColor = CloudHubSettings.Colors[Color.BLACK],
				BlinkDutyCycle = 100,
				BlinkRateHz = 1
			}.ChangeEncryptedState(false);

			var defaultColor = CloudHubSettings.Colors[Color.BLACK];
			uint backgroundColor;
			uint borderColor;
			packet.InfoLeft.TextColor = packet.TextColor;
			var infoLeftText = AudioDeviceTarget.ToShortString();
			var iconsRight = new List<Icon>();
			var infoRightText = _rightText;
			// The muted speaker shows only when volume is below 1 and a call exists; with no call
			// the plain speaker shows whatever the cached volume is.
			var iconsLeft = new List<Icon> { Volume < 1 && Underlying.CallModel is not null ? Icon.SpeakerMuted : Icon.Speaker };

			if (IsPrivacy) iconsRight.Add(Icon.Private);
			if (IsPriority) iconsRight.Add(Icon.Priority);

			// Lack of registration overrides every call state: the button is greyed out, both info
			// texts and right icons are cleared, and a warning speaker is shown.
			if (!cloudHubService.Storage.IsC2CRegistered)
			{
				backgroundColor = defaultColor;
				borderColor = CloudHubSettings.Colors[Color.GRAY];
				packet.TextColor = CloudHubSettings.Colors[Color.Disabled];
				packet.InfoLeft.TextColor = CloudHubSettings.Colors[Color.Disabled];
				infoLeftText = string.Empty;
				iconsLeft[0] = Icon.SpeakerWarning;
				iconsRight.Clear();
				infoRightText = string.Empty;
			}
			else if (Underlying.CallModel is null)
			{
				// With no call the left info shows the PBX default device from storage, not the
				// cached AudioDeviceTarget.
				backgroundColor = CloudHubSettings.Colors[Color.GREEN];
				borderColor = CloudHubSettings.Colors[Color.LightGreen];
				infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
			}
			else
			{
				// ConnectionState is the value cached by Sync, not the live call state.
				switch (ConnectionState)
				{
					case CallUiStates.Idle:
						backgroundColor = defaultColor;
						borderColor = CloudHubSettings.Colors[Color.GRAY];
						packet.TextColor = CloudHubSettings.Colors[Color.Disabled];
						packet.InfoLeft.TextColor = CloudHubSettings.Colors[Color.Disabled];
						infoLeftText = string.Empty;
						// Unlike the unregistered case, idle-with-call keeps volume in mind:
						// volume 0 gives the muted warning icon, volume 1 or more the plain
						// warning icon.
						iconsLeft[0] = Volume < 1 ? Icon.SpeakerMutedWarning : Icon.SpeakerWarning;
						iconsRight.Clear();
						infoRightText = string.Empty;
						break;
					case CallUiStates.Alerting:
						backgroundColor = CloudHubSettings.Colors[Color.LightBlue];
						borderColor = CloudHubSettings.Colors[Color.DimBlue];
						break;
					case CallUiStates.Offering:
						backgroundColor = CloudHubSettings.Colors[Color.DarkOrange];
						borderColor = CloudHubSettings.Colors[Color.ORANGE];
						infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
						// Offering blinks only when the storage setting enables it; otherwise it
						// stays steady orange.
						if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
						{
							packet = packet.ApplyBlink(Color.StrobingOrange, false);
						}
						break;
					case CallUiStates.Remote:
						backgroundColor = CloudHubSettings.Colors[Color.LightBlue];
						borderColor = CloudHubSettings.Colors[Color.DimBlue];
						packet = packet.ApplyBlink(Color.StrobingBlue, false);
						break;
					case CallUiStates.InCall:
						// A priority call uses lighter red with red strobing, a normal call plain
						// red with dark-red strobing; both show the default PBX device on the
						// left.
						if (IsPriority)
						{
							backgroundColor = CloudHubSettings.Colors[Color.LightRed];
							borderColor = CloudHubSettings.Colors[Color.DimRed];
							packet = packet.ApplyBlink(Color.StrobingRed, false);
						}
						else
						{
							backgroundColor = CloudHubSettings.Colors[Color.RED];
							borderColor = CloudHubSettings.Colors[Color.DarkRed];
							packet = packet.ApplyBlink(Color.StrobingDarkRed, false);
						}
						infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
						break;
					case CallUiStates.Muted:
						backgroundColor = CloudHubSettings.Colors[Color.LightBlue];
						borderColor = CloudHubSettings.Colors[Color.DimBlue];
						packet = packet.ApplyBlink(Color.StrobingBlue, false);
						break;
					case CallUiStates.Hold:
						backgroundColor = CloudHubSettings.Colors[Color.LightYellow];
						borderColor = CloudHubSettings.Colors[Color.DimYellow];
						// Hold blinks yellow only while the live call is a hold recall; otherwise
						// it stays steady yellow.
						if (isHold ?? false)
						{
							packet = packet.ApplyBlink(Color.StrobingYellow, true);
						}
						break;
					case CallUiStates.HoldSteady:
						backgroundColor = CloudHubSettings.Colors[Color.LightCyan];
						borderColor = CloudHubSettings.Colors[Color.DimCyan];
						packet = packet.ApplyBlink(Color.StrobingCyan, isHold ?? false);
						infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
						break;
					case CallUiStates.Released:
						backgroundColor = CloudHubSettings.Colors[Color.LightYellow];
						borderColor = CloudHubSettings.Colors[Color.DimYellow];
						break;
					case CallUiStates.Busy:
						backgroundColor = CloudHubSettings.Colors[Color.LightYellow];
						borderColor = CloudHubSettings.Colors[Color.DimYellow];
						break;
					// States not listed above fall back to the same green as the no-call case.
					default:
						backgroundColor = CloudHubSettings.Colors[Color.GREEN];
						borderColor = CloudHubSettings.Colors[Color.LightGreen];
						break;
				}
			}
			packet.BackgroundColor = backgroundColor;
			packet.BorderColor = borderColor;

			// Field widths are label 18, detail 25, left info 4 and right info 10 bytes; only the
			// right info passes false as the last argument.
			packet.Label = CloudHubByteCopyExtension.GetBytes(ButtonLabel, 18, true);
			packet.Detail = CloudHubByteCopyExtension.GetBytes(ButtonContent, 25, true);
			packet.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(infoLeftText, 4, true);
			packet.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(infoRightText, 10, false);
			packet.InfoLeft.Opacity = 255;
			// One left icon slot and two right slots; Take below keeps the lists from exceeding
			// them.
			packet.InfoLeft.Icon = new byte[1];
			packet.InfoRight.Icon = new byte[2];

			// IndexOf returns the icon's position in its list, which matches the slot because the
			// icons added here are distinct.
			foreach (var i in iconsLeft.Take(1).ToList()) packet.InfoLeft.Icon[iconsLeft.IndexOf(i)] = (byte)i;
			foreach (var j in iconsRight.Take(2).ToList()) packet.InfoRight.Icon[iconsRight.IndexOf(j)] = (byte)j;

			return packet;
		}

		public override object ToSymButtonState(ICloudHubService cloudHubService)
		{
			return null;
		}

		public override bool Sync(ICloudHubService cloudHubService)
		{
			var hasChanged = false;
			var callModel = Underlying.CallModel;
			// Privacy is false without a call; otherwise it is derived from the call and the
			// storage IsCisco flag.
			var isPrivacy = callModel is not null && callModel.GetPbxSpeedDialPrivacy(cloudHubService.Storage.IsCisco);
			var content = C2CExtensions.CallModelDisplayNumber(callModel, Underlying.Contact, null);

			if (!Equals(_callModel, callModel))
			{
				_callModel = callModel;
				hasChanged = true;
			}

			// Resets to Idle only on the Sync where the call first disappears, after _callModel
			// has already been cleared above.
			if (_callModel is null && hasChanged)
			{
				ConnectionState = CallUiStates.Idle;
			}

			// With a call present, the cached state follows the call's state whenever AreEqual
			// reports a difference.
			if (_callModel is not null && !ConnectionState.AreEqual(_callModel.CallState))
			{
				ConnectionState = _callModel.CallState;
				hasChanged = true;
			}

			if (ButtonLabel != Underlying.ButtonLabel)
			{
				ButtonLabel = Underlying.ButtonLabel;
				hasChanged = true;
			}

			// When no extension is selected, the previous priority flag is kept.
			if (Underlying.SelectedExtension is not null && IsPriority != Underlying.SelectedExtension.Priority)
			{
				IsPriority = Underlying.SelectedExtension.Priority;
				hasChanged = true;
			}

			// Hold recall is tracked only in Hold or HoldSteady, so leaving hold keeps the last
			// value.
			if (_callModel is not null && (ConnectionState == CallUiStates.Hold || ConnectionState == CallUiStates.HoldSteady) &&
				IsHoldRecall != _callModel.IsHoldRecall)
			{
				IsHoldRecall = _callModel.IsHoldRecall;
				hasChanged = true;
			}

			if (IsPrivacy != isPrivacy)
			{
				IsPrivacy = isPrivacy;
				hasChanged = true;
			}

			if (ButtonContent != content)
			{
				ButtonContent = content;
				hasChanged = true;
			}

			// The device comes from the PBX default with no call, from ToPbxDeviceTarget (remember
			// flag, state, default and call device) while on hold, and from the call's own device
			// otherwise.
			if (callModel is null)
			{
				if (cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx] != AudioDeviceTarget)
				{
					AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx];
					hasChanged = true;
				}
			}
			else if (callModel.CallState == CallUiStates.Hold)
			{
				var tempTarget = C2CExtensions.ToPbxDeviceTarget(cloudHubService.Storage.ShouldRememberDevice,
					callModel.CallState,
					cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx],
					callModel.DeviceTarget);
				if (tempTarget != AudioDeviceTarget)
				{
					AudioDeviceTarget = tempTarget;
					hasChanged = true;
				}
			}
			else if (AudioDeviceTarget != callModel.DeviceTarget)
			{
				AudioDeviceTarget = callModel.DeviceTarget;
				hasChanged = true;
			}

			// Without a call the extension is empty and the instance string is whatever
			// InstanceConverter returns for all-null inputs.
			var tempExtension = callModel?.Extension ?? string.Empty;
			var tempInstanceString = C2CExtensions.InstanceConverter(callModel?.ExtendedSipInstances, callModel?.CallInstanceId, callModel?.NonCiscoDisplayInstanceId);

			if (_extension != tempExtension)
			{
				_extension = tempExtension;
				hasChanged = true;
			}

			if (_instanceString != tempInstanceString)
			{
				_instanceString = tempInstanceString;
				hasChanged = true;
			}

			// Without a call the previous volume is kept, which affects the idle and speaker icons
			// above.
			if (Underlying.CallModel is not null && Volume != Underlying.CallModel.Volume)
			{
				Volume = Underlying.CallModel.Volume;
				hasChanged = true;
			}

			if (hasChanged)
			{
				// Concatenated with no separator, so any spacing must come from InstanceConverter.
				_rightText = _extension + _instanceString;
			}

			return hasChanged;
		}
	}
}
