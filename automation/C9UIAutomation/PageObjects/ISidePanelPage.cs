/*
 * Controls the side panel: pagination, global search, history, community, settings, do-not-disturb
 * and master volume views, call actions, and a close-all. Each view has a Get, an Open, a Close
 * and an is-open check. Community and do-not-disturb also expose their button tooltip.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ISidePanelPage : IPageBase
    {
        IPaginationPage GetPaginationPage();
        IPaginationPage OpenPagination();
        void ClosePagination();
        bool IsPaginationPageOpened();

        IGlobalSearchPage GetGlobalSearchPage();
        IGlobalSearchPage OpenGlobalSearch();
        void CloseGlobalSearch();
        bool IsGlobalSearchOpen();

        IHistoryPage GetHistoryPage();
        IHistoryPage OpenHistory();
        void CloseHistory();
        bool IsHistoryPageOpened();

        ICommunityPage GetCommunityPage();
        ICommunityPage OpenCommunity();
        void CloseCommunity();
        bool IsCommunityPageOpened();
        string GetCommunityButtonToolTip();

        ISettingsPage GetSettingsPage();
        ISettingsPage OpenSettings();
        void CloseSettings();
        bool IsSettingsPageOpened();

        IDoNotDisturbPage GetDoNotDisturbPage();
        IDoNotDisturbPage OpenDoNotDisturb();
        void CloseDoNotDisturb();
        bool IsDoNotDisturbOpened();
        string GetDoNotDisturbButtonToolTip();

        IMasterVolumePage GetMasterVolumePage();
        IMasterVolumePage OpenMasterVolume();
        void CloseMasterVolume();
        bool IsMasterVolumeOpened();
        /// <summary>
        /// Mute state is readable here as well, next to IMasterVolumePage.IsMuted.
        /// </summary>
        bool IsMasterVolumeMuteOn();

        /// <summary>
        /// Takes a SidePanelButtons value; HangUp, ReleaseAllCalls and CloseAll return nothing.
        /// </summary>
        bool IsButtonAvailable(SidePanelButtons button);
        void HangUp();
        void ReleaseAllCalls();
        void CloseAll();
    }
}
