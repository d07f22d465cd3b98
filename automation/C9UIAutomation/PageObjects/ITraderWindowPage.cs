/*
 * Models the main trader window, extending IWindowPage with status indicators, user and version
 * details, and getters for the login page, notifications, side panel, button pad, call wells,
 * dialogs, diagnostics and neighbor settings. Each status value has a matching Has check. Window
 * size and mode are set through ResizeToPageNumber and SetWindowMode.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices;

using DrameNix.Common.Automation;
using C9UIAutomation.Constants;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderWindowPage : IWindowPage
    {
        bool HasCloudhubUpdateStatus { get; }
        bool HasVersionManagerUpdateStatus { get; }

        /// <summary>
        /// Returns the LED color as int. <see cref="CloudhubUpdateStatus"/> for specific types.
        /// </summary>
        int CloudHubUpdateStatus { get; }

        /// <summary>
        /// Returns the LED color as int. <see cref="VersionManagerUpdateStatus"/> for specific types.
        /// </summary>
        int VersionManagerUpdateStatus { get; }
        /// <summary>
        /// CdtStatus and PbxStatus are typed values, unlike the two update statuses above, which
        /// come back as int.
        /// </summary>
        bool HasCdtStatus { get; }
        CdtStatus CdtStatus { get; }
        bool HasPbxStatus { get; }
        PbxStepResultLevel PbxStatus { get; }
        /// <summary>
        /// The Has flags report presence, and IsMessageDialogShown is a separate method for the
        /// dialog.
        /// </summary>
        bool HasNotification { get; }
        bool HasMessageDialog { get; }
        bool HasNeighborSetting { get; }

        string FirmName { get; }
        string LastName { get; }
        string FirstName { get; }
        string Version { get; }

        TraderWindowContentType GetTraderWindowContentType();

        bool IsMessageDialogShown();

        ILoginPage GetLoginPage();

        INotificationPage GetNotificationPage();
        /// <summary>
        /// Notifications can be read as one page or as a list, and CloseAllNotifications acts on
        /// all of them.
        /// </summary>
        List<INotificationPage> GetNotificationPages();
        void CloseAllNotifications();

        ISidePanelPage GetSidePanelPage();

        ITraderButtonPadPage GetTraderButtonPadPage();

        /// <summary>
        /// Call wells are looked up per DeviceType.
        /// </summary>
        IDeviceCallWellPage GetCallWellPage(DeviceType device);

        /// <summary>
        /// These pages are also reachable here, beside their getters on ISidePanelPage.
        /// </summary>
        IPaginationPage GetPaginationPage();
        IGlobalSearchPage GetGlobalSearchPage();
        IDoNotDisturbPage GetDoNotDisturbPage();
        IMasterVolumePage GetMasterVolumePage();

        IMessageDialogPage GetMessageDialogPage();

        IDiagnosePage GetDiagnosePage();
        IDiagnosePage OpenDiagnosePage();

        /// <summary>
        /// SetNeighbors defaults enable to true, and AreNeighborsEnabled reads the state back.
        /// </summary>
        INeighborSettingsPage OpenNeighborSettingsPage();
        bool AreNeighborsEnabled();
        void SetNeighbors(bool enable = true);

        ICdtBoxOnAddButtonDialogPage GetCdtBoxOnAddButtonDialogPage();
        /// <summary>
        /// Try form of the getter above: it returns a bool and passes the page back through an out
        /// parameter.
        /// </summary>
        bool TryGetCdtBoxOnAddButtonDialogPage(out ICdtBoxOnAddButtonDialogPage page);

        /// <summary>
        /// Takes the target size as a page count in nPage.
        /// </summary>
        void ResizeToPageNumber(int nPage);

        bool IsTraderButtonSettingsPageOpened();
        ITraderButtonSettingsPage GetTraderButtonSettingsPage();

        IChangeNeighborSettingPage GetChangeNeighborSettingPage();

        bool IsChangeNeighborSettingsViewVisible();

        void SetWindowMode(WindowMode windowMode);

        ICommunityConnectionsButtonPositionViewPage GetConnectionsButtonPositionView();
        bool IsDivertIconVisible();
    }
}
