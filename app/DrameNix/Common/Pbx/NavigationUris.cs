/*
 * Ten view targets, which IFlyoutManager takes for navigation; CallHistoryView is zero and the
 * default.
 */
namespace DrameNix.Common.Pbx
{
    public enum NavigationUris
    {
        CallHistoryView,
        DialPadView,
        SearchContactsView,
        SettingsView,
        EditContactView,
        ErrorView,
        ExtensionsView,
        CallSettingsView,
        NotificationsSettingsView,
        SipSettingsView
    }
}
