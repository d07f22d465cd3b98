/*
 * Read-only switches that a product type exposes: ShouldDisplay flags for UI sections, Allow and
 * Enforce flags for features, and two counts for external shout rings.
 */
namespace DrameNix.Common.ProductType
{
    public interface ITraderProductTypeControl
    {
        /// <summary>
        /// Returns one ProductType enum value, the product these switches describe.
        /// </summary>
        ProductType ProductType { get; }

        bool ShouldDisplayPageNavigation { get; }
        bool ShouldDisplayGlobalSearch { get; }
        bool ShouldDisplayCallHistory { get; }
        bool ShouldDisplayCommunity { get; }
        bool ShouldDisplaySettings { get; }
        bool ShouldDisplayProfileDoNotDisturb { get; }
        bool ShouldDisplayMasterVolume { get; }
        bool ShouldDisplayRelease { get; }

        bool AllowUpdateExclusiveMode { get; }
        bool AllowIntercom { get; }
        /// <summary>
        /// EnforceIntercom is a separate flag from AllowIntercom.
        /// </summary>
        bool EnforceIntercom { get; }
        bool AllowPendingConnections { get; }
        bool AllowBroadcastGroups { get; }
        bool AllowMultiPress { get; }
        bool AllowRememberHoldDevice { get; }
        bool AllowRemoteActiveButtonFlashing { get; }
        bool AllowNewFeatureTour { get; }
        bool AllowModifyNotifications { get; }
        bool AllowNeighbors { get; }
        bool AllowDirectory { get; }
        bool AllowCreateExternalShoutRingConnection { get; }
        bool AllowCreateC9IntercomConnection { get; }
        bool AllowReceiveInvitations { get; }
        bool AllowReceiveShoutRingDownInvitations { get; }

        bool AllowGlobalSearchCommunity { get; }

        bool AllowOutlookSearch { get; }
        bool AllowDisplayToastNotification { get; }
        bool AllowShowWindow { get; }

        /// <summary>
        /// The maximum and warning counts for external shout ring connections, alongside
        /// AllowCreateExternalShoutRingConnection.
        /// </summary>
        int MaxExternalShoutRingCount { get; }

        int WarningExternalShoutRingCount { get; }
    }
}
