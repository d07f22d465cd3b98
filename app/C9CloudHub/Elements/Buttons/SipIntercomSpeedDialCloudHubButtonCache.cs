/*
 * Builds the CloudHub button packet for a SIP intercom speed-dial button from values cached on
 * this item. It also refreshes that cache from the speed-dial model and, when present, its linked
 * SIP line. Packet building reads only cached fields, which Sync updates and reports as changed,
 * so Sync has to run first for a packet to show current state. Colors depend first on whether SIP
 * intercom is registered, then on whether a line is linked, then on the linked line's connection
 * state.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CallTypes.Intercom;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using SipDynamicIntercomSpeedDialModel = C9CallTypes.Intercom.SipDynamicIntercomSpeedDialModel;
using SipDynamicIntercomViewModel = C9CallTypes.Intercom.SipDynamicIntercomViewModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace C9CloudHub.Elements.Buttons
{
	/// <summary>
	/// SIP intercom SpeedDial button cache.
	/// Link state comes from the linked <see cref="SipDynamicIntercomViewModel"/>.
	/// </summary>
	public class SipIntercomSpeedDialCloudHubButtonCache : CloudHubButtonCacheItem<IntercomState, SipDynamicIntercomSpeedDialModel>
	{
		/// <summary>
		/// SIP-only linked line. Null when the button is not bound to a SIP line.
		/// </summary>
		private SipDynamicIntercomViewModel _linked;

		/// <summary>
		/// Mirrors <see cref="SipDynamicIntercomSpeedDialModel.IsRequesting"/>.
		/// </summary>
		private bool _isRequesting;

		public SipIntercomSpeedDialCloudHubButtonCache(SipDynamicIntercomSpeedDialModel underlying)
			: base(underlying)
		{
		}

		/// <summary>
		/// Colors and texts come from the first matching case: unregistered SIP intercom, then no
		/// linked line (requesting or not), then the linked line's state. A linked state outside
		/// the listed ones throws InvalidDataException, so a new IntercomState value needs its own
		/// branch here.
		/// </summary>
		public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
		{
			var packet = new ButtonUsbPacket
			{
				Header = (byte)CloudHubSettings.IntercomHeaders.Button,
				PageNumber = 1,
				ButtonNumber = (byte)buttonPageIndex,
				TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
				BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightRed],
				BlinkDutyCycle = 100,
				BlinkRateHz = 1
			};

			uint backgroundColor;
			uint borderColor;
			var infoLeftText = AudioDeviceTarget.ToShortString();
			var infoRightLine1 = string.Empty;
			var icons = new List<CloudHubSettings.Icon>();
			var icons2 = new List<CloudHubSettings.Icon>();

			// The off icon needs both a volume below _0Val and a linked model. The object cast
			// makes the null test a plain reference check that no overloaded operator can change.
			if (Volume < AudioDeviceVolume._0Val && (object)Underlying.Linked != null)
			{
				icons2.Add(CloudHubSettings.Icon.SpeedDialAgentVolumeOff);
			}
			else
			{
				icons2.Add(CloudHubSettings.Icon.SpeedDialAgentVolumeOn);
			}

			// Unregistered overrides every other case: grey text, no left info text, and the
			// offline phone icon in the single left slot.
			if (!cloudHubService.Storage.IsSipDynamicIntercomRegistered)
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
				packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightGray];
				packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightGray];
				infoLeftText = string.Empty;
				infoRightLine1 = string.Empty;
				icons2[0] = CloudHubSettings.Icon.SpeedDialAgentPhoneOffLine;
				icons.Clear();
			}
			else if (_linked == null)
			{
				// Not bound to a SIP line
				if (_isRequesting)
				{
					backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Lavender];
					borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
					// ApplyBlink returns the packet to use, so its result must replace packet.
					packet = packet.ApplyBlink(CloudHubSettings.Color.UsbOrange, false);
				}
				else
				{
					backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightBlue];
					borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightBlue];
					// An idle unlinked button shows the default intercom device in its left info.
					infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
				}
			}
			else if (ConnectionState.IsOffline || ConnectionState.IsIdle || ConnectionState.IsIRing)
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Lavender];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
				packet = packet.ApplyBlink(CloudHubSettings.Color.UsbOrange, false);
			}
			else if (ConnectionState.IsURing)
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Tomato];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.VividRed];
				packet = packet.ApplyBlink(CloudHubSettings.Color.LightRed, false);
				infoLeftText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
			}
			else if (ConnectionState.IsAllBusy)
			{
				backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Lavender];
				borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightPurple];
			}
			else
			{
				throw new InvalidDataException("Invalid state");
			}

			packet.BackgroundColor = backgroundColor;
			packet.BorderColor = borderColor;
			// The info line always takes the main text color, so the grey set for the unregistered
			// case carries through here.
			packet.InfoLeft.TextColor = packet.TextColor;
			packet.InfoLeft.Opacity = CloudHubSettings.OpacityOpaque;
			packet.Label = ButtonLabel.GetBytes(ButtonLabelSize, true);
			packet.Detail = ButtonContent.GetBytes(ButtonContentSize, true);
			packet.InfoLeft.Info = infoLeftText.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
			packet.InfoRight.Info = infoRightLine1.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);
			// Icon slots are sized by SipIntercomCloudHubSpeedDialUiSettings. At most one left and
			// two right icons are copied in, and slots left unfilled stay zero.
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

		public override object ToSymButtonState(ICloudHubService cloudHubService)
		{
			return null;
		}

		/// <summary>
		/// Copies the linked line and model state into the cache; returns true when anything changed.
		/// </summary>
		public override bool Sync(ICloudHubService cloudHubService)
		{
			var hasChanged = false;

			// A linked object that is not a SipDynamicIntercomViewModel is stored as null, so the
			// button is then treated as unlinked.
			if (!ReferenceEquals(_linked, Underlying.Linked))
			{
				_linked = Underlying.Linked as SipDynamicIntercomViewModel;
				hasChanged = true;
			}

			if (_isRequesting != Underlying.IsRequesting)
			{
				_isRequesting = Underlying.IsRequesting;
				hasChanged = true;
			}

			// Volume and ConnectionState are refreshed only while linked, so an unlinked button
			// keeps the last values it synced.
			if (_linked == null)
			{
				// Unlinked: label tracks the model, content is cleared, device follows the default speed-dial device.
				if (ButtonLabel != Underlying.ButtonLabel)
				{
					ButtonLabel = Underlying.ButtonLabel;
					hasChanged = true;
				}

				if (!string.IsNullOrEmpty(ButtonContent))
				{
					ButtonContent = string.Empty;
					hasChanged = true;
				}

				if (AudioDeviceTarget != cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom])
				{
					AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom];
					hasChanged = true;
				}
			}
			else
			{
				// While linked, state, content and volume come from the line, while label and
				// device target still come from the speed-dial model.
				if (!ConnectionState.AreEqual(_linked.State))
				{
					ConnectionState = _linked.State;
					hasChanged = true;
				}

				if (ButtonLabel != Underlying.ButtonLabel)
				{
					ButtonLabel = Underlying.ButtonLabel;
					hasChanged = true;
				}

				if (ButtonContent != _linked.ButtonContentString)
				{
					ButtonContent = _linked.ButtonContentString;
					hasChanged = true;
				}

				if (Volume != _linked.GetVolume())
				{
					Volume = _linked.GetVolume();
					hasChanged = true;
				}

				if (AudioDeviceTarget != Underlying.AudioDeviceType)
				{
					AudioDeviceTarget = Underlying.AudioDeviceType;
					hasChanged = true;
				}
			}

			return hasChanged;
		}
	}
}
