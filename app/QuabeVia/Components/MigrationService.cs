/*
 * Moves the stored audio settings from the single-handset layout to the dual-handset layout, then
 * saves them. The work is skipped when dual-handset mode is already on, so after a successful save
 * a second call changes nothing. For the click-to-call product the PBX device may be copied into a
 * handset slot. Whether a handset exists after that then picks the default ring-down, shout-down
 * and intercom devices.
 */
using C9Media.Common.Audio.Base;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Extensions;

namespace QuabeVia.Components
{
    using C9Media;
    using MineTra.Contracts;
    using DrameNix.Common;
    using NLog;
    using System.Runtime.CompilerServices;

    public class MigrationService : IMigrationService
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public MigrationService(
            IUserInfoCacheService userInfoCacheService, 
            IUserPreferenceCacheService userPreferenceCacheService, 
            IAudioDeviceManager audioDeviceManager,
            IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _audioDeviceManager = audioDeviceManager;
            _applicationSettingsCacheService = applicationSettingsCacheService;
        }

        public void MergeSingleHandsetToDualHandset()
        {
            var audioSettings = _applicationSettingsCacheService.AudioSettings;
            // Guard for repeat runs: the flag set below is saved at the end, so later calls return
            // here.
            if (_applicationSettingsCacheService.AudioSettings.DualHandsetEnabled)
            {
                return;
            }

            audioSettings.DualHandsetEnabled = true;

            // A handset counts only when all four name and GUID fields are non-empty; a single
            // blank field makes it false.
            var hasHandset = 
                !string.IsNullOrEmpty(audioSettings.HandsetInputDevice) &&
                !string.IsNullOrEmpty(audioSettings.HandsetInputDeviceGuid) &&
                !string.IsNullOrEmpty(audioSettings.HandsetOutputDevice) &&
                !string.IsNullOrEmpty(audioSettings.HandsetOutputDeviceGuid);

            // PBX devices move into handset slots only for click-to-call (PBX). Other products keep
            // the PBX mapping as it is and rely on hasHandset alone.
            if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                var hasPbxDevice =
                    !string.IsNullOrEmpty(audioSettings.PbxInputDevice) &&
                    !string.IsNullOrEmpty(audioSettings.PbxInputDeviceGuid) &&
                    !string.IsNullOrEmpty(audioSettings.PbxOutputDevice) &&
                    !string.IsNullOrEmpty(audioSettings.PbxOutputDeviceGuid);

                // Switch default PBX device to handset if there is no PBX device
                if (!hasPbxDevice)
                {
                    // With no PBX device, PBX calls go to the left handset if one exists and
                    // otherwise stay on the Pbx type; with neither device every default ends on
                    // Pbx.
                    audioSettings.DefaultPbxDevice = hasHandset
                        ? AudioDeviceType.LeftHandset
                        : AudioDeviceType.Pbx;
                }
                else if (hasHandset)
                {
                    // There is room for 2 handsets so just assign them
                    audioSettings.ExtraDeviceEnabled = true;
                    // Both devices exist: the PBX device fills the right-handset slots and becomes
                    // the default, while the existing handset stays on the left.
                    audioSettings.DefaultPbxDevice = AudioDeviceType.RightHandset;
                    audioSettings.HandsetRightInputDevice = audioSettings.PbxInputDevice;
                    audioSettings.HandsetRightInputDeviceGuid = audioSettings.PbxInputDeviceGuid;
                    audioSettings.HandsetRightOutputDevice = audioSettings.PbxOutputDevice;
                    audioSettings.HandsetRightOutputDeviceGuid = audioSettings.PbxOutputDeviceGuid;
                }
                else
                {
                    // Only a PBX device exists: it is copied into the left-handset slots, and
                    // hasHandset is set so the defaults below choose LeftHandset. Example:
                    // click-to-call with blank handset fields and full PBX fields ends with the
                    // PBX, ring-down and intercom defaults all on LeftHandset.
                    hasHandset = true;
                    // In single handset mode the handset device becomes the PBX device
                    audioSettings.DefaultPbxDevice = AudioDeviceType.LeftHandset;
                    audioSettings.HandsetInputDevice = audioSettings.PbxInputDevice;
                    audioSettings.HandsetInputDeviceGuid = audioSettings.PbxInputDeviceGuid;
                    audioSettings.HandsetOutputDevice = audioSettings.PbxOutputDevice;
                    audioSettings.HandsetOutputDeviceGuid = audioSettings.PbxOutputDeviceGuid;
                }
            }

            // Set the RingDown endpoint in the same manner
            audioSettings.DefaultRingDownDevice = hasHandset
                ? AudioDeviceType.LeftHandset
                : AudioDeviceType.Pbx;

            // Set the ShoutDown endpoint in the same manner
            audioSettings.DefaultShoutDownDevice = _userPreferenceCacheService.General.DefaultToHandset && hasHandset
                  ? AudioDeviceType.LeftHandset
                : AudioDeviceType.Pbx;

            // Set the Intercom endpoint in the same manner
            audioSettings.DefaultIntercomDevice = hasHandset
                ? AudioDeviceType.LeftHandset
                : AudioDeviceType.Pbx;

            // Persists every change made above, including DualHandsetEnabled; shout-down gets
            // LeftHandset only when DefaultToHandset is also on, so with a handset but that
            // preference off it stays on Pbx.
            _applicationSettingsCacheService.Save();
        }
    }
}
