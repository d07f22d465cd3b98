namespace DrameNix.Common.Automation
{
    /// <summary>
    /// A static class to provide commonly used automation ids for testing
    /// </summary>
    public static class AutomationIds
    {
        /// <summary>
        /// TraderWindow
        /// </summary>
        public const string TraderWindowPageTitleText = "DramenixTitle";

        /// <summary>
        /// Version number for version manager when version manager update available. 
        /// </summary>
        public const string TraderWindowPageVersionManagerUpdatePercent = "VersionManagerUpdatePercent";

        /// <summary>
        /// Version number for CloudHub when CloudHub update available. 
        /// </summary>
        public const string TraderWindowPageCloudHubUpdatePercent = "HubUpdatePercent";

        /// <summary>
        /// Lines Diverted
        /// </summary>
        public const string TraderWindowPageLinesDivertedText = "LinesDiverted";

        /// <summary>
        /// Number of Lines Diverted
        /// </summary>
        public const string TraderWindowPageCdtLinesDivertedText = "CdtLinesDiverted";

        /// <summary>
        /// Whether cdt has been divert key await or not.
        /// </summary>
        public const string TraderWindowPageCdtDivertStatus = "TraderWindowPageCdtDivertStatus";

        /// <summary>
        /// Whether PBX is connected or not
        /// </summary>
        public const string TraderWindowPagePbxRegistrationStatusText = "PbxRegistrationStatus";

        /// <summary>
        /// Whether PBX is connected or not
        /// </summary>
        public const string TraderWindowPagePbxStatusText = "PbxStatus";

        /// <summary>
        /// Button that indicates whether cloud dial tone is registered or not
        /// </summary>
        public const string TraderWindowPageCdtStatusButton = "CDTStatus";

        /// <summary>
        /// Button to pop in on the trader window
        /// </summary>
        public const string TraderWindowPagePopInButton = "TraderWindowPagePopInButton";

        /// <summary>
        /// Button to go to your neighbors settings
        /// </summary>
        public const string TraderWindowPageNeighborSettingButton = "TraderWindowPageNeighborSettingButton";

        /// <summary>
        /// Button to toggle your neighbors on or off
        /// </summary>
        public const string TraderWindowPageNeighborToggleButton = "TraderWindowPageNeighborToggleButton";

        /// <summary>
        /// Button to open the application settings
        /// </summary>
        public const string TraderWindowPageApplicationSettingButton = "TraderWindowPageApplicationSettingButton";

        /// <summary>
        /// Button to open the diagnostics panel
        /// </summary>
        public const string TraderWindowPageDiagnoseButton = "DiagnoseButton";

        /// <summary>
        /// Button to log out
        /// </summary>
        public const string TraderWindowPageLogoutButton = "TraderWindowPageLogoutButton";

        /// <summary>
        /// Button to log back in after getting logged out
        /// </summary>
        public const string TraderWindowPageReLoginButton = "TraderWindowPageReLoginButton";

        /// <summary>
        /// Button to log back in when required after being logged out
        /// </summary>
        public const string TraderWindowPageReLoginRequiredButton = "TraderWindowPageReLoginRequiredButton";

        /// <summary>
        /// Warning Image when there's something wrong with the device communication
        /// </summary>
        public const string TraderWindowPageWarningImage = "TraderWindowPageWarningImage";
        /// <summary>
        /// Error Image when there's something wrong with the device communication
        /// </summary>
        public const string TraderWindowPageErrorImage = "TraderWindowPageErrorImage";
        /// <summary>
        /// Button for minimizing the window
        /// </summary>
        public const string TraderWindowPageMinimizeButton = "PART_Min";
        /// <summary>
        /// Button for maximizing the window
        /// </summary>
        public const string TraderWindowPageMaximizeRestoreButton = "WindowMaximizeRestore";
        /// <summary>
        /// Button for closing the window
        /// </summary>
        public const string TraderWindowPageCloseButton = "PART_Close";
        /// <summary>
        /// A ComboBox with multi-selection
        /// </summary>
        public const string MultiSelectComboBox = "MultiSelectComboBox";

        /// <summary>
        /// TraderWindow sub windows pages
        /// </summary>
        public const string SimpleChildWindowPageTitleText = "SimpleChildWindowTitleText";
        /// <summary>
        /// TraderWindow sub windows pages
        /// </summary>
        public const string SimpleChildWindowPageCloseButton = "SimpleChildWindowCloseButton";
        /// <summary>
        /// The main content of the T-Win
        /// </summary>
        public const string TraderWindowContent = "TraderWindowContent";

        /// <summary>
        /// NotificationPage
        /// </summary>
        public const string NotificationPage = "NotificationPage";
        /// <summary>
        /// Message text on the notification. This could be null if we're displaying
        /// the countdown.
        /// </summary>
        public const string NotificationPageMessageText = "NotificationTextDisplay";
        /// <summary>
        /// Message text's highlighted (underscored) text on the notification
        /// </summary>
        public const string NotificationPageMessageHighlightText = "NotificationTextDisplayHighlight";
        /// <summary>
        /// Message text's comma separated text on the notification
        /// </summary>
        public const string NotificationPageMessageEndText = "NotificationTextDisplayEnd";
        /// <summary>
        /// Button to click to take the action to respond the notification.
        /// This could be a log in button or a site maintenance link.
        /// </summary>
        public const string NotificationPageClickButton = "NotificationTextLink";
        /// <summary>
        /// Title of the notification
        /// </summary>
        public const string NotificationPageTitleText = "NotificationPageTitleText";
        /// <summary>
        /// Countdown of the notification. This could be null if the title is countdown.
        /// </summary>
        public const string NotificationPageCountDownText = "NotificationPageCountDownText";
        /// <summary>
        /// Notification's response option text. OK button appears on Force-to-log-out notification
        /// and Yes/No button appears on Someone-else-logging-in notification.
        /// </summary>
        public const string NotificationPageOptionText = "NotificationPageOptionText";
        /// <summary>
        /// The button accompanied w/ the text to response the notification
        /// </summary>
        public const string NotificationPageOptionButton = "NotificationPageOptionButton";
        /// <summary>
        /// A couple of notifications has two response options. The second option
        /// is either a close button or a No button.
        /// </summary>
        public const string NotificationPageOptionCloseText = "NotificationPageOptionCloseText";
        /// <summary>
        /// The button accompanied with the second option text to response the notification.
        /// </summary>
        public const string NotificationPageOptionCloseButton = "NotificationPageOptionCloseButton";
        /// <summary>
        /// Close button 
        /// </summary>
        public const string NotificationPageCloseButton = "NotificationTextDisplayCloseButton";

        /// <summary>
        /// LoginPage
        /// When the application is started without anyone logged in, TraderWindow is hidden
        /// and this login dialog is promopted
        /// </summary>
        public const string LoginPage = "LoginPage";
        /// <summary>
        /// Username entry box
        /// </summary>
        public const string LoginPageUsernameTextBox = "AuthUserNameBox";
        /// <summary>
        /// Password entry box
        /// </summary>
        public const string LoginPagePasswordTextBox = "AuthPasswordPBox";
        /// <summary>
        /// Button for login
        /// </summary>
        public const string LoginPageSubmitButtonContainer = "AuthLoginBtnContainer";
        /// <summary>
        /// Button for login
        /// </summary>
        public const string LoginPageSubmitButton = "AuthLoginBtn";
        /// <summary>
        /// Button for canceling login and closing the app
        /// </summary>
        public const string LoginPageCancelButtonContainer = "AuthCancelBtnContainer";
        /// <summary>
        /// Button for canceling login and closing the app
        /// </summary>
        public const string LoginPageCancelButton = "AuthCancelBtn";
        /// <summary>
        /// If the flag is on, the username and password will be saved for next login attempt
        /// </summary>
        public const string LoginPageRememberPasswordCheckBox = "AuthSavePasswordChk";
        /// <summary>
        /// Button for forgot password
        /// </summary>
        public const string LoginPageForgotPasswordText = "AuthForgotPasswordBlk";
        /// <summary>
        /// Button for the network settings
        /// This will take to the login settings page
        /// </summary>
        public const string LoginPageSettingsButton = "AuthNetworkSettingsBtn";
        /// <summary>
        /// The login error message is displayed on the text block.
        /// </summary>
        public const string LoginPageMessageText = "LoginStateMessage";

        /// <summary>
        /// Remember User Id on login page
        /// </summary>
        public const string LoginPageRememberMeCheckBox = "LoginPageRememberMeCheckBox";

        /// <summary>
        /// ForgotPasswordPage
        /// This is a page the user gets to through the login dialog
        /// and help user to reset the password
        /// </summary>
        public const string ForgotPasswordPage = "ForgotPasswordPanel";
        /// <summary>
        /// UserName entry box
        /// </summary>
        public const string ForgotPasswordPageUsernameTextBox = "ForgotPassUserNameBox";
        /// <summary>
        /// An Email address to receive the reset password link
        /// </summary>
        public const string ForgotPasswordPageEmailTextBox = "ForgotPassEmailBox";
        /// <summary>
        /// Button to send out the email to reset the password
        /// </summary>
        public const string ForgotPasswordPageSubmitButton = "ForgotPassSubmitBtn";
        /// <summary>
        /// Button to cancel the password reset
        /// </summary>
        public const string ForgotPasswordPageCancelButton = "ForgotPassExitBtn";
        /// <summary>
        /// The message text on this page. The reset password request
        /// is sent out and user needs to check his/her email.
        /// </summary>
        public const string ForgotPasswordPageMessageText = "ForgotPasswordPageMessageText";
        /// <summary>
        /// Holds the same value as SimpleChildWindowPageCloseButton, so a lookup by this id finds
        /// whichever simple child window close button is present. It does not single out the forgot
        /// password dialog.
        /// </summary>
        public const string ForgotPasswordPageCloseButton = "SimpleChildWindowCloseButton";

        /// <summary>
        /// ChangePassword
        /// This is actually created on the backend web interface and the link from
        /// the Email leads to this page.
        /// </summary>
        /// <value>
        /// The change password page new password text box.
        /// </value>
        public const string ChangePasswordPageNewPasswordTextBox = "ChangeNewPassword";
        /// <summary>
        /// Each id in this group must match the element on the change password page exactly. A
        /// lookup is a plain string comparison, so any change in spelling or case breaks the tests
        /// that use it.
        /// </summary>
        public const string ChangePasswordPageReEnterPasswordTextBox = "ChangeReenterPassword";
        /// <summary>
        /// The value is shorter than the member name. Tests match on the value, so the two can be
        /// renamed independently.
        /// </summary>
        public const string ChangePasswordPageDoneButton = "ChangeDoneBtn";

        #region Change Neighbor Setting
        /// <summary>
        /// The id repeats the member name in full. Renaming the member does not change the id,
        /// because the value is a literal rather than nameof.
        /// </summary>
        public const string ChangeNeighborSettingEnableNeighborToggleButton = "ChangeNeighborSettingEnableNeighborToggleButton";
        /// <summary>
        /// Literal value equal to the member name. The view must set this same string for the check
        /// box to be found.
        /// </summary>
        public const string ChangeNeighborSettingSuppressPromptCheckBox = "ChangeNeighborSettingSuppressPromptCheckBox";
        /// <summary>
        /// Literal value equal to the member name, kept in step with the view by hand.
        /// </summary>
        public const string ChangeNeighborSettingNextButton = "ChangeNeighborSettingNextButton";
        #endregion Change Neighbor Setting

        #region Set Touch
        /// <summary>
        /// Literal value equal to the member name. Changing either side alone breaks the lookup.
        /// </summary>
        public const string SetTouchToggleButton = "SetTouchToggleButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string SetTouchNextButton = "SetTouchNextButton";
        #endregion Set Touch

        /// <summary>
        /// Login network settings
        /// </summary>
        public const string LoginSettingsPage = "NetworkSettingPanel";
        /// <summary>
        /// The proxy ids use the short control names ("Chk", "Box", "PBox", "Btn"), not the member
        /// names. Tests match on these values.
        /// </summary>
        public const string LoginSettingsPageProxyAutoDetectCheckBox = "ProxyAutoDetectChk";
        /// <summary>
        /// The value holds "PServer" while the member holds "UsePServer". Only the value matters to
        /// a lookup.
        /// </summary>
        public const string LoginSettingsPageProxyUsePServerCheckBox = "ProxyUsePServerChk";
        /// <summary>
        /// Short control name for the proxy address field.
        /// </summary>
        public const string LoginSettingsPageProxyAddressTextBox = "ProxyAddressBox";
        /// <summary>
        /// Short control name for the proxy port field.
        /// </summary>
        public const string LoginSettingsPageProxyPortTextBox = "ProxyPortBox";
        /// <summary>
        /// Short control name for the proxy credential check box.
        /// </summary>
        public const string LoginSettingsPageProxyEnableCredentialCheckBox = "ProxyEnableCredentialChk";
        /// <summary>
        /// Short control name for the proxy user name field.
        /// </summary>
        public const string LoginSettingsPageProxyUsernameTextBox = "ProxyUserNameBox";
        /// <summary>
        /// "PBox" marks the password box; the value must match the view exactly.
        /// </summary>
        public const string LoginSettingsPageProxyPasswordTextBox = "ProxyPasswordPBox";
        /// <summary>
        /// Short control name for the proxy enable check box.
        /// </summary>
        public const string LoginSettingsPageProxyEnableCheckBox = "ProxyEnableChk";
        /// <summary>
        /// The member says "Disable" while the value says "EnableCacheLogin". The string is what
        /// the view and the tests share, so keep the value as it is.
        /// </summary>
        public const string LoginSettingsPageProxyDisableCacheLoginCheckBox = "ProxyEnableCacheLogin";
        /// <summary>
        /// Short control name for the proxy cancel button.
        /// </summary>
        public const string LoginSettingsPageProxyCancelButton = "ProxyCancelBtn";
        /// <summary>
        /// The value uses upper case "OK". The comparison is case sensitive, so "Ok" would not
        /// match.
        /// </summary>
        public const string LoginSettingsPageProxyOkButton = "ProxyOKBtn";
        /// <summary>
        /// Shares "SimpleChildWindowCloseButton" with the other child window close ids. It finds
        /// whichever simple child window is open, not only the login settings one.
        /// </summary>
        public const string LoginSettingsPageCloseButton = "SimpleChildWindowCloseButton";

        /// <summary>
        /// UI elements in the auxiliary panel
        /// </summary>
        public const string SidePanelPage = "SidePanelPage";
        /// <summary>
        /// Button to switch to the second workspace
        /// </summary>
        public const string SidePanelPageChangePageButton = "ChangePageBtn";
        /// <summary>
        /// Button to open the global search panel
        /// </summary>
        public const string SidePanelPageGlobalSearchButton = "SearchBtn";
        /// <summary>
        /// Button to open the global call history panel
        /// </summary>
        public const string SidePanelPageCallHistoryButton = "HistoryBtn";
        /// <summary>
        /// Button to open the community panel
        /// </summary>
        public const string SidePanelPageCommunityButton = "DialPadCommunityBtn";
        /// <summary>
        /// Button to open the call settings panel
        /// </summary>
        public const string SidePanelPageSettingsButton = "DialPadSettingsBtn";
        /// <summary>
        /// Button to toggle on and off the do-not-disturb mode
        /// </summary>
        public const string SidePanelPageDoNotDisturbButton = "DnDMenuButton";
        /// <summary>
        /// Button to mute the master volume
        /// </summary>
        public const string SidePanelMasterVolumeButton = "MasterVolumeButton";

        /// <summary>
        /// Button to hang up everything
        /// </summary>
        public const string SidePanelPageGlobalReleaseButton = "DialPadHangupBtn";
        /// <summary>
        /// Literal value equal to the member name. It sits next to SidePanelMasterVolumeButton but
        /// is a separate element.
        /// </summary>
        public const string SidePanelMasterVolumeMuteText = "SidePanelMasterVolumeMuteText";

        /// <summary>
        /// UIs on pagination controller
        /// </summary>
        public const string PaginationPage = "PaginationArea";
        /// <summary>
        /// The list of button page
        /// </summary>
        public const string PaginationPagePageList = "PaginationItemsControl";
        /// <summary>
        /// Pagination page number. This could be DORBEDEX or 1, 2, 3, ...
        /// </summary>
        public const string PaginationPagePageNumberText = "PaginationPagePageNumberText";
        /// <summary>
        /// Pagination page label
        /// This could be null
        /// </summary>
        public const string PaginationPagePageLabelText = "PaginationPagePageLabelText";

        /// <summary>
        /// Global Search page
        /// </summary>
        public const string GlobalSearchPage = "SearchArea";
        /// <summary>
        /// Button to close search page
        /// </summary>
        public const string GlobalSearchPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// Search key word entry box
        /// </summary>
        public const string GlobalSearchPageSearchTextBox = "SearchTextBox";
        /// <summary>
        /// Global search result list
        /// </summary>
        public const string GlobalSearchPageResultList = "SearchResultList";

        /// <summary>
        /// Global Search Result Item page
        /// </summary>
        public const string GlobalSearchResultItemPage = "GlobalSearchResultItemPage";
        /// <summary>
        /// The list of successful results of global search
        /// </summary>
        public const string GlobalSearchResultPageContactNameText = "SearchContactName";
        /// <summary>
        /// Groups the contact belongs to
        /// </summary>
        public const string GlobalSearchResultPageContactGroupsText = "SearchContactGroups";
        /// <summary>
        /// Button to open up the neighbor's enhanced directory page
        /// </summary>
        public const string GlobalSearchResultPageViewButton = "ViewButton";
        /// <summary>
        /// Button to make a call to a neighbor
        /// </summary>
        public const string GlobalSearchResultPageCallButton = "CallButton";

        /// <summary>
        /// Global Search Result page
        /// </summary>
        public const string GlobalSearchResultHeader = "GlobalSearchResultHeader";
        /// <summary>
        /// Literal value equal to the member name. The search result ids from here down each name a
        /// distinct element.
        /// </summary>
        public const string GlobalSearchResultFooter = "GlobalSearchResultFooter";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string GlobalSearchResultAddButton = "GlobalSearchResultAddButton";
        /// <summary>
        /// Distinct from GlobalSearchResultPageCallButton, whose value is "CallButton". The two ids
        /// find different elements.
        /// </summary>
        public const string GlobalSearchResultCallButton = "GlobalSearchResultCallButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string GlobalSearchResultActionButton = "GlobalSearchResultActionButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string GlobalSearchResultViewOnDirectoryButton = "GlobalSearchResultViewOnDirectoryButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string GlobalSearchResultRemoveButton = "GlobalSearchResultRemoveButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string GlobalSearchResultMessage = "GlobalSearchResultMessage";
        /// <summary>
        /// UI items on call history panel
        /// </summary>
        public const string CallHistoryPage = "Callhistory";
        /// <summary>
        /// Text entry box to search call history
        /// </summary>
        public const string CallHistoryPageSearchTextBox = "HistorySearchBox";
        /// <summary>
        /// Call type filter for call history
        /// </summary>
        public const string CallHistoryPageCallTypeFilterMultiComboBox = "CallHistoryTypeFilter";
        /// <summary>
        /// Call status filter for call history (missed call, answered call, outgoing and etc)
        /// </summary>
        public const string CallHistoryPageStatusFilterComboBox = "HistoryCallStatusFilterBox";
        /// <summary>
        /// Extension button filter for call history to narrow down the near-end phone number
        /// </summary>
        public const string CallHistoryPageExtensionFilterMultiComboBox = "CallHistoryExtensionFilterBox";
        /// <summary>
        /// Button to clear the all the call history
        /// </summary>
        public const string CallHistoryPageClearHistoryButton = "ClearCallHistoryBtn";
        /// <summary>
        /// Search result list of call history matching up to the queries
        /// </summary>
        public const string CallHistoryPageSearchResultList = "CallHistoryGrid";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallHistoryPageCloseButton = "CallHistoryCloseButton";
        /// <summary>
        /// Fixed value "CallType_InRD". A lookup by this id matches only an element carrying
        /// exactly this string, not one built from another call type.
        /// </summary>
        public const string CallHistorySearchResultPageCallType = "CallType_InRD";
        /// <summary>
        /// Header row of the each call history item
        /// </summary>
        public const string CallHistoryEntryColumnOne = "CallHistoryEntryColumnOne";
        /// <summary>
        /// Incoming or Outgoing
        /// </summary>
        public const string CallHistoryEntryPageCallDirection = "CallHistoryEntryPageCallDirection";

        /// <summary>
        /// The second column of the call history item, which contains the name (label) of the contact
        /// and the phone number
        /// </summary>
        public const string CallHistoryEntryColumnTwo = "CallHistoryEntryColumnTwo";
        /// <summary>
        /// The name (label or InstanceLabel) of the contact
        /// </summary>
        public const string CallHistoryEntryDisplayLabel = "CallHistoryEntryDisplayLabel";
        /// <summary>
        /// For Outbound call, it will the actual phone number
        /// For Inbound call, it will be the host part of the recorded SIP
        /// </summary>
        public const string CallHistoryEntryPreferredNumber = "CallHistoryEntryPreferredNumber";
        /// <summary>
        /// For ICM call, each participants will be recorded and displayed on the second row
        /// </summary>
        public const string CallHistoryEntryDisplayedCallers = "CallHistoryEntryDisplayedCallers";

        /// <summary>
        /// This could return null pending upon the notification state (caller information), the near-end
        /// extension number to make the call and possibly call status (no device)
        /// If there's caller information, it contains the extension number, the instance label, the
        /// caller ID (name) and the call status (no devices)
        /// If there's no caller info, it contains the near-end extension number and the call status
        /// </summary>
        public const string CallHistoryEntryCallerIdInfo = "CallHistoryEntryCallerIdInfo";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallHistoryEntryExtensionNumber = "CallHistoryEntryExtensionNumber";

        /// <summary>
        /// Third column of a call history entry; ColumnOne, ColumnTwo and ColumnFour follow the
        /// same pattern.
        /// </summary>
        public const string CallHistoryEntryColumnThree = "CallHistoryEntryColumnThree";

        /// <summary>
        /// This is a general container for all types of calls. For CDT(and intercom) it's
        /// the automation id of the button. For a direct line, it's the instance id.
        /// For CDT and intercom, the button must be defined, but direct lines need not be.
        /// </summary>
        public const string CallHistoryEntryAutomationId = "CallHistoryEntryAutomationId";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallHistoryEntryDynamicIcmCallers = "CallHistoryEntryDynamicIcmCallers";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallHistoryEntryStartTime = "CallHistoryEntryStartTime";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallHistoryEntryDuration = "CallHistoryEntryDuration";
        /// <summary>
        /// Fourth column of a call history entry.
        /// </summary>
        public const string CallHistoryEntryColumnFour = "CallHistoryEntryColumnFour";
        /// <summary>
        /// Short values such as "Redial", "Add" and "AddIcm" are generic. A search must be scoped
        /// to one history entry, or it may match another control with the same id.
        /// </summary>
        public const string CallHistoryEntryRedialButton = "Redial";
        /// <summary>
        /// "Add" is a very generic id. Search inside the entry, not the whole window.
        /// </summary>
        public const string CallHistoryEntryAddButton = "Add";
        /// <summary>
        /// Scope this id to the history entry, as with "Add".
        /// </summary>
        public const string CallHistoryEntryAddIcmButton = "AddIcm";
        /// <summary>
        /// nameof makes the id equal to the member name. Renaming the member changes the id and
        /// breaks any view that still uses the old string. This applies to every nameof id in this
        /// class.
        /// </summary>
        public const string CallHistoryPageC2CCallForwardButton = nameof(CallHistoryPageC2CCallForwardButton);
        /// <summary>
        /// nameof ties the value to the member name, so a rename changes the id.
        /// </summary>
        public const string CallHistoryPageCDTCallForwardButton = nameof(CallHistoryPageCDTCallForwardButton);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryHistoryTabRadioButton = nameof(CallHistoryHistoryTabRadioButton);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryPageEmptyCallHistory = nameof(CallHistoryPageEmptyCallHistory);
        /// <summary>
        /// nameof ties the value to the member name. The container and the item id below are
        /// separate strings.
        /// </summary>
        public const string CallHistoryForwardItemsControl = nameof(CallHistoryForwardItemsControl);
        /// <summary>
        /// nameof ties the value to the member name. Every item in the forward list shares this id,
        /// so a lookup returns many matches.
        /// </summary>
        public const string CallHistoryForwardItemsControlItem = nameof(CallHistoryForwardItemsControlItem);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardDivertToggle = nameof(CallHistoryForwardDivertToggle);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardDivertAllToggle = nameof(CallHistoryForwardDivertAllToggle);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardBusy = nameof(CallHistoryForwardBusy);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardNoOfRing = nameof(CallHistoryForwardNoOfRing);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardExtension = nameof(CallHistoryForwardExtension);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardNoAnswer = nameof(CallHistoryForwardNoAnswer);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryForwardComboBox = nameof(CallHistoryForwardComboBox);
        /// <summary>
        /// nameof ties the value to the member name. The playback ids that follow use the same
        /// rule.
        /// </summary>
        public const string CallHistoryTwoMinutePlaybackControl = nameof(CallHistoryTwoMinutePlaybackControl);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryTwoMinutePlayButton = nameof(CallHistoryTwoMinutePlayButton);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryTwoMinuteRewindPlaybackButton = nameof(CallHistoryTwoMinuteRewindPlaybackButton);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryTwoMinuteStopPlaybackButton = nameof(CallHistoryTwoMinuteStopPlaybackButton);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryTwoMinuteTimeElapsed = nameof(CallHistoryTwoMinuteTimeElapsed);
        /// <summary>
        /// nameof ties the value to the member name.
        /// </summary>
        public const string CallHistoryTwoMinuteTimeLeft = nameof(CallHistoryTwoMinuteTimeLeft);

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityPage = "CommunityPage";
        /// <summary>
        /// The community ids use short control names ("Btn", "Blk") that differ from the member
        /// names.
        /// </summary>
        public const string CommunityPageEnhancedDirectoryButton = "CommunityEnhancedDirectoryBtn";
        /// <summary>
        /// Short control name for the create invitation button.
        /// </summary>
        public const string CommunityPageCreateInvitationButton = "CommunityCreateInviteBtn";
        /// <summary>
        /// Short control name for the new invitations button.
        /// </summary>
        public const string CommunityPageNewInvitationsButton = "CommunityNewInvitesBtn";
        /// <summary>
        /// "Blk" names a text block that holds the count of new invitations.
        /// </summary>
        public const string CommunityPageNewInvitationsNumberText = "NumberOfNewInvitesBtnBlk";
        /// <summary>
        /// The value says "MyConnection" while the member says "Connections". Tests match the
        /// value.
        /// </summary>
        public const string CommunityPageConnectionsButton = "CommunityMyConnectionBtn";
        /// <summary>
        /// Short control name for the contact button.
        /// </summary>
        public const string CommunityPageContactButton = "CommunityPageContactBtn";
        /// <summary>
        /// Short control name for the add a contact button.
        /// </summary>
        public const string CommunityPageAddAContactButton = "CommunityPageAddAContactBtn";
        /// <summary>
        /// The value reads "C9Community" while the member reads "C9Intercom". Only the value is
        /// matched.
        /// </summary>
        public const string CommunityPageC9IntercomNoRecordsFound = "CommunityPageC9CommunityNoRecordsFound";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityPageEnhancedDirectory = "CommunityPageEnhancedDirectory";

        /// <summary>
        /// The invitation page ids use short names that differ from the member names.
        /// </summary>
        public const string CreateInvitationPage = "CreateInvite";
        /// <summary>
        /// Short value "StandardInvite".
        /// </summary>
        public const string CreateInvitationPageCommunityButton = "StandardInvite";
        /// <summary>
        /// Short value "IntercomInvite".
        /// </summary>
        public const string CreateInvitationPageIntercomButton = "IntercomInvite";
        /// <summary>
        /// Shares "SettingsCloseBlk" with many panel close buttons. It finds whichever such panel
        /// is open.
        /// </summary>
        public const string CreateInvitationCloseButton = "SettingsCloseBlk";

        #region Create Community Invitation
        // community search // creates an intercom that may be used to communicate with selected community/firm
        public const string CreateInvitationCommunityPage = "CreateInvitationCommunityPage";
        /// <summary>
        /// The value is "CommunitySearchBox", not the member name.
        /// </summary>
        public const string CreateInvitationCommunityPageSearchTextField = "CommunitySearchBox";
        //creates an intercom that may be used to communicate with all firms in Financial Community
        public const string CreateInvitationCommunityPageCommunities = "CreateInvitationCommunityPageCommunities";
        /// <summary>
        /// This value holds a space ("My Firm"). It is the visible text of the item rather than a
        /// code style id, so changing the displayed text changes the lookup.
        /// </summary>
        public const string CreateInvitationCommunityPageMyFirmCommunity = "My Firm"; // Defualt commnunity
        /// <summary>
        /// Holds a space, like the My Firm value. It must match the element text exactly.
        /// </summary>
        public const string CreateInvitationCommunityPageFinancialCommunity = "Financial Community";
        /// <summary>
        /// Shares the "CommunityPageC9Community" prefix with the no records id above.
        /// </summary>
        public const string CreateInvitationCommunityPageFirmListContainer = "CommunityPageC9CommunityFirmListContainer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CreateInvitationCommunityPageFirmList = "CreateInvitationCommunityPageFirmList";
        /// <summary>
        /// Each firm row carries this same id. A lookup returns one match per listed firm.
        /// </summary>
        public const string CreateInvitationCommunityPageFirmRadioButton = "CreateInvitationCommunityPageFirmRadioButton";
        /// <summary>
        /// Repeated once per firm row.
        /// </summary>
        public const string CreateInvitationCommunityPageFirmName = "CreateInvitationCommunityPageFirmName";
        /// <summary>
        /// Short value "CommunityInviteScr" naming the scroll area of the results.
        /// </summary>
        public const string CreateInvitationCommunityPageSearchResults = "CommunityInviteScr";
        #endregion

        #region Create Individual Intercom
        // individual intercom
        public const string CreateInvitationIntercomPage = "CreateInvitationIntercomPage";
        /// <summary>
        /// Short value "InviteSearchBox".
        /// </summary>
        public const string CreateInvitationIntercomPageSearchTextField = "InviteSearchBox";
        /// <summary>
        /// Short value "RemoveAllInvitees".
        /// </summary>
        public const string CreateInvitationIntercomPageRemoveAllButton = "RemoveAllInvitees";
        /// <summary>
        /// Short value "CreateIntercomInvite".
        /// </summary>
        public const string CreateInvitationIntercomPageInviteButton = "CreateIntercomInvite";
        /// <summary>
        /// Repeated on every invitee row, so it matches many elements.
        /// </summary>
        public const string CreateInvitationIntercomPageInviteCheckBox = "InviteCheckBox";
        /// <summary>
        /// Short value "IntercomInviteList".
        /// </summary>
        public const string CreateInvitationIntercomPageInviteList = "IntercomInviteList";
        /// <summary>
        /// Repeated per invite item.
        /// </summary>
        public const string CreateInvitationIntercomPageInvite = "InviteItem";
        /// <summary>
        /// Group rows and member rows carry different ids, so tests can tell them apart.
        /// </summary>
        public const string CreateInvitationIntercomPageGroupInviteItem = "GroupInviteItem";
        /// <summary>
        /// Repeated per member row.
        /// </summary>
        public const string CreateInvitationIntercomPageMemberInviteItem = "MemberInviteItem";
        /// <summary>
        /// "ErrorMessage" is generic. Search inside this page to avoid hits elsewhere.
        /// </summary>
        public const string CreateInvitationIntercomPageErrorMessage = "ErrorMessage";
        /// <summary>
        /// Repeated per selected invitee.
        /// </summary>
        public const string CreateInvitationIntercomPageSelectedInvite = "SelectedInvite";
        /// <summary>
        /// The bare value "Expander" is generic. Search inside the group row.
        /// </summary>
        public const string CreateInvitationIntercomPageGroupExpanderToggleSwitch = "Expander";
        /// <summary>
        /// Container of the SelectedInvite items.
        /// </summary>
        public const string CreateInvitationIntercomPageSelectedInvites = "SelectedInvites";

        /// <summary>
        /// Repeated per invitee row.
        /// </summary>
        public const string CreateInvitationIntercomPageInviteeName = "InviteeName";
        /// <summary>
        /// Repeated per invitee row.
        /// </summary>
        public const string CreateInvitationIntercomPageInviteeGroup = "InviteeGroup";
        /// <summary>
        /// "NumberOfUsers" holds the member count of an invited group.
        /// </summary>
        public const string CreateInvitationIntercomPageInviteGroupMemberCount = "NumberOfUsers";
        #endregion

        #region Create Open Invitation
        /// <summary>
        /// The chainable page ids are literals equal to their member names.
        /// </summary>
        public const string ChainablePage = "ChainablePage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ChainablePageCloseButton = "ChainablePageCloseButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ChainablePageNextButton = "ChainablePageNextButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ChainablePagePreviousButton = "ChainablePagePreviousButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CreateButtonPageCallTypeList = "CreateButtonPageCallTypeList";
        /// <summary>
        /// Repeated once per call type entry.
        /// </summary>
        public const string CreateButtonPageCallTypeText = "CreateButtonPageCallTypeText";
        /// <summary>
        /// Repeated once per call type entry.
        /// </summary>
        public const string CreateButtonPageCallTypeRadioButton = "CreateButtonPageCallTypeRadioButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CreateButtonPageSelfGroupList = "CreateButtonPageSelfGroupList";
        /// <summary>
        /// Repeated once per group entry.
        /// </summary>
        public const string CreateButtonPageSelfGroupButton = "CreateButtonPageSelfGroupButton";
        /// <summary>
        /// Repeated once per group entry.
        /// </summary>
        public const string CreateButtonPageSelfGroupName = "CreateButtonPageSelfGroupName";

        /// <summary>
        /// The bare value "CreateButton" is generic. Search inside the confirmation page.
        /// </summary>
        public const string CreateButtonPageConfirmationCreateButton = "CreateButton";
        /// <summary>
        /// Short value "NearEndButtonLabelTextBox".
        /// </summary>
        public const string CreateButtonPageConfirmationNearEndLabelTextBox = "NearEndButtonLabelTextBox";
        /// <summary>
        /// Short value "FarEndLabelTextBox".
        /// </summary>
        public const string CreateButtonPageConfirmationFarEndLabelTextBox = "FarEndLabelTextBox";
        /// <summary>
        /// The generic value "PageAutoCompleteTextBox" can also appear in other dialogs.
        /// </summary>
        public const string CreateButtonPageConfirmationPageAutoCompleteTextBox = "PageAutoCompleteTextBox";
        /// <summary>
        /// The generic value "PageName" should be searched inside this page.
        /// </summary>
        public const string CreateButtonPageConfirmationPageName = "PageName";
        #endregion

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CreateAnInvitationPage = "CreateAnInvitationPage";

        /// <summary>
        /// "Cmb" marks a combo box.
        /// </summary>
        public const string CreateAnInvitationPageFromDropDown = "InvitationMyGroupCmb";
        /// <summary>
        /// Short value "InvitationCPGroupBox".
        /// </summary>
        public const string CreateAnInvitationPageToText = "InvitationCPGroupBox";
        /// <summary>
        /// "Cmb" marks a combo box.
        /// </summary>
        public const string CreateAnInvitationPageConnectionTypeDropDown = "InvitationConnTypeCmb";
        /// <summary>
        /// Short value "InvitationMyLabelBox".
        /// </summary>
        public const string CreateAnInvitationPageButtonLabelForYourFirmTextBox = "InvitationMyLabelBox";
        /// <summary>
        /// Short value "InvitationCPLabelBox".
        /// </summary>
        public const string CreateAnInvitationPageButtonLabelForCounterpartyFirmTextBox = "InvitationCPLabelBox";
        /// <summary>
        /// Shares "SelectedPage" with IntercomConfirmationSelectedPageTextBox and
        /// ConnectionsButtonPositionViewPageAutoCompleteTextBox. Which one is found depends on
        /// which dialog is open.
        /// </summary>
        public const string CreateAnInvitationPageSelectPageTextBox = "SelectedPage";
        /// <summary>
        /// Short value "InvitationDoneBtn".
        /// </summary>
        public const string CreateAnInvitationPageDoneButton = "InvitationDoneBtn";

        /// <summary>
        /// Shares "TargetContextMenuListBox" with AutoCompleteTextBoxDropDownListBox. Both name the
        /// same drop down list.
        /// </summary>
        public const string CreateAnInvitationPagePageSelectListContextListBox = "TargetContextMenuListBox";
        /// <summary>
        /// Shares "AutoCompleteCaret" with AutoCompleteTextBoxCaret.
        /// </summary>
        public const string CreateAnInvitationPageSelectListButton = "AutoCompleteCaret";

        #region New Invitations
        public const string NewInvitationIntercomPage = "";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string NewInvitationIntercomPageInvitationCount = "NewInvitationIntercomPageInvitationCount";
        /// <summary>
        /// Ends with "_", so it is a prefix. The full id is this string with a per invitation
        /// suffix appended, and an exact match on the prefix alone finds nothing.
        /// </summary>
        public const string NewInvitationIntercomPageInvitationButtonPanel = "InvitationButton_";
        /// <summary>
        /// Shares "SettingsCloseBlk" with the other panel close buttons.
        /// </summary>
        public const string NewInvitationIntercomPageSettingsCloseBlk = "SettingsCloseBlk";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string NewInvitationIntercomPageNoNewInvitationsText = "NewInvitationIntercomPageNoNewInvitationsText";

        /// <summary>
        /// Short value "NewInvitationUser".
        /// </summary>
        public const string NewInvitationIntercomPageCreatedByUserText = "NewInvitationUser";
        /// <summary>
        /// The value ("NewInvationDate") is not built from the member name. Tests must use the
        /// value exactly as written.
        /// </summary>
        public const string NewInvitationIntercomPageDateTimeText = "NewInvationDate";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string NewInvitationIntercomPageCallType = "NewInvitationIntercomPageCallType";

        /// <summary>
        /// Short value "MyFirmName".
        /// </summary>
        public const string NewInvitationIntercomPageMyFirmNameText = "MyFirmName";
        /// <summary>
        /// Short value "MyGroupName".
        /// </summary>
        public const string NewInvitationIntercomPageMyGroupNameText = "MyGroupName";
        /// <summary>
        /// Short value "BtnLabelBox".
        /// </summary>
        public const string NewInvitationIntercomPageBtnLabelBoxText = "BtnLabelBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string NewInvitationIntercomPageUsersAcceptedInviteText = "NewInvitationIntercomPageUsersAcceptedInviteText";

        /// <summary>
        /// Short value "MyFirmUsers".
        /// </summary>
        public const string NewInvitationIntercomPageMyFirmUsersText = "MyFirmUsers";
        /// <summary>
        /// Short value "FarEndFirmName".
        /// </summary>
        public const string NewInvitationIntercomPageFarEndFirmNameText = "FarEndFirmName";
        /// <summary>
        /// Short value "OtherFirmUsers".
        /// </summary>
        public const string NewInvitationIntercomPageOtherFirmUsersText = "OtherFirmUsers";

        /// <summary>
        /// The short button values ("AcceptBtn", "IgnoreBtn" and the rest) should be searched
        /// inside the invitation panel.
        /// </summary>
        public const string NewInvitationIntercomPageAcceptButton = "AcceptBtn";
        /// <summary>
        /// Short value "RequestApprovalBtn".
        /// </summary>
        public const string NewInvitationIntercomPageRequestApprovalButton = "RequestApprovalBtn";
        /// <summary>
        /// Short value "PendingBtn".
        /// </summary>
        public const string NewInvitationIntercomPagePendingButton = "PendingBtn";
        /// <summary>
        /// Short value "IgnoreBtn".
        /// </summary>
        public const string NewInvitationIntercomPageIgnoreButton = "IgnoreBtn";
        #endregion

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string IntercomConfirmationPage = "IntercomConfirmationPage";
        /// <summary>
        /// Short value "NewIntercomInviteButtonName".
        /// </summary>
        public const string IntercomConfirmationButtonLabelTextBox = "NewIntercomInviteButtonName";
        /// <summary>
        /// Same "SelectedPage" value as the invitation and button position ids.
        /// </summary>
        public const string IntercomConfirmationSelectedPageTextBox = "SelectedPage";
        /// <summary>
        /// Short value "NewIntercomInviteOKButton"; the upper case "OK" must match.
        /// </summary>
        public const string IntercomConfirmationOkButton = "NewIntercomInviteOKButton";
        /// <summary>
        /// Short value "NewIntercomInviteCancelButton".
        /// </summary>
        public const string IntercomConfirmationCancelButton = "NewIntercomInviteCancelButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string IntercomConfirmationRecipientButtonLabelTextBox = "RecipientButtonLabelTextBox";

        /* CONNECTIONS*/
        public const string ConnectionsPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsPage = "ConnectionsPage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsTabsPanel = "ConnectionsTabsPanel";
        /// <summary>
        /// Each radio button id pairs with a tab id below whose value is shorter, such as
        /// "GroupConnections".
        /// </summary>
        public const string ConnectionsGroupConnectionsRadioButton = "ConnectionsGroupConnectionsRadioButton";
        /// <summary>
        /// Radio button for the intercom connections tab.
        /// </summary>
        public const string ConnectionsIntercomConnectionsRadioButton = "ConnectionsIntercomConnectionsRadioButton";
        /// <summary>
        /// Radio button for the contacts tab.
        /// </summary>
        public const string ConnectionsContactsRadioButton = "ConnectionsContactsRadioButton";
        /// <summary>
        /// Radio button for the hoot connections tab.
        /// </summary>
        public const string ConnectionsHootConnectionsRadioButton = "ConnectionsHootConnectionsRadioButton";
        /// <summary>
        /// Radio button for the TV audio connections tab.
        /// </summary>
        public const string ConnectionsTVAudioConnectionsRadioButton = "ConnectionsTVAudioConnectionsRadioButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionSearchBox = "ConnectionSearchBox";
        /// <summary>
        /// Tab content id, separate from its radio button.
        /// </summary>
        public const string ConnectionsGroupConnectionsTab = "GroupConnections";
        /// <summary>
        /// Tab content id.
        /// </summary>
        public const string ConnectionsIntercomConnectionsTab = "IntercomConnections";
        /// <summary>
        /// "Contacts" is a generic value. Search inside the connections page.
        /// </summary>
        public const string ConnectionsContactsTab = "Contacts";
        /// <summary>
        /// Tab content id.
        /// </summary>
        public const string ConnectionsHootConnectionsTab = "HootConnections";
        /// <summary>
        /// Tab content id.
        /// </summary>
        public const string ConnectionsTVAudioConnectionsTab = "TVAudioConnections";
        /// <summary>
        /// Short value "ConnectionDataGrid".
        /// </summary>
        public const string ConnectionsConnectionDataGrid = "ConnectionDataGrid";

        /* ADD A CONTACT */
        public const string CreateOrEditContactPage = "AddContact";

        #region Shared Contacts
        /// <summary>
        /// The value is "ContactsPage", not "SharedContactsPage".
        /// </summary>
        public const string SharedContactsPage = "ContactsPage";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageCloseButton = "ContactsPageCloseButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageEmptyMessage = "ContactsPageEmptyMessage";

        /// <summary>
        /// The value ends in "ChippedSearch", not "ShareTargetSearch".
        /// </summary>
        public const string ContactsPageShareTargetSearch = "ContactsPageChippedSearch";

        /// <summary>
        /// Repeated once per search result.
        /// </summary>
        public const string ContactsPageShareGroupsAndIndividualsResultEntry = "ContactsPageShareGroupsAndIndividualsResultEntry";
        /// <summary>
        /// Repeated once per chip.
        /// </summary>
        public const string ContactsPageShareGroupsAndIndividualsChipRemoveButton = "ContactsPageShareGroupsAndIndividualsChipRemoveButton";
        /// <summary>
        /// Repeated once per chip.
        /// </summary>
        public const string ContactsPageShareGroupsAndIndividualsChipName = "ContactsPageShareGroupsAndIndividualsChipName";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageSearchTextBox = "ContactsPageSearchTextBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageVisibleToFilterComboBox = "ContactsPageVisibleToFilterComboBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageCreateContactButton = "ContactsPageCreateContactButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactsGrid = "ContactsPageContactsGrid";

        /// <summary>
        /// The container and the toggle inside it carry separate ids.
        /// </summary>
        public const string ContactsPageContactExpandToggleButtonContainer = "ContactsPageContactExpandToggleButtonContainer";
        /// <summary>
        /// Repeated once per contact row.
        /// </summary>
        public const string ContactsPageContactExpandToggleButton = "ContactsPageContactExpandToggleButton";

        /// <summary>
        /// Repeated once per contact row.
        /// </summary>
        public const string ContactsPageContactName = "ContactsPageContactName";
        /// <summary>
        /// The phone number container, value, list and item each have their own id.
        /// </summary>
        public const string ContactsPageContactPhoneNumberContainer = "ContactsPageContactPhoneNumberContainer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactPhoneNumber = "ContactsPageContactPhoneNumber";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactPhoneNumberList = "ContactsPageContactPhoneNumberList";
        /// <summary>
        /// Repeated once per phone number.
        /// </summary>
        public const string ContactsPageContactPhoneNumberItem = "ContactsPageContactPhoneNumberItem";
        /// <summary>
        /// Phone type ids mirror the phone number ids.
        /// </summary>
        public const string ContactsPageContactPhoneTypeContainer = "ContactsPageContactPhoneTypeContainer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactPhoneType = "ContactsPageContactPhoneType";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactPhoneTypeList = "ContactsPageContactPhoneTypeList";
        /// <summary>
        /// Repeated once per phone type.
        /// </summary>
        public const string ContactsPageContactPhoneTypeItem = "ContactsPageContactPhoneTypeItem";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactVisibleTo = "ContactsPageContactVisibleTo";
        /// <summary>
        /// The member and the value both read "ContactsPages" with an "s". They match each other,
        /// so the lookup works as written.
        /// </summary>
        public const string ContactsPagesContactOwner = "ContactsPagesContactOwner";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageAddRemoveButtonContainer = "ContactsPageAddRemoveButtonContainer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactAddButton = "ContactsPageContactAddButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactRemoveButton = "ContactsPageContactRemoveButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactPage = "ContactsPageContactPage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactsPageContactEditButton = "ContactsPageContactEditButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityFlyOutBorder = "CommunityFlyOutBorder";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityFlyOutGrid = "CommunityFlyOutGrid";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityFlyOutCloseButton = "CommunityFlyOutCloseButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityContactFlyOutGrid = "CommunityContactFlyOutGrid";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityContactFlyOutHeader = "CommunityContactFlyOutHeader";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityContactFlyOutActionButtonsGrid = "CommunityContactFlyOutActionButtonsGrid";
        /// <summary>
        /// The value adds "ButtonsEdit", so it is longer than the member name.
        /// </summary>
        public const string CommunityContactFlyOutActionEdit = "CommunityContactFlyOutActionButtonsEdit";
        /// <summary>
        /// The value adds "ButtonsShare".
        /// </summary>
        public const string CommunityContactFlyOutActionShare = "CommunityContactFlyOutActionButtonsShare";
        /// <summary>
        /// The value adds "ButtonsDelete".
        /// </summary>
        public const string CommunityContactFlyOutActionDelete = "CommunityContactFlyOutActionButtonsDelete";
        /// <summary>
        /// The value sits under "ActionButtons" even though it names the display name.
        /// </summary>
        public const string CommunityContactFlyOutDisplayName = "CommunityContactFlyOutActionButtonsDisplayName";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityContactFlyOutDetailsGrid = "CommunityContactFlyOutDetailsGrid";
        /// <summary>
        /// The value ends in "Column".
        /// </summary>
        public const string CommunityContactFlyOutDetailsPhoneNumber = "CommunityContactFlyOutDetailsPhoneNumberColumn";
        /// <summary>
        /// The value ends in "Column".
        /// </summary>
        public const string CommunityContactFlyOutDetailsPhoneType = "CommunityContactFlyOutDetailsPhoneTypeColumn";
        /// <summary>
        /// The value ends in "Column".
        /// </summary>
        public const string CommunityContactFlyOutDetailsIsDefault = "CommunityContactFlyOutDetailsIsDefaultColumn";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CommunityContactFlyOutRemoveButtonAction = "CommunityContactFlyOutRemoveButtonAction";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactDetailFlyOutOwner = "ContactDetailFlyOutOwner";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactDetailFlyOutVisibility = "ContactDetailFlyOutVisibility";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactDetailFlyOutSharedWithContainer = "ContactDetailFlyOutSharedWithContainer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactDetailFlyOutSharedWithGroups = "ContactDetailFlyOutSharedWithGroups";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContactDetailFlyOutSharedWithIndividuals = "ContactDetailFlyOutSharedWithIndividuals";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactPage = "ShareContactPage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactCloseButton = "ShareContactCloseButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactVisibleTo = "ShareContactVisibleTo";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactChippedSearch = "ShareContactChippedSearch";
        /// <summary>
        /// Repeated once per selected chip.
        /// </summary>
        public const string ShareContactSelectedUserChip = "ShareContactSelectedUserChip";
        /// <summary>
        /// Repeated once per chip.
        /// </summary>
        public const string ShareContactSearchChipName = "ShareContactSearchChipName";
        /// <summary>
        /// Repeated once per chip.
        /// </summary>
        public const string ShareContactRemoveSelectedChipButton = "ShareContactRemoveSelectedChipButton";

        /// <summary>
        /// Repeated once per search result.
        /// </summary>
        public const string ShareContactChippedSearchResultName = "ShareContactChippedSearchResultName";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactCancelButton = "ShareContactCancelButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ShareContactSaveButton = "ShareContactSaveButton";

        #endregion

        #region CONNECTION BUTTON DROP DOWN 

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsButtonTemplateArea = "ConnectionsButtonTemplateArea";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsAddButton = "ConnectionsAddButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsApprovalButton = "ConnectionsApprovalButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsRemoveButton = "ConnectionsRemoveButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsPendingButton = "ConnectionsPendingButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsRejectedButton = "ConnectionsRejectedButton";
        /// <summary>
        /// Short value "ConnectionMyGroupChk", singular "Connection".
        /// </summary>
        public const string ConnectionsMyGroupsCheckBox = "ConnectionMyGroupChk";
        /// <summary>
        /// Short value "ConnectionCounterPtyChk".
        /// </summary>
        public const string ConnectionsCounterpartyCheckBox = "ConnectionCounterPtyChk";
        #endregion

        #region GROUP CONNECTIONS 
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsIntercomConnectionsPage = "ConnectionsIntercomConnectionsPage";
        /// <summary>
        /// "Blk" marks a text block.
        /// </summary>
        public const string ConnectionsDetails = "ConnectionDetailsBlk";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsDetailsCreatedOn = "ConnectionsDetailsCreatedOn";
        /// <summary>
        /// Short value "ConnectionCreatedBlk".
        /// </summary>
        public const string ConnectionsDetailsCreatedBy = "ConnectionCreatedBlk";
        /// <summary>
        /// The value reads "ConenctionLabelBlk"; tests must use it letter for letter.
        /// </summary>
        public const string ConnectionsDetailsLabel = "ConenctionLabelBlk";
        /// <summary>
        /// Short value "ConnectionTypeBlk".
        /// </summary>
        public const string ConnectionsDetailsType = "ConnectionTypeBlk";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsDetailsId = "ConnectionsDetailsId";
        /// <summary>
        /// "Scr" names the scroll area that holds the users.
        /// </summary>
        public const string ConnectionsUsers = "ConnectionUserItemScr";
        /// <summary>
        /// Repeated once per user.
        /// </summary>
        public const string ConnectionsUser = "ConnectionUserWrapTb";



        #endregion

        #region CONNECTIONS BUTTON POSITION VIEW 

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsButtonPositionView = "ConnectionsButtonPositionView";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsButtonPositionViewButtonLabel = "ConnectionsButtonPositionViewButtonLabel";
        /// <summary>
        /// Third id sharing "SelectedPage". Only one of these dialogs should be open when it is
        /// looked up.
        /// </summary>
        public const string ConnectionsButtonPositionViewPageAutoCompleteTextBox = "SelectedPage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ConnectionsButtonPositionViewDoneButton = "ConnectionsButtonPositionViewDoneButton";
        #endregion

        #region ADD A CONTACT

        /// <summary>
        /// The add a contact ids use nameof, so each value tracks its member name through a rename.
        /// </summary>
        public const string AddAContactPageCloseButton = nameof(AddAContactPageCloseButton);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactScrollViewer = nameof(AddAContactScrollViewer);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactFirstName = nameof(AddAContactFirstName);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactFirstNameValidationMessage = nameof(AddAContactFirstNameValidationMessage);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactLastName = nameof(AddAContactLastName);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactLastNameValidationMessage = nameof(AddAContactLastNameValidationMessage);
        /// <summary>
        /// nameof value. The plural ("Numbers") and the singular id below are different elements.
        /// </summary>
        public const string AddAContactAddPhoneNumbers = nameof(AddAContactAddPhoneNumbers);

        /// <summary>
        /// nameof value, repeated once per number row.
        /// </summary>
        public const string AddAContactAddPhoneNumber = nameof(AddAContactAddPhoneNumber);
        /// <summary>
        /// nameof value, repeated once per number row.
        /// </summary>
        public const string AddAContactPhoneNumber = nameof(AddAContactPhoneNumber);
        /// <summary>
        /// nameof value, repeated once per number row.
        /// </summary>
        public const string AddAContactPhoneType = nameof(AddAContactPhoneType);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactAddNumberButton = nameof(AddAContactAddNumberButton);
        /// <summary>
        /// nameof value, repeated once per number row.
        /// </summary>
        public const string AddAContactDeleteNumberButton = nameof(AddAContactDeleteNumberButton);
        /// <summary>
        /// nameof value, repeated once per number row.
        /// </summary>
        public const string AddAContactDefaultRadio = nameof(AddAContactDefaultRadio);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactInvalidNumberMessage = nameof(AddAContactInvalidNumberMessage);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactDuplicateTypeMessage = nameof(AddAContactDuplicateTypeMessage);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactPageLabel = nameof(AddAContactPageLabel);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactPreferredLine = nameof(AddAContactPreferredLine);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactVisibleTo = nameof(AddAContactVisibleTo);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactClearAllBtn = nameof(AddAContactClearAllBtn);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AddAContactCancelBtn = nameof(AddAContactCancelBtn);
        /// <summary>
        /// A literal, not nameof: the member says "Create" while the value says "SaveBtn". Renaming
        /// the member leaves the id unchanged.
        /// </summary>
        public const string AddAContactCreateBtn = "AddAContactSaveBtn";

        #endregion

        #region Settings UI Components

        /// <summary>
        /// Settings page
        /// </summary>
        public const string SettingsPage = "SettingsPage";
        /// <summary>
        /// Each settings button id is "SettingsButton_" followed by a section name. Several include
        /// spaces, for example "Audio Devices", and all must match exactly.
        /// </summary>
        public const string SettingsPageApplicationButton = "SettingsButton_Application";
        /// <summary>
        /// Holds a space ("Audio Devices").
        /// </summary>
        public const string SettingsPageAudioDevicesButton = "SettingsButton_Audio Devices";
        /// <summary>
        /// Holds a space ("Broadcast Groups").
        /// </summary>
        public const string SettingsPageBroadcastGroupsButton = "SettingsButton_Broadcast Groups";
        /// <summary>
        /// Holds a space ("Button Board").
        /// </summary>
        public const string SettingsPageButtonBoardButton = "SettingsButton_Button Board";
        /// <summary>
        /// Holds spaces ("Click to Call"), with a lower case "to".
        /// </summary>
        public const string SettingsPageClickToCallButton = "SettingsButton_Click to Call";
        /// <summary>
        /// Holds spaces ("Cloud Dial Tone").
        /// </summary>
        public const string SettingsPageCloudDialTone = "SettingsButton_Cloud Dial Tone";
        /// <summary>
        /// No space in "CloudHub".
        /// </summary>
        public const string SettingsPageCloudHubButton = "SettingsButton_CloudHub";
        /// <summary>
        /// The suffix is "Neighbors", not "Dynamic Neighbors".
        /// </summary>
        public const string SettingsPageDynamicNeighborsButton = "SettingsButton_Neighbors";
        /// <summary>
        /// Holds a space ("Function Buttons").
        /// </summary>
        public const string SettingsPageFunctionButtonsButton = "SettingsButton_Function Buttons";
        /// <summary>
        /// Suffix "Notifications".
        /// </summary>
        public const string SettingsPageNotificationsButton = "SettingsButton_Notifications";
        /// <summary>
        /// Holds a space ("Log Out").
        /// </summary>
        public const string SettingsPageLogOutButton = "SettingsButton_Log Out";
        /// <summary>
        /// Shared "SettingsCloseBlk" value.
        /// </summary>
        public const string CommonSettingsPageCloseButton = "SettingsCloseBlk";

        #endregion Settings UI Components

        /// <summary>
        /// AudioDevicesSettingsPage
        /// </summary>
        public const string AudioDevicesSettingsPage = "";
        /// <summary>
        /// "VerticalSmallDecrease" names a scroll bar part, not a page specific element. It can
        /// match scroll bars on other panels.
        /// </summary>
        public const string AudioDevicesSettingsPagePageScroller = "VerticalSmallDecrease";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string AudioDevicesSettingsPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// Microphone section
        /// </summary>
        public const string AudioDevicesSettingsPageMicrophonePanel = "DeviceWizard_Microphone";
        /// <summary>
        /// Right Handset section
        /// </summary>
        public const string AudioDevicesSettingsPageRightHandsetPanel = "DeviceWizard_Right Handset";
        /// <summary>
        /// Left Handset section
        /// </summary>
        public const string AudioDevicesSettingsPageLeftHandsetPanel = "DeviceWizard_Left Handset";

        /// <summary>
        /// The checkbox to display the extra audio output devices
        /// </summary>
        public const string AudioDevicesSettingsPageEnableExtraDeviceCheckbox = "AudioDevicesSettingsPageEnableExtraDeviceCheckbox";
        /// <summary>
        /// Reset all the audio devices to their defaults
        /// </summary>
        public const string AudioDevicesSettingsPageResetToC9Devices = "ResetToC9DevicesButton";

        /// <summary>
        /// "Cmb" marks a combo box.
        /// </summary>
        public const string AudioDevicesSettingsAudioProfileComboBox = "AudioProfileCmb";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsUpdateAudioProfileButton = "AudioDevicesSettingsUpdateAudioProfileButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsAddAudioProfileButton = "AudioDevicesSettingsAddAudioProfileButton";

        // All the audio profiles will have a delete button with this Id.  Since only one
        // profile element is on the screen at a time, this is safe.
        public const string AudioProfileDeleteButton = "AudioProfileDeleteButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioProfileNameText = "AudioProfileNameText";

        /// <summary>
        /// Play back button to check the audio quality of selected speaker device
        /// </summary>
        public const string AudioDevicesSettingsPageInputDevicePlaybackSettingsButton = "AudioNotifSpkCirclebtn";

        /// <summary>
        /// Play back button to check the audio quality of selected microphone device
        /// </summary>
        public const string AudioDevicesSettingsPageOutputDeviceRecordingSettingsButton = "AudioNotifSpkCirclebtn";
        /// <summary>
        /// A drop down to select a input (Microphone) device
        /// </summary>
        public const string AudioDevicesSettingsPageInputDeviceDropDown = "InputDeviceSelection";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsPageInputDeviceDropDownInnerText = "AudioDevicesSettingsPageInputDeviceDropDownInnerText";
        /// <summary>
        /// A drop down to select a output (Speaker) device
        /// </summary>
        public const string AudioDevicesSettingsPageOutputDeviceDropDown = "OutputDeviceSelection";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsPageOutputDeviceDropDownTextBlock = "AudioDevicesSettingsPageOutputDeviceDropDownTextBlock";

        /// <summary>
        /// DropDown of device
        /// </summary>
        public const string AudioDevicesSettingsPageDeviceDropDownText = "AudioDevicesSettingsPageDeviceDropDownText";


        /// <summary>
        /// Volume level slider
        /// </summary>
        public const string AudioDevicesSettingsPageMicVolumeSlider = "AudioMicphoneVolumeSld";
        /// <summary>
        /// "Blk" text block showing the mic volume value.
        /// </summary>
        public const string AudioDevicesSettingsPageMicVolumeText = "AudioMicVolumeValueBlk";
        /// <summary>
        /// This is Boost adjustment slider
        /// </summary>
        public const string AudioDevicesSettingsPageMicBoostSlider = "AudioMicphoneBoostSld";
        /// <summary>
        /// This is Boost adjustment slider
        /// </summary>
        public const string AudioDevicesSettingsPageMicBoostText = "AudioMicBoostValueBlk";
        /// <summary>
        /// The noise reduction levels: none, low, medium, high
        /// </summary>
        public const string AudioDevicesSettingsPageNoiseSuppressionDropDown = "NoiseReductionSettingSelection";
        /// <summary>
        /// The noise reduction description specific to the chosen level.
        /// None: Unaltered
        /// Low: Tamps down constant/static and intermittent noise sources like wind
        /// Medium: Removes most noise sources
        /// High: Removes all but human voice sources
        /// </summary>
        public const string AudioDevicesSettingsPageNoiseSuppressionLevelDescription = "AudioDevicesSettingsPageNoiseSuppressionLevelDescription";
        /// <summary>
        /// Playback button for the microphone volume
        /// </summary>
        public const string AudioDevicesSettingsPageAudioSpeakerPlaybackButton = "AudioMicSpkPlayBtn";
        /// <summary>
        /// Connection type radio buttons for Shout Down
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeShoutDown = "ConnectionTypeSpeaker";
        /// <summary>
        /// Connection type radio buttons for Ring Down
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeRingDown = "ConnectionTypeBell";

        /// <summary>
        /// Connection type radio buttons for click-to-call
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeClickToCall = "ConnectionTypeClickToCall";

        /// <summary>
        /// Connection type radio buttons for cloud dial tone
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeCloudDialTone = "ConnectionTypeDialTone";

        /// <summary>
        /// Connection type radio buttons for Intercom
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeIntercom = "ConnectionTypeIntercom";

        /// <summary>
        /// Connection type radio buttons for TVAudio
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeTvAudio = "ConnectionTypeTVAudio";

        /// <summary>
        /// Connection type radio buttons for Hoot
        /// This can be selected to play sound when the notification is on
        /// </summary>
        public const string AudioDevicesSettingsPageConnectionTypeHoot = "ConnectionTypeHoot";

        /// <summary>
        /// The audio device drop down list for notification. When notification is on other UIs
        /// for volume, audio profile and noise reduction won't be enabled.
        /// But you can test the quality after selecting an audio device by hearing
        /// the notification sound.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioNotifSpkDeviceDropDown = "AudioNotifSpkDeviceCmb";

        /// <summary>
        /// A Drop down to select audio device for notification sound
        /// </summary>
        public const string AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownHandset = "AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownHandset";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownDevice = "AudioDevicesSettingsPageAudioNotifSpkDeviceDropDownDevice";

        /// <summary>
        /// The audio device drop down list for incoming call.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDown = "AudioIncomingCallSpkDeviceCmb";

        /// <summary>
        /// A Drop down to select audio device for incoming call sound
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownHandset = "AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownHandset";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownDevice = "AudioDevicesSettingsPageAudioIncomingCallSpkDeviceDropDownDevice";

        /// <summary>
        /// The audio device drop down list for incoming Hoot call.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDown = "AudioIncomingCallHootDeviceCmb";

        /// <summary>
        /// A Drop down to select audio device for incoming Hoot call sound
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownHandset = "AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownHandset";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownDevice = "AudioDevicesSettingsPageAudioIncomingCallHootDeviceDropDownDevice";

        /// <summary>
        /// Play back button to check the audio quality of selected speaker device for the notification type
        /// </summary>
        public const string AudioDevicesSettingsPageAudioNotificationSpkPlayCircleButton = "AudioDevicesSettingsPageAudioNotificationSpkPlayCircleButton";

        /// <summary>
        /// ApplicationSettingsPage
        /// </summary>
        public const string ApplicationSettingsPage = "ApplicationSettingsPanel";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string ApplicationSettingsPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// This is a toggle switch to turn on and off to record everybody's call
        /// This only applies for the dial tone type call (CDT, direct line, ...)
        /// </summary>
        public const string ApplicationSettingsPageRecordMyCallText = "AppRecordMyCallBlk";
        /// <summary>
        /// Auto start toggle switch
        /// If it's on, it will start the application after log in to the OS
        /// </summary>
        public const string ApplicationSettingsPageAutoStartToggleButton = "AppAutoStartTgl";
        /// <summary>
        /// Auto login toggle switch
        /// If it's on, the application will login with the previously saved credencials (username and password)
        /// </summary>
        public const string ApplicationSettingsPageAutoLoginToggleButton = "AppAutoLoginTgl";
        /// <summary>
        /// Always on top toggle switch
        /// This causes the application to pin at the front
        /// </summary>
        public const string ApplicationSettingsPageAlwaysOnTopToggleButton = "AppAlwaysTopTgl";

        /// <summary>
        /// Allow remote buttons to flash toggle switch
        /// </summary>
        public const string ApplicationSettingsPageRemoteActiveButtonsFlashingToggleButton = "AppRemoteActiveButtonsFlashingTgl";

        /// <summary>
        /// Pop up the neighbor setting prompt at login
        /// </summary>
        public const string ApplicationSettingsPageShowNeighborSettingPromptAtLogin = nameof(ApplicationSettingsPageShowNeighborSettingPromptAtLogin);


        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ApplicationSettingsPageTouchMode = "ApplicationSettingsPageTouchMode";

        /// <summary>
        /// MultiPress delayed dial toggle switch
        /// If this is on, it will take users 8 seconds after dialing to actually request an outgoing call.
        /// This gives people an opportunity to change things so they don't accidentally make an unwanted call.
        /// This function will be owned by control plane. We are keeping this UI component and will bind it
        /// to a hidden value while hiding the component from the UI. Eventually this code will be pulled altogether.
        /// </summary>
        public const string ApplicationSettingsPageMultiPressToggleButton = "MultipressTgl";
        /// <summary>
        /// Device hold toggle switch
        /// If this is on, the application will be retaining the state (on hold or active state) of the device
        /// on which the connection is being held to reforce the device when the connection is resume
        /// </summary>
        public const string ApplicationSettingsPageSaveDeviceHoldToggleButton = "SaveDeviceHoldTgl";
        /// <summary>
        /// Friendly panel toggle switch
        /// This configuration will come from the control plane and display the auxiliary panel
        /// to the right of the buttons
        /// </summary>
        public const string ApplicationSettingsPageSaveFlexModeToggleButton = "SaveFlexModeTgl";

        /// <summary>
        /// Disable application actions on locked screen toggle switch
        /// </summary>
        public const string ApplicationSettingsPageDisableOnLockedScreenToggleButton = "DisableOnLockedScreenTgl";

        /// <summary>
        /// Record every on this device toggle switch
        /// </summary>
        public const string ApplicationSettingsPageRecordEverythingToggleButton = "RecordEverythingTgl";
        /// <summary>
        /// Application size drop down
        /// This configuration will come from the control plane.
        /// Dramenix has two sizes: Board size and Operator size.
        /// </summary>
        public const string ApplicationSettingsPageApplicationSizeComboBox = "ApplicationSizeCb";
        /// <summary>
        /// Message what this application is connected to
        /// This component depends of if the websocket is configured
        /// Most cases if will be: C9IsConnected
        /// </summary>
        public const string ApplicationSettingsPageBusyLightTextBlock = "BusyLightTb";
        /// <summary>
        /// Message what this application is connected to
        /// This component depends of if the websocket is configured
        /// Most cases if will be: Your CloudHub followed by its MAC address
        /// </summary>
        public const string ApplicationSettingsPageWebsocketTextBlock = "WebsocketTb";
        /// <summary>
        /// 'VisitC9 Help' hyperlink text
        /// This opens the C9Help in the default browser
        /// </summary>
        public const string ApplicationSettingsPageVisitC9HelpButton = "VisitC9Help";
        /// <summary>
        /// 'Email Tech Support' hyperlink text
        /// This opens the email client for technical support
        /// </summary>
        public const string ApplicationSettingsPageEmailTechSupportButton = "EmailTechSupport";
        /// <summary>
        /// 'Fetch Thin Client support logs' hyperlink text
        /// This opens the folder with Thin Client technical support logs
        /// </summary>
        public const string ApplicationSettingsPageFetchThinClientButton = "FetchThinClientLog";

        /// <summary>
        /// Short value "AboutUsPanel".
        /// </summary>
        public const string ApplicationSettingsPageAboutUsPanel = "AboutUsPanel";
        /// <summary>
        /// The value is singular ("ApplicationSetting"), while the member reads
        /// "ApplicationSettingsPage".
        /// </summary>
        public const string ApplicationSettingsPageShowFeatureButton = "ApplicationSettingShowFeatureButton";

        /// <summary>
        /// The Dramenix version number (eg: 2017.6.0.1001)
        /// </summary>
        public const string ApplicationSettingsPageVersionText = "ApplicationSetting_Version";
        /// <summary>
        /// Build number
        /// The merged task branch ID if built by CI/CD or current version's 
        /// latest merged branch + next number for local build.
        /// </summary>
        public const string ApplicationSettingsPageBuildNumberText = "ApplicationSetting_BuildNumber";
        public const string ApplicationSettingsPageCopyrightText = "ApplicationSetting_CopyRight";
        /// <summary>
        /// Short value "ApplicationSetting_Company".
        /// </summary>
        public const string ApplicationSettingsPageCompanyText = "ApplicationSetting_Company";
        /// <summary>
        /// Short value "ApplicationSetting_NativeAppBridge".
        /// </summary>
        public const string ApplicationSettingsPageNativeAppBridgeText = "ApplicationSetting_NativeAppBridge";
        /// <summary>
        /// Short value "ApplicationSetting_SipStack".
        /// </summary>
        public const string ApplicationSettingsPageSipStackText = "ApplicationSetting_SipStack";
        /// <summary>
        /// The value uses "Cloudhub" with a lower case h.
        /// </summary>
        public const string ApplicationSettingsPageCloudHubFirmwareText = "ApplicationSetting_CloudhubFirmware";
        /// <summary>
        /// Short value "ApplicationSetting_ProductType".
        /// </summary>
        public const string ApplicationSettingsPageProductTypeText = "ApplicationSetting_ProductType";

        /// <summary>
        /// The feature announcement ids use nameof values.
        /// </summary>
        public const string FeatureAnnouncementsPage = nameof(FeatureAnnouncementsPage);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPageNextButton = nameof(FeatureAnnouncementsPageNextButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPagePreviousButton = nameof(FeatureAnnouncementsPagePreviousButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPageDoneButton = nameof(FeatureAnnouncementsPageDoneButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPageCloseButton = nameof(FeatureAnnouncementsPageCloseButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPageTitle = nameof(FeatureAnnouncementsPageTitle);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string FeatureAnnouncementsPageText = nameof(FeatureAnnouncementsPageText);
        /// <summary>
        /// nameof value; the name has no "Page" in it.
        /// </summary>
        public const string FeatureAnnouncementsTryItNowButton = nameof(FeatureAnnouncementsTryItNowButton);

        /// <summary>
        /// CloudDialTone Setting Page
        /// </summary>
        public const string CloudDialToneSettingsPage = "CloudDialToneSettingsPanel";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string CloudDialToneSettingsPageCloseButton = "SettingsCloseBlk";

        /// <summary>
        /// Text status about registering a line with PBX
        /// This will say you are “Not Registered”, “Register Attempt Error”, or “Registered” with PBX
        /// </summary>
        public const string CloudDialToneSettingsPageRegistrationStatus = "CloudDialToneSettingsPageRegistrationStatus";
        /// <summary>
        /// Drop down to select the Primary line
        /// </summary>
        public const string CloudDialToneSettingsPagePrimaryLineComboBox = "CloudDialToneSettingsPagePrimaryLineComboBox";
        /// <summary>
        /// A drop down to select the time before dialing begins when entering digits
        /// If this is two seconds, this application will automatically dial 8 seconds after entering any numbers
        /// </summary>
        public const string CloudDialToneSettingsPageDigitTimerComboBox = "DigitTimerSelection";
        /// <summary>
        /// Toggle to turn automatically hold dial tone connection by a call arrived
        /// </summary>
        public const string CloudDialToneSettingsPageAutoHoldToggleButton = "CloudDialToneSettingsPageAutoHoldToggleButton";
        /// <summary>
        /// When manually place a call using CDT, this can perform the Outlook search
        /// to display that person's name on the call well
        /// </summary>
        public const string CloudDialToneSettingsPageOutlookSearchToggleButton = "CloudDialToneSettingsPageOutlookSearchToggleButton";
        /// <summary>
        /// Play cues when a call is on hold and returning after half way in the hold duration
        /// </summary>
        public const string CloudDialToneSettingsPageAudioCuesToggleButton = "CloudDialToneSettingsPageAudioCuesToggleButton";

        /// <summary>
        /// Registered Line panels on the CDT settings
        /// Panel for the first line starts</summary>
        public const string CloudDialToneSettingsPageRegisteredLinePanel = "CloudDialToneLineRegistration_";
        /// <summary>
        /// Extension number you send out to PBX for registration
        /// </summary>
        public const string CloudDialToneSettingsPageRegisteredLineExtensionNumber = "CloudDialToneSettingsPageRegisteredLineExtensionNumber";
        /// <summary>
        /// This is a phone number the registered line appearance is transferred to when someone calls this
        /// directly line appearance.
        /// </summary>
        public const string CloudDialToneSettingsPageRegisteredLineRedirectInwardDial = "CloudDialToneSettingsPageRegisteredLineRedirectInwardDial";
        /// <summary>
        /// Whether it allow or prohibit multiple incoming calls are ringing on Cloud Hub
        /// </summary>
        public const string CloudDialToneSettingsPageRegisteredLineAppearance = "CloudDialToneSettingsPageRegisteredLineAppearance";
        /// <summary>
        /// Registered states of the line
        /// </summary>
        public const string CloudDialToneSettingsPageRegisteredLineStatus = "CloudDialToneSettingsPageRegisteredLineStatus";

        /// <summary>
        /// ClickToCallSettingsPage
        /// </summary>
        public const string ClickToCallSettingsPage = "ClickToCallSettingsPanel";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string ClickToCallSettingsPageCloseButton = "SettingsCloseBlk";

        /// <summary>
        /// Text status about registering a line with PBX
        /// This will say you are “Not Registered”, “Register Attempt Error”, or “Registered” with PBX
        /// </summary>
        public const string ClickToCallSettingsPageRegistrationStatusTextBlock = "ClickToCallSettingsPageRegistrationStatusTextBlock";
        /// <summary>
        /// Drop down to select the Primary line
        /// </summary>
        public const string ClickToCallSettingsPagePrimaryLineComboBox = "ClickToCallSettingsPagePrimaryLineComboBox";
        /// <summary>
        /// Toggle to turn automatically hold dial tone connection by a call arrived
        /// </summary>
        public const string ClickToCallSettingsPageAutoHoldToggleButton = "ClickToCallSettingsPageAutoHoldToggleButton";
        /// <summary>
        /// When manually place a call using CDT, this can perform the Outlook search
        /// to display that person's name on the call well
        /// </summary>
        public const string ClickToCallSettingsPageOutlookSearchToggleButton = "ClickToCallSettingsPageOutlookSearchToggleButton";
        /// <summary>
        /// A drop down to select the time before dialing begins when entering digits
        /// If this is two seconds, this application will automatically dial 8 seconds after entering any numbers
        /// </summary>
        public const string ClickToCallSettingsPageDigitTimerComboBox = "DigitTimerSelection";

        /// <summary>
        /// SIP setting provider
        /// </summary>
        public const string ClickToCallSettingsPageSipSettingProviderTextBlock = "ClickToCallSettingsPageSipSettingProviderTextBlock";
        /// <summary>
        /// SIP setting host
        /// </summary>
        public const string ClickToCallSettingsPageSipSettingDomainTextBlock = "ClickToCallSettingsPageSipSettingDomainTextBlock";
        /// <summary>
        /// SIP setting port
        /// </summary>
        public const string ClickToCallSettingsPageSipSettingPortTextBlock = "ClickToCallSettingsPageSipSettingPortTextBlock";
        /// <summary>
        /// SIP setting dialPlan
        /// </summary>
        public const string ClickToCallSettingsPageSipSettingDialPlanTextBlock = "ClickToCallSettingsPageSipSettingDialPlanTextBlock";
        /// <summary>
        /// SIP setting Mac Address
        /// </summary>
        public const string ClickToCallSettingsPageSipSettingMacAddressTextBlock = "ClickToCallSettingsPageSipSettingMacAddressTextBlock";

        /// <summary>
        /// Registered Line panels on the CDT settings
        /// Panel for the first line starts</summary>
        public const string ClickToCallSettingsPageRegisteredLinePanel = "ClickToCallLineRegistration_";
        /// <summary>
        /// Extension number you Registered with PBX
        /// </summary>
        public const string ClickToCallSettingsPageRegisteredLinePanelNumber = "ClickToCallSettingsPageRegisteredLinePanelNumber";
        /// <summary>
        /// Whether it allow or prohibit multiple incoming calls are ringing on Cloud Hub
        /// </summary>
        public const string ClickToCallSettingsPageRegisteredLinePanelNumberOfLineAppearance = "ClickToCallSettingsPageRegisteredLinePanelNumberOfLineAppearance";
        /// <summary>
        /// Registered states of the line
        /// </summary>
        public const string ClickToCallSettingsPageRegisteredLinePanelStatus = "ClickToCallSettingsPageRegisteredLinePanelStatus";

        /// <summary>
        /// ButtonBoardSettingsPage
        /// </summary>
        public const string ButtonBoardSettingsPage = "ButtonBoardSettingsPanel";
        /// <summary>
        /// Close button on the page header
        /// and the exit button on the page body
        /// </summary>
        public const string ButtonBoardSettingsPageCloseButton = "ButtonBoardExitBtn";
        /// <summary>
        /// Drop dwon page selection
        /// </summary>
        public const string ButtonBoardSettingsPageComboBox = "ButtonBoardPageSearch";
        /// <summary>
        /// Page number which is dispatched by Operator
        /// </summary>
        public const string ButtonBoardSettingsPageNumberText = "ButtonBoardSettingsPageNumberText";
        /// <summary>
        /// Custom label page. This is random text driven by user.
        /// This item can be null for operator configured page.
        /// </summary>
        public const string ButtonBoardSettingsPageCustomPageLabelTextBox = "CustomPageLabel";
        /// <summary>
        /// Page title selector where you scroll up/down to select defined pages
        /// The page title is displayed on between up/down arrow buttons.
        /// </summary>
        public const string ButtonBoardSettingsPageTitle = "ButtonBoardSettingsPageTitle";
        /// <summary>
        /// A panel to contain the trader buttons with 4x6 matrix
        /// </summary>
        public const string ButtonBoardSettingsButtonPanel = "ButtonBoardSettingsButtonPanel";
        /// <summary>
        /// Up-arrow button to go to the previous page
        /// </summary>
        public const string ButtonBoardSettingsPageArrowUpButton = "ArrowUpBtn";
        /// <summary>
        /// Down-arrow button to go to the next page
        /// </summary>
        public const string ButtonBoardSettingsPageArrowDownButton = "ArrowDownBtn";
        /// <summary>
        /// Name text of a trader button
        /// </summary>
        public const string ButtonBoardSettingsCallButtonNameText = "ButtonBoardSettingsTraderButtonText";
        /// <summary>
        /// This is a button to press in order to select one button on the page.
        /// This button will bright up after pressing.
        /// </summary>
        public const string ButtonBoardSettingsPageMomentaryButton = "ButtonBoardMomentaryBtn";
        /// <summary>
        /// This is a button to press in order to select multiple buttons on the page.
        /// This button will copy the selected button looking and stay until "Clear Selected" pressed
        /// </summary>
        public const string ButtonBoardSettingsPageLatchingButton = "ButtonBoardLatchBtn";
        /// <summary>
        /// Pin toggle button to select which button user wants to be pinned to the main page
        /// This pinned button setting becomes unique (per user per application) 
        /// </summary>
        public const string ButtonBoardSettingsPinButtonToggleButton = "Pinned";
        /// <summary>
        /// Reset all the selected items back to the unselected state
        /// </summary>
        public const string ButtonBoardSettingsClearSelectedButton = "ButtonBoardClearBtn";
        /// <summary>
        /// Button to save the button pin settings
        /// </summary>
        public const string ButtonBoardSettingsSaveLayoutButton = "ButtonBoardSaveBtn";
        /// <summary>
        /// A Panel to contain all the button elements
        /// </summary>
        public const string ButtonBoardSettingsPageButtonList = "ButtonBoardSettingsPageButtonList";
        /// <summary>
        /// Each button panel
        /// </summary>
        public const string ButtonBoardSettingsPageButton = "ButtonBoardSettingsPageButton";
        /// <summary>
        /// The first line of the label text
        /// Higher priority on the cross panel labeling
        /// </summary>
        public const string ButtonBoardSettingsPageLabelLine1Text = "LabelLine1";
        /// <summary>
        /// The second line of the label text
        /// Lower priority on the cross panel labeling
        /// </summary>
        public const string ButtonBoardSettingsPageLabelLine2Text = "LabelLine2";
        /// <summary>
        /// The text representing the count of user is in group comprising of latch buttons
        /// </summary>
       public const string ButtonBoardSettingsPageLatchButtonText = "LatchButton";


        /// <summary>
        /// NotificationsSettingsPage
        /// </summary>
        public const string NotificationsSettingsPage = "NotificationsSettingsPanel";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string NotificationsSettingsPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// A panel contains an option when end device didn't answer the call
        /// in the given time frame (Setting on the CallWell)
        /// If this is 'High' volume, it will play the 'High' volume whenever
        /// the call been answered on device (some other components being used)
        /// </summary>
        public const string NotificationsSettingsPageBusyRingPanel = "BusyRingSettings";
        /// <summary>
        /// Radio button when the notification option is being set not to play any sound
        /// when not answered for the time frame (Available on the CallWell)
        /// </summary>
        public const string NotificationsSettingsPageNoRingRadioButton = "NotifiOffhkNoRingRdo";
        /// <summary>
        /// Radio button when the notification option is being set with the single ring
        /// when not answered for the time frame (Available on the CallWell)
        /// </summary>
        public const string NotificationsSettingsPageSingleRingRadioButton = "NotifiOffhkSingleRingRdo";
        /// <summary>
        /// Radio button when the notification option is being set with a continuous ring
        /// when not answered for the time frame (Available on the CallWell)
        /// </summary>
        public const string NotificationsSettingsPageContinuousRingRadioButton = "NotifiOffhkContinuousRingRdo";
        /// <summary>
        /// A drop down combobox that allows user to select the audio tone durring off-hook
        /// This can be any standard audio files from operating systems
        /// </summary>
        public const string NotificationsSettingsPageBusyRingComboBox = "NotifiOffhkRingToneCmb";
        /// <summary>
        /// This is a play button to see how the activity notification will sounds like
        /// </summary>
        public const string NotificationsSettingsPagePreviewButton = "AudioNotifSpkPlayCircleBtnOffhk";
        /// <summary>
        /// This is a toggle button to turn on or off popping the dynamic intercom UI upon receiving calls
        /// </summary>
        public const string NotificationsSettingsPageDynamicIntercomPopupToggleButton = "NotifiIntercomPopupTgl";
        /// <summary>
        /// "Cmb" marks a combo box.
        /// </summary>
        public const string NotificationsSettingsPageActivityIndicatorDelayComboBox = "AudioNotifiActDelayCmb";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string FunctionButtonsSettingsPage = "FunctionButtonsSettingsPage";
        /// <summary>
        /// Short value "CloudHubOnText".
        /// </summary>
        public const string FunctionButtonsSettingsPageCloudHubOnText = "CloudHubOnText";
        /// <summary>
        /// Shared "SettingsCloseBlk" value.
        /// </summary>
        public const string FunctionButtonsSettingsPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// Short value "LeftKeyComboBox".
        /// </summary>
        public const string FunctionButtonsSettingsPageLeftKeyComboBox = "LeftKeyComboBox";
        /// <summary>
        /// Short value "LeftKeyFocusVolumeSlider".
        /// </summary>
        public const string FunctionButtonsSettingsPageLeftKeyFocusVolumeSlider = "LeftKeyFocusVolumeSlider";
        /// <summary>
        /// Short value "MiddleKeyComboBox".
        /// </summary>
        public const string FunctionButtonsSettingsPageMiddleKeyComboBox = "MiddleKeyComboBox";
        /// <summary>
        /// Short value "MiddleKeyFocusVolumeSlider".
        /// </summary>
        public const string FunctionButtonsSettingsPageMiddleKeyFocusVolumeSlider = "MiddleKeyFocusVolumeSlider";
        /// <summary>
        /// Short value "RightKeyComboBox".
        /// </summary>
        public const string FunctionButtonsSettingsPageRightKeyComboBox = "RightKeyComboBox";
        /// <summary>
        /// Short value "RightKeyFocusVolumeSlider".
        /// </summary>
        public const string FunctionButtonsSettingsPageRightKeyFocusVolumeSlider = "RightKeyFocusVolumeSlider";

        /// <summary>
        /// LogOutSettingsPage
        /// </summary>
        public const string LogOutSettingsPage = "";
        /// <summary>
        /// To cancel application shutdown
        /// </summary>
        public const string LogOutSettingsPageNoButton = "ExitApplicationNoButton";
        /// <summary>
        /// To confirm application shutdown
        /// </summary>
        public const string LogOutSettingsPageYesButton = "ExitApplicationYesButton";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string LogOutSettingsPageCloseButton = "SettingsCloseBlk";

        /// <summary>
        /// DoNotDisturbPage
        /// This is an auxiliary panel to toggle on/off do-not-disturb mode
        /// </summary>
        public const string DoNotDisturbPage = "DndArea";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string DoNotDisturbPageCloseButton = "SettingsCloseBlk";
        /// <summary>
        /// This function will be owned by control plane. We are keeping this UI component and will bind it
        /// to a hidden value while hiding the component from the UI. Eventually this code will be pulled altogether.
        /// </summary>
        public const string DoNotDisturbPageDndEnabledToggleButton = "DndEnabled";
        /// <summary>
        /// This toggle switch will map to dynamic intercom DND
        /// </summary>
        public const string DoNotDisturbPageIntercomDoNotDisturbCheckBox = "IntercomDndCheckBox";
        /// <summary>
        /// This toggle switch will map to CDT DND
        /// </summary>
        public const string DoNotDisturbPageDialToneDoNotDisturbCheckBox = "PbxDndCheckbox";
        /// <summary>
        /// This menu has two options: Auto and Manaul. Options for how the answering state
        /// of Intercom can be changed.
        /// </summary>
        public const string DoNotDisturbPageDynamicIntercomReceiveCallStateComboBox = "DynamicIntercomReceiveCallStateDropDown";

        /// <summary>
        /// MasterVolumePage
        /// This is an auxiliary panel to adjust the application's volume
        /// </summary>
        public const string MasterVolumePage = "VolumeArea";
        /// <summary>
        /// A volume level slider which controls every audio (except ringing) in the application
        /// </summary>
        public const string MasterVolumePageVolumeSlider = "VolumeSlider";
        /// <summary>
        /// The button to toggle on/off muting the application's this session
        /// It means that every setting is preserved when the application restarts
        /// </summary>
        public const string MasterVolumePageMuteButton = "MuteMasterVolume";

        /// <summary>
        /// Button pad page on the application main window
        /// It contains the pagination, paged trader buttons, function keys
        /// and the flex mode auxiliary panel
        /// </summary>
        public const string ButtonPadPage = "ButtonBoardPage";
        /// <summary>
        /// The panel to contain all the auxiliary panel for flex mode
        /// </summary>
        public const string ButtonPadPageFlexModePanel = "ButtonBoardPageFlexModePanel";
        /// <summary>
        /// A panel containing the pagination, paged trader buttons, function keys
        /// </summary>
        public const string ButtonPadPageButtonPadPanel = "ButtonPadSection";
        /// <summary>
        /// Pagination panel
        /// This panel contains the button to change the page and edit-mode
        /// </summary>
        public const string ButtonPadPagePagesPanel = "ButtonPadPagePagesPanel";
        /// <summary>
        /// The panel that contains current page of buttons
        /// </summary>
        public const string ButtonPadPagePagePanel = "ButtonPadPagePagePanel";
        /// <summary>
        /// The panel that contains buttons on current page
        /// </summary>
        public const string ButtonPadPagePageButtonsPanel = "ButtonPadPagePageButtonsPanel";
        /// <summary>
        /// Previous page button to switch the page from c9 > 1 or x > x - 1
        /// This button will be enabled if the page is c9 or x > 1
        /// </summary>
        public const string ButtonPadPagePreviousPageButton = "PreviousPageBtn";
        /// <summary>
        /// Next page button to switch the page from 1 > c9 or 1 > X + 1
        /// This button will be enabled only from the page 1.
        /// </summary>
        public const string ButtonPadPageNextPageButton = "NextPageBtn";
        /// <summary>
        /// The button to enable the edit mode switch
        /// This will change most of the page components from view mode to edit mode
        /// </summary>
        public const string ButtonPadPageEditModeButton = "EditModeBtn";
        /// <summary>
        /// This is the label text next to the previous/next page buttons in the view mode
        /// </summary>
        public const string ButtonPadPagePageLayoutTitle = "PageLayoutTitle";
        /// <summary>
        /// This button will appear in the edit mode to add new page
        /// </summary>
        public const string ButtonPadPageAddPageButton = "AddPageBtn";
        /// <summary>
        /// This button will appear in the edit mode to delete current page
        /// Note that DORBEDEX page cannot be deleted
        /// </summary>
        public const string ButtonPadPageDeletePageButton = "DeletePageBtn";
        /// <summary>
        /// When edit mode, if you can unselect all the selected buttons at oncce
        /// </summary>
        public const string ButtonPadPageDeleteSelectedButton = "DeleteSelectedBtn";
        /// <summary>
        /// When edit mode, if you can escape without any changes.
        /// </summary>
        public const string ButtonPadPageCancelButton = "CancelBtn";
        /// <summary>
        /// When edit mode, this button appears if you can save the changes
        /// </summary>
        public const string ButtonPadPageSaveButton = "SaveBtn";
        /// <summary>
        /// Button to expand or collapse the call-well section by dragging mouse down or up
        /// </summary>
        public const string ButtonPadPageExpandCollapseCallWell = "ButtonPadPageExpandCollapseCallWell";
        /// <summary>
        /// For touch panel, this UI component appears if you can navigate to left page
        /// </summary>
        public const string ButtonPadPageDragToLeft = "ButtonPadPageDragToLeft";
        /// <summary>
        /// For touch panel, this UI component appears if you can navigate to right page
        /// </summary>
        public const string ButtonPadPageDragToRight = "ButtonPadPageDragToRight";

        /// <summary>
        /// In edit mode, this UI component shows where you add a new trader button on each page
        /// Adding a new button is same as drag a trader button and drop on this component
        /// </summary>
        public const string EmptyButtonPlusText = "EmptyButtonPlusText";
        /// <summary>
        /// In edit mode, this UI component shows how many buttons are selected for bulk operation
        /// such as highlight on all other pages, cross panel labeling or dragging to a new page
        /// </summary>
        public const string EditModeButtonsSelectedCountText = "EditModeButtonsSelectedCountText";

        /// <summary>
        /// In edit mode, this combobox will be enabled after any button gets selected so that
        /// user can drag and drop it to another page window.
        /// </summary>
        public const string SelectPageForAdditionalLinesComboBox = "SelectPageForAdditionalLinesComboBox";

        /// <summary>
        /// The function UI component is allocated each 1/3 on the bottom of the button pad
        /// This component could have three different components: 
        ///    DND toggle switch w/ DND closest instance yet available text attached 
        ///    Hang up and redirect center escape button container 
        ///    Master volume slider with mute button
        /// </summary>
        public const string ButtonPadFunctionKey = "ButtonPadFunctionKey";
        /// <summary>
        /// DND closest instance yet available text
        /// </summary>
        public const string ButtonPadFunctionKeyText = "ButtonPadFunctionKeyText";
        /// <summary>
        /// All Hang controls on an agent's workstation are in the function key portion of the 12x4 pad. 
        /// Redirection controls are configured in the Control Plane. 
        /// By default, the hang controls configured are “Hang all calls" and “Redirect Hold Connections". 
        /// </summary>
        public const string ButtonPadLeftFunctionKeyContainer = "ButtonPadLeftFunctionKeyContainer";

        /// <summary>
        /// All Hang controls on an agent's workstation are in the function key portion of the 12x4 pad. 
        /// Redirection controls are configured in the Control Plane. 
        /// By default, the hang controls configured are “Hang all calls" and “Redirect Hold Connections". 
        /// </summary>
        public const string ButtonPadMiddleFunctionKeyContainer = "ButtonPadMiddleFunctionKeyContainer";
        /// <summary>
        /// The master volume auxiliary panel which contains volume adjustment slider and mute button is
        /// visible across C994 call center environment.
        /// Note: You still have the area on the ‘Auxiliary Panel’ that allows you to adjust your ‘Application Volume’ as well.
        /// </summary>
        public const string ButtonPadRightFunctionKeyContainer = "ButtonPadRightFunctionKeyContainer";

        /// <summary>
        /// This panel appears in edit mode and contains the page title and add page button on the left
        /// and delete page button on the right.
        /// </summary>
        public const string PageTitlePage = "PageLayoutTitle";
        /// <summary>
        /// This text on the page title panel appears in normal mode to show the page index and group name
        /// </summary>
        public const string PageTitlePageTitleText = "DisplayNameTextBlock";
        /// <summary>
        /// In edit mode, user can modify the page group name with this text editor
        /// </summary>
        public const string PageTitlePageEditorTextBox = "PageTitleEditor";
        /// <summary>
        /// Button appeard on the page title panel to switch its mode to edit the page group name
        /// </summary>
        public const string PageTitlePageEditTitleButton = "EditTitleButton";
        /// <summary>
        /// Button appeard on the page title panel to save the page group name
        /// </summary>
        public const string PageTitlePageSaveTitleButton = "SaveTitleButton";
        /// <summary>
        /// Delete current page in edit mode
        /// </summary>
        public const string PageTitlePageDeletePageButton = "DeletePageBtn";
        /// <summary>
        /// Add new page in edit mode
        /// </summary>
        public const string PageTitlePageAddPageButton = "AddPageBtn";

        /// <summary>
        /// One of the basic buttons on the button pad
        /// For DrameNix, the button structure is abstract and generic. It defines more like possible
        /// and matching content than given button looking.
        /// Here are a few examples to portray the given button.
        /// Ring Down or Ring Down Priority or Ring Down Privacy
        /// Hoot to 01087 or Hoot Answer or Hoot Group 04162
        /// Shout Down
        /// Intercom to Trader or Intercom Answer or Ring Down New England
        /// TVAudio
        /// C2C
        /// Standard line appearance, line appearance with continuous notification (instantly change to solid color), 
        /// </summary>
        public const string TraderButtonPage = "TraderButton";
        /// <summary>
        /// Button Label text is defined as abstract label whereas it can represents further descriptive context
        /// Ring Down to Ring Down Trader
        /// </summary>
        public const string TraderButtonPageButtonLabelText = "ButtonLabel";
        /// <summary>
        /// Button Content is a more descriptive text to label the button more specifically
        /// For a Ring Down, ButtonLabel is 'RING DN' and ButtonContent is 'Ring Down Trader'
        /// </summary>
        public const string TraderButtonPageContentText = "ButtonContent";
        /// <summary>
        /// This is the text representing the preferred line the button 
        /// </summary>
        public const string TraderButtonPageDeviceText = "TraderButtonPageDeviceText";
        /// <summary>
        /// Starting from Hold status, the hold time info is displayed
        /// This component has additional process which starts after a few seconds of countdown
        /// </summary>
        public const string TraderButtonPageHoldTimerText = "HoldTimer";

        /// <summary>
        /// Only for non-touch display, volume level slider is available below the trader button
        /// If this is using the button default, the slider handle is colored. If the button instantiates
        /// a different from default, slider handle appears white with the color line under the slider.
        /// </summary>
        public const string TraderButtonPageVolumeSlider = "StandardVolumeSlider";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonPageDeviceType = "TraderButtonPageDeviceType";
        /// <summary>
        /// Ring Down Priority button's text for the badge to indicate the priority value
        /// for multiple Ring Down calls ringing.
        /// </summary>
        public const string TraderButtonPageRingDownPriorityText = "ringdown_priority";
        /// <summary>
        /// Ring Down Privacy button's text to show a lighter color badge with white text 'PVT'
        /// for hiding the caller info on the call well.
        /// </summary>
        public const string TraderButtonPageRingDownPrivacyText = "ringdown_privacy";

        // Button Layout text
        /// <summary>
        /// BoxOn button's color changing priority (similar to their status) so that users can
        /// visually recognize that the second call on the hold is a boxOn on the first call.
        /// </summary>
        public const string TraderButtonPageCdtBoxOnPriorityText = "cdt_boxon_priority";
        /// <summary>
        /// The label text is displayed on the line to label the button
        /// For a CDT boxOn button, this text is ButtonLabel(Cloud Dial Tone BoxOn)
        /// and box-on-label is an farEndName defined as extension or personal phone number or direct line
        /// </summary>
        public const string TraderButtonPageBoxOnLabelText = "BoxOnLabel";
        /// <summary>
        /// This Border components flashes when a new call arrives with a new child call
        /// </summary>
        public const string TraderButtonPageNotified = "NotifyBorder";
        /// <summary>
        /// This is a text displays an extension number for a CDT boxOn configured on the control plane
        /// for specific PBX line appearance
        /// </summary>
        public const string TraderButtonPageExtensionNumberText = "Extension";
        /// <summary>
        /// This is a text displays an instanceLabel configured on the control plane for CDT, Intercom 
        /// and C2C buttons
        /// </summary>
        public const string TraderButtonPageInstanceIdText = "Instance";
        /// <summary>
        /// PBX registered extensions can be boxed in with private button
        /// </summary>
        public const string TraderButtonPageCdtPrivacyText = "cdt_privacy";
        /// <summary>
        /// This is a badge to display index order of the connection in the conference call.
        /// </summary>
        public const string TraderButtonPageCdtPriorityText = "cdt_priority";
        /// <summary>
        /// Shares "ReceiveCallStateText" with CallWellPageReceiveCallStateText. Scope the search to
        /// a trader button or to a call well.
        /// </summary>
        public const string TraderButtonPageReceiveCallStateText = "ReceiveCallStateText";
        /// <summary>
        /// When multiple intercom calls are ringing, a badge text will be displayed showing
        /// prority order of the intercom connections
        /// </summary>
        public const string TraderButtonPageIntercomPriority = "intercom_priority";
        /// <summary>
        /// Shout Down buttons also have the priority icon when the multiple calls arriving together.
        /// </summary>
        public const string TraderButtonPageShoutDownPriority = "shoutdown_priority";
        /// <summary>
        /// This is a badge to display index order of the connection in the conference call.
        /// </summary>
        public const string TraderButtonPagePbxLineAppearancePriority = "c2c_priority";

        /// <summary>
        /// Button Icons are the backgroun images for the PBX registration button 
        /// </summary>
        public const string TraderButtonPageButtonIcon = "TraderButtonTypeIcon";

        /// <summary>
        /// This is the background image when the button gets muted
        /// </summary>
        public const string TraderButtonPageMutedIcon = "TraderButtonPageMutedIcon";

        /// <summary>
        /// This is a hidden no visual element.
        /// This only provides an unique identifier of the connection assigned to the trader button,
        /// so that the UI button status could kept even during the bulk re-posting records coming in.
        /// </summary>
        public const string TraderButtonActivityRecordIdentifier = "TraderButtonActivityRecordIdentifier";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonPageTouchContextMenuSection = "TraderButtonPageTouchContextMenuSection";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonTouchSpacer = "TraderButtonTouchSpacer";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonTouchMainButtonArea = "TraderButtonTouchMainButtonArea";

        /// <summary>
        /// CdtBoxOnAddButtonDialogPage is a context menu that shows up when a user selects 'Add button'
        /// when right an untapped trader button and selects 'Add BoxOn Button' which opens up the pop up
        /// with a text field to enter a phone number.
        /// </summary>
        public const string CdtBoxOnAddButtonDialogPage = "CdtBoxOnAddButtonDialogPage";
        /// <summary>
        /// This is a text entry component to enter 10 digit phone number or line appearance
        /// </summary>
        public const string CdtBoxOnAddButtonButtonLabelTextBox = "CdtBoxOnAddButtonButtonLabelTextBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CdtBoxOnAddButtonPageAutoCompleteTextBox = "CdtBoxOnAddButtonPageAutoCompleteTextBox";
        /// <summary>
        /// This is a button to be pressed after you enter the phone number or line appearance to configure
        /// To use this button to configure, you need to use the AutoCompleteList value.
        /// <summary>
        public const string CdtBoxOnAddButtonSubmitButton = "CdtBoxOnAddButtonSubmitButton";

        /// <summary>
        /// To hide the context menu. It's same as press the escape key while the context menu has fouces.
        /// </summary>
        public const string CdtBoxOnAddButtonCloseButton = "CdtBoxOnAddButtonCloseButton";
        /// <summary>
        /// Text shows up 'Add Cloud Dial Tone BoxOn to this Button'
        /// </summary>
        public const string CdtBoxOnAddButtonPageLabel = "CdtBoxOnAddButtonPageLabel";


        /// <summary>
        /// Edit Page Call Button Text shows up 'Edit Page Call Button'
        /// </summary>
        public const string EditPageCallButtonText = "EditPageCallButtonText";

        /// <summary>
        /// Edit Page Call Button Text shows up 'Edit Page Call Button'
        /// </summary>
        public const string EditPageCallButtonPageText = "EditPageCallButtonPageText";

        /// <summary>
        /// Trader Button Context Menu is a user interface to show up when you right click
        /// on the trader button, which is a default context menu for the most of trader buttons.
        /// Some of trader button type has a special context menu, which is opened up when you select
        /// 'Advanced Settings' from the default context menu.
        /// </summary>
        public const string TraderButtonContextMenu = "TraderButtonContextMenu";
        /// <summary>
        /// A radio button to designate the trader button to the near-end
        /// call well. This request will take the audio device attached on the near-end call well.
        /// </summary>
        public const string ContextMenuPageLeftHandsetRadioButton = "LHS_Button";
        /// <summary>
        /// A radio button to designate the trader button to the center call well
        /// </summary>
        public const string ContextMenuPageMicrophoneRadioButton = "Mic_Button";
        /// <summary>
        /// A radio button to designate the trader button to the far-end call well
        /// </summary>
        public const string ContextMenuPageRightHandSetRadioButton = "RHS_Button";
        /// <summary>
        /// When selected the trader button to be instantiated in the far-end call well, each call
        /// connection has a float button which is turned-on as a default. With this toggle button
        /// turned off, the connection made with this trader button won't be just dissolved.
        /// They'll be ringing on the original call well.
        /// </summary>
        public const string ContextMenuPageFloatToggleButton = "TraderButtonContextMenuFloatToggleButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageLatchingToggleButton = "ContextMenuPageLatchingToggleButton";
        /// <summary>
        /// When two connections are left on the far-end call well, you can float back
        /// one of the connections to the original call well. This is also true when
        /// one connection remaining on the far-end.
        /// </summary>
        public const string ContextMenuPageRemoteActiveFloatToggleButton = "ContextMenuPageRemoteActiveFloatToggleButton";
        /// <summary>
        /// Last Button Action: privacy
        /// This is a toggle Yes/No level of Trader Button property
        /// This property will be protected once you set it to yes from the Control Plane Admin
        /// </summary>
        public const string ContextMenuPagePrivacyToggleButton = "TraderButtonContextMenuPrivacyToggleSwitch";
        /// <summary>
        /// Last Button Action: autoSignal
        /// This is a toggle Yes/No level of Trader Button property
        /// This property will be protected once you set it to yes from the Control Plane Admin
        /// </summary>
        public const string ContextMenuPageAutoSignalToggleButton = "TraderButtonContextMenuAutoSignalToggleSwitch";
        /// <summary>
        /// Last Button Action: autoConnect
        /// This is a toggle Yes/No level of Trader Button property
        /// This property will be protected once you set it to yes from the Control Plane Admin
        /// </summary>
        public const string ContextMenuPageAutoConnectToggleButton = "TraderButtonContextMenuAutoConnectToggleSwitch";
        /// <summary>
        /// Last Button Action: recordingOnDemand
        /// This is a toggle Yes/No level of Trader Button property
        /// This property will be protected once you set it to yes from the Control Plane Admin
        /// </summary>
        public const string ContextMenuPageRecordingOnDemandToggleButton = "TraderButtonContextMenuRecordingOnDemandToggleButton";
        /// <summary>
        /// Last Button Action: receiveCallState
        /// This is a drop down menu level Trader Button property
        /// This property will be protected once you set it to yes from the Control Plane Admin
        /// </summary>
        public const string ContextMenuPageReceiveCallStateComboBox = "TraderButtonContextMenuReceiveCallStateComboBox";
        /// <summary>
        /// Last Button Action: extension
        /// If the property is wrong or undefined it would end up with a defalt extension
        /// As an Agent, you can only choose extension from the list if this property is not protected
        /// </summary>
        public const string ContextMenuPageExtensionsComboBox = "TraderButtonContextMenuExtensionsComboBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageAdvancedSettingsButton = "TraderButtonContextMenuAdvancedSettingsButton";
        /// <summary>
        /// The value ends in "MuteSlider" although the member names a mute button.
        /// </summary>
        public const string ContextMenuPageRingVolumeMuteButton = "TraderButtonContextMenuRingVolumeMuteSlider";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageRingVolumeSlider = "TraderButtonContextMenuRingVolumeSlider";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageRingVolumeMaxButton = "TraderButtonContextMenuRingVolumeMaxButton";
        /// <summary>
        /// The lower case "audio_position" differs in style from the ids around it; match it
        /// exactly.
        /// </summary>
        public const string ContextMenuPageAudioPositionComboBox = "audio_position";
        /// <summary>
        /// The value has "Context" without "Menu".
        /// </summary>
        public const string ContextMenuPageForceStartBoxOnCallButton = "TraderButtonContextForceStartBoxOnCallButton";
        /// <summary>
        /// The value has "Context" without "Menu".
        /// </summary>
        public const string ContextMenuPageBargeAndBoxOnCallButton = "TraderButtonContextBargeAndBoxOnCallButton";
        /// <summary>
        /// The value uses a lower case "textBox".
        /// </summary>
        public const string ContextMenuPageSelectButtonTextBox = "SelectButtontextBox";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageVolumeSlider = "ContextMenuPageVolumeSlider";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageUsersList = "TraderButtonContextMenuPageUsersList";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageLocalUsersList = "TraderButtonContextMenuPageLocalUsersList";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageFarEndUsersList = "TraderButtonContextMenuPageFarEndUsersList";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageMyFirmSubscribers = "TraderButtonContextMenuPageMyFirmSubscribers";
        /// <summary>
        /// The value names "FirmSubscribersList", not a user count.
        /// </summary>
        public const string ContextMenuPageButtonUserCount = "TraderButtonContextMenuPageFirmSubscribersList";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageMyFirmSubscribersCount = "TraderButtonContextMenuPageMyFirmSubscribersCount";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ContextMenuPageActiveParticipantsCount = "TraderButtonContextMenuPageActiveParticipantsCount";
        /// <summary>
        /// The value starts with "Group", unlike the member.
        /// </summary>
        public const string ContextMenuAssignedButtonList = "GroupTraderButtonContextMenuAssignedButtonList";
        /// <summary>
        /// The value starts with "Group" and is repeated once per assigned button.
        /// </summary>
        public const string ContextMenuAssignedButton = "GroupTraderButtonContextMenuAssignedButton";

        #region AdvancedSettings

        /// <summary>
        /// TraderButton Advanced Setting Page
        /// </summary>
        public const string TraderButtonAdvancedSettingsPage = "TraderButtonAdvancedSettingsPage";
        /// <summary>
        /// The close button on the header of the advanced setting page
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageCloseButton = "AdvancedSettingsClose";
        /// <summary>
        /// The save button on the fotter of the advanced setting page
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageSaveButton = "AdvancedSettingsSave";

        /// <summary>
        /// Scrolling area of the advanced setting page's body
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageContent = "TraderButtonAdvancedSettingsPageContent";

        /// <summary>
        /// Button Label property of all call types
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonLabelTextBox = "TraderButtonAdvancedSettingsPageButtonLabelTextBox";
        /// <summary>
        /// The text id and the text box id above differ only by the "Box" suffix.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonLabelText = "TraderButtonAdvancedSettingsPageButtonLabelText";

        /// <summary>
        /// It's just a static text for the auxiliary header.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageDefaultAudioDeviceText = "TraderButtonAdvancedSettingsPageDefaultAudioDevice";

        /// <summary>
        /// Button Style container which contains ShowButtonBehavior and ButtonBehavior
        /// If this is not defined in the backend, this compartment won't appear on the UI
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowButtonBehavior = "AdvancedSettingsShowButtonBehavior";
        /// <summary>
        /// Half or Fulll (no behavior can be configured)
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonBehavior = "AdvancedSettingsButtonBehavior";

        /// <summary>
        /// Ringtone setting for Ring Down and Shout Down calls
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRingtoneComboBox = "AdvancedSettingsRingtone";
        /// <summary>
        /// Repeating pattern setting for Ring Down and Shout Down calls
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRingCadenceComboBox = "AdvancedSettingsRingCadence";
        /// <summary>
        /// Ring volume level setting for Ring Down and Shout Down calls
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRingVolumeMuteButton = "AdvancedSettingsRingVolumeMuteButton";
        /// <summary>
        /// Ring volume level setting for Ring Down and Shout Down calls, need to be enabled upon unmuting
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRingVolumeSlider = "AdvancedSettingsRingVolumeSlider";
        /// <summary>
        /// Ring volume level setting for Ring Down and Shout Down calls
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRingVolumeMaxButton = "AdvancedSettingsRingVolumeMaxButton";

        /// <summary>
        /// This is a record setting that applies to every call types
        /// If this is not defined in the control plane backend, this won't be displayed on the UI
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowConnectionRecorded = "AdvancedSettingsShowConnectionRecorded";
        /// <summary>
        /// File Saved, File Not Saved
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageConnectionRecorded = "AdvancedSettingsConnectionRecorded";

        /// <summary>
        /// When new call (new connection, appearance, participant) arrive with the new 'Float'ed connection (new call well),
        /// Yes or No, This cannnot be updated
        /// </summary>
        public const string TraderButtonAdvancedSettingsPagePopupToggleButton = "AdvancedSettingsPopup";
        /// <summary>
        /// Closest Instance To Available (Main window) Vs. Dynamic (Popup, Floating call well on third screen)
        /// </summary>
        public const string TraderButtonAdvancedSettingsPagePriorityToggleButton = "AdvancedSettingsPriority";
        /// <summary>
        /// This toggle button is only defined in control plane when a call has private button option
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowPrivacy = "AdvancedSettingsPrivacy";
        /// <summary>
        /// The value ends in "ComboBox" although the member says ToggleButton.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPagePrivacyToggleButton = "AdvancedSettingsPrivacyComboBox";

        /// <summary>
        /// This toggle button is only available on the call well (Float toggle on while the connection is made)
        /// which allow call to be left on the new call well when the endpoint DND is on
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageRemoteActiveFloatToggleButton = "AdvancedSettingsRemoteActiveFloat";
        /// <summary>
        /// This toggle button is only available on the call well (Float toggle on while the connection is made),
        /// This needs to be turned off if users don't want their call to be floated on the new call also called 
        /// popup call well
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageFloatToggleButton = "AdvancedSettingsFloat";
        /// <summary>
        /// If two or more calls are connected on a given call well, with both placed on hold, the local end may resume all held connections in once action.
        /// This allows the local end to bring both calls back to the active state(SD), unholding in adjacent cases.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageIHoldRecallToggleButton = "AdvancedSettingsIHoldRecall";
        /// <summary>
        /// If two or more connections are connected on a given call well, with at least one connection placed on hold, the distant end may resume all held connections in once action.
        /// This allows the distant end or control plane to bring both calls back to the active state(SD), unholding in adjacent cases.
        /// This will now treat remote end instances the same as local autoholding.
        /// Unhold when I hold (not HOLD_IT).
        /// HUN enabled: i.e. aka “auto unhold all calls”
        /// HUY enable: i.e. this trader button / connection will be auto unheld when the holder holds their own calls
        /// HUN disable: i.e. this trader button / connection will be skipped on the available to auto unhold team calls
        /// Future: RECALL_ALL support.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageUHoldRecallToggleButton = "AdvancedSettingsUHoldRecall";
        /// <summary>
        /// This is set for HOOT connections only when the toggle is turned on.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageIsTalker = "AdvancedSettingsIsTalker";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageIsTalkerText = "TraderButtonAdvancedSettingsPageIsTalkerText";
        /// <summary>
        /// This name is usually a near-end caller
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageFirstName = "AdvancedSettingsFirstName";
        /// <summary>
        /// This name is usually a far-end caller
        /// It could be name of the connection or bulk information
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageLastName = "AdvancedSettingsLastName";

        /// <summary>
        /// This field can only be found on Intercom type of trader buttons
        /// After making a connection, the near-end user's audio is mixed in to the far user's audio
        /// which is approx. 10 seconds of delay (this is because focus call holds and unhold)
        /// To avoid this, turn on this toggle button with [Interrupt] warning to notify your action
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowAutoSignalToggleButton = "AdvancedSettingsShowAutoSignalToggleButton";
        /// <summary>
        /// The "Show" id above and this id name the container and the toggle separately.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAutoSignalToggleButton = "AdvancedSettingsAutoSignalToggleButton";

        /// <summary>
        /// This field can only be found on Dial Tone type of trader buttons such as CDT, Direct Line,
        /// Section Line or Conf Room.
        /// These call types has another audio channel (positional audio) to play Dial Tone when the
        /// positional audio license has applied.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowPositionalAudio = "AdvancedSettingsShowPositionalAudio";
        /// <summary>
        /// This is a drop down menu that allows you to change the positional audio channel on fly.
        /// For instant, if you start a call with IFB positional audio as a default connected (without
        /// hearing) and you can select Off-IFB: call to reenable hearing.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPagePositionalAudioComboBox = "AdvancedSettingsPositionalAudioComboBox";

        /// <summary>
        /// The autocomplete text box for the Hoot connections. This allows the system to associate other trader buttons
        /// with the Hoot based on the extension number entered here.  It populates from people who have buttons which are
        /// already associated with the group.  In this way when one Hooter attaches additional hooters to a broadcast 
        /// all people who have contributed to the Hoot group also recieve updates about the group members.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAddConnectionAutocompleteBox = "BroadcastBtnLabelComb";

        /// <summary>
        /// This button submits the text entered in the AddConnectionAutocompleteBox as a new group member.
        /// The connection type of the group determines whether the Hoot changes the connectivity of the group from
        /// T - F. When it does this, the caller is notified.  Otherwise the system applies the new group members
        /// to any other buttons with the same label id. Listening members are included in the count of group members.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAddConnectionButton = "AdvancedSettingsGroupAddConnectionButton";

        /// <summary>
        /// This field shows up when the call type is a boxOn configured on the Control Plane
        /// from a default extension to far end extension.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageExtensionNumberComboBox = "AdvancedSettingsExtensionNumberComboBox";
        /// <summary>
        /// Or shows up once this call connection has been made
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageExtensionNumberText = "AdvancedSettingsExtensionNumber";

        /// <summary>
        /// TraderButton Advanced Setting Page
        /// BoxOn toggle switch for IntercomBoxOn
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageShowBoxOnDescription = "TraderButtonAdvancedSettingsPageShowBoxOn";
        /// <summary>
        /// This field shows up when the call type is a boxOn configured on the Control Plane
        /// from a default extension to far end extension.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageBoxOnDescriptionText = "TraderButtonAdvancedSettingsPageShowBoxOnDescriptionText";
        /// <summary>
        /// When you turn this toggle switch on (White means on -same as non-touch), it will verify
        /// that the other party is available for the BoxOn intercom.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageBoxOnToggleButton = "AdvancedSettingsBoxOnToggleButton";

        /// <summary>
        /// A noun (name of the trader button) made a connection is a great information
        /// for the call counter-party which the call is associated with.
        /// For instant, 
        /// Intercom button) This connection belongs to a Intercom button on the far end firm
        /// Online | group | user name (Free to contact with a mouse or touch clicking, counterparty is online)
        /// Conference) 
        /// TVAudio) 
        /// C2C) 
        /// Line Appearance) 
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageReceiveCallModeComboBox = "AdvancedSettingsReceiveCallModeComboBox";

        /// <summary>
        /// This is a high priority line which will be used when an agent attempts try to
        /// make a call on this trader button or any type of connection has been made w/
        /// this button start or started ringing
        /// </summary>
        public const string TraderButtonAdvancedSettingsPagePreferredLineComboBox = "AdvancedSettingsPreferredLineComboBox";
        /// <summary>
        /// This is a low priority line which will be used when an agent attempts try to
        /// make a call on this trader button or any type of connection has been made w/
        /// this button start or started ringing
        /// On Next calls, you can only change to DEFAULT
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageDefaultNumberComboBox = "AdvancedSettingsDefaultNumberComboBox";
        /// <summary>
        /// Signaling Hold button X
        /// 
        /// Trader Button AutoConnect Enabled E
        /// 
        /// FLOAT enabled / disabled sticky F
        /// X 46th ButtonActions delivered to Client for Control Pane configuration panel
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAutoConnectToggleButton = "AdvancedSettingsAutoConnectToggleButton";

        /// <summary>
        /// Legacy) < 46) AudioDeviceType controlled by Control Plane
        /// 
        /// if 46 Audio TB ButtonAction option G) show if present 046& B) remove static text Speaker Preference _ X) related to caller ID series: bad user experience for development, lack of development resource, lack of test resource
        /// 
        /// X 46th Audio Device Type
        /// 
        /// X 46th Speaker Preference with BUTTON ACTIONS OPTIONS
        /// Need an option for None which defaults the system preference setting to make no changes base on this device type. X/
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAudioDeviceComboBox = "AdvancedSettingsAudioDeviceComboBox";
        /// <summary>
        /// The value reads "SpeakerPreferrence"; tests must use it letter for letter.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageSpeakerPreferenceComboBox = "AdvancedSettingsSpeakerPreferrenceComboBox";

        /// <summary>
        /// This is a firm name of the far end counterparty
        /// This is only applicable to Intercom connections while it will hold the Far-end Group name for all other types
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageFirmName = "AdvancedSettingsFirmName";

        /// <summary>
        /// Audio Position Selection of a Button
        /// in configurator appearance = positional [Default, L, R] : positionalOptions [ALL]
        /// 
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageAudioPositionComboBox = "AdvancedSettingsAudioPositionComboBox";

        /// <summary>
        /// millllion changes
        /// live updates on the client and associated buttons are using this as a the primary location for people with the id
        /// 
        /// 
        /// This shows how many user are connected the trader buttons in the same group id in the system
        /// For the named Connections, it displays connections created by the same User w/ the same button id
        /// 
        /// 
        /// attachment icons in the button Audio: speaker Default / Handset Left / Handset Right
        /// 
        /// Signaling Hold button X0
        /// 
        /// Trader Button AutoConnect Enabled E
        /// 
        /// FLOAT enabled / disabled sticky F
        /// X 46th ButtonActions delivered to Client for Control Pane configuration panel
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonUsersCount = "AdvancedSettingsButtonUsersListCount";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonUsersList = "AdvancedSettingsButtonUsersList";
        /// <summary>
        /// Repeated once per user.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageButtonUsersListItem = "TraderButtonAdvancedSettingsPageButtonUsersListItem";
        /// <summary>
        /// Repeated once per button user.
        /// </summary>
        public const string ButtonUser = "ButtonUser";
        /// <summary>
        /// It's an initial shows up when the user doesn't have first name
        /// </summary>
        public const string ButtonUserFirstName = "ButtonUserFirstName";
        /// <summary>
        /// Repeated once per button user.
        /// </summary>
        public const string ButtonUserLastName = "ButtonUserLastName";
        /// <summary>
        /// This could be usually a SIP extension, phone number and possibly well-known temporary connection ID for unnamed connections
        /// </summary>
        public const string ButtonUserName = "ButtonUserName";
        // The user has DND enabled so a disabled image of a phone is visible 
        public const string ButtonUserIsDnd = "ButtonUserStatus";
        // The user is muted by the agent or the control plane 
        public const string ButtonUserMuteEnabled = "ButtonUserMuteEnabled";
        // Is the connection mode muted, and if this person is talking
        public const string ButtonUserIsTalker = "ButtonUserIsTalk";

        /// <summary>
        /// This configurable field displays who the button is targeting for the Ring Down, Hoot and 
        /// Shout Down calls.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageGroupsList = "AdvancedSettingsGroupsList";

        /// <summary>
        /// Repeated once per group member.
        /// </summary>
        public const string GroupMemberName = "GroupMemberName";
        /// <summary>
        /// This combobox component is a multi-selection checkbox
        /// by clicking the emtry staff, this will open up a selection
        /// panel to select a group of ring down destination
        /// </summary>
        public const string GroupMemberSelectedCheckBox = "GroupMemberSelectedCheckBox";
        /// <summary>
        /// This documents how many other non Ring Down, Hoot and Shout Down calls are associated with
        /// this trader button.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageConnectionsListCount = "AdvancedSettingsPageShowConnectionsListCount";
        /// <summary>
        /// Which shows all the connections as this button is acting as sender for intercom, conference and TVAudio.
        /// This configurable field displays who the button is targeting for all the connection types.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageConnectionsList = "AdvancedSettingsConnectionsList";

        /// <summary>
        /// Repeated once per group member.
        /// </summary>
        public const string GroupMemberRemoveButton = "GroupMemberRemoveButton";

        /// <summary>
        /// An assigned button that is associated with the group.
        /// </summary>
        public const string GroupButtonAdvancedSettingsAssignedButton = "GroupButtonAdvancedSettingsAssignedButton";

        /// <summary>
        /// Count of connected buttons or lines in the far end.
        /// This value is a default to 0 but user can override with from the agreement with the far end counterparty.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageFarEndUsersListCount = "AdvancedSettingsFarEndUsersListCount";

        /// <summary>
        /// The list of extensions associated with the far end trader buttons
        /// This value is a default to 0 but user can override with from the agreement with the far end counterparty.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageFarEndUsersList = "AdvancedSettingsFarEndUsersList";

        /// <summary>
        /// The count of the group members which are subcribed and configured to the same trader button.
        /// This value is a default to 0 but user can override with from the agreement with the far end counterparty.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageGroupUsersListCount = "AdvancedSettingsGroupUsersListCount";

        /// <summary>
        /// The list of extensions subscribe with the Ring Down, Hoot and Shout Down button types
        /// This value is a default to 0 but user can override with from the agreement with the far end counterparty.
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageGroupUsersList = "AdvancedSettingsGroupUsersList";

        /// <summary>
        /// This shows how many times you required the connections while you are online via LD1, CDT call or WebSocket
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageConnectionId = "AdvancedSettingsConnectionId";
        /// <summary>
        /// Button to make a copy of the ConnectionId
        /// </summary>
        public const string TraderButtonAdvancedSettingsPageConnectionIdCopyButton = "AdvancedSettingsConnectionIdCopyButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string FirmSubscriberNameText = "FirmSubscriberNameText";
        /// <summary>
        /// The "Text" variants are separate from ButtonUserFirstName and ButtonUserLastName.
        /// </summary>
        public const string ButtonUserFirstNameText = "ButtonUserFirstNameText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ButtonUserLastNameText = "ButtonUserLastNameText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ButtonUserIsWarningTone = "ButtonUserIsWarningTone";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string ButtonUserIsGlobalMuteActivated = "ButtonUserIsGlobalMuteActivated";

        #endregion AdvancedSettings
        /// <summary>
        /// This is an animation component on the border of the button which visually describes what's
        /// happening at the current trader button.
        /// If it's FastBlink, it means the button is ringing.
        /// If it's SlowBlink, it means the button is on hold.
        /// If it's Constant, it meams the button is active or connected.
        /// If it's Throb, it means there are other far-end users are active.
        /// </summary>
        public const string TraderButtonAnimation = "TraderButtonAnimation";

        #region CallWell
        /// <summary>
        /// Local user end call well
        /// It's similar to the complete Call Well except it does not have the third party
        /// arrow (a drop-down menu) on the header
        /// </summary>
        public const string LeftHandsetCallWell = "LeftHandsetCallWell";
        /// <summary>
        /// Localy Internal microphone call well
        /// It's similar to the complete Call Well except it does not have the third party
        /// arrow (a drop-down menu) on the header
        /// </summary>
        public const string MicrophoneCallWell = "MicrophoneCallWell";
        /// <summary>
        /// Far end users' end call well
        /// This portrays pretty much the same as the CallWell except it does not have
        /// the dial pad and hold resume label
        /// </summary>
        public const string RightHandsetCallWell = "RightHandsetCallWell";
        #endregion

        /// <summary>
        /// CallWell UIs on a non-busy idle state
        /// This trader ui will be displayed when there is no one made a call or connection to this device
        /// </summary>
        public const string DialToneOrIntercomCallWellPage = "CallWellDialToneOrIntercom";
        /// <summary>
        /// "And" in this id versus "Or" in the id above: the two names differ by one word.
        /// </summary>
        public const string DialToneAndIntercomCallWellPage = "CallWellDialToneAndIntercom";
        /// <summary>
        /// Short value "DeviceNotDetectedMessage".
        /// </summary>
        public const string CallWellPageDeviceNotDetectedMessage = "DeviceNotDetectedMessage";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageIdleDialTonePopupButton = "CallWellPageIdleDialTonePopupButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageIdleIntercomPopupButton = "CallWellPageIdleIntercomPopupButton";

        /// <summary>
        /// CallWell UIs on a busy state
        /// Call action and status are displayed. Dynamic Intercom and CDT context menu items appear where appropriate.
        /// This trader ui will be displayed when at least one call or connection has been made to this device
        /// </summary>
        public const string DeviceCallWellPage = "CallWell";
        /// <summary>
        /// Short value "CallWellContent".
        /// </summary>
        public const string CallWellContentPage = "CallWellContent";
        /// <summary>
        /// A slide bar to fine-adjust the device volume.
        /// </summary>
        public const string CallWellPageVolumeSlider = "CallWellPageVolumeSlider";
        /// <summary>
        /// The Call status text is distinctive in each call well state.
        /// <paramref name="CallWellContentIdlePage"/> returns "No Active Call"
        /// <paramref name="CallWellContentDynamicIntercomRingingPage"/> returns "Incoming Intercom Call..."
        /// <paramref name="CallWellContentDynamicIntercomOutBoundPage"/> returns "Intercom Call Initiating..."
        /// <paramref name="CallWellContentDynamicIntercomOngoingCallPage"/> returns "Intercom Outgoing Call In Progress"
        /// <paramref name="CallWellContentDynamicIntercomIdlePage"/> returns "No Active Call"
        /// <paramref name="CallWellContentCdtOutboundPage"/> returns "Active"
        /// <paramref name="CallWellContentCdtIncommingNewPage"/> returns "Incoming..."
        /// <paramref name="CallWellContentCdtIncommingPage"/> returns "Incoming Resume..."
        /// <paramref name="CallWellContentCdtIncommingLocalHoldPage"/> returns "Incoming Resume LH..."
        /// <paramref name="CallWellContentOutBoundEnterExtensionPage"/> returns "Explicit Enter Ext."
        /// <paramref name="CallWellContentOutBoundIdlePage"/> returns "Ready to Call..."
        /// <paramref name="CallWellContentDndDownPage"/> returns "Ready to Call..."
        /// <paramref name="CallWellContentOutBoundSetPage"/> returns "Set ... when ready" or "Set to Confer ... when ready
        /// <paramref name="CallWellContentLocalHoldPage"/> returns "Resume LH..."
        /// <paramref name="CallWellContentSpeedDialsPage"/> returns "Speed Dial in progress..."
        /// <paramref name="CallWellContentNotRegisteredPage"/> returns "PBX disconnected..."
        /// <paramref name="CallWellContentPageOnInactiveNeighbor"/> returns "Not Active Neighbor"
        /// </summary>
        public const string CallWellPageButtonLabelText = "ButtonLabel";
        /// <summary>
        /// This is a label text representing current status of the call
        /// </summary>
        public const string CallWellPageButtonContentText = "CallWellPageButtonContentText";
        /// <summary>
        /// This is the time duration representing how long the current status of the call has lasted
        /// </summary>
        public const string CallWellPageDurationText = "Duration";

        // --------------------------------------------------------------------------
        // The three conditions when ML2 does not need a call action command
        //   (1) Transfer call to local outside each other
        //   (2) Transfer call to remote outside each other
        //   (3) Transfer call to local local
        //
        // When these are under the current status is Conferring, automation ids vary
        //  Conference...(Resume/Hold/Complete): CDT
        //  CallWellConfHold(Resume/Complete: Intercom, HOOT
        //  CDTBrg...(Resume/Hold/Complete): Barge and CDT
        //  CallWellBrgHold(Resume/Complete): Barge and non-CDT
        //  CallWellHold(Resume/Brg): non-Conferring, np-Transferring in other to merge the exiting call in to a conference
        //    CDTConference(Barge)Resume - Conferring and CDT all resume/brg on one call and toggle on the other call
        //    CallWellConfHoldResume - Conferring the local leg are all resume and toggle on the others.
        //    CDTBrgResume - Barging and CDT all resume and toggle on the others
        //    CallWellBrgResume - Barging the local leg are all resume and toggle on the others
        //    CallWellBrgResume - Barging
        //    CallWell[Resume|Hold] - Brargning and Barging and leg1 released
        // --------------------------------------------------------------------------
        public const string CallWellPageConferenceOrTransferText = "CallWellPageConferenceOrTransferText";

        /// <summary>
        /// This field represents receiveCallState and word-wrapped by a round button (start with 'R.CS[a/m/d]')
        /// Like in the button pad, you can use the operator configured receiveCallState 
        /// to multiple-move focus between existing calls or new connections who made calls w/ ring flow through or shout back
        /// </summary>
        public const string CallWellPageReceiveCallStateText = "ReceiveCallStateText";
        /// <summary>
        /// Release the connection further with the caller
        /// </summary>
        public const string CallWellPageReleaseButton = "CallWellRelease";
        /// <summary>
        /// Leave the call connection with the caller and hold the music (context-sensitive)
        /// </summary>
        public const string CallWellPageHoldButton = "CallWellHold";
        /// <summary>
        /// Come back forth to the call connection
        /// </summary>
        public const string CallWellPageResumeButton = "CallWellResume";
        /// <summary>
        /// The value is "CallWellSignal", matching the "CallWell" prefix used by the other call
        /// well buttons.
        /// </summary>
        public const string CallWellSignalButton = "CallWellSignal";

        // -----------------------------------------------------------------
        // Button Action implementation status on the three types of calls
        //
        // Conference - Use CallWellConfHold and CDTConferResume
        // Barge - Use CallWellBrgHold and CDTBrgResume
        // CDT - CallWellHold and CDTResume
        // -----------------------------------------------------------------
        public const string CallWellPageResumeConferenceButton = "ToggleConfResume";
        /// <summary>
        /// Short value "CdtResume".
        /// </summary>
        public const string CallWellPageCdtResumeButton = "CdtResume";
        /// <summary>
        /// Short value "CallWellTransferConfLeg1Resume".
        /// </summary>
        public const string CallWellPageTransferConferenceLeg1ResumeButton = "CallWellTransferConfLeg1Resume";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellLegMuteToggleButton = "CallWellLegMuteToggleButton";

        /// <summary>
        /// One of leg components are related to this automationId
        /// When clicked this button, it toggles each call well mode different status.
        /// 'Expand... or Hide...'
        /// </summary>
        /// <summary>
        /// This automation id represents a far-end connection appearance label name
        /// This lets user a bit richer far end appearance information than phone number
        /// </summary>
        public const string LegFarendName = "LegFarendName";
        /// <summary>
        /// This automation id represents a far-end connection appearance phone number
        /// </summary>
        public const string LegFarendNumber = "LegFarendNumber";
        /// <summary>
        /// Release further the current connection, but if this is the last connection, this button
        /// displays 'Release All' to remind users that this will be the last connection with the far-end user
        /// </summary>
        public const string CallWellLegReleaseButton = "CallWellLegReleaseButton";

        /// <summary>
        /// Configured on the control plane.
        /// If the PBX equipment is not associated with a personal line or direct line appearance on the control plane
        /// UI, this label will alternatively shows the far-end appearance number.
        /// </summary>
        public const string AppearanceInstanceLabel = "AppearanceInstanceLabel";

        /// <summary>
        /// Put the inner legs on conference on hold
        /// This is mainly used for the focus calls, such as shout down, ring down, hoot and intercom.
        /// </summary>
        public const string CallWellPageConferenceHoldButton = "CallWellConfHold";
        /// <summary>
        /// Put the inner legs on transfer on hold
        /// This is mainly used for the barge, intercom, hoot and cdt.
        /// </summary>
        public const string CallWellPageTransferHoldButton = "CallWellTransferHold";

        /// <summary>
        /// Complete the focus of call conference
        /// </summary>
        public const string CallWellPageCompleteConferenceButton = "CompleteConference";
        /// <summary>
        /// Complete the focus of call transfer
        /// </summary>
        public const string CallWellPageCompleteTransferButton = "CompleteTransfer";

        /// <summary>
        /// Mute (or Unmute) audio input (mic)
        /// </summary>
        public const string CallWellPageMuteToggleButton = "CallWellMute";
        /// <summary>
        /// Mute (or Unmute) audio input (mic) for all legs to which men of context is
        /// </summary>
        public const string CallWellPageConferenceMuteToggleButton = "CallWellConfMute";

        /// <summary>
        /// Start recording a call only during the call connection has been made
        /// </summary>
        public const string CallWellPageRecordOnDemandToggleButton = "CallWellRecordingOnDemandToggle";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageDialTonePopupButton = "CallWellPageDialTonePopupButton";
        /// <summary>
        /// The value ("CallWellConfToggleDialPad") names a dial pad toggle, not a dial tone.
        /// </summary>
        public const string CallWellPageDialToneToggleDialPadButton = "CallWellConfToggleDialPad";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageIntercomPopupButton = "CallWellPageIntercomPopupButton";

        /// <summary>
        /// The bottom right corner of the components in CallWellContentDynamicIntercomPage
        /// This is a marker of the talker for the hoot connection

        public const string CallWellPageIsTalkerElement = "HootIsTalker";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageLegsResumeButton = "CallWellPageLegsResumeButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageLegList = "CallWellPageLegList";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageLineAppearanceFarEndNumber = "CallWellPageLineAppearanceFarEndNumber";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageUnderlyingConnectionFarEndName = "CallWellPageUnderlyingConnectionFarEndName";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageUnderlyingConnectionFarEndNumber = "CallWellPageUnderlyingConnectionFarEndNumber";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageUnderlyingConnectionAppearanceInstanceLabel = "CallWellPageUnderlyingConnectionAppearanceInstanceLabel";
        /// <summary>
        /// Short value "ToggleLegList".
        /// </summary>
        public const string CallWellPageDialLegListToggleButton = "ToggleLegList";
        /// <summary>
        /// Shares "Extension" with TraderButtonPageExtensionNumberText. Scope the search to the
        /// call well.
        /// </summary>
        public const string CallWellPageExtensionText = "Extension";
        /// <summary>
        /// Shares "Instance" with TraderButtonPageInstanceIdText.
        /// </summary>
        public const string CallWellPageInstanceText = "Instance";
        /// <summary>
        /// Short value "CallerLabel".
        /// </summary>
        public const string CallWellPageCallerLabelText = "CallerLabel";
        /// <summary>
        /// Literal value equal to the member name, separate from "AppearanceInstanceLabel".
        /// </summary>
        public const string CallWellPageAppearanceInstanceLabel = "CallWellPageAppearanceInstanceLabel";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageLabelText = "CallWellPageLabelText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageNumber = "CallWellPageNumber";

        /// <summary>
        /// When dialToneDoNotDisturb is on and incomingCallAwareness, user can end dialTone connection
        /// </summary>
        public const string CallWellPageEndUnsupervisedConferenceButton = "CallWellPageEndUnsupervisedConferenceButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageFarEndNumberText = "CallWellPageFarEndNumberText";
        /// <summary>
        /// The value adds "Text" to the member name.
        /// </summary>
        public const string CallWellPageFarEndName = "CallWellPageFarEndNameText";


        /// <summary>
        /// Short value "ConferenceType".
        /// </summary>
        public const string CallWellPageConferenceType = "ConferenceType";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageCompositePanel = "CallWellPageCompositePanel";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageCompositeNextButton = "CallWellPageCompositeNextButton";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CallWellPageCompositePreviousButton = "CallWellPageCompositePreviousButton";

        /// <summary>
        /// Literal value equal to the member name. It is distinct from CallWellLegMuteToggleButton.
        /// </summary>
        public const string CallWellPageMuteLegToggleButton = "CallWellPageMuteLegToggleButton";
        /// <summary>
        /// Dynamic Intercom and DialTone incoming notification popup call well
        /// This has tabs for active, dial pad, speed dial pages
        /// </summary>
        public const string CallWellPopupPage = "CallWellPopup";
        /// <summary>
        /// Close button on the page header
        /// </summary>
        public const string CallWellPopupPageCloseButton = "SettingsCloseBlk";

        // Tab pages
        /// <summary>
        /// Activity tab to manage the active connections
        /// Make a connection request from speed dial, ...
        /// </summary>
        public const string DialTonePopupPageActivityTabButton = "DialToneCallWellActivityTabButton";
        /// <summary>
        /// Dial pad tab to manually enter a phone number (digit string) to make a call
        /// </summary>
        public const string DialTonePopupPageDialPadTabButton = "DialToneCallWellDialPadTabButton";
        /// <summary>
        /// Speed dial tab to make a call to the selected number
        /// Things like Speed Dial (on the dial pad call well)
        /// </summary>
        public const string DialTonePopupPageSpeedDialsTabButton = "DialToneCallWellSpeedDialsTabButton";

        /// <summary>
        /// Short value "DialToneActiveCallType".
        /// </summary>
        public const string DialTonePopupPageActiveCallType = "DialToneActiveCallType";
        /// <summary>
        /// Short value "DialToneActiveCallName".
        /// </summary>
        public const string DialTonePopupPageActiveCallName = "DialToneActiveCallName";
        /// <summary>
        /// Short value "DialToneActiveCallNumber".
        /// </summary>
        public const string DialTonePopupPageActiveCallNumber = "DialToneActiveCallNumber";
        /// <summary>
        /// Short value "DialToneActiveCallInstanceLabel".
        /// </summary>
        public const string DialTonePopupPageActiveCallInstanceLabel = "DialToneActiveCallInstanceLabel";
        /// <summary>
        /// Short value "DialToneActiveCallDevice".
        /// </summary>
        public const string DialTonePopupPageActiveCallDevice = "DialToneActiveCallDevice";
        /// <summary>
        /// Short value "DialToneActiveCallAddButton".
        /// </summary>
        public const string DialTonePopupPageActiveCallAddButton = "DialToneActiveCallAddButton";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string DialTonePopupPageActiveCallList = "DialTonePopupPageActiveCallList";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string CdtActiveCallElement = "CdtActiveCallElement";
        /// <summary>
        /// DialPad page which is shared by DialPad call well and DialTone notification popup
        /// </summary>
        public const string DialPadPage = "DialPadPanel";

        /// <summary>
        /// This is a text block where all the digits are entered going to make a call
        /// </summary>
        public const string DialPadPageDigitStringTextBox = "DialPadTextField";
        /// <summary>
        /// Click this button to erase the last digit off of the digits buffer.
        /// </summary>
        public const string DialPadPageDigitStringEraseButton = "DialPadEraseIcon";

        /// <summary>
        /// Dial pad numeric buttons
        /// </summary>
        public const string DialPadPageNumberOneButton = "DialPadNumberOne";

        /// <summary>
        /// The digit ids all follow "DialPadNumber" plus the digit spelled out in words.
        /// </summary>
        public const string DialPadPageNumberTwoButton = "DialPadNumberTwo";
        /// <summary>
        /// Digit three.
        /// </summary>
        public const string DialPadPageNumberThreeButton = "DialPadNumberThree";

        /// <summary>
        /// Digit four.
        /// </summary>
        public const string DialPadPageNumberFourButton = "DialPadNumberFour";
        /// <summary>
        /// Digit five.
        /// </summary>
        public const string DialPadPageNumberFiveButton = "DialPadNumberFive";
        /// <summary>
        /// Digit six.
        /// </summary>
        public const string DialPadPageNumberSixButton = "DialPadNumberSix";

        /// <summary>
        /// Digit seven.
        /// </summary>
        public const string DialPadPageNumberSevenButton = "DialPadNumberSeven";
        /// <summary>
        /// Digit eight.
        /// </summary>
        public const string DialPadPageNumberEightButton = "DialPadNumberEight";
        /// <summary>
        /// Digit nine.
        /// </summary>
        public const string DialPadPageNumberNineButton = "DialPadNumberNine";

        /// <summary>
        /// Dial pad star and pound buttons
        /// </summary>
        public const string DialPadPageStarButton = "DialPadStar";
        /// <summary>
        /// Digit zero, placed between star and hash, as on a phone keypad.
        /// </summary>
        public const string DialPadPageNumberZeroButton = "DialPadNumberZero";
        /// <summary>
        /// Short value "DialPadHashTag".
        /// </summary>
        public const string DialPadPageHashTagButton = "DialPadHashTag";

        /// <summary>
        /// Drop down list to select preferred PBX extension to make a call
        /// </summary>
        public const string DialPadPageSelectExtensionComboBox = "DialPadSelectExtension";
        /// <summary>
        /// Button to close the dial pad panel
        /// Visible and invisble depending on states.
        /// </summary>
        public const string DialPadPageCloseButton = "DialPadCloseBtn";
        /// <summary>
        /// Button to call a callee with the entered phone number/DigitString
        /// </summary>
        public const string DialPadPageSendButton = "DialPadPhoneBtn";

        /// <summary>
        /// Button to call a callee with the entered phone number/DigitString with adding Intercom BoxOn
        /// </summary>
        public const string DialPadPageBoxOnButton = "DialPadBoxOnBtn";

        public const string DialToneSpeedDialsPage = "DialToneCallWellSpeedDialsTabButton";

        /// <summary>
        /// Short value "SpeedDialSearch".
        /// </summary>
        public const string DialToneSpeedDialsPageSearchTextBox = "SpeedDialSearch";

        /// <summary>
        /// This dropdown menu has two options 'Frequently Called' and 'Dialtone Contacts'
        /// the frequently called will populate the speed dial table with 6 most frequent called calls over
        /// the past 28 days.  Dialtone contacts will list dial tone contacts and intercom contacts matching
        /// the current search criteria.
        /// </summary>
        public const string DialToneSpeedDialsPageSpeedDialsModeComboBox = "SpeedDialsModeComboBox";

        /// <summary>
        /// Speed Dial call contact list page is only populated by frequently dialed list, this will
        /// auto generate up to 6 contact. This is a container panel that contains the contact list
        /// page. The speed dial page also contains no willing or unable to share message when the
        /// speed dial is set and overly threatened.
        /// </summary>
        public const string DialToneSpeedDialsPageSpeedDialList = "SpeedDialList";

        /// <summary>
        /// There is a specific message page for speed dial
        /// </summary>
        public const string DialToneSpeedDialsPageNoSpeedDialsMessage = "NoSpeedDialsMessage";

        /// <summary>
        /// This generic panel is a container to contain all the contacts which matches to the search queries
        /// </summary>
        public const string DialToneSpeedDialsPageSearchResultList = "SpeedDialsContactList";

        /// <summary>
        /// This generic components is used where there is no contact found by previously discussed speed dial and search filter.
        /// </summary>
        public const string DialToneSpeedDialsPageNoContactsFoundMessage = "NoContactsFoundMessage";

        /// <summary>
        /// A individual contact item consisting of its business phone, home phone, mobile phone and boxOn button (toggle switch)
        /// </summary>
        public const string SpeedDialPageContactPage = "ContactPage";
        /// <summary>
        /// A contact name fetched from Outlook
        /// </summary>
        public const string SpeedDialPageContactName = "ContactName";
        /// <summary>
        /// A contact business phone fetched from Outlook
        /// </summary>
        public const string SpeedDialPageContactBusinessPhone = "ContactBusinessPhone";
        /// <summary>
        /// A contact home phone fetched from Outlook
        /// </summary>
        public const string SpeedDialPageContactHomePhone = "ContactHomePhone";
        /// <summary>
        /// A contact mobile phone fetched from Outlook
        /// </summary>
        public const string SpeedDialPageContactMobilePhone = "ContactMobilePhone";
        /// <summary>
        /// A toggle switch to take a BoxOn when a contact is called
        /// </summary>
        public const string SpeedDialPageContactBoxOn = "ContactBoxOn";
        /// <summary>
        /// A button to make a call to a contact
        /// </summary>
        public const string SpeedDialPageContactAddButton = "ContactAddButton";

        /// <summary>
        /// New Call page on the Dynamic Intercom popup call well, it has a text field to search a callee
        /// </summary>
        public const string IntercomPopupNewCallPage = "IntercomPopupCallWellNewCallPage";
        /// <summary>
        /// OngoingCall page on the Dynamic Intercom popup call well, it has a text field to search a callee
        /// </summary>
        public const string IntercomPopupOngoingCallPage = "IntercomPopupCallWellOngoingCallPage";
        /// <summary>
        /// Recent Call page to display co-caller's contact info on the Dynamic Intercom popup call well
        /// This is an expander which is not expanded as a default. It could be expanded by pressing the
        /// DynamicCallWellExpander button.
        /// </summary>
        public const string IntercomPopupPageRecentCalls = "DynamicGroupIntercomRecentCallListContainer";

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string IntercomPopupRecentCallGroupCallHeader = "IntercomCallWellPopupRecentCallGroupCallHeader";

        /// <summary>
        /// A list container for the recently made calls (off-hook)
        /// </summary>
        public const string IntercomPopupPageRecentCallList = "DynamicGroupIntercomRecentCallList";
        /// <summary>
        /// Short value "RecentRecordId", repeated once per recent call.
        /// </summary>
        public const string IntercomPopupPageRecentCallItem = "RecentRecordId";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string IntercomPopupPageRecentCall = "IntercomCallWellPopupPageRecentCall";
        /// <summary>
        /// Short value "RecentCallHeaderText".
        /// </summary>
        public const string IntercomPopupPageRecentCallGroupCallText = "RecentCallHeaderText";
        /// <summary>
        /// Short value "RecentCallStartTime".
        /// </summary>
        public const string IntercomPopupPageRecentCallStartTime = "RecentCallStartTime";
        /// <summary>
        /// Short value "RecentGroupCallUserList".
        /// </summary>
        public const string IntercomPopupPageRecentCallUserList = "RecentGroupCallUserList";
        /// <summary>
        /// Repeated once per user in a recent call.
        /// </summary>
        public const string IntercomPopupPageRecentCallRecordUser = "RecentRecordUser";
        /// <summary>
        /// Short value "RecentCallContactName".
        /// </summary>
        public const string IntercomPopupPageRecentCallContactName = "RecentCallContactName";
        /// <summary>
        /// Ends with "_", so it is a prefix. A per record suffix must be appended before an exact
        /// lookup.
        /// </summary>
        public const string IntercomPopupPageRecentCallRecordPrefix = "RecentRecord_";

        /// <summary>
        /// A contact name fetched from Outlook
        /// </summary>
        public const string IntercomPopupPageRecentCallFirstContactName = "FirstContactName";

        /// <summary>
        /// Button to add contacts to a ongoing call
        /// </summary>
        public const string IntercomPopupPageRecentCallAddButton = "RecentCallAddButton";

        /// <summary>
        /// A button to call a contact
        /// </summary>
        public const string IntercomPopupPageRecentCallCallButton = "RecentCallCallButton";

        /// <summary>
        /// A button to add dynamic intercom BoxOn to a contact you are calling to
        /// Same as Dial Pad BoxOn button
        /// </summary>
        public const string IntercomPopupPageAddIntercomButton = "AddIntercomButton";

        /// <summary>
        /// A button to initiate a call which you entered on the 'To' text editor box
        /// </summary>
        public const string IntercomPopupPageStartCallButton = "IntercomStartCallBtn";

        /// <summary>
        /// A container for the new call contact result selecting page of Dynamic Intercom
        /// </summary>
        public const string IntercomPopupPageNewCallSearchResult = "NewCallSearchResult";
        /// <summary>
        /// Count of users who are able to share or not share their contact
        /// </summary>
        public const string IntercomPopupPageUserCount = "DynamicGroupIntercomUserCount";
        /// <summary>
        /// Each searh result item contains a name, groups and active states of the user
        /// online green, offline grey, active yellow
        /// </summary>
        public const string IntercomPopupPageUserStatus = "IntercomUserStatus";

        /// <summary>
        /// Text entry page for a user to enter a new intercom search to make a call
        /// </summary>
        public const string IntercomPopupPageChippedSearch = "DynamicIntercomChippedSearch";
        /// <summary>
        /// If a user enters search results, you can select and add member chip
        /// </summary>
        public const string IntercomPopupPageChippedSearchSelectedContactName = "SearchContactName";
        /// <summary>
        /// If a user enters search results, you can select and add member chip
        /// If can be reverted by pressing cancel button
        /// </summary>
        public const string IntercomPopupPageChippedSearchRemoveSelectedMemberButton = "RemoveMember";
        /// <summary>
        /// Once a user enters search keyword, users can toggle through the search results pages
        /// </summary>
        public const string IntercomPopupPageChippedSearchResultContactName = "SearchContactName";
        /// <summary>
        /// Each search results belong to a group
        /// </summary>
        public const string IntercomPopupPageChippedSearchResultContactGroups = "SearchContactGroups";
        /// <summary>
        /// Warning message to alert that a user does not have proper authority to select a contact which one selects
        /// </summary>
        public const string IntercomPopupPageChippedSearchSipIntercomWarning = "SipIntercomWarningMessage";

        /// <summary>
        /// A container for the ongoing call contact result selecting page of Dynamic Intercom
        /// </summary>
        public const string IntercomPopupPageOngoingCallSearchResult = "OngoingCallSearchResult";

        /// <summary>
        /// Text entry page for a user to enter message to search for adding someone to an ongoing call
        /// </summary>
        public const string IntercomPopupPageOngoingCallSearch = "DynamicIntercomOngoingCallSearch";
        /// <summary>
        /// Shares "SearchContactName" with several search and participant ids. Search inside the
        /// ongoing call panel.
        /// </summary>
        public const string IntercomPopupPageOngoingCallSearchContactName = "SearchContactName";
        /// <summary>
        /// Each user belongs to a couple of groups
        /// </summary>
        public const string IntercomPopupPageOngoingCallSearchContactGroups = "SearchContactGroups";

        /// <summary>
        /// Count of users who are active in the ongoing call
        /// </summary>
        public const string IntercomPopupPageOngoingCallUserCount = "DynamicGroupIntercomOngoingCallUserCount";
        /// <summary>
        /// A list container for ongoing call users
        /// </summary>
        public const string IntercomPopupPageOngoingCallParticipantsList = "DynamicGroupIntercomOngoingCallParticipantsList";
        /// <summary>
        /// Each participant can have three more states, Ringing or Off hook
        /// </summary>
        public const string IntercomPopupPageOngoingCallParticipant = "Participant";
        /// <summary>
        /// A contact name fetched from Outlook
        /// </summary>
        public const string IntercomPopupPageOngoingCallParticipantContactName = "SearchContactName";
        /// <summary>
        /// Participant connected state used widely
        /// </summary>
        public const string IntercomPopupPageOngoingCallParticipantConnectedStatus = "OngoingCallMemberStatus-Connected";
        /// <summary>
        /// Participant ringing state at the initial phase of outbound call
        /// </summary>
        public const string IntercomPopupPageOngoingCallParticipantRingingStatus = "OngoingCallMemberStatus-Ringing";

        /// <summary>
        /// Active connected state for the ongoing call someone has been added to
        /// </summary>
        public const string IntercomPopupPageOngoingCallConnectedStatus = "OngoingCallMemberStatus-Connected";
        /// <summary>
        /// After selecting a person to call and going outbound for the call, the call is in ringing state
        /// </summary>
        public const string IntercomPopupPageOngoingCallRingingStatus = "OngoingCallMemberStatus-Ringing";

        /// <summary>
        /// Short value "OngoingCallRemoveUserBtn".
        /// </summary>
        public const string IntercomPopupPageOngoingCallRemoveButton = "OngoingCallRemoveUserBtn";

        /// <summary>
        /// Represents automationIds of ChippedSearchControl who is a composite of the SearchControl
        /// This control has an added dimension over the regular SearchControl as it allows one to
        /// choose one or more search results. And then they can make operations based on the 'chips'
        /// that are in the chipped search panel.
        /// </summary>
        public const string ChippedSearchControlTextBox = "SearchTextBox";
        /// <summary>
        /// Short value "SelectedChips".
        /// </summary>
        public const string ChippedSearchControlChipList = "SelectedChips";
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string ChippedSearchControlResultListContainer = nameof(ChippedSearchControlResultListContainer);
        /// <summary>
        /// Repeated once per chip.
        /// </summary>
        public const string ChippedSearchControlChip = "ChippedSearchChip";

        /// <summary>
        /// Represents automationIds of SearchControl which can be found on predefine Intercom calling,
        /// creating an invitation and create a button
        /// </summary>
        public const string SearchControlTextBox = "SearchTextBox";
        /// <summary>
        /// nameof value, separate from the chipped search container.
        /// </summary>
        public const string SearchControlResultListContainer = nameof(SearchControlResultListContainer);
        /// <summary>
        /// All the search results return into this item list panel
        /// </summary>
        public const string SearchControlResultList = "SearchResults";

        /// <summary>
        /// This is a search text entry box
        /// </summary>
        public const string SearchTextBox = "SearchTextBox";

        /// <summary>
        /// This is a search result list panel/container/user-control
        /// </summary>
        public const string SearchResultList = "SearchResultList";
        /// <summary>
        /// This is a main button to pick this contact
        /// </summary>
        public const string SearchResultPageMainButton = "SearchResultMainButton";

        /// <summary>
        /// Outlook search error text and the link to turn it off
        /// </summary>
        public const string SearchResultOutlookMessage = nameof(SearchResultOutlookMessage);
        /// <summary>
        /// The value drops the "Link" suffix of the member name.
        /// </summary>
        public const string SearchResultOutlookMessageOffLink = "SearchResultOutlookMessageOff";
        /// <summary>
        /// The value drops the "Link" suffix of the member name.
        /// </summary>
        public const string SearchResultOutlookMessageDisableLink = "SearchResultOutlookMessageDisable";

        /// <summary>
        /// View button for opening up the person's contact page
        /// </summary>
        public const string SearchResultPageViewButton = nameof(SearchResultPageViewButton);
        /// <summary>
        /// Call button for making an outgoing call to the cotact
        /// </summary>
        public const string SearchResultPageCallButton = nameof(SearchResultPageCallButton);

        /// <summary>
        /// Main description portion of the button
        /// <paramref name="SearchResultPageButtonContentText"/> Label of the contact
        /// <paramref name="SearchResultPageButtonCallType"/> Grey text below describing whether it is a Line type contact or CDT type contact
        /// </summary>
        public const string SearchResultPageButtonContentText = "SearchResultPageButtonContentText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string SearchResultPageButtonCallType = "SearchResultPageButtonCallType";
        /// <summary>
        /// View button for opening up the person's contact page
        /// default hidden unless highlighted
        /// </summary>
        public const string SearchResultPageButtonViewButton = "SearchResultPageViewButton";
        /// <summary>
        /// Call button for making an outgoing call to the cotact
        /// default hidden unless highlighted
        /// </summary>
        public const string SearchResultPageButtonCallButton = "SearchResultPageCallButton";

        /// <summary>
        /// Selected header and body
        /// <paramref name="SearchResultPageContactHeaderText"/> Header which has display name
        /// <paramref name="SearchResultPageContactNumberText"/> body with the phone number of preferred/default contact
        /// and would have a button to call the phone number.
        /// </summary>
        public const string SearchResultPageContactHeaderText = nameof(SearchResultPageContactHeaderText);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string SearchResultPageContactNumberText = nameof(SearchResultPageContactNumberText);
        /// <summary>
        /// Shares "SearchResultPageCallButton" with SearchResultPageButtonCallButton.
        /// </summary>
        public const string SearchResultPageContactCallButton = "SearchResultPageCallButton";

        /// <summary>
        /// Selected header and body for intercom
        /// <paramref name="SearchResultPageIntercomFullNameText"/> Header which has display name
        /// <paramref name="SearchResultPageIntercomGroupsText"/> body with group details for the intercom
        /// </summary>
        public const string SearchResultPageIntercomFullNameText = "SearchResultPageIntercoFullNameText";
        /// <summary>
        /// nameof value, while the full name id above is a literal with a different spelling
        /// ("Interco").
        /// </summary>
        public const string SearchResultPageIntercomGroupsText = nameof(SearchResultPageIntercomGroupsText);

        /// <summary>
        /// Global search is unique in that it has a contact result button that shows the search query was
        /// successful for finding someone in your 'contacts'.  The following are the elements that make up
        /// the button.
        /// </summary>
        public const string GlobalSearchContactButtonContactResultHeader = nameof(GlobalSearchContactButtonContactResultHeader);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string GlobalSearchContactButtonContactPreferredNumber = nameof(GlobalSearchContactButtonContactPreferredNumber);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string GlobalSearchContactButtonLabel = nameof(GlobalSearchContactButtonLabel);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string GlobalSearchContactButtonContent = nameof(GlobalSearchContactButtonContent);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string GlobalSearchContactButtonOnlineState = nameof(GlobalSearchContactButtonOnlineState);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string GlobalSearchContactButtonStatus = nameof(GlobalSearchContactButtonStatus);

        /// <summary>
        /// MessageDialog
        /// This is a generic pop up dialog that prompts something notification-ish to let users have
        /// next move.
        /// </summary>
        public const string MessageDialog = "MessageDialog";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string DeleteCdtDialogPart = "DeleteCdtDialogPart";
        /// <summary>
        /// nameof value, distinct from MessageDialogMessageText.
        /// </summary>
        public const string MessageDialogMessage = nameof(MessageDialogMessage);
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string MessageDialogTitleText = "MessageDialogTitleText";
        /// <summary>
        /// The main message text section
        /// </summary>
        public const string MessageDialogMessageText = "MessageDialogMessageText";
        /// <summary>
        /// The seconds count down on the console signal removed dialog
        /// </summary>
        public const string MessageDialogCountDownSecondsText = "MessageDialogCountDownSecondsText";

        /// <summary>
        /// The value reads "MessageDialogMutliLineLessage"; tests must use it letter for letter.
        /// </summary>
        public const string MessageDialogMultiLineMessage = "MessageDialogMutliLineLessage";
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string MultiLineMessageDialogTitleText = nameof(MultiLineMessageDialogTitleText);
        /// <summary>
        /// Short value "MessageMultiLineTextBold".
        /// </summary>
        public const string MultiLineMessageDialogBoldMessageText = "MessageMultiLineTextBold";
        /// <summary>
        /// Short value "MessageMultiLineTextNormal".
        /// </summary>
        public const string MultiLineMessageDialogNormalMessageText = "MessageMultiLineTextNormal";

        /// <summary>
        /// Cancel and close the dialog. It just ignores the dialog without any action.
        /// </summary>
        public const string MessageDialogCancelButton = "MessageDialogCancelButton";
        /// <summary>
        /// This is normally a button to user accept button to opertor
        /// </summary>
        public const string MessageDialogSubmitButton = "MessageDialogSubmitButton";
        /// <summary>
        /// Acknowledging of the dialog
        /// </summary>
        public const string MessageDialogOkButton = "MessageDialogOkButton";
        /// <summary>
        /// Escape from the call center while the current call will be dissolved
        /// </summary>
        public const string MessageDialogShutdownButton = "MessageDialogShutdownButton";
        /// <summary>
        /// Yes answer moving forward accept with the dialog
        /// </summary>
        public const string MessageDialogYesButton = "MessageDialogYesButton";
        /// <summary>
        /// No answer dismissing the dialog
        /// </summary>
        public const string MessageDialogNoButton = "MessageDialogNoButton";
        /// <summary>
        /// Turn off all (notification) sounds belonging to the connection on the current trader button
        /// </summary>
        public const string MessageDialogClearOnThisPageButton = nameof(MessageDialogClearOnThisPageButton);
        /// <summary>
        /// Turn off all (notification) sounds belonging to the connection on any button pages
        /// </summary>
        public const string MessageDialogClearOnAllPagesButton = nameof(MessageDialogClearOnAllPagesButton);
        /// <summary>
        /// When the console stop logging in temp without login again, this button is to be pressed 
        /// in order to login while logging out
        /// </summary>
        public const string MessageDialogReloginBeDisconnectButton = "MessageDialogReloginBeDisconnectButton";
        /// <summary>
        /// When the console is lost connection to the service, this button is to be pressed 
        /// in order to reconnecting before getting bump out when logging in
        /// </summary>
        public const string MessageDialogReloadButton = "MessageDialogReloadButton";

        /// <summary>
        /// When the CBS has been updated, this button is to be pressed in order to restart the console.
        /// </summary>
        public const string MessageDialogDismissButton = "MessageDialogDismissButton";

        /// <summary>
        /// When not registered on site, this button is to be pressed in order to exit the console.
        /// </summary>
        public const string MessageDialogExitBeDisconnectButton = "MessageDialogExitBeDisconnectButton";

        #region ConfirmDialog

        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string DeleteCdtMessageDialogBeforeBoldMessageText = "DeleteCdtMessageDialogBeforeBoldMessageText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string DeleteCdtMessageDialogBoldMessageText = "DeleteCdtMessageDialogBoldMessageText";
        /// <summary>
        /// Literal value equal to the member name.
        /// </summary>
        public const string DeleteCdtMessageDialogAfterBoldMessageText = "DeleteCdtMessageDialogAfterBoldMessageText";

        #endregion ConfirmDialog

        #region InputDialog
        /// <summary>
        /// Input dialog is a message dialog to request user input text
        /// Common use of this are intercom or creating broadcast groups
        /// </summary>
        public const string InputMessageDialogTextBox = "MessageDialogInputTextBox";

        /// <summary>
        /// Input dialog is a message dialog to request user input state change.
        /// If user enters wrong text, error text will prompt. Otherwise, submit button
        /// will redirect to next steps.
        /// </summary>
        public const string InputMessageDialogErrorText = "MessageDialogInputErrorText";
        #endregion InputDialog

        #region ViewDialog
        /// <summary>
        /// View dialog is a message dialog to allow user copy contents of message.
        /// Common use of this is As a Host Config
        /// </summary>
        public const string ViewMessageDialogOkButton = "OkBtn";

        /// <summary>
        /// View dialog is a message dialog to allow user copy contents of message.
        /// Common use of this is As a Host Config
        /// </summary>
        public const string ViewMessageDialogCancelButton = "CancelBtn";
        #endregion

        #region Autocomplete controls
        /// <summary>
        /// This is a text entry component to enter 10 digit phone number or line appearance
        /// </summary>
        public const string AutoCompleteTextBox = nameof(AutoCompleteTextBox);
        /// <summary>
        /// Shares "AutoCompleteCaret" with CreateAnInvitationPageSelectListButton.
        /// </summary>
        public const string AutoCompleteTextBoxCaret = "AutoCompleteCaret";
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AutoCompleteTextBoxText = nameof(AutoCompleteTextBoxText);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string AutoCompleteTextBoxDropDown = nameof(AutoCompleteTextBoxDropDown);
        /// <summary>
        /// Shares "TargetContextMenuListBox" with
        /// CreateAnInvitationPagePageSelectListContextListBox.
        /// </summary>
        public const string AutoCompleteTextBoxDropDownListBox = "TargetContextMenuListBox";
        #endregion

        #region Exit Compliance
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string ExitComplianceProgressViewPage = nameof(ExitComplianceProgressViewPage);
        /// <summary>
        /// nameof value; "Tb" marks a text block.
        /// </summary>
        public const string ExitComplianceProgressViewPercentageTb = nameof(ExitComplianceProgressViewPercentageTb);
        #endregion

        #region Diagnose
        /// <summary>
        /// The diagnose ids use nameof values.
        /// </summary>
        public const string DiagnosePage = nameof(DiagnosePage);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DiagnosePageVirtualButtonBoardButton = nameof(DiagnosePageVirtualButtonBoardButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DiagnosePageVirtualCloudHubButton = nameof(DiagnosePageVirtualCloudHubButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DiagnosePageReLoginButton = nameof(DiagnosePageReLoginButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DiagnosePageRecordingIndicator = nameof(DiagnosePageRecordingIndicator);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DiagnosePageExitButton = nameof(DiagnosePageExitButton);
        /// <summary>
        /// Shared "SimpleChildWindowCloseButton" value.
        /// </summary>
        public const string DiagnosePageCloseButton = "SimpleChildWindowCloseButton";
        #endregion

        #region Virtual Button Board
        /// <summary>
        /// The lower case "dramenixTitle" differs from TraderWindowPageTitleText ("DramenixTitle").
        /// The comparison is case sensitive, so the two do not match each other.
        /// </summary>
        public const string VirtualButtonBoardDrameNixTitle = "dramenixTitle";

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualButtonBoardPage = nameof(VirtualButtonBoardPage);

        /// <summary>
        /// Short value "ButtonDisplay".
        /// </summary>
        public const string VirtualButtonBoardLed = "ButtonDisplay";
        /// <summary>
        /// Text lines one to four follow the "LineNText" pattern.
        /// </summary>
        public const string VirtualButtonBoardText1 = "Line1Text";
        /// <summary>
        /// Second text line.
        /// </summary>
        public const string VirtualButtonBoardText2 = "Line2Text";
        /// <summary>
        /// Third text line.
        /// </summary>
        public const string VirtualButtonBoardText3 = "Line3Text";
        /// <summary>
        /// Fourth text line.
        /// </summary>
        public const string VirtualButtonBoardText4 = "Line4Text";

        /// <summary>
        /// "SoftButton" is repeated once per soft button.
        /// </summary>
        public const string VirtualButtonBoardButton = "SoftButton";

        /// <summary>
        /// Short value "LedLHS".
        /// </summary>
        public const string VirtualButtonBoardLedLhs = "LedLHS";
        /// <summary>
        /// Short value "LedRHS".
        /// </summary>
        public const string VirtualButtonBoardLedRhs = "LedRHS";
        /// <summary>
        /// Short value "LedMic".
        /// </summary>
        public const string VirtualButtonBoardLedMic = "LedMic";
        /// <summary>
        /// Short value "LedIndicator".
        /// </summary>
        public const string VirtualButtonBoardLedIndicator = "LedIndicator";

        /// <summary>
        /// Short value "ButtonHandset".
        /// </summary>
        public const string VirtualButtonBoardButtonHandset = "ButtonHandset";
        /// <summary>
        /// Short value "ButtonTransfer".
        /// </summary>
        public const string VirtualButtonBoardButtonTransfer = "ButtonTransfer";
        /// <summary>
        /// Short value "ButtonHold".
        /// </summary>
        public const string VirtualButtonBoardButtonHold = "ButtonHold";
        /// <summary>
        /// Short value "ButtonRelease".
        /// </summary>
        public const string VirtualButtonBoardButtonRelease = "ButtonRelease";
        /// <summary>
        /// Short value "ButtonToggle".
        /// </summary>
        public const string VirtualButtonBoardButtonToggle = "ButtonToggle";
        /// <summary>
        /// Short value "ButtonUpArrow".
        /// </summary>
        public const string VirtualButtonBoardButtonUpArrow = "ButtonUpArrow";
        /// <summary>
        /// Short value "ButtonDownArrow".
        /// </summary>
        public const string VirtualButtonBoardButtonDownArrow = "ButtonDownArrow";
        /// <summary>
        /// Short value "ButtonMenu".
        /// </summary>
        public const string VirtualButtonBoardButtonMenu = "ButtonMenu";
        /// <summary>
        /// Short value "Ticker".
        /// </summary>
        public const string VirtualButtonBoardTicker = "Ticker";
        /// <summary>
        /// Short value "PageNo".
        /// </summary>
        public const string VirtualButtonBoardPageNumber = "PageNo";
        /// <summary>
        /// Shares "PART_Close" with the trader window and virtual cloud hub close buttons. Scope
        /// the search to the virtual button board window.
        /// </summary>
        public const string VirtualButtonBoardCloseButton = "PART_Close";
        #endregion

        #region Virtual Cloud Hub
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayLeft = nameof(VirtualCloudHubDisplayLeft);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayRight = nameof(VirtualCloudHubDisplayRight);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplay = nameof(VirtualCloudHubDisplay);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayTitle = nameof(VirtualCloudHubDisplayTitle);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonStackLeft = nameof(VirtualCloudHubDisplayButtonStackLeft);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonStackRight = nameof(VirtualCloudHubDisplayButtonStackRight);

        /// <summary>
        /// nameof keeps the trailing "_", so the value is a prefix that takes an index suffix.
        /// </summary>
        public const string VirtualCloudHubButton_ = nameof(VirtualCloudHubButton_);

        /// <summary>
        /// Prefix form with a trailing "_"; the id below without the underscore is a separate,
        /// whole id.
        /// </summary>
        public const string VirtualCloudHubDisplayRow_ = nameof(VirtualCloudHubDisplayRow_);
        /// <summary>
        /// Whole id without the suffix.
        /// </summary>
        public const string VirtualCloudHubDisplayRow = nameof(VirtualCloudHubDisplayRow);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubVolumeSettingButton = nameof(VirtualCloudHubVolumeSettingButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubVolumeUpButton = nameof(VirtualCloudHubVolumeUpButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubVolumeDownButton = nameof(VirtualCloudHubVolumeDownButton);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubSimpleCallWellText = nameof(VirtualCloudHubSimpleCallWellText);

        /// <summary>
        /// The value says "CallWell" where the member says "DisplayRow".
        /// </summary>
        public const string VirtualCloudHubDisplayRowLabelText = "VirtualCloudHubCallWellLabelText";
        /// <summary>
        /// The value says "CallWell" where the member says "DisplayRow".
        /// </summary>
        public const string VirtualCloudHubDisplayRowInfoText = "VirtualCloudHubCallWellInfoText";
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubCallWellInfoOneText = nameof(VirtualCloudHubCallWellInfoOneText);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubCallWellInfoTwoText = nameof(VirtualCloudHubCallWellInfoTwoText);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubCallWellInfoThreeText = nameof(VirtualCloudHubCallWellInfoThreeText);
        /// <summary>
        /// The value says "CallWell" where the member says "DisplayRow".
        /// </summary>
        public const string VirtualCloudHubDisplayRowLeftIcon = "VirtualCloudHubCallWellLeftIcon";
        /// <summary>
        /// The value says "CallWell" where the member says "DisplayRow".
        /// </summary>
        public const string VirtualCloudHubDisplayRowRightIcon = "VirtualCloudHubCallWellRightIcon";

        /// <summary>
        /// The value ends in "RowLeft" while the member ends in "ButtonLeft".
        /// </summary>
        public const string VirtualCloudHubDuoDisplayButtonLeft = "VirtualCloudHubDuoDisplayRowLeft";
        /// <summary>
        /// The value ends in "RowRight" while the member ends in "ButtonRight".
        /// </summary>
        public const string VirtualCloudHubDuoDisplayButtonRight = "VirtualCloudHubDuoDisplayRowRight";

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButton = nameof(VirtualCloudHubDisplayButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonText = nameof(VirtualCloudHubDisplayButtonText);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonLabel = nameof(VirtualCloudHubDisplayButtonLabel);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonDetail = nameof(VirtualCloudHubDisplayButtonDetail);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonLeftIcon = nameof(VirtualCloudHubDisplayButtonLeftIcon);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonLeftInfo = nameof(VirtualCloudHubDisplayButtonLeftInfo);
        /// <summary>
        /// Right icons are numbered from 0.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonRightIcon0 = nameof(VirtualCloudHubDisplayButtonRightIcon0);
        /// <summary>
        /// Second right icon, index 1.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonRightIcon1 = nameof(VirtualCloudHubDisplayButtonRightIcon1);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonRightInfo = nameof(VirtualCloudHubDisplayButtonRightInfo);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDisplayButtonHistoryType = nameof(VirtualCloudHubDisplayButtonHistoryType);


        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonTextLeft = nameof(VirtualCloudHubNavigationButtonTextLeft);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonTextMiddle = nameof(VirtualCloudHubNavigationButtonTextMiddle);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonTextRight = nameof(VirtualCloudHubNavigationButtonTextRight);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonLeft = nameof(VirtualCloudHubNavigationButtonLeft);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonMiddle = nameof(VirtualCloudHubNavigationButtonMiddle);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubNavigationButtonRight = nameof(VirtualCloudHubNavigationButtonRight);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubHandsetStatus = nameof(VirtualCloudHubHandsetStatus);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubDialPad = nameof(VirtualCloudHubDialPad);
        /// <summary>
        /// Prefix ending with "_" whose value says "NumberPad" rather than "DialPad". A key suffix
        /// is appended before an exact lookup.
        /// </summary>
        public const string VirtualCloudHubDialPadButton_ = "VirtualCloudHubNumberPadButton_";

        /// <summary>
        /// Function buttons are numbered from 1.
        /// </summary>
        public const string VirtualCloudHubFunctionButton1 = nameof(VirtualCloudHubFunctionButton1);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubFunctionButton2 = nameof(VirtualCloudHubFunctionButton2);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubFunctionButton3 = nameof(VirtualCloudHubFunctionButton3);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubLeftHandsetButton = nameof(VirtualCloudHubLeftHandsetButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubMicrophoneButton = nameof(VirtualCloudHubMicrophoneButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubRightHandsetButton = nameof(VirtualCloudHubRightHandsetButton);

        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubHoldButton = nameof(VirtualCloudHubHoldButton);
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string VirtualCloudHubHangUpButton = nameof(VirtualCloudHubHangUpButton);

        /// <summary>
        /// Shared "PART_Close" value; scope the search to the cloud hub window.
        /// </summary>
        public const string VirtualCloudHubCloseButton = "PART_Close";

        #endregion Virtual Cloud Hub
        #region Dynamic Neighbors Settings
        /// <summary>
        /// nameof value.
        /// </summary>
        public const string DynamicNeighborsPage = nameof(DynamicNeighborsPage);

        /// <summary>
        /// Shared "SettingsCloseBlk" value.
        /// </summary>
        public const string DynamicNeighborsPageCloseButton = "SettingsCloseBlk";

        /// <summary>
        /// Short value "DynamicNeighborsChippedSearch".
        /// </summary>
        public const string DynamicNeighborsPageChippedSearch = "DynamicNeighborsChippedSearch";
        /// <summary>
        /// The generic "SelectedUserChip" should be searched inside this page.
        /// </summary>
        public const string DynamicNeighborsPageSelectedUserChip = "SelectedUserChip";
        /// <summary>
        /// The generic "SearchChipName" should be searched inside this page.
        /// </summary>
        public const string DynamicNeighborsPageSearchChipName = "SearchChipName";
        /// <summary>
        /// Short value "RemoveChip".
        /// </summary>
        public const string DynamicNeighborsPageRemoveSelectedChipButton = "RemoveChip";

        /// <summary>
        /// Repeated once per search result.
        /// </summary>
        public const string DynamicNeighborsPageChippedSearchResultName = "SearchNeighborName";
        /// <summary>
        /// Repeated once per search result.
        /// </summary>
        public const string DynamicNeighborsPageChippedSearchResultGroups = "SearchNeighborGroups";

        /// <summary>
        /// Short value "AddNeighbors".
        /// </summary>
        public const string DynamicNeighborsPageAddNeighborsButton = "AddNeighbors";

        /// <summary>
        /// Short value "AnyNeighborToggle".
        /// </summary>
        public const string DynamicNeighborsPageAnyNeighborToggle = "AnyNeighborToggle";
        /// <summary>
        /// Short value "NeighborsSave".
        /// </summary>
        public const string DynamicNeighborsPageSaveButton = "NeighborsSave";

        /// <summary>
        /// Repeated once per neighbor row.
        /// </summary>
        public const string DynamicNeighborsPageToggleNeighbor = "NeighborToggle";
        /// <summary>
        /// Repeated once per neighbor row.
        /// </summary>
        public const string DynamicNeighborsPageNeighborName = "NeighborName";
        /// <summary>
        /// Repeated once per neighbor row.
        /// </summary>
        public const string DynamicNeighborsPageRemoveNeighbor = "RemoveNeighbor";
        /// <summary>
        /// Short value "NeighborsList".
        /// </summary>
        public const string DynamicNeighborsPageNeighborList = "NeighborsList";

        #endregion Dynamic Neighbors Settings

        /// <summary>
        /// The value spells out "ActivityRecordIdentifier", as the trader button's hidden
        /// identifier id does.
        /// </summary>
        public const string CallWellArIdentifier = "CallWellActivityRecordIdentifier";

    }
}
