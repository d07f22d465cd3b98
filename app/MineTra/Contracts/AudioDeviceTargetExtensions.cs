/*
 * Gives each AudioDeviceTarget a three-letter code and a readable name; None and DeviceCount both
 * produce an empty string.
 */
using System;

namespace MineTra.Contracts
{
    // ReSharper disable once InconsistentNaming
    public static class AudioDeviceTargetExtensions
    {
        /// <summary>
        /// "MIC", "LHS" and "RHS" lower-case to the names that the string ToAudioDeviceTarget
        /// parses, so a short string converts back to the same target.
        /// </summary>
        public static string ToShortString(this AudioDeviceTarget device)
        {
            switch (device)
            {
                case AudioDeviceTarget.None:
                    return String.Empty;
                case AudioDeviceTarget.Mic:
                    return "MIC";
                case AudioDeviceTarget.LeftHandset:
                    return "LHS";
                case AudioDeviceTarget.RightHandset:
                    return "RHS";

                // catch all
                case AudioDeviceTarget.DeviceCount:
                    return String.Empty;

                default:
                    // Any value outside the five listed members, such as a cast integer, throws
                    // rather than falling back to an empty string.
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        public static string ToLongString(this AudioDeviceTarget device)
        {
            switch (device)
            {
                case AudioDeviceTarget.None:
                    return String.Empty;
                case AudioDeviceTarget.Mic:
                    return "Microphone";
                case AudioDeviceTarget.LeftHandset:
                    return "Left Handset";
                case AudioDeviceTarget.RightHandset:
                    return "Right Handset";

                // catch all
                case AudioDeviceTarget.DeviceCount:
                    return String.Empty;

                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }
    }
}
