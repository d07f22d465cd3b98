/*
 * Gathers fixed durations for the UI automation's waits, polls and timeouts as compile-time
 * constants, mostly in milliseconds. Because they are const, each value is copied into the calling
 * code when it compiles, so changing one means rebuilding the assemblies that use it. Being const
 * also lets them serve as default parameter values, as SelectionListBoxElement does with
 * PageTimeOutMilliseconds.
 */
namespace C9UIAutomation.Constants
{
    public static class TimeOuts
    {
        /// <summary>
        /// The implicit wait and the element, enable, toggle and page timeouts are all 10000 ms, or
        /// ten seconds; none refers to another, so each must be edited on its own.
        /// </summary>
        public const int ImplicitWaitMilliseconds = 10000;

        public const int ElementTimeOutMilliseconds = 10000;

        public const int ElementEnableTimeOutMilliseconds = 10000;

        public const int ElementSetFocusTimeOutMilliseconds = 5000;

        public const int ElementToggleTimeOutMilliseconds = 10000;

        public const int PageTimeOutMilliseconds = 10000;

        /// <summary>
        /// SetFocusWait (2000 ms) is separate from ElementSetFocusTimeOut (5000 ms) above, and the
        /// two are not linked.
        /// </summary>
        public const int SetFocusWaitMilliseconds = 2000;

        /// <summary>
        /// At 100 ms this is the shortest value here.
        /// </summary>
        public const int MouseMoveWaitMilliseconds = 100;

        public const int WindowsReactionWaitMilliSeconds = 250;

        public const int WaitForListToFilterMilliSeconds = 250;

        public const int SplashScreenWaitMilliseconds = 10000;

        public const int LoginPendingToInProgressWaitMilliseconds = 2000;

        /// <summary>
        /// 2 * 60 * 1000 evaluates at compile time to 120000 ms, or two minutes; the same
        /// expression sets the controls-enabled and logout timeouts.
        /// </summary>
        public const int LoginInProgressTimeoutMilliseconds = 2 * 60 * 1000;

        public const int LoginControlsEnabledTimeoutMilliseconds = 2 * 60 * 1000;

        public const int LogoutTimeoutMilliseconds = 2 * 60 * 1000;

        public const int SettingsCloseButtonEnabledTimeoutMilliseconds = 5000;

        public const int SettingsCloseMilliseconds = 10000;

        public const int SettingsOpenMilliseconds = 5000;

        public const int AudioSettingsSelectDefaultDeviceTimeOutMilliseconds = 5000;

        public const int SidePanelButtonClickRepeatMilliseconds = 5000;

        public const int ChainablePageButtonEnabledTimeoutMilliseconds = 2 * 60 * 1000;

        public const int DialNumberTimeOutMilliseconds = 5000;

        public const int CdtWaitForCallToStartTimeOutMilliseconds = 15000;

        public const int OpenDialPadTimeOutMilliseconds = 10000;

        public const int ExitEditModeMilliseconds = 10000;

        public const int GetCdtIncomingCallMilliseconds = 5000;

        public const int GoInHoldTimeoutMilliseconds = 5000;

        public const int FreeLineAppearanceTimeoutMilliseconds = 5000;

        /// <summary>
        /// Unlike its neighbours this counts seconds: 3 * 60 = 180, so multiply by 1000 wherever
        /// milliseconds are expected.
        /// </summary>
        public const int TransferHoldToHoldSeconds = 3 * 60;

        /// <summary>
        /// 5 * 60 * 1000 = 300000 ms, or five minutes, the longest value here.
        /// </summary>
        public const int TerminateSessionCdtInterruptedCallMilliseconds = 5 * 60 * 1000;

        public const int OpenMasterVolumeTimeoutMilliseconds = 5000;

        public const int GlobalSearchStartWaitMilliseconds = 750;

        public const int GlobalSearchStopWaitMilliseconds = 2000;

        public const int GlobalSearchCloseWaitMilliseconds = 2000;

        public const int GlobalSearchWaitMilliseconds = 5000;

