/*
 * Holds the current UserInfo in one settable property, with no other logic.
 */
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.UserPreferences
{
    public class UserInfoCacheService : IUserInfoCacheService
    {
        public UserInfo Value { get; set; }
    }
}
