/*
 * Treats a contact as owned when its CreatedBy equals the cached user's UserName under
 * case-sensitive string equality.
 */
using DrameNix.Common.Community;
using DrameNix.Common.Components.UserPreferences;

namespace DrameNix.Common.Extensions
{
    public static class ContactInfoExtensions
    {
        public static bool IsOwned(this ContactInfo contact, IUserInfoCacheService userInfoCacheService) =>
            contact.CreatedBy == userInfoCacheService.Value.UserName;
    }
}
