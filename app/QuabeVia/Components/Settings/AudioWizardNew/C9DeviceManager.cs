/*
 * Assigns Windows audio endpoints to the wizard's Mic, LeftHandset and RightHandset targets by
 * matching device names against keyword lists from KnownDevices. GetC9Devices does the filtering
 * and sorts the matches by name. The public getters then take the first match for each target.
 * When there are several C9 handsets, the getters reuse the audio device manager's current left
 * and right assignment so that sides stay put. CloudHub hardware is recognised in two ways:
 * DeviceInfo equality against known entries, or a substring in an adapter's name.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using C9UsbLibrary.Universal;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class C9DeviceManager : BindableBase, IC9DeviceManager
    {
        private bool _cloudHubDetected;

        public bool IsCloudHubDevice(DeviceInfo deviceInfo)
        {
            // The static object.Equals tolerates a null deviceInfo and defers to DeviceInfo's own
            // equality, so the result is true only when it equals one of these seven entries.
            return Equals(deviceInfo, KnownDevices.C9CloudHubIo) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubDisplayOne) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubDisplayTwo) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubAudio1) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubAduio2) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubAudio3) ||
                Equals(deviceInfo, KnownDevices.C9CloudHubAudio4);
        }

        public bool CloudHubDetected
        {
            get => _cloudHubDetected;
            // SetProperty raises PropertyChanged only when the value actually changes, so bindings
            // are not refreshed for repeated identical assignments.
            set => SetProperty(ref _cloudHubDetected, value);
        }

        public Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetC9InputAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> inputDevices, IAudioDeviceManager audioDeviceManager)
        {
            // The input is materialised once so the two keyword filters below do not each
            // re-enumerate the caller's sequence.
            var devices = inputDevices.ToList();
            var results = new Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter>();
            var c9Inputs = GetC9Devices(devices, KnownDevices.C9GooseNeckMicrophoneKeywords);
            var c9Handsets = GetC9Devices(devices, KnownDevices.C9HandsetKeywords);

            if (c9Inputs.Count > 0)
            {
                results.Add(AudioDeviceTarget.Mic, c9Inputs.First());
            }

            // A lone handset is always treated as the left one and no right target is produced.
            if (c9Handsets.Count == 1)
            {
                results.Add(AudioDeviceTarget.LeftHandset, c9Handsets.First());
            }
            else if (c9Handsets.Count > 1)
            {
                var leftDevice = c9Handsets.FirstOrDefault(x => string.Equals(audioDeviceManager.LeftHandset.Input?.Guid, x.Guid));
                var rightDevice = c9Handsets.FirstOrDefault(x => string.Equals(audioDeviceManager.RightHandset.Input?.Guid, x.Guid));
                var left = leftDevice ?? (rightDevice != null ? c9Handsets.IndexOf(rightDevice) == 0 ? c9Handsets[1] : c9Handsets[0] : c9Handsets[0]);
                // Right is always the first or second sorted handset, whichever left is not, so a
                // third device can be chosen only as left, and only by a GUID match.
                var right = c9Handsets.IndexOf(left) == 0 ? c9Handsets[1] : c9Handsets[0];
                results.Add(AudioDeviceTarget.LeftHandset, left);
                results.Add(AudioDeviceTarget.RightHandset, right);
            }

            return results;
        }

        public Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetCloudHubAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> devices)
        {
            var deviceList = devices.ToList();
            var results = new Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter>();
            // Each CloudHub target has its own keyword list. Every target is added at most once,
            // so Dictionary.Add cannot throw on a duplicate key.
            var cloudHubInput = GetC9Devices(deviceList, KnownDevices.CloudHubInternal);
            var cloudHubLeftHandset = GetC9Devices(deviceList, KnownDevices.CloudHubLeftHandset);
            var cloudHubRightHandset = GetC9Devices(deviceList, KnownDevices.CloudHubRightHandset);

            if (cloudHubInput.Count > 0)
            {
                results.Add(AudioDeviceTarget.Mic, cloudHubInput.First());
            }
            if (cloudHubLeftHandset.Count > 0)
            {
                results.Add(AudioDeviceTarget.LeftHandset, cloudHubLeftHandset.First());
            }
            if (cloudHubRightHandset.Count > 0)
            {
                results.Add(AudioDeviceTarget.RightHandset, cloudHubRightHandset.First());
            }

            return results;
        }

        public Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetC9OutputAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> outputDevices, IAudioDeviceManager audioDeviceManager)
        {
            var devices = outputDevices.ToList();
            var results = new Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter>();
            var c9Handsets = GetC9Devices(devices, KnownDevices.C9HandsetKeywords);


            if (c9Handsets.Count == 1)
            {
                results.Add(AudioDeviceTarget.LeftHandset, c9Handsets.First());
            }
            else if (c9Handsets.Count > 1)
            {
                // This mirrors the input pairing but compares against the manager's current Output
                // GUIDs, so the output sides are resolved independently of the input sides.
                var leftDevice = c9Handsets.FirstOrDefault(x => string.Equals(audioDeviceManager.LeftHandset.Output?.Guid, x.Guid));
                var rightDevice = c9Handsets.FirstOrDefault(x => string.Equals(audioDeviceManager.RightHandset.Output?.Guid, x.Guid));
                var left = leftDevice ?? (rightDevice != null ? c9Handsets.IndexOf(rightDevice) == 0 ? c9Handsets[1] : c9Handsets[0] : c9Handsets[0]);
                var right = c9Handsets.IndexOf(left) == 0 ? c9Handsets[1] : c9Handsets[0];
                results.Add(AudioDeviceTarget.LeftHandset, left);
                results.Add(AudioDeviceTarget.RightHandset, right);
            }

            return results;
        }

        private IList<IWindowAudioDeviceAdapter> GetC9Devices(IEnumerable<IWindowAudioDeviceAdapter> devices, string[] knownDeviceKeywords)
        {
            // A device qualifies only if its name contains every keyword of a non-empty list, and
            // the match is case-sensitive. Sorting by name keeps the first-match and left/right picks stable
            // across enumerations.
            return devices
                .Where(i => knownDeviceKeywords.Length > 0 && knownDeviceKeywords.All(k => i.Name.Contains(k)))
                .OrderBy(p => p.Name)
                .ToList();
        }

        public bool IsCloudHubAudioDeviceAdapter(IWindowAudioDeviceAdapter device)
        {
            // This is an ordinal, case-sensitive substring test on the adapter name, unlike
            // IsCloudHubDevice, which compares DeviceInfo values.
            return device.Name.Contains("CloudHub");
        }
    }
}
