/*
 * Names each block of data loaded during trader login, with aliases for other names of the same
 * blocks.
 */
namespace QuabeVia.Components.Authentication.LoginServices
{
    public enum TraderLoginData
    {
        UserInfo,
        UserButtons,
        UserPreference,
        ButtonBoard,
        BroadcastGroup,
        PageLayout,
        DialToneContacts,
        PbxExtension,
        CdtExtension,
        SipIcmStaticButton,
        SipIcmDialPlan,
        PendingConnection,
        BroadcastChannels,
        DynamicIntercomUsers,
        DynamicNeighbors,
        DynamicNeighborUserGroups,

        // The names LoginDataManager gives the same loaders.
        UserButton = UserButtons,
        /// <summary>
        /// Each alias shares the underlying value of its target, so UserPref equals UserPreference
        /// (2) and Broadcast equals BroadcastChannels (12). A switch cannot list both names of one
        /// value as separate cases, and ToString on such a value may return either name.
        /// </summary>
        UserPref = UserPreference,
        UserPage = PageLayout,
        BroadcastChannel = BroadcastGroup,
        Broadcast = BroadcastChannels,
        SipDynamicIntercom = SipIcmStaticButton,
        SipDynamicIntercomDialPlan = SipIcmDialPlan,
        Neighbor = DynamicNeighbors,
        NeighborUser = DynamicNeighborUserGroups,
    }
}