        public const int SpeedDialsSearchWaitMilliseconds = 2000;

        public const int IntercomOngoingCallSearchWaitMilliseconds = 2000;

        public const int IntercomNewCallSearchWaitMilliseconds = 2000;

        public const int CommunitySearchWaitInMilliseconds = 7000;

        /// <summary>
        /// Chipped search has a 2000 ms delay and a separate 1000 ms wait.
        /// </summary>
        public const int ChippedSearchDelayMilliseconds = 2000;

        public const int ChippedSearchWaitMilliseconds = 1000;

        public const int SearchDelayMilliseconds = 2000;

        public const int PopulateListWaitMilliseconds = 5000;

        public const int ExpandCollapseWaitMilliseconds = 2000;

        public const int AutoCompleteExpandCollapseWaitMilliseconds = 5000;

        public const int GetDataWaitMilliseconds = 1500;

        public const int WaitForNotificationMilliseconds = 5000;

        public const int WaitForNotificationRetrievalMilliseconds = 1000;

        public const int WaitForNotificationToClearMilliseconds = 10000;

        public const int SwitchBetweenChainablePagesTimeOutMilliseconds = 3000;

        /// <summary>
        /// 60000 ms, or one minute, shared by this wait and the next three.
        /// </summary>
        public const int WaitForCommunityPageToLoadTimeOutMilliseconds = 60000;

        public const int WaitForCommunityConnectionsPageMilliSeconds = 60000;

        public const int WaitForSidePanelButtonTimeOutMilliseconds = 60000;

        public const int WaitForAllButtonsIdleTimeoutMilliseconds = 60000;

        public const int WaitForSidePanelToCloseTimeOutMilliseconds = 3000;

        public const int WaitForCommunityPageToFinishSlidingMilliSeconds = 10000;

        public const int WaitForButtonPageToLoadMilliseconds = 30000;

        public const int OpenCoverRequiredWaitTimeOutMilliseconds = 70000;

        public const int WaitForCommunityInviteButtonEnabledMilliseconds = 5000;

        public const int WaitForConnectionsListFirstItemMilliseconds = 5000;

        public const int WaitForContactsPageMilliseconds = 15000;

        public const int WaitForContactsPageClosingMilliseconds = 15000;

        public const int ButtonStateUpdateMilliseconds = 15000;

        public const int AddGroupButtonEnableTimeoutMilliseconds = 5000;

        /// <summary>
        /// It equals the other two-minute values but is only a number; nothing in this class
        /// enforces it as a cap on them.
        /// </summary>
        public const int MaximumTimeOutMilliseconds = 2 * 60 * 1000; // 2 minutes

        public const int ChainablePageTypeTimeOutMilliseconds = 5000;

        public const int RingDownWaitForCallToStartTimeOutMilliseconds = 5000;

        /// <summary>
        /// Not the same as WaitingForContextMenuToOpenTimeOutInMilliseconds below, which is 1000
        /// ms, though the names differ only slightly.
        /// </summary>
        public const int WaitForContextMenuToOpenTimeOutMilliseconds = 5000;

        public const int WaitForOneSecondTimeOutMilliseconds = 1000;

        public const int WaitForTouchModeSwitchTimeOutMilliseconds = 5000;

        public const int ButtonSettingsCloseMilliseconds = 5000;

        /// <summary>
        /// This name, like the two function-button names at the end, states no unit.
        /// </summary>
        public const int WaitForCdtDivertIconToLoad = 3000;

        public const int WaitForBackendToAcknowledgeChangesTimeOutMilliseconds = 1000;

        public const int WaitingForContextMenuToOpenTimeOutInMilliseconds = 1000;

        public const int WaitingForContextMenuToClosedTimeOutInMilliseconds = 1000;

        public const int WaitForMainWindowToLoadTimeOutInMilliseconds = 5000;

        public const int WaitingForNewActivityRecordsTimeoutInMilliseconds = 30000;

        public const int WaitForFunctionButtonAssignmentToUpdate = 6000;

        public const int WaitForFunctionButtonStateToUpdate = 1000;
    }
}
