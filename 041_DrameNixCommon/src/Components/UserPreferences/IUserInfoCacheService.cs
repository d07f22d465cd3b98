/*
 * Holds one cached UserInfo that any holder can read or replace.
 */
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.UserPreferences
{
    public interface IUserInfoCacheService
    {
        UserInfo Value { get; set; }
    }
}
