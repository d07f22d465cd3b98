/*
 * Reports that a wave file playing on an audio device has expired, and carries the fields in both
 * typed form and as string arguments.
 */
using System;
using System.Collections.Generic;

namespace MineTra.Contracts
{
    public class WaveFileExpiredArgs : EventArgs
    {
        public WaveFileExpiredArgs(string fileName, AudioDeviceTarget device)
        {
            FileName = fileName;
            AudioDeviceTarget = device;
            // The arguments are built once, here: "filename" holds the name and "dev" holds the
            // device's short string form.
            PbxArgs = new Dictionary<string, string>()
            {
                { "filename", fileName },
                { "dev", AudioDeviceTargetExtensions.ToShortString(device) },
            };
        }

        /// <summary>
        /// The property is get-only, but the dictionary itself can still be changed by callers.
        /// </summary>
        public Dictionary<string, string> PbxArgs { get; }

        public string FileName { get; }

        public AudioDeviceTarget AudioDeviceTarget { get; }
    }
}
