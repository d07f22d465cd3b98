/*
 * Defines the "Desk" product profile, which turns off broadcast groups, multi-press, directory,
 * community search and external shout and ring connections. SanityCheck runs two separate checks
 * on the user's layout and logs a warning for each one that fails, or a single OK line.
 * ProductType and DisplayName are virtual, so a subclass can take on these limits under another
 * identity.
 */
namespace DrameNix.Common.ProductType
{
    using System.Linq;

    using C9CallTypes.Group.Contracts;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public class DeskProductType : ITraderProductType, ITraderProductTypeControl
    {
        #region ITraderProductType

        public virtual ProductType ProductType => DrameNix.Common.ProductType.ProductType.Desk;

        public virtual string DisplayName => "Desk";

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

        public bool AllowBroadcastGroups => false;

        public bool AllowMultiPress => false;

        public bool AllowRememberHoldDevice => true;

        public bool AllowRemoteActiveButtonFlashing => true;

        public bool AllowNewFeatureTour => true;

        public bool AllowModifyNotifications => true;

        public bool AllowNeighbors => true;

        // Hide directory for now. It's broken and need a bit of work because of the changes to the UI.
        public bool AllowDirectory => false;

        // Creating external shout/ring connections is not allowed from a Desk device
        public bool AllowCreateExternalShoutRingConnection => false;

        public bool AllowCreateC9IntercomConnection => true;

        // Ability for user to control if a connection invitation is accepted
        public bool AllowReceiveInvitations => true;

        // Receiving shout or ring invitations is not allowed on a Desk device.
        public bool AllowReceiveShoutRingDownInvitations => false;

        public bool AllowGlobalSearchCommunity => false;

        public bool AllowOutlookSearch => true;

        public bool AllowDisplayToastNotification => true;

        public bool AllowShowWindow => true;

        /// <summary>
        /// With a cap of 0, a single external shout or ring button fails the check in SanityCheck.
        /// </summary>
        public int MaxExternalShoutRingCount => 0;

        public int WarningExternalShoutRingCount => 0;

        public void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService)
        {
            var isSuccess = true;
            // A ShoutDown or RingDown button counts as external when its counterparty firm differs
            // from the user's firm, or differs from null when no user info is cached. The warning
            // text reports the count of all buttons.
            if (buttonStore.Buttons.Count(b => (b.CallType == MineTra.Contracts.CallType.ShoutDown || b.CallType == MineTra.Contracts.CallType.RingDown) && b.Button.CounterPartyFirmId != userInfoCacheService.Value?.LoginInfo.FirmId) > MaxExternalShoutRingCount)
            {
                logService.Warn($"Product Type {ProductType} Sanity Check: Too many external shout and ring connections {buttonStore.Buttons.Count()}");
                isSuccess = false;
            }

            // Broadcast groups are not allowed on Desk. Every page item that is a group dial-pad
            // item is collected so its label can be named in the warning.
            var broadCastGroups = paginationService.Pages
                .SelectMany(p => p.Items.Select(i => i.Item)).OfType<IGroupDialPadItem>().ToList();
            // The favorite page is held apart from Pages, so its items are added separately or
            // groups placed there would be missed.
            broadCastGroups.AddRange(paginationService.FavoritePage.Items.Select(i => i.Item).OfType<IGroupDialPadItem>());
            if (broadCastGroups.Any())
            {
                logService.Warn($"Product Type {ProductType} Sanity Check: Broadcast Groups are present on user layout: {string.Join(", ", broadCastGroups.Select(g => g.ButtonLabel))}");
                isSuccess = false;
            }

            // Both checks always run. The OK line appears only when neither logged a warning.
            if (isSuccess)
            {
                logService.Info($"Product Type {ProductType} Sanity Check: OK");
            }
        }

        #endregion
    }
}
