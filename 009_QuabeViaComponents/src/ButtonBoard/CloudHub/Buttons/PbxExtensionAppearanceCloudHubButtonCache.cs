/*
 * Keeps a cached snapshot of one PBX extension appearance and turns it into a button image packet
 * for the button board. Sync copies values from the underlying view model into cached properties
 * and fields: call model, call state, label, priority, hold recall, privacy, ownership, content,
 * audio device, extension, instance and volume. It returns true when any of them changed.
 * ToCloudHubPacket builds the packet from those cached values, but it reads the live call model
 * directly for the parking check and the hold-recall flag. The right-hand info text is only
 * rebuilt inside Sync, so a packet shows it as of the last Sync that found a change.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.Pbx.Models;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.Pbx;
using System.Collections.Generic;
using System.Linq;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    public class PbxExtensionAppearanceCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, IPbxExtensionAppearanceViewModel>
    {
        /// <summary>
        /// Last call model seen by Sync. Comparing against it tells a new, dropped or replaced call
        /// apart from an unchanged one.
        /// </summary>
        private ICallModel _callModel = null;
        /// <summary>
        /// Cached OwnAppearance flag. When it is set, the packet shows the privacy icon. When it is
        /// clear, privacy is shown through background and border colours instead.
        /// </summary>
        bool _ownAppearance;
        public bool IsHoldRecall { get; set; }

        /// <summary>
        /// The extension number and instance string are joined into _rightText by Sync. For
        /// example, extension 201 with InstanceId 3 gives "201x3".
        /// </summary>
        private string _extension = string.Empty;
        private string _instanceString = string.Empty;
        private string _rightText = string.Empty;

        public PbxExtensionAppearanceCloudHubButtonCache(IPbxExtensionAppearanceViewModel underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // These two values come from the live call model, not the cached _callModel, so they
            // can differ from ConnectionState until Sync runs again. Both are null when there is
            // no call.
            var callModel = Underlying.CallModel;
            var extensionCallUiState = callModel?.CallState;
            var holdRecall = callModel?.IsHoldRecall;
            var buttonBoardPacket = new ButtonUsbPacket
            {
                Header = (byte)EMessageType.MESSAGE_TYPE__BUTTON_IMAGE,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[Color.IDLE_TEXT],
                BlinkBackgroundColor = CloudHubSettings.Colors[Color.TRANSPARENT],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };
            // Setting the text-style bit in the header marks the packet as carrying text styles.
            // The left info text colour starts out matching the main text and is overridden
            // together with it in the unregistered and idle branches.
            buttonBoardPacket.Header |= (byte)EMessageTypeBitMask.MASK__BUTTON_IMAGE__TEXT_STYLES;
            buttonBoardPacket.InfoLeft.TextColor = buttonBoardPacket.TextColor;

            var deviceString = AudioDeviceTarget.ToShortString();
            var onlyIcons = new List<CloudHubSettings.Icon>();
            var buttonRightInfo = _rightText;
            var infoLeftIcon = new List<CloudHubSettings.Icon>();
            // A volume below 1 picks the muted icon for the left info slot. The unregistered and
            // idle branches later swap this single entry for another icon.
            if (Volume < 1)
            {
                infoLeftIcon.Add(CloudHubSettings.Icon.AUDIO_MUTED);
            }
            else
            {
                infoLeftIcon.Add(CloudHubSettings.Icon.AUDIO_SPEAKING);
            }

            // The privacy icon is shown only on the owner's own appearance. It appears when
            // privacy is on, the cached state is locally parked, or the live call state is inbound
            // parking.
            if (IsPrivacy || ConnectionState == CallUiStates.LOCAL_PARKED || extensionCallUiState == CallUiStates.INBOUND_PARKING)
            {
                if (_ownAppearance)
                    onlyIcons.Add(CloudHubSettings.Icon.PRIVACY_ON);
            }

            if (IsPriority)
            {
                onlyIcons.Add(CloudHubSettings.Icon.CHEVRON_UP);
            }

            uint backgroundColor;
            uint borderColor;
            // Branch order decides precedence. Not being registered overrides everything, even an
            // active call. An empty appearance comes next, then privacy on another owner's
            // appearance, and only then the cached call state.
            if (!cloudHubService.Storage.IsC2CRegistered)
            {
                backgroundColor = CloudHubSettings.Colors[Color.TRANSPARENT];
                borderColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_1];
                buttonBoardPacket.TextColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_2];
                buttonBoardPacket.InfoLeft.TextColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_2];
                deviceString = string.Empty;
                // A muted volume becomes an exclamation icon and any other volume becomes
                // ringer-off. Clearing onlyIcons and the right text leaves the right info slot
                // blank.
                infoLeftIcon[0] = Volume < 1 ? CloudHubSettings.Icon.EXCLAMATION : CloudHubSettings.Icon.RINGER_OFF;
                onlyIcons.Clear();
                buttonRightInfo = string.Empty;
            }
            // Is this an empty appearance
            else if (callModel == null)
            {
                backgroundColor = CloudHubSettings.Colors[Color.NO_EXTENSION_SELECTED_1];
                borderColor = CloudHubSettings.Colors[Color.NO_EXTENSION_SELECTED_2];
                // With no call, the device label falls back to the default PBX device instead of
                // the cached AudioDeviceTarget.
                deviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX].ToShortString();
            }
            else if (IsPrivacy && !_ownAppearance)
            {
                backgroundColor = CloudHubSettings.Colors[Color.PRIVACY_ON1];
                borderColor = CloudHubSettings.Colors[Color.PRIVACY_ON2];
            }
            else if (ConnectionState.Equals(CallUiStates.IDLE))
            {
                backgroundColor = CloudHubSettings.Colors[Color.TRANSPARENT];
                borderColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_1];
                buttonBoardPacket.TextColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_2];
                buttonBoardPacket.InfoLeft.TextColor = CloudHubSettings.Colors[Color.NOT_REGISTERED_2];
                deviceString = string.Empty;
                infoLeftIcon[0] = Volume < 1 ? CloudHubSettings.Icon.EXCLAMATION : CloudHubSettings.Icon.RINGER_OFF;
                onlyIcons.Clear();
                buttonRightInfo = string.Empty;
            }
            else if (ConnectionState.Equals(CallUiStates.DIALING))
            {
                backgroundColor = CloudHubSettings.Colors[Color.DIALING_BORDER_1];
                borderColor = CloudHubSettings.Colors[Color.DIALING_BORDER_2];
            }
            else if (ConnectionState.Equals(CallUiStates.RINGING))
            {
                backgroundColor = CloudHubSettings.Colors[Color.RINGING_BORDER_1];
                borderColor = CloudHubSettings.Colors[Color.RINGING_BORDER_2];
                deviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX].ToShortString();
                // Ringing only blinks when the storage setting enables remote active button
                // flashing. Otherwise the button stays steady in the ringing colours.
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                    buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.CONNECTED, false);
            }
            else if (ConnectionState.Equals(CallUiStates.INBOUND_PARKING_RING))
            {
                backgroundColor = CloudHubSettings.Colors[Color.DIALING_BORDER_1];
                borderColor = CloudHubSettings.Colors[Color.DIALING_BORDER_2];
                buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.DIAL_TONE, false);
            }
            else if (ConnectionState.Equals(CallUiStates.ACTIVE))
            {
                // An active call on a priority extension reuses the privacy colours and blinks
                // with the priority-held colour. A normal active call uses the active colours.
                if (IsPriority)
                {
                    backgroundColor = CloudHubSettings.Colors[Color.PRIVACY_ON1];
                    borderColor = CloudHubSettings.Colors[Color.PRIVACY_ON2];
                    buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.PRIORITY_HELD, false);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[Color.ACTIVE_BACKGROUND_1];
                    borderColor = CloudHubSettings.Colors[Color.ACTIVE_BACKGROUND_2];
                    buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.PRIORITY_ACTIVE_1, false);
                }
                deviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX].ToShortString();
            }
            else if (ConnectionState.Equals(CallUiStates.ON_HOLD_REMOTE))
            {
                backgroundColor = CloudHubSettings.Colors[Color.DIALING_BORDER_1];
                borderColor = CloudHubSettings.Colors[Color.DIALING_BORDER_2];
                buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.DIAL_TONE, false);
            }
            else if (ConnectionState.Equals(CallUiStates.ON_HOLD_LOCAL))
            {
                backgroundColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_1];
                borderColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_2];
                // On local hold, the button blinks only when the live call model reports hold
                // recall. GetValueOrDefault turns a missing value into false.
                if (holdRecall.GetValueOrDefault())
                    buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.ON_HOLD_TEXT, true);
            }
            else if (ConnectionState.Equals(CallUiStates.HOLD_RECALL_RINGING))
            {
                backgroundColor = CloudHubSettings.Colors[Color.HOLD_RECALL_1];
                borderColor = CloudHubSettings.Colors[Color.HOLD_RECALL_2];
                // The hold-recall flag is passed as the second ApplyBlink argument here, whereas
                // the other branches pass a fixed value.
                buttonBoardPacket = buttonBoardPacket.ApplyBlink(Color.RECALL_RINGING, holdRecall.GetValueOrDefault());
                deviceString = cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX].ToShortString();
            }
            else if (ConnectionState.Equals(CallUiStates.INBOUND_PARKING))
            {
                backgroundColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_1];
                borderColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_2];
            }
            else if (ConnectionState.Equals(CallUiStates.LOCAL_PARKED))
            {
                backgroundColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_1];
                borderColor = CloudHubSettings.Colors[Color.ON_HOLD_BACKGROUND_2];
            }
            else
            {
                // Any call state not matched above falls back to the same colours as an empty
                // appearance.
                backgroundColor = CloudHubSettings.Colors[Color.NO_EXTENSION_SELECTED_1];
                borderColor = CloudHubSettings.Colors[Color.NO_EXTENSION_SELECTED_2];
            }

            buttonBoardPacket.BackgroundColor = backgroundColor;
            buttonBoardPacket.BorderColor = borderColor;

            // Each text is copied into a fixed-width byte field: 18 bytes for the label, 25 for
            // the detail, 4 for the device and 10 for the right info.
            buttonBoardPacket.Label = CloudHubByteCopyExtension.GetBytes(ButtonLabel, 18, true);
            buttonBoardPacket.Detail = CloudHubByteCopyExtension.GetBytes(ButtonContent, 25, true);

            buttonBoardPacket.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(deviceString, 4, true);
            buttonBoardPacket.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(buttonRightInfo, 10, false);

            // Icons default to blank
            buttonBoardPacket.InfoLeft.Opacity = 255;
            // Icon arrays have one left slot and two right slots, and a zero byte means no icon.
            // Take truncates the lists, so privacy plus priority fills both right slots, while an
            // empty list leaves the slots blank.
            buttonBoardPacket.InfoLeft.Icon = new byte[1];
            buttonBoardPacket.InfoRight.Icon = new byte[2];
            var leftIcon = infoLeftIcon.Take(1).ToList();
            var rightIcon = onlyIcons.Take(2).ToList();
            for (int index = 0; index < leftIcon.Count; index++)
            {
                buttonBoardPacket.InfoLeft.Icon[index] = (byte)leftIcon[index];
            }
            for (int index = 0; index < rightIcon.Count; index++)
            {
                buttonBoardPacket.InfoRight.Icon[index] = (byte)rightIcon[index];
            }
            return buttonBoardPacket;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            // Not supported
            return null;
        }

        /// <summary>
        /// Returns true when any cached value was updated. The caller can then rebuild the packet
        /// only when something changed.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var dirty = false;

            var callModel = Underlying.CallModel;
            var isPrivacy = Underlying.IsPrivacyOn;
            var ownerAppearance = Underlying.OwnAppearance;
            var buttonContent = callModel.LineAppearanceDisplayNumber(Underlying.ExtensionViewModel, isPrivacy, ownerAppearance);

            // True when a call appears, disappears or is replaced by a model that is not Equal to
            // the cached one. When both models are null, nothing changes.
            if (_callModel != null && callModel == null || ((_callModel == null && callModel != null) || (_callModel != null && !_callModel.Equals(callModel))))
            {
                _callModel = callModel;
                dirty = true;
            }

            // State is forced to IDLE only on the Sync where the call goes away. Later Syncs with
            // no call leave ConnectionState as it is.
            if (_callModel == null & dirty)
            {
                ConnectionState = CallUiStates.IDLE;
            }

            // While a call is present, ConnectionState tracks the call model's state.
            if (_callModel != null && !ConnectionState.AreEqual(_callModel.CallState))
            {
                ConnectionState = _callModel.CallState;
                dirty = true;
            }

            // Check label
            string symbtn_label = Underlying.ExtensionViewModel.Extension.ButtonLabel.LineAppearanceButtonLabel(Underlying.ExtensionViewModel.Extension.DisplayName);
            if (ButtonLabel != symbtn_label)
            {
                ButtonLabel = symbtn_label;
                dirty = true;
            }

            if(IsPriority != Underlying.ExtensionViewModel.Extension.Priority)
            {
                IsPriority = Underlying.ExtensionViewModel.Extension.Priority;
                dirty = true;
            }

            // These state variables only matter for certain call modes
            if (_callModel != null)
            {
                // Hold recall is only refreshed in the two hold states. In other states
                // IsHoldRecall keeps its last value, which does not mark the cache dirty.
                if(ConnectionState == CallUiStates.ON_HOLD_LOCAL || ConnectionState == CallUiStates.HOLD_RECALL_RINGING)
                {
                    if(IsHoldRecall != _callModel.IsHoldRecall)
                    {
                        IsHoldRecall = _callModel.IsHoldRecall;
                        dirty = true;
                    }
                }
            }

            // IsPrivacy check
            if (IsPrivacy != isPrivacy)
            {
                IsPrivacy = isPrivacy;
                dirty = true;
            }

            if (_ownAppearance != ownerAppearance)
            {
                _ownAppearance = ownerAppearance;
                dirty = true;
            }

            // Check content
            if (ButtonContent != buttonContent)
            {
                ButtonContent = buttonContent;
                dirty = true;
            }

            // The audio device comes from one of three sources. With no call it is the default PBX
            // device. On local hold, ToPbxDeviceTarget picks a device from the remember-device
            // setting, the default device and the call's own device. Otherwise it is the call's
            // own device.
            if (callModel == null)
            {
                var deviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX];
                if (deviceTarget != AudioDeviceTarget)
                {
                    AudioDeviceTarget = deviceTarget;
                    dirty = true;
                }
            }
            else
            {
                if (callModel.CallState == CallUiStates.ON_HOLD_LOCAL)
                {
                    var deviceTarget = cloudHubService.Storage.ShouldRememberDevice.ToPbxDeviceTarget(callModel.CallState, cloudHubService.Storage.DefaultDeviceLookUp[CallType.PBX], callModel.DeviceTarget);
                    if (deviceTarget != AudioDeviceTarget)
                    {
                        AudioDeviceTarget = deviceTarget;
                        dirty = true;
                    }
                }
                else
                {
                    var deviceTarget = callModel.DeviceTarget;
                    if (AudioDeviceTarget != deviceTarget)
                    {
                        AudioDeviceTarget = deviceTarget;
                        dirty = true;
                    }
                }
            }

            var extensionString = Underlying.ExtensionViewModel.Extension.Number;
            // Prefixes the instance id with "x", so an id of 2 gives "x2". Because _instanceString
            // starts empty and this string is never empty, the first Sync always reports a change.
            var instanceString = $"x{Underlying.InstanceId}";

            if (_extension != extensionString)
            {
                _extension = extensionString;
                dirty = true;
            }

            if (_instanceString != instanceString)
            {
                _instanceString = instanceString;
                dirty = true;
            }

            // Volume follows the appearance when there is no call and the call model when there is
            // one.
            if (callModel == null)
            {
                if (Volume != Underlying.AppearanceVolume)
                {
                    Volume = Underlying.AppearanceVolume;
                    dirty = true;
                }
            }
            else
            {
                if (Volume != Underlying.CallModel.Volume)
                {
                    Volume = Underlying.CallModel.Volume;
                    dirty = true;
                }
            }

            if (dirty)
            {
                // _rightText is rebuilt only when something changed. Any change to the extension
                // or instance also sets dirty, so the text stays in step with both.
                _rightText = _extension + _instanceString;
            }

            return dirty;
        }
    }
}
