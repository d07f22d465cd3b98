/*
 * Pairs an intercom user with a status value for handlers of a status change; both are set once in
 * the constructor and are read-only afterwards.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace C9SymphonyIntegration.EventsArgs
{
    public class StatusChangedEventArgs
    {
        #region Properties

        /// Gets the dynamic intercom user.
        public IDynamicIntercomUser DynamicIntercomUser { get; }

        /// Gets the dynamic intercom user last status.
        public DynamicIntercomUserStatus DynamicIntercomUserLastStatus { get; }

        #endregion

        /// <summary>
        /// Stores both arguments exactly as given, with no null checks, so a handler sees whatever
        /// the raiser passed.
        /// </summary>
        public StatusChangedEventArgs(IDynamicIntercomUser dynamicIntercomUser, DynamicIntercomUserStatus dynamicIntercomUserLastStatus)
        {
            this.DynamicIntercomUser = dynamicIntercomUser;
            this.DynamicIntercomUserLastStatus = dynamicIntercomUserLastStatus;
        }
    }
}
