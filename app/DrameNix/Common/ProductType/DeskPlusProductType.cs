/*
 * Defines the "Desk +" product profile: every feature flag is on except enforced intercom.
 * External shout and ring connections are capped at 10, with a warning threshold of 6. SanityCheck
 * compares the user's button layout against that cap and logs a warning or an OK line.
 */
namespace DrameNix.Common.ProductType
{
    using System.Linq;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public class DeskPlusProductType : ITraderProductType, ITraderProductTypeControl
    {
        #region ITraderProductType

        public ProductType ProductType => DrameNix.Common.ProductType.ProductType.DeskPlus;

        public string DisplayName => "Desk +";

        public bool ShouldDisplayPageNavigation => true;

        public bool ShouldDisplayGlobalSearch => true;

        public bool ShouldDisplayCallHistory => true;

        public bool ShouldDisplayCommunity => true;

        public bool ShouldDisplaySettings => true;

        public bool ShouldDisplayProfileDoNotDisturb => true;

        public bool ShouldDisplayMasterVolume => true;

        public bool ShouldDisplayRelease => true;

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

        public bool AllowReceiveInvitations => true;

        public bool AllowCreateC9IntercomConnection => true;

        public bool AllowReceiveShoutRingDownInvitations => true;

        public bool AllowGlobalSearchCommunity => true;

        public bool AllowOutlookSearch => true;

        public bool AllowDisplayToastNotification => true;

        public bool AllowShowWindow => true;

        /// <summary>
        /// SanityCheck fails only when the count is strictly above this value: 10 external
        /// connections pass and 11 fail.
        /// </summary>
        public int MaxExternalShoutRingCount => 10;

        public int WarningExternalShoutRingCount => 6;

        public void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService)
        {
            var isSuccess = true;
            // A ShoutDown or RingDown button counts as external when its counterparty firm differs
            // from the logged-in user's firm. If no user info is cached, the comparison is against
            // null, so such buttons count as external.
            if (buttonStore.Buttons.Count(b => (b.CallType == MineTra.Contracts.CallType.ShoutDown || b.CallType == MineTra.Contracts.CallType.RingDown) && b.Button.CounterPartyFirmId != userInfoCacheService.Value?.LoginInfo.FirmId) > MaxExternalShoutRingCount)
            {
                // The number in this message is the count of all buttons in the store, not only
                // the external shout and ring ones.
                logService.Warn($"Product Type {ProductType} Sanity Check: Too many external shout and ring connections {buttonStore.Buttons.Count()}");
                isSuccess = false;
            }

            // The OK line is logged only when no check failed. A failure leaves only its warning.
            if (isSuccess)
            {
                logService.Info($"Product Type {ProductType} Sanity Check: OK");
            }
        }

        #endregion
    }
}
