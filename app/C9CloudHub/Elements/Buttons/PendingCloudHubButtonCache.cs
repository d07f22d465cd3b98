/*
 * Renders a button that is awaiting approval. The packet uses fixed dark-blue colours, the
 * underlying label, a constant detail text, blank info fields and a left icon chosen from the call
 * type by CallTypeIcon. Sync never reports a change, because every value is read from the
 * underlying model at render time. ToSymButtonState builds a Requesting button state for Ptt,
 * Intercom and Line calls, and null for any other call type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using ButtonType = C9LocalController.Protocol.ButtonType;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Buttons
{
	public class PendingCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, IPendingButton>
	{
		/// <summary>
		/// Used as the detail both in the USB packet and in the symbolic button state; its 17
		/// characters fit the 25-byte detail field.
		/// </summary>
		private const string Pending = "AWAITING APPROVAL";
		public PendingCloudHubButtonCache(IPendingButton underlying) : base(underlying) { }
		public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
		{
			var packet = new ButtonUsbPacket
			{
				Header = 1,
				PageNumber = 1,
				ButtonNumber = (byte)buttonPageIndex,
				TextColor = CloudHubSettings.Colors[Color.LightGrey],
				BackgroundColor = CloudHubSettings.Colors[Color.DarkBlue],
				BorderColor = CloudHubSettings.Colors[Color.DarkBlue],
				BlinkDutyCycle = 100,
				BlinkRateHz = 1
			}.ChangeEncryptedState(false);

			packet.InfoLeft.TextColor = packet.TextColor;
			packet.InfoLeft.Opacity = 255;

			packet.Label = CloudHubByteCopyExtension.GetBytes(Underlying.ButtonLabel, 18, true);
			packet.Detail = CloudHubByteCopyExtension.GetBytes(Pending, 25, true);
			packet.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(string.Empty, 4, true);
			packet.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(string.Empty, 10, true);
			packet.InfoLeft.Icon = new byte[1];
			packet.InfoRight.Icon = new byte[2];
			var iconsLeft = new List<Icon> { Underlying.CallType.CallTypeIcon() };
			foreach (var i in iconsLeft.Take(1).ToList())
			{
				packet.InfoLeft.Icon[iconsLeft.IndexOf(i)] = (byte)i;
			}
			return packet;
		}

		public override bool Sync(ICloudHubService cloudHubService)
		{
			// Always false: nothing is cached, because the label and call type are read directly
			// from Underlying when rendering.
			return false;
		}

		public override object ToSymButtonState(ICloudHubService cloudHubService)
		{
			// Only these three call types have a symbolic button type; null here makes the method
			// return null.
			var buttonType = Underlying.CallType switch
			{
				CallType.Ptt => ButtonType.Ptt,
				CallType.Intercom => ButtonType.Intercom,
				CallType.Line => ButtonType.Line,
				_ => (ButtonType?)null
			};
			if (buttonType == null) return null;
			return new ButtonState()
			{
				Type = buttonType.Value,
				C9RefNumber = Underlying.C9RefNum,
				Label = Underlying.ButtonLabel,
				Detail = Pending,
				IsMuted = false,
				Volume = Volume,
				ConnectionState = C9LocalController.Protocol.ConnectionState.Requesting,
				Device = string.Empty
			};
		}
	}

	public static class PendingButtonExtension
	{
		/// <summary>
		/// Call types not listed map to Icon.Off, so a pending button for them shows that icon.
		/// </summary>
		public static Icon CallTypeIcon(this CallType callType)
		{
			return callType switch
			{
				CallType.Ptt => Icon.Ptt,
				CallType.CloudDialTone => Icon.DialTone,
				CallType.Intercom => Icon.Microphone,
				CallType.Line => Icon.Pbx,
				CallType.NonMulticastHoot => Icon.Hoot,
				_ => Icon.Off
			};
		}
	}
}
