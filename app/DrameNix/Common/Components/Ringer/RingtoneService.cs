/*
 * Builds a catalog of the ringtone and intercom tone files that exist on disk and resolves which
 * file to play for on-hook, off-hook and per-extension ringing. The constructor scans both static
 * name-to-file tables once through GetEntryPath and File.Exists, filling ActiveRingtones and
 * IntercomRingtones. Later lookups read those dictionaries, the user preference cache and a
 * ringtone pairing setting that is parsed again on every call. Missing files and malformed
 * settings are logged and answered with fallbacks rather than exceptions.
 */
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Extensions;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IAudioPlayer=DrameNix.Common.Components.Ringer.IAudioPlayer;
using IAudioPlayerFactory=DrameNix.Common.Components.Ringer.IAudioPlayerFactory;

namespace DrameNix.Common.Components.Ringer
{
    public class RingtoneService: IRingtoneService
	{
        private readonly ILogService _logService;
	    private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IExtensionInfoCacheService _extensionInfoCacheService;
	    private readonly IAudioPlayerFactory _audioPlayerFactory;
		/// <summary>
		/// Display name to bare file name; a value becomes a full path only after GetEntryPath, and
		/// only names whose file exists reach ActiveRingtones.
		/// </summary>
		private readonly Dictionary<string, string> _ringtones = new Dictionary<string, string>
		{
			{"Plain Ring", "telephone-ring-3.wav"},
			{"Modern Ring 1", "ios7_theme_tone.wav"},
			{"Modern Ring 2", "GTA-Ringtone.wav"},
			{"Brilliant Trilling Ring", "BrilliantTrillingRingx1.wav"},
			{"Classic Bell Ring", "ClassicBellRingx1.wav"},
			{"Classic Digital", "ClassicDigitalx1.wav"},
			{"Classic Rotary", "ClassicRotaryx1.wav"},
			{"Digital Beep", "DigitalBeepx1.wav"},
			{"Light Ring", "LightRingx1.wav"},
			{"Melodic Piano Ring", "MelodicPianoRingx1.wav"},
			{"Modern Ring 3", "ModernRing3x1.wav"},
			{"Plucky Ring", "PluckyRingx1.wav"},
			{"Sharp Trill Beep", "SharpTrillBeepx1.wav"},
			{"Short Burst Ring", "ShortBurstRingx1.wav"},
			{"Staccato Pulse", "StaccatoPulsex1.wav"},
			{"Trill Beep", "TrillBeepx1.wav"},
		};

		/// <summary>
		/// Kept apart from _ringtones, so intercom tones never appear in ActiveRingtones or in the
		/// audio player collection.
		/// </summary>
		private readonly Dictionary<string, string> _intercomTones = new Dictionary<string, string>
		{
			// Intercom
			{"ConfirmationTone", @"callEstablishedSingle.wav"},
			{"ErrorTone", @"errorTone.wav"},
			{"CallWaitingTone", @"callWaitTone.wav"},
			{"CallPendingTone", @"callPendingTone.wav"},
			{"HoldRecallTone", @"Hold_Recall_Tone.wav"}
		};

		public RingtoneService(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, IExtensionInfoCacheService extensionInfoCacheService, IAudioPlayerFactory audioPlayerFactory)
		{
            _logService = logService;
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_extensionInfoCacheService = extensionInfoCacheService;
		    _audioPlayerFactory = audioPlayerFactory;

			ActiveRingtones = new Dictionary<string, string>();
            IntercomRingtones = new Dictionary<string, string>();            

			// Runs once, so files added to disk later are not picked up by this instance.
			GetRingtones();
		}

        /// <summary>
        /// A missing file drops that name with a warning, so either dictionary can end up as any
        /// subset of its table, including empty.
        /// </summary>
        private void GetRingtones()
        {
            foreach (var ringtone in _ringtones.Keys)
            {
                var path = _ringtones[ringtone].GetEntryPath();
                if (File.Exists(path)) ActiveRingtones.Add(ringtone, path);
                else _logService.Warn($"Could not find ringtone {ringtone} at path {path}");
            }

            foreach (var intercomTone in _intercomTones.Keys)
            {
                var path = _intercomTones[intercomTone].GetEntryPath();
                if (File.Exists(path)) IntercomRingtones.Add(intercomTone, path);
                else _logService.Warn($"Could not find intercom tone {intercomTone} at path {path}");
            }
        }

        /// <summary>
        /// A preferred name that is unknown or whose file was missing falls back to the first entry
        /// enumerated from ActiveRingtones; if no ringtone file was found, the default entry's
        /// Value is null.
        /// </summary>
        private string GetOffHookRingtonePath()
        {
            return
                ActiveRingtones.ContainsKey(_userPreferenceCacheService.General.OffHookRingTone) ?
                ActiveRingtones[_userPreferenceCacheService.General.OffHookRingTone] : ActiveRingtones.FirstOrDefault().Value;
        }

