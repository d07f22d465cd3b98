using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using C9Logging.Contracts;

namespace DrameNix.Common.ProductType
{
    /// <summary>
    /// Product type plus a check that removes conflicting settings.
    /// </summary>
    public interface ITraderProductType: ITraderProductTypeControl
    {
        /// <summary>
        /// This is done to ensure that no TOD settings that conflict with the product type are in place.
        /// For example, if product type is Trader and page navigation is disabled,ERs should not be on page 2.
        /// </summary>
        void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService);

        string DisplayName { get; }
    }
}
