/*
 * Keeps a cached snapshot of a PBX extension appearance view model and turns it into a button USB
 * packet for the hub's button board. Sync copies the call model, call state, label, priority, hold
 * recall, privacy, own-appearance flag, display number, audio device target, extension, instance
 * and volume from the underlying view model into the cache, and returns true when any of them
 * changed. ToCloudHubPacket builds the packet from those cached values plus the live call model,
 * so the label, detail, right-hand text and colors reflect the most recent Sync.
 */
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Utility;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Buttons
{
	/// <summary>
	/// The type arguments make the cached connection state a CallUiStates value and make Underlying
	/// the wrapped appearance view model.
	/// </summary>
	public class PbxExtensionAppearanceCloudHubButtonCache: CloudHubButtonCacheItem<CallUiStates, IPbxExtensionAppearanceViewModel>
	{
		/// <summary>
		/// This is the call model seen at the last Sync. It is compared with the live one to detect
		/// that a call started, changed or ended.
		/// </summary>
		private ICallModel			_callModel;
		private string				_extension			= string.Empty;
		/// <summary>
		/// Mirrors the view model's own-appearance flag. It decides whether privacy shows a mute
		/// icon or a red privacy look.
		/// </summary>
		private bool				_ownAppearance;
		private string				_instanceString		= string.Empty;
		/// <summary>
		/// Holds the extension number followed by x and the instance id, so extension 201 with
		/// instance 3 gives 201x3. It is rebuilt only at the end of a Sync that reported a change.
		/// </summary>
		private string				_rightText			= string.Empty;

		/// <summary>
		/// Sync updates this only while a call model exists and the cached state is HoldLocal or
		/// HoldLocalFlash. Packet building reads the live call model's flag instead.
		/// </summary>
		public bool IsHoldRecall
		{
			get; set;
		}

		public PbxExtensionAppearanceCloudHubButtonCache(IPbxExtensionAppearanceViewModel underlying): base(underlying)
		{

		}

		/// <summary>
		/// Starts from a page-one packet with default blink settings, then picks background and
		/// border colors from the first matching branch below. Registration is checked first, then
		/// a missing call, then privacy, then each connection state.
		/// </summary>
		public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
		{
			// The call model is read live from Underlying rather than from _callModel. Its state
			// is used only in the privacy test, and its hold-recall flag only in the local-hold
			// branches.
			ICallModel				callModel			= Underlying.CallModel;
			CallUiStates?			callState			= callModel?.CallState;
			bool?					isHoldRecall		= callModel?.IsHoldRecall;
			var						packet				= new ButtonUsbPacket
			                                              {
			                                              	Header				= ButtonUsbPacket.BasicHeader,
			                                              	PageNumber			= 0x01,
			                                              	ButtonNumber		= (byte)buttonPageIndex,
			                                              	TextColor			= CloudHubSettings.Colors[Color.LoginLogout],
			                                              	BlinkBackgroundColor= CloudHubSettings.Colors[Color.BLACK],
			                                              	BlinkDutyCycle		= 0x64,
			                                              	BlinkRateHz			= 0x01
			                                              };
			uint					backgroundColor		= CloudHubSettings.Colors[Color.BLACK];
			uint					borderColor			= CloudHubSettings.Colors[Color.Pink];
			// Adds the info header flag so the info row fields filled in below are part of the
			// packet.
			packet.Header									|= ButtonUsbPacket.InfoHeader;
			packet.InfoLeft.TextColor						= CloudHubSettings.Colors[Color.BLACK];
			string					infoLeftText		= AudioDeviceTarget.ToShortString();
			var						infoRightIcons		= new List<CloudHubSettings.Icon>();
			string					infoRightText		= _rightText;
			var						infoLeftIcons		= new List<CloudHubSettings.Icon>();
			{
				// The speaker icon always sits at index 0 of the left icons, so later branches can
				// swap it for a red variant. A volume of 0 selects the off icon.
				infoLeftIcons.Add(Volume < 1 ? CloudHubSettings.Icon.SpeakerOff : CloudHubSettings.Icon.Speaker);
				// A mute icon is shown only for the own appearance, when the cached flag, the
				// cached state or the live call state signals privacy.
				if ((IsPrivacy || ConnectionState == CallUiStates.PrivacyFlash || callState == CallUiStates.PrivacyFlash) && _ownAppearance)
				{
					infoRightIcons.Add(CloudHubSettings.Icon.Mute);
				}
				if (IsPriority)
				{
					infoRightIcons.Add(CloudHubSettings.Icon.Priority);
				}
			}
			// An unregistered hub overrides every call state. The text turns red, the left text
			// and right text and icons are cleared, and only the red speaker icon remains.
			if (!cloudHubService.Storage.IsC2CRegistered)
			{
				backgroundColor									= CloudHubSettings.Colors[Color.BLACK];
				borderColor										= CloudHubSettings.Colors[Color.Pink];
				packet.InfoLeft.TextColor						= CloudHubSettings.Colors[Color.TextRed];
				infoLeftText									= string.Empty;
				infoLeftIcons[0]								= Volume < 1 ? CloudHubSettings.Icon.SpeakerOffRed : CloudHubSettings.Icon.SpeakerRed;
				infoRightIcons.Clear();
				infoRightText									= string.Empty;
			}
			else if (callModel == null)
			{
				// With no live call, the left info shows the default PBX device instead of the
				// cached audio target.
				backgroundColor									= CloudHubSettings.Colors[Color.BLACK];
				borderColor										= CloudHubSettings.Colors[Color.Pink];
				infoLeftText									= cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
			}
			else if (IsPrivacy && !_ownAppearance)
			{
				// Privacy held by another appearance shows red, whatever the connection state,
				// because it is tested before the states.
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
			}
			else if (ConnectionState.Equals(CallUiStates.Available))
			{
				// Available looks like the unregistered case, and in addition turns the main label
				// text red.
				backgroundColor									= CloudHubSettings.Colors[Color.BLACK];
				borderColor										= CloudHubSettings.Colors[Color.Pink];
				packet.TextColor								= CloudHubSettings.Colors[Color.TextRed];
				packet.InfoLeft.TextColor						= CloudHubSettings.Colors[Color.TextRed];
				infoLeftText									= string.Empty;
				infoLeftIcons[0]								= Volume < 1 ? CloudHubSettings.Icon.SpeakerOffRed : CloudHubSettings.Icon.SpeakerRed;
				infoRightIcons.Clear();
				infoRightText									= string.Empty;
			}
			else if (ConnectionState.Equals(CallUiStates.RemoteRing))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
			}
			else if (ConnectionState.Equals(CallUiStates.RemoteRingCollaborate))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ConvergenceBlue];
				borderColor										= CloudHubSettings.Colors[Color.TEAL];
				infoLeftText									= cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
				// Blinking for a remote collaborate ring depends on a storage setting. The other
				// ringing branches blink unconditionally.
				if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
				{
					packet										= packet.ApplyBlink(Color.BlinkingOrange,
					                                                                false);
				}
			}
			else if (ConnectionState.Equals(CallUiStates.RemoteRingCollaborateFlash))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
				packet											= packet.ApplyBlink(Color.BlinkingYellow,
				                                                                    false);
			}
			else if (ConnectionState.Equals(CallUiStates.LocalRingCollaborate))
			{
				// A priority extension gets a yellow palette and a different blink color from a
				// normal one.
				if (IsPriority)
				{
					backgroundColor									= CloudHubSettings.Colors[Color.PriorityYellow];
					borderColor										= CloudHubSettings.Colors[Color.IntercomYellow];
					packet											= packet.ApplyBlink(Color.BlinkingTealPriority,
					                                                                    false);
				}
				else
				{
					backgroundColor									= CloudHubSettings.Colors[Color.TEAL];
					borderColor										= CloudHubSettings.Colors[Color.TealBright];
					packet											= packet.ApplyBlink(Color.BlinkingTealSolid,
					                                                                    false);
				}
				infoLeftText									= cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
			}
			else if (ConnectionState.Equals(CallUiStates.LocalRingCollaborateFlash))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
				packet											= packet.ApplyBlink(Color.BlinkingYellow,
				                                                                    false);
			}
			else if (ConnectionState.Equals(CallUiStates.HoldLocal))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.OffBlue];
				borderColor										= CloudHubSettings.Colors[Color.BLUE];
				if (isHoldRecall == true)
				{
					// Only a hold recall blinks in local hold. The fields assigned after the
					// branches go onto the packet that ApplyBlink returns.
					packet										= packet.ApplyBlink(Color.TEAL,
					                                                                true);
				}
			}
			else if (ConnectionState.Equals(CallUiStates.HoldLocalFlash))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
				// The blink call's flag follows the live hold-recall value, so a null call model
				// counts as false.
				packet											= packet.ApplyBlink(Color.BlinkingRed,
				                                                                    isHoldRecall == true);
				infoLeftText									= cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx].ToShortString();
			}
			else if (ConnectionState.Equals(CallUiStates.HoldRemote))
			{
				// Remote hold and its flash state look alike and never blink.
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
			}
			else if (ConnectionState.Equals(CallUiStates.HoldRemoteFlash))
			{
				backgroundColor									= CloudHubSettings.Colors[Color.ReadyRed];
				borderColor										= CloudHubSettings.Colors[Color.TextRed];
			}
			else
			{
				// Any state not matched above falls back to black with a pink border.
				backgroundColor									= CloudHubSettings.Colors[Color.BLACK];
				borderColor										= CloudHubSettings.Colors[Color.Pink];
			}
			packet.BackgroundColor								= backgroundColor;
			packet.BorderColor									= borderColor;
			// Label, detail and both info texts are converted to byte fields of lengths fixed by
			// the settings.
			packet.Label										= ButtonLabel.GetBytes(CloudHubSettings.DoubleLiningLength, true);
			packet.Detail										= ButtonContent.GetBytes(CloudHubSettings.DetailLength, true);
			packet.InfoLeft.Info								= infoLeftText.GetBytes(CloudHubSettings.InfoLeftLength, true);
			packet.InfoRight.Info								= infoRightText.GetBytes(CloudHubSettings.InfoRightTextLength, false);
			packet.InfoLeft.Opacity								= 0xFF;
			// Fresh icon arrays start zeroed, so slots beyond the icons written below stay 0.
			packet.InfoLeft.Icon								= new byte[ButtonUsbPacket.InfoLeftLength];
			packet.InfoRight.Icon								= new byte[ButtonUsbPacket.InfoRightLength];
			// Take caps each icon list at the settings count. With a right-hand limit of 1 and
			// both Mute and Priority queued, only Mute is written.
			var infoLeftIconsTruncated = infoLeftIcons.Take(CloudHubSettings.InfoLeftIconLength).ToList();
			var infoRightIconsTruncated = infoRightIcons.Take(CloudHubSettings.InfoRightIconLength).ToList();
			for (int i = 0; i < infoLeftIconsTruncated.Count; i++)
			{
				packet.InfoLeft.Icon[i]							= (byte)infoLeftIconsTruncated[i];
			}
			for (int i = 0; i < infoRightIconsTruncated.Count; i++)
			{
				packet.InfoRight.Icon[i]						= (byte)infoRightIconsTruncated[i];
			}
			return packet;
		}

		public override object		ToSymButtonState(ICloudHubService cloudHubService)
		{
			return null;
		}

		/// <summary>
		/// Compares each source value with its cached copy, updates the copy and sets result on any
		/// difference. True tells the caller that the cached packet data changed.
		/// </summary>
		public override bool Sync(ICloudHubService cloudHubService)
		{
			bool result = false;
			ICallModel			callModel			= Underlying.CallModel;
			bool				privacyOn			= Underlying.IsPrivacyOn;
			bool				ownAppearance		= Underlying.OwnAppearance;
			// The display number depends on the call, the extension view model, privacy and
			// ownership. It becomes ButtonContent, the packet detail.
			string				extension 			= C2CExtensions.LineAppearanceDisplayNumber(callModel,
			                                                                                    Underlying.ExtensionViewModel,
			                                                                                    privacyOn,
			                                                                                    ownAppearance);
			// A new object that Equals the cached one is not stored and does not count as a
			// change. Only a real change in presence or equality replaces _callModel.
			if (_callModel != callModel &&
			    (_callModel == null && callModel != null ||
			     _callModel != null && !_callModel.Equals(callModel)))
			{
				_callModel						= callModel;
				result							= true;
			}
			// This runs only when a call just went away, and it resets the state to Available.
			// With no call from the start, the state is left as it was.
			if (_callModel == null && result)
			{
				ConnectionState					= CallUiStates.Available;
			}
			// The cached state follows the call's state, compared with the AreEqual helper.
			if (_callModel != null &&
			    !ConnectionState.AreEqual(_callModel.CallState))
			{
				ConnectionState					= _callModel.CallState;
				result							= true;
			}
			// The label is derived from the extension's button label and its display name.
			string				buttonLabel		= C2CExtensions.LineAppearanceButtonLabel(Underlying.ExtensionViewModel.Extension.ButtonLabel,
			                                                                                  Underlying.ExtensionViewModel.Extension.DisplayName);
			if (ButtonLabel != buttonLabel)
			{
				ButtonLabel						= buttonLabel;
				result							= true;
			}
			if (IsPriority != Underlying.ExtensionViewModel.Extension.Priority)
			{
				IsPriority						= Underlying.ExtensionViewModel.Extension.Priority;
				result							= true;
			}
			// Hold recall is tracked only while in local hold, so the value seen in other states
			// is kept unchanged.
			if (_callModel != null &&
			    (ConnectionState == CallUiStates.HoldLocal ||
			     ConnectionState == CallUiStates.HoldLocalFlash) &&
			    IsHoldRecall != _callModel.IsHoldRecall)
			{
				IsHoldRecall					= _callModel.IsHoldRecall;
				result							= true;
			}
			if (IsPrivacy != privacyOn)
			{
				IsPrivacy						= privacyOn;
				result							= true;
			}
			if (_ownAppearance != ownAppearance)
			{
				_ownAppearance					= ownAppearance;
				result							= true;
			}
			if (ButtonContent != extension)
			{
				ButtonContent					= extension;
				result							= true;
			}
			// Without a call, the target is the default PBX device. In local hold,
			// ToPbxDeviceTarget weighs the remember-device setting, the default device and the
			// call's device. Otherwise the call's own device is used.
			if (callModel == null)
			{
				if (cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx] != AudioDeviceTarget)
				{
					AudioDeviceTarget			= cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx];
					result						= true;
				}
			}
			else if (callModel.CallState == CallUiStates.HoldLocal)
			{
				var mediaDeviceTarget = C2CExtensions.ToPbxDeviceTarget(cloudHubService.Storage.ShouldRememberDevice,
				                                                        callModel.CallState,
				                                                        cloudHubService.Storage.DefaultDeviceLookUp[CallType.Pbx],
				                                                        callModel.DeviceTarget);
				if (mediaDeviceTarget != AudioDeviceTarget)
				{
					AudioDeviceTarget			= mediaDeviceTarget;
					result						= true;
				}
			}
			else if (AudioDeviceTarget != callModel.DeviceTarget)
			{
				AudioDeviceTarget				= callModel.DeviceTarget;
				result							= true;
			}
			string				extensionNumber	= Underlying.ExtensionViewModel.Extension.Number;
			// Formats the instance id with an x prefix, so instance 3 becomes x3.
			string				instanceString	= $"x{Underlying.InstanceId}";
			if (_extension != extensionNumber)
			{
				_extension						= extensionNumber;
				result							= true;
			}
			if (_instanceString != instanceString)
			{
				_instanceString					= instanceString;
				result							= true;
			}
			// Without a cached call, the volume comes from the appearance. During a call it comes
			// from the call model.
			if (_callModel == null)
			{
				if (Volume != Underlying.AppearanceVolume)
				{
					Volume						= Underlying.AppearanceVolume;
					result						= true;
				}
			}
			else if (Volume != Underlying.CallModel.Volume)
			{
				Volume							= Underlying.CallModel.Volume;
				result							= true;
			}
			// Right text is rebuilt only when something changed. It is stale until a change
			// occurs, since the fields start empty.
			if (result)
			{
				_rightText						= _extension + _instanceString;
			}
			return result;
		}
	}
}
