using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;

namespace DalbeDex.Common.Components.Services.ExtensionServices
{
    /// <summary>
    /// Fills in per-line ringtone, cadence and hold-recall values, and persists the ringtone
    /// pairings for all lines.
    /// </summary>
    public class LineAttributeService : ILineAttributeService
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IExtensionService _extensionService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;

        public LineAttributeService(IUserPreferenceCacheService userPreferenceCacheService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            IRingtoneService ringtoneService,
            IExtensionService extensionService,
            IExtensionInfoCacheService extensionInfoCacheService)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _ringtoneService = ringtoneService;
            _extensionService = extensionService;
            _extensionInfoCacheService = extensionInfoCacheService;

            DefaultSettings = _userPreferenceCacheService.Pbx.ClickToCallLineDefaults;
        }

        public ILineAttributes DefaultSettings { get; }

        /// <summary>
        /// A stored ringtone pairing is used when line attributes are disabled or a line lacks a
        /// ringtone or cadence. Any value still missing falls back to the defaults.
        /// LineAttributesEnabled is switched on only once the preferences save succeeds, so a
        /// failed save repeats this pass on the next Setup.
        /// </summary>
        public async Task<bool> Setup(CancellationTokenSource tokenSource)
        {
            var ringtonePairings = _ringtoneService.GetRingtonePairings();
            var extensions = _extensionInfoCacheService.Extensions;
            var pbxDbInfoList = new List<string>();

            var keyArray = _ringtoneService.ActiveRingtones.Keys.ToArray();

            foreach (var extension in extensions)
            {
                // If the extension doesn't have line items, try pairing it up with the ring tone pairings
                if (!_applicationSettingsCacheService.PbxSettings.LineAttributesEnabled || 
                    string.IsNullOrEmpty(extension.Ringtone) || string.IsNullOrEmpty(extension.RingCadence))
                {
                    string[] lineAttributePairings;
                    if (ringtonePairings.TryGetValue(extension.Extension, out lineAttributePairings))
                    {
                        // lineAttributePairings is a string array of stringtone name and then RingCadence
                        int ringtoneIndex;
                        // A numeric first entry is read as an index into the active ringtone keys,
                        // so "0" picks the first key. Any other value is taken as the ringtone
                        // name itself. An index outside the active keys keeps the current ringtone.
                        extension.Ringtone = !int.TryParse(lineAttributePairings[0], out ringtoneIndex) ? lineAttributePairings[0] : ringtoneIndex >= 0 && ringtoneIndex < keyArray.Length ? keyArray[ringtoneIndex] : extension.Ringtone;

                        // The cadence is read from index 2; index 1 is skipped.
                        if (lineAttributePairings.Length > 2 && !string.IsNullOrEmpty(lineAttributePairings[2]))
                        {
                            extension.RingCadence = lineAttributePairings[2];
                        }
                    }
                }

                // If there was no ringtone pairings, use the default ringtone settings
                if (!_applicationSettingsCacheService.PbxSettings.LineAttributesEnabled
                    || string.IsNullOrEmpty(extension.Ringtone) || string.IsNullOrEmpty(extension.RingCadence))
                {
                    SetExtensionInfoDefaults(extension);
                }

                pbxDbInfoList.Add(CreatePairings(extension.Extension, extension.Ringtone, extension.RingCadence));
            }

            // Each line is stored as "ext:ringtone|1|cadence", and the lines are joined with "|:",
            // for example "101:Chime|1|Slow|:102:Bell|1|Fast".
            _applicationSettingsCacheService.RingtoneSettings.ChosenRingtone = string.Join("|:", pbxDbInfoList);

            var successfullySavedSettings =
                await _userPreferenceCacheService.SaveAsync(tokenSource);

            if (successfullySavedSettings)
            {
                var settings = _applicationSettingsCacheService.PbxSettings;
                settings.LineAttributesEnabled = true;
                _applicationSettingsCacheService.Save();
            }

            return successfullySavedSettings;
        }

        public ILineAttributes GetLineAttributesForExtension(string number)
        {
            // Returns the live line when the number matches exactly, otherwise the click-to-call
            // defaults.
            var settings = _extensionService.UserExtensions.ToList().FirstOrDefault(e => e.Number == number);

            return settings ?? DefaultSettings;
        }

        public string CreatePairings(string extension, string ringTone, string ringCadence)
        {
            return extension + ":" + ringTone + "|1|" + ringCadence;
        }

        /*
        to resolve the problem where applications could change the extension and ringtone outside of the pair list
        replace it with a simple check to ensure the default is set regardless
        */
        private void SetExtensionInfoDefaults(ExtensionInfo extension)
        {
            // A null or empty ringtone or cadence is replaced, matching the caller, which treats
            // empty as missing.
            extension.Ringtone = string.IsNullOrEmpty(extension.Ringtone) ? DefaultSettings.Ringtone : extension.Ringtone;
            extension.RingCadence = string.IsNullOrEmpty(extension.RingCadence) ? DefaultSettings.RingCadence : extension.RingCadence;
            extension.RingVolume = extension.RingVolume;
            extension.ButtonBoardFloatEnabled = extension.ButtonBoardFloatEnabled;
            extension.ToastMessageEnabled = extension.ToastMessageEnabled;
            extension.IHoldRecallEnabled = extension.IHoldRecallEnabled ?? DefaultSettings.IHoldRecallEnabled;
            extension.UHoldRecallEnabled = extension.UHoldRecallEnabled ?? DefaultSettings.UHoldRecallEnabled;
        }
    }
}
