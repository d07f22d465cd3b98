/*
 * Converts between AudioDeviceTarget values and other forms: a numeric interface index, a text
 * name, and fixed-width space-padded button-box packet strings. The string overload lets an
 * instance id overwrite the start of a packet template while keeping its width. Unknown names
 * become the value -1, which the packet builder treats as "id only".
 */
using System;

using MineTra.Contracts;

namespace MineTra.Components.Gateway
{
    public static class C9AudioRecDeviceTypeExtensions
    {
        private const string LEFT_HANDSET = "       L";
        private const string RIGHT_HANDSET = "       R";
        private const string MIC = "       M";
        private const string LEFT_HANDSET_PRIVATE = "     P L";
        private const string RIGHT_HANDSET_PRIVATE = "     P R";
        private const string MIC_PRIVATE = "     P M";
        private const string PRIVATE = "     P   ";

        /// <summary>
        /// LHS, MIC and RHS map to 0, 1 and 2; any other value, including -1, passes through as its
        /// own integer.
        /// </summary>
        public static int ToiFace(this AudioDeviceTarget deviceType)
        {
            switch (deviceType)
            {
                case AudioDeviceTarget.LHS:
                    return 0;
                case AudioDeviceTarget.MIC:
                    return 1;
                case AudioDeviceTarget.RHS:
                    return 2;
                default:
                    return (int)deviceType;
            }
        }

        /// <summary>
        /// Values other than LHS, MIC and RHS give an empty string in both modes.
        /// </summary>
        public static string ToButtonBoxPacket(this AudioDeviceTarget deviceType, bool isPrivate = false)
        {
            if (!isPrivate)
                switch (deviceType)
                {
                    case AudioDeviceTarget.LHS:
                        return LEFT_HANDSET;
                    case AudioDeviceTarget.MIC:
                        return MIC;
                    case AudioDeviceTarget.RHS:
                        return RIGHT_HANDSET;
                    default:
                        return string.Empty;
                }
            else
                switch (deviceType)
                {
                    case AudioDeviceTarget.LHS:
                        return LEFT_HANDSET_PRIVATE;
                    case AudioDeviceTarget.MIC:
                        return MIC_PRIVATE;
                    case AudioDeviceTarget.RHS:
                        return RIGHT_HANDSET_PRIVATE;
                    default:
                        return string.Empty;
                }
        }

        /// <summary>
        /// The id replaces as many leading characters as it has. For LHS with id "AB", the
        /// 8-character "       L" loses two characters, giving "AB", five spaces and "L". The id is
        /// expected to be no longer than the chosen template.
        /// </summary>
        public static string ToButtonBoxPacket(this string instanceId, AudioDeviceTarget deviceType, bool isPrivate = false)
        {
            // For -1 only the id is used, padded with the private template when isPrivate is set.
            if ((int)deviceType == -1 && !string.IsNullOrEmpty(instanceId))
            {
                if (!isPrivate)
                {
                    return instanceId;
                }
                else
                {
                    return instanceId + PRIVATE.Substring(instanceId.Length);
                }
            }
            else if (!string.IsNullOrEmpty(instanceId))
            {
                return instanceId + deviceType.ToButtonBoxPacket(isPrivate).Substring(instanceId.Length);
            }
            else
            {
                return deviceType.ToButtonBoxPacket(isPrivate);
            }
        }

        /// <summary>
        /// The match ignores case; any other name yields (AudioDeviceTarget)(-1).
        /// </summary>
        public static AudioDeviceTarget ToAudioDeviceTarget(this String dev)
        {
            switch (dev.ToLower())
            {
                case ("mic"): return AudioDeviceTarget.MIC;
                case ("lhs"): return AudioDeviceTarget.LHS;
                case ("rhs"): return AudioDeviceTarget.RHS;

                default: return (AudioDeviceTarget)(-1);
            }
        }
    }
}
