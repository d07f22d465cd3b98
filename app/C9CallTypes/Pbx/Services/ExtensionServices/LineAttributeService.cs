/*
 * Fills in ring settings for each extension in the extension info cache and hands line attributes
 * to callers. Setup takes ringtone and cadence from the ringtone service's pairings while line
 * attributes are not yet enabled or a value is missing. It fills any remaining gaps from the click
 * to call defaults, writes the joined pairings into the ringtone settings and saves the user
 * preferences. Only a successful save enables line attributes, so after a failed save the next
 * Setup does the same work again. GetLineAttributesForExtension reads the extension service's list
 * and falls back to the same defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrariRia.Dto;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
#pragma warning disable 1591,SA1600

namespace C9CallTypes.Pbx.Services.ExtensionServices
{
    public class LineAttributeService : ILineAttributeService
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IExtensionService _extensionService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;

        public LineAttributeService(
            IUserPreferenceCacheService userPreferenceCacheService,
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
            // Defaults are read once here and then used by Setup, SetExtensionInfoDefaults and
            // GetLineAttributesForExtension.
            DefaultSettings = _userPreferenceCacheService.Pbx.ClickToCallLineDefaults;
        }

        public ILineAttributes DefaultSettings { get; }

        public async Task<bool> Setup(CancellationTokenSource tokenSource)
        {
            var pairings = _ringtoneService.GetRingtonePairings();
            var exts = _extensionInfoCacheService.Extensions;
            var list = new List<string>();
            var ringtoneArray = _ringtoneService.ActiveRingtones.Keys.ToArray();

            foreach (var ext in exts)
            {
                // Create new line attributes settings
                if (!_applicationSettingsCacheService.PbxSettings.LineAttributesEnabled || string.IsNullOrEmpty(ext.Ringtone) || string.IsNullOrEmpty(ext.RingCadence))
                {
                    // Pairings are looked up by extension number; an extension with no pairing
                    // keeps its values for the defaults step below.
                    if (pairings.TryGetValue(ext.Extension, out string[] ringtone))
                    {
                        // A numeric first entry selects from the active ringtone keys by index,
                        // for example "2" takes the third key; any other value is used as it is.
                        // An index outside the active keys keeps the current ringtone.
                        ext.Ringtone = !int.TryParse(ringtone[0], out int index) ? ringtone[0] : index >= 0 && index < ringtoneArray.Length ? ringtoneArray[index] : ext.Ringtone;
                        // The third entry, when present and not empty, replaces the cadence; the
                        // second entry is not read.
                        if (ringtone.Length > 2 && !string.IsNullOrEmpty(ringtone[2]))
                        {
                            ext.RingCadence = ringtone[2];
                        }
                    }
                }

                // Same test again after the pairings are applied; SetExtensionInfoDefaults
                // replaces only the values that are still empty.
                if (!_applicationSettingsCacheService.PbxSettings.LineAttributesEnabled || string.IsNullOrEmpty(ext.Ringtone) || string.IsNullOrEmpty(ext.RingCadence))
                {
                    SetExtensionInfoDefaults(ext);
                }

                list.Add(CreatePairings(ext.Extension, ext.Ringtone, ext.RingCadence));
            }

            // Entries are joined with "|:", e.g. "201:Bell|1|Long|:202:Chime|1|Short" for two
            // extensions.
            _applicationSettingsCacheService.RingtoneSettings.ChosenRingtone = string.Join("|:", list);
            // The enabled flag is set and the application settings are saved only after the user
            // preferences save succeeds; that save's result is returned unchanged.
            var result = await _userPreferenceCacheService.SaveAsync(tokenSource);
            if (result)
            {
                _applicationSettingsCacheService.PbxSettings.LineAttributesEnabled = true;
                _applicationSettingsCacheService.Save();
            }

            return result;
        }

        /// <summary>
        /// Gets the default or user setting for the give extension
        /// </summary>
        /// <param name="number">Extension number</param>
        /// <returns><see cref="ILineAttributes"/></returns>
        public ILineAttributes GetLineAttributesForExtension(string number)
        {
            // The match uses ==, which is ordinal. The matched extension serves as its own
            // attributes, and an unknown number gets the shared defaults object.
            var ext = _extensionService.UserExtensions.ToList().FirstOrDefault(e => e.Number == number);
            return ext ?? DefaultSettings;
        }

        /// <summary>
        /// Creates the default format for line attributes.
        /// </summary>
        /// <param name="extension">Extension number</param>
        /// <param name="ringTone">Line ringtone</param>
        /// <param name="ringCadence">Ring cadance</param>
        /// <returns>A string formatted with the line settings</returns>
        public string CreatePairings(string extension, string ringTone, string ringCadence)
        {
            // For example, "201", "Bell" and "Long" give "201:Bell|1|Long"; the middle field is
            // always 1.
            return extension + ":" + ringTone + "|1|" + ringCadence;
        }

        private void SetExtensionInfoDefaults(ExtensionInfo extension)
        {
            // A null or empty ringtone or cadence is replaced, as Setup treats empty as missing.
            extension.Ringtone = string.IsNullOrEmpty(extension.Ringtone) ? DefaultSettings.Ringtone : extension.Ringtone;
            extension.RingCadence = string.IsNullOrEmpty(extension.RingCadence) ? DefaultSettings.RingCadence : extension.RingCadence;
            extension.RingVolume = extension.RingVolume;
            extension.ButtonBoardFloatEnabled = extension.ButtonBoardFloatEnabled;
            extension.ToastMessageEnabled = extension.ToastMessageEnabled;
            // Hold recall flags take the default only when null, so an explicit false is kept.
            extension.IHoldRecallEnabled = extension.IHoldRecallEnabled ?? DefaultSettings.IHoldRecallEnabled;
            extension.UHoldRecallEnabled = extension.UHoldRecallEnabled ?? DefaultSettings.UHoldRecallEnabled;
        }
    }
}
