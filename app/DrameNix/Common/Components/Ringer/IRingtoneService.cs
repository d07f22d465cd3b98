/*
 * Maps ringtone names to file paths for normal and intercom rings, with on-hook and off-hook tone
 * paths. CreateAudioPlayerCollection builds named IAudioPlayer instances for one device index.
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
        IDictionary<string, IAudioPlayer> CreateAudioPlayerCollection(int devIndex);
        Dictionary<string, string[]> GetRingtonePairings();
        string GetRingTonePath(string ringtoneName);
        string GetIntercomTonePath(string ringtoneName);
    }
}
