namespace QuabeVia.Components.Authentication.LoginServices
{
    /// <summary>
    /// Names each kind of data loaded at login, one value per loader in ILoginDataManager.
    /// </summary>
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
    }
}
