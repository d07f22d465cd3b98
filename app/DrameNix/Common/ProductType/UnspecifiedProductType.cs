/*
 * Fallback profile used before preferences load and for any unknown product type. It turns on
 * every feature, sets no connection limits and shows the "Trader" label. Its SanityCheck inspects
 * nothing and only logs an error saying limits cannot be enforced.
 */
namespace DrameNix.Common.ProductType
{
    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public class UnspecifiedProductType : ITraderProductType, ITraderProductTypeControl
    {
        #region ITraderProductType

        public ProductType ProductType => DrameNix.Common.ProductType.ProductType.Unspecified;

        /// <summary>
        /// The label matches the Trader profile, so the UI shows "Trader" while the type is still
        /// unresolved.
        /// </summary>
        public string DisplayName => "Trader";

        public bool ShouldDisplayPageNavigation => true;

        public bool ShouldDisplayGlobalSearch => true;

        public bool ShouldDisplayCallHistory => true;

        public bool ShouldDisplayCommunity => true;

        public bool ShouldDisplaySettings => true;

        public bool ShouldDisplayProfileDoNotDisturb => true;

        public bool ShouldDisplayMasterVolume => true;

        public bool ShouldDisplayRelease => true;

        /// <summary>
        /// Gets a value indicating whether changing exclusive mode from the UI setting view is Allowed (attribute from db is always ignored when undefined).
        /// </summary>
        public bool AllowUpdateExclusiveMode => true;

        public bool AllowIntercom => true;

        public bool EnforceIntercom => false;

        public bool AllowPendingConnections => true;

        public bool AllowBroadcastGroups => true;

        public bool AllowMultiPress => true;

        public bool AllowRememberHoldDevice => true;

        public bool AllowRemoteActiveButtonFlashing => true;

        public bool AllowNewFeatureTour => true;

        public bool AllowModifyNotifications => true;

        public bool AllowNeighbors => true;

        public bool AllowDirectory => true;

        public bool AllowCreateExternalShoutRingConnection => true;

        public bool AllowCreateC9IntercomConnection => true;

        public bool AllowReceiveInvitations => true;

        public bool AllowReceiveShoutRingDownInvitations => true;

        public bool AllowGlobalSearchCommunity => true;

        public bool AllowOutlookSearch => true;

        public bool AllowDisplayToastNotification => true;

        public bool AllowShowWindow => true;

        /// <summary>
        /// With int.MaxValue as the cap, no number of external shout or ring connections can go
        /// over it.
        /// </summary>
        public int MaxExternalShoutRingCount => int.MaxValue;

        public int WarningExternalShoutRingCount => int.MaxValue;

        public void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService)
        {
            // The check runs nothing here and logs at Error level every time it is called.
            logService.Error($"Product Type Sanity Check: Unspecified Product Type. Cannot enforce potential product limitations. Check settings for user.");
        }

        #endregion
    }
}
