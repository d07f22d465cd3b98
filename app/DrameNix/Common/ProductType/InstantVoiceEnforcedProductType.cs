// Stands in for the enforced Instant Voice edition that TraderProductTypeFactory builds around the current
// edition on a Symphony login: written from the factory and the service that call it.
namespace DrameNix.Common.ProductType
{
    using System;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    /// <summary>
    /// Instant Voice forced onto another edition: a switch is on only where both the edition the user
    /// holds and Instant Voice allow it, and each limit is the lower of the two.
    /// </summary>
    public class InstantVoiceEnforcedProductType : ITraderProductType, ITraderProductTypeControl
    {
        private readonly ITraderProductType _from;
        private readonly ITraderProductType _instantVoice = new InstantVoiceProductType();

        public InstantVoiceEnforcedProductType(ITraderProductType fromProductType)
        {
            _from = fromProductType;
        }

        #region ITraderProductType

        public ProductType ProductType => DrameNix.Common.ProductType.ProductType.InstantVoiceEnforced;

        public string DisplayName => _instantVoice.DisplayName;

        public bool ShouldDisplayPageNavigation => _from.ShouldDisplayPageNavigation && _instantVoice.ShouldDisplayPageNavigation;

        public bool ShouldDisplayGlobalSearch => _from.ShouldDisplayGlobalSearch && _instantVoice.ShouldDisplayGlobalSearch;

        public bool ShouldDisplayCallHistory => _from.ShouldDisplayCallHistory && _instantVoice.ShouldDisplayCallHistory;

        public bool ShouldDisplayCommunity => _from.ShouldDisplayCommunity && _instantVoice.ShouldDisplayCommunity;

        public bool ShouldDisplaySettings => _from.ShouldDisplaySettings && _instantVoice.ShouldDisplaySettings;

        public bool ShouldDisplayProfileDoNotDisturb => _from.ShouldDisplayProfileDoNotDisturb && _instantVoice.ShouldDisplayProfileDoNotDisturb;

        public bool ShouldDisplayMasterVolume => _from.ShouldDisplayMasterVolume && _instantVoice.ShouldDisplayMasterVolume;

        public bool ShouldDisplayRelease => _from.ShouldDisplayRelease && _instantVoice.ShouldDisplayRelease;

        public bool AllowUpdateExclusiveMode => _from.AllowUpdateExclusiveMode && _instantVoice.AllowUpdateExclusiveMode;

        public bool AllowIntercom => _from.AllowIntercom && _instantVoice.AllowIntercom;

        public bool EnforceIntercom => _from.EnforceIntercom || _instantVoice.EnforceIntercom;

        public bool AllowPendingConnections => _from.AllowPendingConnections && _instantVoice.AllowPendingConnections;

        public bool AllowBroadcastGroups => _from.AllowBroadcastGroups && _instantVoice.AllowBroadcastGroups;

        public bool AllowMultiPress => _from.AllowMultiPress && _instantVoice.AllowMultiPress;

        public bool AllowRememberHoldDevice => _from.AllowRememberHoldDevice && _instantVoice.AllowRememberHoldDevice;

        public bool AllowRemoteActiveButtonFlashing => _from.AllowRemoteActiveButtonFlashing && _instantVoice.AllowRemoteActiveButtonFlashing;

        public bool AllowNewFeatureTour => _from.AllowNewFeatureTour && _instantVoice.AllowNewFeatureTour;

        public bool AllowModifyNotifications => _from.AllowModifyNotifications && _instantVoice.AllowModifyNotifications;

        public bool AllowNeighbors => _from.AllowNeighbors && _instantVoice.AllowNeighbors;

        public bool AllowDirectory => _from.AllowDirectory && _instantVoice.AllowDirectory;

        public bool AllowCreateExternalShoutRingConnection => _from.AllowCreateExternalShoutRingConnection && _instantVoice.AllowCreateExternalShoutRingConnection;

        public bool AllowCreateC9IntercomConnection => _from.AllowCreateC9IntercomConnection && _instantVoice.AllowCreateC9IntercomConnection;

        public bool AllowReceiveInvitations => _from.AllowReceiveInvitations && _instantVoice.AllowReceiveInvitations;

        public bool AllowReceiveShoutRingDownInvitations => _from.AllowReceiveShoutRingDownInvitations && _instantVoice.AllowReceiveShoutRingDownInvitations;

        public bool AllowGlobalSearchCommunity => _from.AllowGlobalSearchCommunity && _instantVoice.AllowGlobalSearchCommunity;

        public bool AllowOutlookSearch => _from.AllowOutlookSearch && _instantVoice.AllowOutlookSearch;

        public bool AllowDisplayToastNotification => _from.AllowDisplayToastNotification && _instantVoice.AllowDisplayToastNotification;

        public bool AllowShowWindow => _from.AllowShowWindow && _instantVoice.AllowShowWindow;

        public int MaxExternalShoutRingCount => Math.Min(_from.MaxExternalShoutRingCount, _instantVoice.MaxExternalShoutRingCount);

        public int WarningExternalShoutRingCount => Math.Min(_from.WarningExternalShoutRingCount, _instantVoice.WarningExternalShoutRingCount);

        /// <summary>
        /// The Instant Voice limits are the tighter ones, so its check is the one run.
        /// </summary>
        public void SanityCheck(IButtonStore buttonStore, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, ILogService logService)
        {
            _instantVoice.SanityCheck(buttonStore, paginationService, userInfoCacheService, logService);
        }

        #endregion
    }
}
