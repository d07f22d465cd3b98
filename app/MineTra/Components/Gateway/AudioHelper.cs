/*
 * Turns packed WebRTC level readings into 0–100 meter values and maps CloudHub devices and
 * settings to EQ presets, master volume curves and device policies. CalculateLevel takes the input
 * (high half) or output (low half) of a 64-bit reading, smooths its power in a static running
 * average kept per device and direction, then converts the dB result to a linear scale. The static
 * averages are shared by all callers, so every reading for the same device and direction feeds one
 * average. The extension methods resolve a logical device to its profile device name or stored EQ,
 * which IsCloudHubDevice combines to pick a preset.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace MineTra.Components.Gateway
{
    public static class AudioHelper
    {
        /// <summary>
        /// Weights for a new power sample: rising power moves the average 90% of the way toward the
        /// sample, falling power 60%.
        /// </summary>
        private const double ATTACK_COEFF = 0.9;
        private const double RELEASE_COEFF = 0.6;
        private const double DB_SCALE_MIN = -45.0;
        /// <summary>
        /// Roughly 100/45, so the 45 dB span above DB_SCALE_MIN maps onto about 0 to 100.
        /// </summary>
        private const double DB_VALS_IN100 = 2.2222222222;
        private const double CLOUDHUB_MASTER_LOG_EXP = 2.0;

        /// <summary>
        /// Previous smoothed power for each device and direction; starts at 0 and is kept for the
        /// life of the process.
        /// </summary>
        private static double _volInputPrimary;
        private static double _volInputLeft;
        private static double _volInputRight;

        private static double _volOutputPrimary;
        private static double _volOutputLeft;
        private static double _volOutputRight;

        private const string CH_SPKR = "CloudHub Internal";
        private const string CH_LHS = "CloudHub Left";
        private const string CH_RHS = "CloudHub Right";

        public static double CalcAvgPowerdBm0(double level, ref double ynM1)
        {
            var num = (level * level);

            // Compares the squared level (power) with the previous average to choose attack or
            // release.
            var x = (level * level > ynM1) ? ATTACK_COEFF : RELEASE_COEFF;

            // Example: level 1000 with a previous average of 0 uses attack, giving 1,000,000 * 0.9
            // = 900,000, which the return line turns into about -30.8 dB.
            var yn = (num * x) + (((double)1 - x) * ynM1);

            ynM1 = yn;

            // Reference power for 0 dBm0, so a level of 32768 (squared to 2^30) reads 0 dB; a zero
            // average gives Log10(0), which is -Infinity.
            const double ZERO_DBm_VALUE = 1073741824.0; // Pow(2,30)

            return 10.0 * Math.Log10(yn / ZERO_DBm_VALUE);
        }

        public static int ConvertDbToLinScale(double dBm0)
        {
            double linearVal = dBm0 - DB_SCALE_MIN;

            // Anything below -45 dB, including -Infinity from silence, returns 0; 0 dB gives 45 *
            // 2.22 = 100, and nothing caps values above 0 dB. Example: -30.8 dB gives 14.2 * 2.22,
            // about 32.
            if (!(linearVal < 0.0))
            {
                return Convert.ToInt32(Math.Abs(linearVal) * DB_VALS_IN100);
            }

            return 0;
        }

        public static int CloudhubMasterVolumeLin2Log(int linearValue)
        {
            // Square-law curve: linear 50 becomes 0.25 * 100 = 25.
            double num = linearValue / 100.0;
            num = Math.Pow(num, CLOUDHUB_MASTER_LOG_EXP) * 100.0;

            // Results below 1 are lifted by 1.8 before rounding, so linear 0 and 5 (0.25) both
            // come out as 2 rather than 0.
            if (num < 1.0)
            {
                num = Math.Round(num + 1.8);
            }
            else
            {
                num = Math.Round(num);
            }

            // Caps the result at 100 when the input is above 100.
            num = Math.Min(100.0, num);

            return (int)num;
        }

        public static int CloudhubMasterLog2Lin(int logValue)
        {
            double num = logValue / 100.0;

            // Square root inverts the curve, so 25 maps back to 50; low values do not round-trip
            // exactly, since linear 5 gives 2, which maps back to 14.
            num = Math.Pow(num, (double)1.0 / CLOUDHUB_MASTER_LOG_EXP) * 100.0;
            num = Math.Round(num);

            num = Math.Min(100.0, num);
            return (int)num;
        }

        public static int ConvertToRawInput(ulong audioLevel)
        {
            // High 32 bits carry the input level; in an unchecked context the cast turns values at
            // or above 2^31 negative.
            return (int)((audioLevel >> 32) & 0xFFFFFFFF);
            
        }

        public static int ConvertToRawOutput(ulong audioLevel)
        {
            // Low 32 bits carry the output level.
            return (int)(audioLevel & 0xFFFFFFFF);
        }

        /// <summary>
        /// For a device other than the three profile devices, dBm0 stays 0.0, the result is 45 *
        /// DB_VALS_IN100 (about 100), and no average is touched.
        /// </summary>
        public static int CalculateLevel(bool isMic, WebRtcEngineDevice device, ulong level)
        {
            if (isMic)
            {
                double dBm0 = 0.0;

                if (device == WebRtcEngineDevice.AudioProfilePrimary)
                {
                    // Each branch passes its own static field by ref, so only that device's
                    // average is updated in place.
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawInput(level), ref _volInputPrimary);
                }
                else if (device == WebRtcEngineDevice.AudioProfileLeft)
                {
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawInput(level), ref _volInputLeft);
                }
                else if (device == WebRtcEngineDevice.AudioProfileRight)
                {
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawInput(level), ref _volInputRight);
                }

                return AudioHelper.ConvertDbToLinScale(dBm0);
            }
            else
            {
                double dBm0 = 0.0;

                if (device == WebRtcEngineDevice.AudioProfilePrimary)
                {
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawOutput(level), ref _volOutputPrimary);
                }
                else if (device == WebRtcEngineDevice.AudioProfileLeft)
                {
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawOutput(level), ref _volOutputLeft);
                }
                else if (device == WebRtcEngineDevice.AudioProfileRight)
                {
                    dBm0 = AudioHelper.CalcAvgPowerdBm0(AudioHelper.ConvertToRawOutput(level), ref _volOutputRight);
                }

                return AudioHelper.ConvertDbToLinScale(dBm0);
            }
        }

        /// <summary>
        /// Extension method to check if a device is set as the CloudHub Internal device
        /// </summary>
        /// <param name="audioProfile"></param>
        /// <returns></returns>
        public static bool IsCloudHubInternal(
            this IAudioProfile audioProfile)
        {
            // Substring match, so any name containing CH_SPKR counts; a null SpeakerOutputDevice
            // throws.
            return audioProfile.SpeakerOutputDevice.Contains(CH_SPKR);
        }

        /// <summary>
        /// Extension method to obtain the Left/Right Device EQ when one of the 
        /// devices is set to the CH_LHS or CH_RHS device
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="audio"></param>
        /// <param name="logicalDevice"></param>
        /// <param name="eq"></param>
        /// <returns></returns>
        public static bool IsCloudHubDevice(
            this IAudioProfile audioProfile,
            AudioSettings settings,
            AudioSpkr audio, 
            WebRtcEngineDevice logicalDevice,
            out int eq)
        {
            // Set to the current EQ value based on the Logical Device
            int curEqValue = audio.GetSettingsEqForDevice(logicalDevice);
            int returnValue = curEqValue;

            bool hasSetting = false;

            // Get the name of the device
            string curDevice = 
                audioProfile.GetSettingsDeviceString(logicalDevice);

            // The three checks run in order and a later match overwrites an earlier one, so a name
            // containing both CH_SPKR and CH_LHS gets the Left preset.
            if (curDevice.Contains(CH_SPKR))
            {
                // Cloudhub Internal Presets
                returnValue = 8;
                hasSetting = true;
            }

            // Cloudhub Left/Right Presets
            if (curDevice.Contains(CH_LHS))
            {
                returnValue = settings.IsCloudHubLeftCloudSetConnected ? 10 : 5;
                hasSetting = true;
            }

            if(curDevice.Contains(CH_RHS))
            {
                returnValue = settings.IsCloudHubRightCloudSetConnected ? 10 : 5;
                hasSetting = true;
            }
            
            // Both branches yield 1, so for every logical device a stored EQ of 1 counts as the
            // default.
            int defaultVal = logicalDevice == 
                WebRtcEngineDevice.AudioProfilePrimary 
                ? 1 
                : 1;

            // -1 forces eq to 0; a stored default is replaced by the preset, or kept when no
            // CloudHub name matched, since returnValue starts as curEqValue; any other stored
            // value is kept. Example: Left device named CloudHub Left, left cloud set connected
            // and stored EQ 1 give eq 10 and return true.
            if (curEqValue == -1)
            {
                eq = 0;
            }
            else if (curEqValue == defaultVal)
            {
                eq = returnValue;
            }
            else
            {
                eq = curEqValue;
            }

            return hasSetting;
        }

        /// <summary>
        /// Extension method to obtain the Device Identifier based on the 
        /// LogicalDevice and the AudioProfile
        /// </summary>
        /// <returns></returns>
        public static string GetSettingsDeviceString(
            this IAudioProfile audioProfile, 
            WebRtcEngineDevice logicalDevice)
        {
            switch (logicalDevice)
            {
            case WebRtcEngineDevice.AudioProfilePrimary:
                return audioProfile.SpeakerOutputDevice;

            case WebRtcEngineDevice.AudioProfileLeft:
                return audioProfile.HandsetOutputDevice;

            case WebRtcEngineDevice.AudioProfileRight:
                return audioProfile.HandsetRightOutputDevice;

            default:
                // An empty name matches none of the CloudHub names, so IsCloudHubDevice reports no
                // setting.
                return string.Empty;
            }
        }

        /// <summary>
        /// Extension method to obtain the Device EQ 
        /// based on the Logical Device sent
        /// </summary>
        /// <returns></returns>
        public static int GetSettingsEqForDevice(
            this AudioSpkr audio, 
            WebRtcEngineDevice logicalDevice)
        {
            switch (logicalDevice)
            {
            case WebRtcEngineDevice.AudioProfilePrimary:
                return audio.SpeakerEq;

            case WebRtcEngineDevice.AudioProfileLeft:
                return audio.LeftHandsetEq;

            case WebRtcEngineDevice.AudioProfileRight:
                return audio.RightHandsetEq;

            default:
                // Unknown devices fall back to the speaker EQ instead of failing.
                return audio.SpeakerEq;
            }
        }

        public static AudioDeviceTarget ToAudioDeviceTarget(this WebRtcEngineDevice src)
        {
            // Folds the AudioProfile and DM variants of each side into one target; any other value
            // throws.
            switch (src)
            {
                case WebRtcEngineDevice.AudioProfilePrimary:
                case WebRtcEngineDevice.DMPrimary:
                    return AudioDeviceTarget.Primary;

                case WebRtcEngineDevice.AudioProfileLeft:
                case WebRtcEngineDevice.DMLeft:
                    return AudioDeviceTarget.Left;

                case WebRtcEngineDevice.AudioProfileRight:
                case WebRtcEngineDevice.DMRight:
                    return AudioDeviceTarget.Right;

                default:
                    throw new ArgumentOutOfRangeException(nameof(src), src, "Unknown WebRtcEngineDevice");
            }
        }

        /// <summary>
        /// Returns the correct AudioDevicePolicy for a given device and an arbitrary integer value.
        /// </summary>
        public static AudioDevicePolicy GetAudioDevicePolicy(AudioDeviceTarget device, int policy)
        {
            // If no valid policy mapping exists, use DoNothing for the primary device and DoNotRestrict for the others.
            if (!Enum.IsDefined(typeof(AudioDevicePolicy), policy))
            {
                return device == AudioDeviceTarget.Primary
                    ? AudioDevicePolicy.DoNothing
                    : AudioDevicePolicy.DoNotRestrict;
            }

            // Valid mapping exists, return it
            return (AudioDevicePolicy)policy;
        }
    }
}
