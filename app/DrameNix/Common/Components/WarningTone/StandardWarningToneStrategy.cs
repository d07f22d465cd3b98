/*
 * Turns a map of warning tone statuses into at most one tone result per audio device. Statuses
 * that are NoWarning, or whose level is not above WarningToneService.WARNING_TONE_MIN_LEVEL, are
 * dropped. A status aimed at a device the selected audio profile does not offer is moved to the
 * first device that is offered, or to Speaker if none is. Statuses that end up on the same device
 * are merged into one result.
 */
using DrameNix.Common.Components.Audio;
using MineTra.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.WarningTone
{
    public class StandardWarningToneStrategy : IWarningToneStrategy
    {
        private readonly IAudioProfileStore _audioProfileStore;

        public StandardWarningToneStrategy(IAudioProfileStore audioProfileStore)
        {
            _audioProfileStore = audioProfileStore;
        }

        public WarningToneResults CalculateWarningToneResults(Dictionary<string, WarningToneStatus> statuses)
        {
            var positiveSts = statuses.Values.Where(x => (WarningToneStatus.NoWarning != x) && (x.Level > WarningToneService.WARNING_TONE_MIN_LEVEL)).ToList();

            if (!positiveSts.Any())
            {
                // Returns the shared static Default instance rather than a new empty list.
                return WarningToneResults.Default;
            }

            var results = new WarningToneResults();
            // Materialized once, so the selected profile is read only once per calculation.
            var availableDevices = GetAvailableDevice().ToList();

            foreach (var status in positiveSts)
            {
                var device = status.Device;

                if (!availableDevices.Contains(device))
                {
                    // Example: a Handset status when only Speaker is available is played on
                    // Speaker. With no devices at all, it also lands on Speaker.
                    device = availableDevices.Any() ? availableDevices.First() : AudioDeviceTarget.Speaker;
                }

                var result = results.FirstOrDefault(x => x.Device == device);

                if (null != result)
                {
                    // Merging keeps the loudest level and turns playout on if any status wants it:
                    // Speaker statuses (3, false) and (5, true) give (5, true).
                    result.Level = System.Math.Max(result.Level, status.Level);
                    result.BeepPlayout = (result.BeepPlayout || status.BeepPlayout);
                }
                else
                {
                    results.Add(new WarningToneResult(status.Level, device, status.BeepPlayout));
                }
            }

            return results;
        }

        public IEnumerable<AudioDeviceTarget> GetAvailableDevice()
        {
            var selectedProfile = _audioProfileStore.SelectedAudioProfile;

            // Devices come out in a fixed order: Speaker, Handset, HandsetRight. That order
            // decides which device receives redirected statuses.
            if (!string.IsNullOrEmpty(selectedProfile.SpeakerOutputDevice))
            {
                yield return AudioDeviceTarget.Speaker;
            }

            // Handset is offered only when its output device name differs from the speaker's. When
            // the two match, Handset statuses fall back to the first available device.
            if (!string.IsNullOrEmpty(selectedProfile.HandsetOutputDevice) && selectedProfile.SpeakerOutputDevice != selectedProfile.HandsetOutputDevice)
            {
                yield return AudioDeviceTarget.Handset;
            }

            // HandsetRight needs the extra device flag and an output name distinct from both of
            // the other devices.
            if (selectedProfile.ExtraDeviceEnabled &&
                !string.IsNullOrEmpty(selectedProfile.HandsetRightOutputDevice) &&
                selectedProfile.HandsetRightOutputDevice != selectedProfile.HandsetOutputDevice &&
                selectedProfile.HandsetRightOutputDevice != selectedProfile.SpeakerOutputDevice)
            {
                yield return AudioDeviceTarget.HandsetRight;
            }
        }
    }
}
