/*
 * Reports privacy settings read from the cached general user preferences and broadcasts ringdown
 * privacy changes to subscribers through a Subject.
 */
using System;
using System.Reactive.Subjects;
using DrameNix.Common;
using DrameNix.Common.Components.UserPreferences;
using Prism.Mvvm;

namespace QuabeVia.Components.DialBoard
{
    public class PrivacyService : BindableBase, IPrivacyService
    {
        private const int PrivacyDefaultOff = 1;
        private const int PrivacyDefaultOn = 2;
        private const int PrivacyDisabled = 0;

        readonly Subject<Tuple<object, bool>> _privacySubject;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public IObservable<Tuple<object, bool>> WhenRingdownPrivacyChanged => _privacySubject;

        public PrivacyService(IUserPreferenceCacheService userPreferenceCacheService)
        {
            _privacySubject = new Subject<Tuple<object, bool>>();
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public void SetRingdownPrivacy(object source, bool privacy)
        {
            // The Subject is hot: only current subscribers receive the pair, and nothing is
            // replayed to later ones.
            _privacySubject.OnNext(Tuple.Create(source, privacy));
        }

        /// <summary>
        /// Any value but 0 counts as enabled, so 1, 2 or an unexpected 3 all return true.
        /// </summary>
        public bool IsPrivacyEnabled => _userPreferenceCacheService.General.PrivacyDefault != PrivacyDisabled;
        public bool IsPrivacyDefaultOn => _userPreferenceCacheService.General.PrivacyDefault == PrivacyDefaultOn;
    }
}
