/*
 * Turns audio device targets into the integer and fixed-width text codes used for a button-box
 * packet, and parses short device names back into targets. The string overload lays an instance id
 * over the start of a device template, so the id takes the place of that many leading spaces.
 * Private variants put a P in a fixed column of the same template.
 */
using System;
using MineTra.Contracts;

namespace MineTra.Components.Gateway
{
    public static class C9AudioRecDeviceTypeExtensions
    {
        private const string RIGHT_HANDSET = "       R";
        private const string LEFT_HANDSET = "       L";
        private const string MIC = "       M";

        private const string RIGHT_HANDSET_PRIVATE = "     P R";
        private const string LEFT_HANDSET_PRIVATE = "     P L";
        private const string MIC_PRIVATE = "     P M";

        private const string PRIVATE = "     P   ";

        /// <summary>
        /// Left handset, mic and right handset map to 0, 1 and 2; any other value, including None,
        /// passes through as its own underlying integer.
        /// </summary>
        public static int ToiFace(this AudioDeviceTarget deviceType)
        {
            switch (deviceType)
            {
                case AudioDeviceTarget.LeftHandset:
                    return 0;
                case AudioDeviceTarget.Mic:
                    return 1;
                case AudioDeviceTarget.RightHandset:
                    return 2;
                default:
                    return (int)deviceType;
            }
        }

        /// <summary>
        /// Returns an eight-character template whose last character names the device and, when
        /// private, whose sixth character is P; any target other than the three devices gives an
        /// empty string.
        /// </summary>
        public static string ToButtonBoxPacket(this AudioDeviceTarget deviceType, bool isPrivate = false)
        {
            if (isPrivate == false)
            {
                switch (deviceType)
                {
                    case AudioDeviceTarget.LeftHandset:
                        return LEFT_HANDSET;
                    case AudioDeviceTarget.Mic:
                        return MIC;
                    case AudioDeviceTarget.RightHandset:
                        return RIGHT_HANDSET;
                    default:
                        return String.Empty;
                }
            }
            else
            {
                switch (deviceType)
                {
                    case AudioDeviceTarget.LeftHandset:
                        return LEFT_HANDSET_PRIVATE;
                    case AudioDeviceTarget.Mic:
                        return MIC_PRIVATE;
                    case AudioDeviceTarget.RightHandset:
                        return RIGHT_HANDSET_PRIVATE;
                    default:
                        return String.Empty;
                }
            }
        }

        public static string ToButtonBoxPacket(this string instanceId, AudioDeviceTarget deviceType, bool isPrivate = false)
        {
            if (deviceType == AudioDeviceTarget.None && !string.IsNullOrEmpty(instanceId))
            {
                if (isPrivate == false)
                {
                    // With no device and no privacy, the id is returned unpadded.
                    return instanceId;
                }
                else
                {
                    // The nine-character private template is cut after the id's length, so id "AB"
                    // gives "AB" followed by the remaining "   P   "; an id longer than nine
                    // characters makes Substring throw.
                    return instanceId + PRIVATE.Substring(instanceId.Length);
                }
            }
            else if (!string.IsNullOrEmpty(instanceId))
            {
                // Example: id "AB" with Mic, not private, gives "AB" + "     M" = "AB     M". The
                // id must be no longer than the template, which is eight characters for the three
                // devices and empty otherwise, or Substring throws.
                return instanceId + ToButtonBoxPacket(deviceType, isPrivate).Substring(instanceId.Length);
            }
            else
            {
                // A null or empty id yields the bare template.
                return ToButtonBoxPacket(deviceType, isPrivate);
            }
        }

        /// <summary>
        /// Matches "mic", "lhs" and "rhs" without regard to case; anything else gives None, and a
        /// null string throws from ToLower.
        /// </summary>
        public static AudioDeviceTarget ToAudioDeviceTarget(this string dev)
        {
            switch(dev.ToLower()) 
            {
                case "mic":
                    return AudioDeviceTarget.Mic;
                case "lhs":
                    return AudioDeviceTarget.LeftHandset;
                case "rhs":
                    return AudioDeviceTarget.RightHandset;
                default:
                    return AudioDeviceTarget.None;
            }
        }
    }
}