        /// <summary>
        /// Same resolution as the off-hook path, reading OnHookRingTone.
        /// </summary>
        private string GetOnHookRingtonePath()
        {
            return
                ActiveRingtones.ContainsKey(_userPreferenceCacheService.General.OnHookRingTone) ?
                ActiveRingtones[_userPreferenceCacheService.General.OnHookRingTone] : ActiveRingtones.FirstOrDefault().Value;
        }

        public string OffHookRingtonePath => GetOffHookRingtonePath();

        public string OnHookRingtonePath => GetOnHookRingtonePath();

        /// <summary>
        /// Returns the table entry as it is, a file name not passed through GetEntryPath, and null
        /// for an unknown name.
        /// </summary>
        public string GetRingTonePath(string ringtoneName)
		{
			return _ringtones.ContainsKey(ringtoneName) ? _ringtones[ringtoneName] : null;
		}

        /// <summary>
        /// Unlike GetRingTonePath, answers only tones whose files were found at construction,
        /// giving their full paths; null otherwise.
        /// </summary>
        public string GetIntercomTonePath(string ringtoneName)
		{
			return IntercomRingtones.ContainsKey(ringtoneName) ? IntercomRingtones[ringtoneName] : null;
		}

		/// <summary>
		/// Resolves the tone for an extension from the pairing setting: a pairing whose second
		/// field is "1" yields a tone, any other flag yields string.Empty, and an extension with no
		/// pairing gets the user's on-hook tone. Failed lookups are caught and answered with a
		/// fixed fallback file name.
		/// </summary>
		public string GetCustomRingtonePath(string extension)
		{
            string[] ringtonePairings;

            if (GetRingtonePairings().TryGetValue(extension, out ringtonePairings))
            {
                if (ringtonePairings?[1] == "1")
                {
                    try
                    {
                        return string.IsNullOrEmpty(ringtonePairings[0]) ? // Check if empty first
                            _ringtones[ringtonePairings[0]].GetEntryPath() :
                            ActiveRingtones[ringtonePairings[0]];
                    }
                    catch
                    {
                        _logService.Warn($"Custom Ringtone: {ringtonePairings[0]} could not be found");
                        return "GTA-Ringtone.wav";
                    }
                }

                return string.Empty;
            }
            else
            {
                try
                {
                    // With no pairing for this extension, the user's on-hook tone is resolved to a
                    // full path from the static table.
                    return _ringtones[_userPreferenceCacheService.General.OnHookRingTone].GetEntryPath();
                }
                catch
                {
                    _logService.Warn("User has not set default idle tone");
                    return "GTA-Ringtone.wav";
                }
            }
		}

		/// <summary>
		/// Parses ChosenRingtone into extension to [tone name, flag]. Entries are split on "|:",
		/// each entry on ':' into extension and rest, and the rest on '|'; for example "1000:Plucky
		/// Ring|1|:1001:Light Ring|0" gives "1000" to ["Plucky Ring","1"] and "1001" to ["Light
		/// Ring","0"]. An empty setting returns an empty dictionary.
		/// </summary>
		public Dictionary<string, string[]> GetRingtonePairings()
		{
			var toReturn = new Dictionary<string, string[]>();
			try
			{
				if (!string.IsNullOrEmpty(_applicationSettingsCacheService.RingtoneSettings.ChosenRingtone))
				{
					toReturn =
						Regex.Split(_applicationSettingsCacheService.RingtoneSettings.ChosenRingtone, @"\|\:")
							.Select(s => s.Split(':'))
							.ToDictionary(i => i[0], i => i[1].Split('|')); // ["1000"]= ["Plucky RIng", "2"] 
				}
			}
			catch
			{
				// Reached when, for example, an extension repeats or an entry has no ':';
				// ToDictionary threw before assignment, so toReturn is still empty and is refilled
				// so that every known extension maps to the on-hook tone with flag "1", all
				// sharing one array.
				_logService.Warn("Failure creating the ringtones Pairing List");
                // If the RingtonePairingList has not been instantiated we should at least build something to degrade gracefully.
                var defaultUserSetting = new[] { _userPreferenceCacheService.General.OnHookRingTone, "1" };
				foreach (var extension in _extensionInfoCacheService.Extensions)
					toReturn[extension.Extension] = defaultUserSetting;
			}
			return toReturn;
		}

	    /// <summary>
	    /// Creates one player per available ringtone, keyed by display name and bound to the same
	    /// device index; intercom tones are not included.
	    /// </summary>
	    public IDictionary<string, IAudioPlayer> CreateAudioPlayerCollection(int devIndex)
	    {
	        var toReturn = new Dictionary<string, IAudioPlayer>();
	        foreach (var pathName in ActiveRingtones.Keys)
	        {
	            var player = _audioPlayerFactory.Create(ActiveRingtones[pathName], devIndex);
	            toReturn[pathName] = player;
	        }

	        return toReturn;
	    }

        /// <summary>
        /// Filled only in the constructor; values are full paths of the files that existed at that
        /// time.
        /// </summary>
        public Dictionary<string, string> ActiveRingtones { get; }

        public Dictionary<string, string> IntercomRingtones { get; }
    }

}
