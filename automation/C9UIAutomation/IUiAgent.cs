/*
 * Declares the agent through which a test drives the trader application. It exposes the running
 * Process, the input mode, and start, focus and login state. Its getters return page objects for
 * the main window, the two auxiliary windows, panels, settings, history and the device call wells.
 * Call wells can be fetched per device or by label or predicate, and the Try forms return a bool
 * with the page in an out parameter.
 */
using System;
using System.Diagnostics;

using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

namespace C9UIAutomation
{
    public interface IUiAgent
    {
        Process Process { get; }
        /// <summary>
        /// Settable; element and action types take an InputMode to choose mouse or touch input.
        /// </summary>
        InputMode InputMode { get; set; }
        bool IsStarted { get; }
        bool IsVirtualCloudHubPageOpened { get; }
        bool IsVirtualButtonBoardPageOpened { get; }
        bool HasFocus();
        void SetFocus();
        bool IsLoggedIn();
        ITraderWindowPage GetTraderWindowPage();
        IVirtualCloudHubPage GetVirtualCloudHubPage();
        bool HasVirtualCloudHubPage();
        void CloseVirtualCloudHubWindow();
        IVirtualButtonBoardPage GetVirtualButtonBoardPage();
        bool HasVirtualButtonBoardPage();
        void CloseVirtualButtonBoardWindow();
        IWindowPage GetCurrentWindowPage();
        ILoginPage GetLoginPage();
        void Login(string username, string password);
        ILoginSettingsPage GetLoginSettingsPage();
        ISidePanelPage GetSidePanelPage();
        ITraderButtonPadPage GetTraderButtonPadPage();
        IPaginationPage GetPaginationPage();
        IGlobalSearchPage GetGlobalSearchPage();
        IDoNotDisturbPage GetDndPage();
        IMasterVolumePage GetMasterVolumePage();
        ISettingsPage GetSettingsPage();
        IDeviceCallWellPage GetLeftHandsetCallWellPage();
        IDeviceCallWellPage GetMicrophoneCallWellPage();
        IDeviceCallWellPage GetRightHandsetCallWellPage();
        IDeviceCallWellPage GetCallWellPage(DeviceType device);
        IDeviceCallWellPage FindCallWellPage(string label);
        IDeviceCallWellPage FindCallWellPage(Func<IDeviceCallWellPage, bool> match);
        bool TryFindCallWellPage(string label, out IDeviceCallWellPage callWellPage);
        bool TryFindCallWellPage(Func<IDeviceCallWellPage, bool> match, out IDeviceCallWellPage callWellPage);
        IHistoryPage GetHistoryPage();
    }

    public enum InputMode
    {
        Mouse,
        Touch
    }

    /// <summary>
    /// Keep these numbers: they match the Win32 ShowWindow command values, from SW_HIDE (0) to
    /// SW_FORCEMINIMIZE (11).
    /// </summary>
    public enum WindowShowMode
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNormalNotActive = 4,
        Show = 5,
        Minimize = 6,
        ShowMinimizedNotActive = 7,
        ShowNotActive = 8,
        Restore = 9,
        ShowDefault = 10,
        ForceMinimized = 11
    }
}
