namespace DrameNix.Common.Automation
{
    /// <summary>
    /// Identifies views for use by UI automation
    /// </summary>
    public static class ClassNames {
        /// <summary>
        /// The login page
        /// </summary>
        public const string LoginPage = "Login";

        /// <summary>
        /// The call history page
        /// </summary>
        public const string CallHistoryPage = "CallHistoryView";

        /// <summary>
        /// The community page
        /// </summary>
        public const string CommunityPage = "Community";

        /// <summary>
        /// The create invitation community page
        /// </summary>
        public const string CreateInvitationCommunityPage = "CommunityInviteView";

        /// <summary>
        /// The create invitation intercom page
        /// </summary>
        public const string CreateInvitationIntercomPage = "IntercomInviteView";

        /// <summary>
        /// The create invitation intercom page groups list
        /// </summary>
        public const string CreateInvitationIntercomPageGroupsList = "TreeView";

        /// <summary>
        /// The create invitation intercom page group
        /// </summary>
        public const string CreateInvitationIntercomPageGroup = "TreeViewItem";

        /// <summary>
        /// The create invitation intercom page group check box
        /// </summary>
        public const string CreateInvitationIntercomPageGroupCheckBox = "CheckBox";

        /// <summary>
        /// The create invitation intercom page user
        /// </summary>
        public const string CreateInvitationIntercomPageUser = "TreeViewItem";

        /// <summary>
        /// The create invitation intercom page user check box
        /// </summary>
        public const string CreateInvitationIntercomPageUserCheckBox = "CheckBox";

        /// <summary>
        /// The settings page
        /// </summary>
        public const string SettingsPage = "SettingsView";

        /// <summary>
        /// The button pad page
        /// </summary>
        public const string ButtonPadPage = "ButtonPad";

        /// <summary>
        /// The message dialog page
        /// </summary>
        public const string MessageDialogPage = "C9MessageDialog";

        /// <summary>
        /// The context menu panel
        /// </summary>
        public const string ContextMenuPanel = "ContextMenu";

        /// <summary>
        /// The advanced settings page
        /// </summary>
        public const string AdvancedSettingsPage = "AdvancedSettings";

        /// <summary>
        /// The audio devices settings page
        /// </summary>
        public const string AudioDevicesSettingsPage = "AudioWizardViewNew";

        /// <summary>
        /// The log out settings page
        /// </summary>
        public const string LogOutSettingsPage = "ExitApplicationView";

        /// <summary>
        /// The notifications settings page
        /// </summary>
        public const string NotificationsSettingsPage = "NotificationsView";

        /// <summary>
        /// The notifications settings page busy ring radio button group
        /// </summary>
        public const string NotificationsSettingsPageBusyRingRadioButtonGroup = "NotificationsView";
    }
}
