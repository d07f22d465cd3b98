/*
 * Supplies the ring-down ringtone list, together with the default tone and cadence taken from user
 * preferences. All three stay unset until Setup is called, which has to happen before
 * RingDownSettings reads them.
 */
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;


namespace C9CallTypes.RingDown.Utility
{

    public class RingDownAttributeService : BindableBase, IRingdownAttributeService
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private List<string> _ringTones;
        private readonly IRingtoneService _ringToneService;

        public RingDownAttributeService(IUserPreferenceCacheService userPreferenceCacheService, IRingtoneService ringtoneService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _ringToneService = ringtoneService;
        }

        public Dictionary<string, string> RingTones { get; set; }
        public string DefaultRingTone { get; private set; }
        public string DefaultRingCadence { get; private set; }

        public void Setup()
        {
            RingTones = _ringToneService.ActiveRingtones;
            // The key list is used only to check whether the preferred tone is an active ringtone.
            _ringTones = RingTones.Keys.ToList();

            // The on-hook ring preference is converted to a cadence and then to its configuration
            // string form.
            DefaultRingCadence = _userPreferenceCacheService.General.OnHookRing.Cadence().ToConfigString();
            // If the preferred on-hook tone is not among the active ringtone keys, the literal
            // "Modern Ring 1" is used instead.
            DefaultRingTone = _ringTones.IndexOf(_userPreferenceCacheService.General.OnHookRingTone) == -1 ? "Modern Ring 1" : _userPreferenceCacheService.General.OnHookRingTone;
        }
    }
}
