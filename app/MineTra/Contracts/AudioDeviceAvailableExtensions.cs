/*
 * Converts AudioDeviceAvailable values into display strings, into AudioDeviceTarget and into the
 * DTO type AudioDevicePreferred, and converts AudioDevicePreferred back. Default is the one member
 * with no fixed counterpart: the long string spells it as "Default", while the short string and
 * the target conversion resolve it through the default device the caller passes in. Every method
 * throws ArgumentOutOfRangeException for any value outside the four members it lists.
 */
using System;
using DrariRia.Dto;

// ReSharper disable once CheckNamespace
namespace MineTra.Contracts
{
    public static class AudioDeviceAvailableExtensions
    {
        /// <summary>
        /// Hands the three real devices to AudioDeviceTarget.ToLongString, so "Microphone", "Left
        /// Handset" and "Right Handset" are defined in one place only.
        /// </summary>
        public static string ToLongString(this AudioDeviceAvailable device)
        {
            switch (device)
            {
                case AudioDeviceAvailable.Default:
                    return "Default";
                case AudioDeviceAvailable.Mic:
                    return AudioDeviceTarget.Mic.ToLongString();
                case AudioDeviceAvailable.LeftHandset:
                    return AudioDeviceTarget.LeftHandset.ToLongString();
                case AudioDeviceAvailable.RightHandset:
                    return AudioDeviceTarget.RightHandset.ToLongString();
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        /// <summary>
        /// Example: Default with defaultDevice LeftHandset returns "LHS"; a defaultDevice of None
        /// returns an empty string rather than throwing.
        /// </summary>
        public static string ToShortString(this AudioDeviceAvailable device, AudioDeviceTarget defaultDevice)
        {
            switch (device)
            {
                case AudioDeviceAvailable.Default:
                    return defaultDevice.ToShortString();
                case AudioDeviceAvailable.Mic:
                    return AudioDeviceTarget.Mic.ToShortString();
                case AudioDeviceAvailable.LeftHandset:
                    return AudioDeviceTarget.LeftHandset.ToShortString();
                case AudioDeviceAvailable.RightHandset:
                    return AudioDeviceTarget.RightHandset.ToShortString();
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        /// <summary>
        /// Default returns defaultDevice unchanged, so the result can be None or any other target
        /// the caller passes.
        /// </summary>
        public static AudioDeviceTarget ToAudioDeviceTarget(this AudioDeviceAvailable device, AudioDeviceTarget defaultDevice)
        {
            switch (device)
            {
                case AudioDeviceAvailable.Default:
                    return defaultDevice;
                case AudioDeviceAvailable.Mic:
                    return AudioDeviceTarget.Mic;
                case AudioDeviceAvailable.LeftHandset:
                    return AudioDeviceTarget.LeftHandset;
                case AudioDeviceAvailable.RightHandset:
                    return AudioDeviceTarget.RightHandset;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        /// <summary>
        /// Together with ToAudioDeviceAvailable below, this maps the four members one to one, so
        /// converting one way and back returns the starting value; Lhs and Rhs are the DTO's names
        /// for the two handsets.
        /// </summary>
        public static AudioDevicePreferred ToAudioDevicePreferred(this AudioDeviceAvailable device)
        {
            switch (device)
            {
                case AudioDeviceAvailable.Default:
                    return AudioDevicePreferred.Default;
                case AudioDeviceAvailable.Mic:
                    return AudioDevicePreferred.Mic;
                case AudioDeviceAvailable.LeftHandset:
                    return AudioDevicePreferred.Lhs;
                case AudioDeviceAvailable.RightHandset:
                    return AudioDevicePreferred.Rhs;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }

        public static AudioDeviceAvailable ToAudioDeviceAvailable(this AudioDevicePreferred device)
        {
            switch (device)
            {
                case AudioDevicePreferred.Default:
                    return AudioDeviceAvailable.Default;
                case AudioDevicePreferred.Mic:
                    return AudioDeviceAvailable.Mic;
                case AudioDevicePreferred.Lhs:
                    return AudioDeviceAvailable.LeftHandset;
                case AudioDevicePreferred.Rhs:
                    return AudioDeviceAvailable.RightHandset;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }
    }
}
