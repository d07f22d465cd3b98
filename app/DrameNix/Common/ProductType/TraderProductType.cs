namespace DrameNix.Common.ProductType
{
    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    /// <summary>
    /// Full edition: every screen and feature is on, and no count limits apply.
    /// </summary>
    public class TraderProductType : ITraderProductType, ITraderProductTypeControl
    {
        #region ITraderProductType

        public ProductType ProductType => DrameNix.Common.ProductType.ProductType.Trader;

        public string DisplayName => "Trader";

        /// <summary>
        /// Gets a value indicating whether the page navigation should be displayed on product type.
        /// </summary>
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

        /// <summary>
        /// Gets a value indicating whether it's allowed to show the new feature tour.
        /// </summary>
        public bool AllowNewFeatureTour => true;

        public bool AllowModifyNotifications => true;

        public bool AllowNeighbors => true;

        public bool AllowDirectory => true;

        public bool AllowCreateExternalShoutRingConnection => true;

        public bool AllowReceiveInvitations => true;

        public bool AllowCreateC9IntercomConnection => true;

        public bool AllowReceiveShoutRingDownInvitations => true;

        public bool AllowGlobalSearchCommunity => true;

        public bool AllowOutlookSearch => true;

        public bool AllowDisplayToastNotification => true;

        public bool AllowShowWindow => true;

        /// <summary>
        /// int.MaxValue means no layout can go over the limit, which is why the sanity check below
        /// does not count anything.
        /// </summary>
        public int MaxExternalShoutRingCount => int.MaxValue;

        public int WarningExternalShoutRingCount => int.MaxValue;

        /// <summary>
        /// Nothing to enforce, so it always logs OK.
        /// </summary>
        public void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService)
        {
            logService.Info($"Product Type {ProductType} Sanity Check: OK");
        }

        #endregion
    }
}
