/*
 * Declares the source of ringtone data: the active and intercom tone maps, the on-hook and
 * off-hook paths, path lookups by name or extension, and the tone pairings.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.Ringer
{
    public interface IRingtoneService
    {
        Dictionary<string, string> ActiveRingtones { get; }
        Dictionary<string, string> IntercomRingtones { get; }

        string OffHookRingtonePath { get; }

        string OnHookRingtonePath { get; }

        string GetCustomRingtonePath(string extension);

        /// <summary>
        /// This returns the audio players keyed by string, all built for the device index passed
        /// in.
        /// </summary>
        IDictionary<string, AudioPlayer> CreateAudioPlayerCollection(int devIndex);

        Dictionary<string, string[]> GetRingtonePairings();

        string GetRingTonePath(string ringtoneName);

        string GetIntercomTonePath(string ringtoneName);
    }

}
