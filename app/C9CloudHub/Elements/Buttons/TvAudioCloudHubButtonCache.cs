/*
 * Builds the CloudHub button packet for a TV audio speed-dial button and keeps the values it draws
 * from in step with the TV audio view model. Sync copies state, device target, label, content and
 * volume straight from the model and returns true when any of them changed. ToCloudHubPacket then
 * reads only those cached values and the storage's default TV audio device. Unlike the SIP
 * intercom button, any state yields a packet: offline is grey, idle is blue and every other state
 * is lavender.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CallTypes.TvAudio;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Buttons
{
	/// <summary>
	/// TV Audio SpeedDial button cache.
	/// </summary>
	public class TvAudioCloudHubButtonCache : CloudHubButtonCacheItem<TvAudioState, TvAudioViewModel>
	{
		public TvAudioCloudHubButtonCache(TvAudioViewModel underlying)
			: base(underlying)
		{
		}

		public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
		{
			var packet = new ButtonUsbPacket
			{
				Header = (byte)CloudHubSettings.TvAudioHeaders.Button,
				PageNumber = 1,
				ButtonNumber = (byte)buttonPageIndex,
				TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
				BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightRed],
				BlinkDutyCycle = 100,
				BlinkRateHz = 1
			};
			// The header also carries the TCP packet-type bits, OR'ed onto the button header.
			packet.Header |= (byte)NetworkSettings.PacketType.Tcp;
			packet.InfoLeft.TextColor = packet.TextColor;

			uint backgroundColor;
			uint borderColor;
			// Only a UBusy button shows its own device target. In every other state the left info
			// shows the default TV audio device, and the offline case later clears it.
			var infoLeft = ConnectionState.IsUBusy
				? AudioDeviceTarget.ToShortString()
				: cloudHubService.Storage.DefaultDeviceLookUp[CallType.TvAudio].ToShortString();
			var infoRightLine1 = string.Empty;
			var icons = new List<CloudHubSettings.Icon>();
			var icons2 = new List<CloudHubSettings.Icon>();

			// A volume below _0Val selects the Vol icon, and at or above it selects the NoVol
			// icon. Offline swaps in the matching offline variant by the same test.
			if (Volume < AudioDeviceVolume._0Val)
			{
				icons2.Add(CloudHubSettings.Icon.SpeedDialIconVol);
			}
			else
			{
				icons2.Add(CloudHubSettings.Icon.SpeedDialIconNoVol);
			}

			if (ConnectionState.Equals(TvAudioState.Offline))
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
				packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightGray];
				packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightGray];
				infoLeft = string.Empty;
				icons2[0] = Volume < AudioDeviceVolume._0Val
					? CloudHubSettings.Icon.SpeedDialIconPhoneOffLineWithVol
					: CloudHubSettings.Icon.SpeedDialIconPhoneOffLineNoVol;
				icons.Clear();
			}
			else if (ConnectionState.Equals(TvAudioState.Idle))
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightBlue];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightBlue];
			}
			else
			{
				// Any state other than Offline or Idle falls here rather than throwing.
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Lavender];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
			}

			packet.BackgroundColor = backgroundColor;
			packet.BorderColor = borderColor;
			packet.InfoLeft.Opacity = CloudHubSettings.OpacityOpaque;
			packet.Label = ButtonLabel.GetBytes(ButtonLabelSize, true);
			packet.Detail = ButtonContent.GetBytes(ButtonContentSize, true);
			packet.InfoLeft.Info = infoLeft.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
			packet.InfoRight.Info = infoRightLine1.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);
			// Icon slot counts come from the SIP intercom speed-dial settings. One left and up to
			// two right icons are copied, and unfilled slots stay zero.
			packet.InfoLeft.Icon = new byte[SipIntercomCloudHubSpeedDialUiSettings.InfoLeftIconCount];
			packet.InfoRight.Icon = new byte[SipIntercomCloudHubSpeedDialUiSettings.InfoRightIconSlotCount];
			var infoLeftIcons = icons2.Take(1).ToList();
			var infoRightIcons = icons.Take(2).ToList();

			for (var i = 0; i < infoLeftIcons.Count; i++)
			{
				packet.InfoLeft.Icon[i] = (byte)infoLeftIcons[i];
			}

			for (var i = 0; i < infoRightIcons.Count; i++)
			{
				packet.InfoRight.Icon[i] = (byte)infoRightIcons[i];
			}

			return packet;
		}

		public override bool Sync(ICloudHubService cloudHubService)
		{
			var hasChanged = false;

			// Every field is compared and copied on each call, so the result is true if any single
			// one differed.
			if (!ConnectionState.AreEqual(Underlying.State))
			{
				ConnectionState = Underlying.State;
				hasChanged = true;
			}

			if (AudioDeviceTarget != Underlying.AudioDeviceType)
			{
				AudioDeviceTarget = Underlying.AudioDeviceType;
				hasChanged = true;
			}

			if (ButtonLabel != Underlying.ButtonLabel)
			{
				ButtonLabel = Underlying.ButtonLabel;
				hasChanged = true;
			}

			if (ButtonContent != Underlying.ButtonContentString)
			{
				ButtonContent = Underlying.ButtonContentString;
				hasChanged = true;
			}

			if (Volume != Underlying.GetVolume())
			{
				Volume = Underlying.GetVolume();
				hasChanged = true;
			}

			return hasChanged;
		}

		public override object ToSymButtonState(ICloudHubService cloudHubService)
		{
			return null;
		}
	}
}
