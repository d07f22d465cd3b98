/*
 * Holds the current UserInfo in one settable property.
 */
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.UserPreferences
{
    public interface IUserInfoCacheService
    {
        UserInfo Value { get; set; }
    }
}
