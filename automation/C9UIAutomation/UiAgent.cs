// Stands in for C9UIAutomation.UiAgent, which the sessions and the instance manager create for a
// client's process id but the parts do not hold: written from IUiAgent and its callers, over the
// page objects of the client's windows.
using System;
using System.Diagnostics;
using System.Linq;

using DrameNix.Common.Automation;
using C9Automation.Instances.Extensions;
using C9UIAutomation.PageObjects;

namespace C9UIAutomation
{
    public class UiAgent : IUiAgent
    {
        private const string VirtualCloudHubTitle = "Virtual CloudHub";
        private const string VirtualButtonBoardTitle = "Virtual Button Board";

        public UiAgent(int processId)
        {
            Process = Process.GetProcessById(processId);
        }

        public Process Process { get; }
        public InputMode InputMode { get; set; }
        public bool IsStarted => Process.IsRunning();
        public bool IsVirtualCloudHubPageOpened => HasWindow(VirtualCloudHubTitle);
        public bool IsVirtualButtonBoardPageOpened => HasWindow(VirtualButtonBoardTitle);

        public bool HasFocus() => Window.HasFocus(Process.MainWindowHandle);

        public void SetFocus() => Window.SetFocus(Process.MainWindowHandle);

        /// <summary>
        /// Logged in while the trader window shows its main view.
        /// </summary>
        public bool IsLoggedIn() => GetTraderWindowPage().GetTraderWindowContentType() == TraderWindowContentType.MainView;

        public ITraderWindowPage GetTraderWindowPage() => new TraderWindowPage(Process, InputMode);

        public IVirtualCloudHubPage GetVirtualCloudHubPage() => new VirtualCloudHubPage(Process);

        public bool HasVirtualCloudHubPage() => HasWindow(VirtualCloudHubTitle);

        public void CloseVirtualCloudHubWindow() => new VirtualCloudHubPage(Process).Close();

        public IVirtualButtonBoardPage GetVirtualButtonBoardPage() => new VirtualButtonBoardPage(Process);

        public bool HasVirtualButtonBoardPage() => HasWindow(VirtualButtonBoardTitle);

        public void CloseVirtualButtonBoardWindow() => new VirtualButtonBoardPage(Process).Close();

        /// <summary>
        /// The client's window that has the focus, else its main window.
        /// </summary>
        public IWindowPage GetCurrentWindowPage()
        {
            var handle = Window.GetRootWindowsOfProcess(Process.Id).FirstOrDefault(Window.HasFocus);
            return new WindowPage(handle != IntPtr.Zero ? handle : Process.MainWindowHandle, InputMode);
        }

        public ILoginPage GetLoginPage() => GetTraderWindowPage().GetLoginPage();

        public void Login(string username, string password) => GetLoginPage().Login(username, password);

        public ILoginSettingsPage GetLoginSettingsPage() => GetLoginPage().GetSettingsPage();

        public ISidePanelPage GetSidePanelPage() => GetTraderWindowPage().GetSidePanelPage();

        public ITraderButtonPadPage GetTraderButtonPadPage() => GetTraderWindowPage().GetTraderButtonPadPage();

        public IPaginationPage GetPaginationPage() => GetTraderWindowPage().GetPaginationPage();

        public IGlobalSearchPage GetGlobalSearchPage() => GetTraderWindowPage().GetGlobalSearchPage();

        public IDoNotDisturbPage GetDndPage() => GetTraderWindowPage().GetDoNotDisturbPage();

        public IMasterVolumePage GetMasterVolumePage() => GetTraderWindowPage().GetMasterVolumePage();

        public ISettingsPage GetSettingsPage() => GetSidePanelPage().GetSettingsPage();

        public IDeviceCallWellPage GetLeftHandsetCallWellPage() => GetCallWellPage(DeviceType.LeftHandset);

        public IDeviceCallWellPage GetMicrophoneCallWellPage() => GetCallWellPage(DeviceType.Microphone);

        public IDeviceCallWellPage GetRightHandsetCallWellPage() => GetCallWellPage(DeviceType.RightHandset);

        public IDeviceCallWellPage GetCallWellPage(DeviceType device) => GetTraderWindowPage().GetCallWellPage(device);

        public IDeviceCallWellPage FindCallWellPage(string label) => GetCallWellPage().FindCallWellPage(label);

        /// <summary>
        /// Searches the microphone, then the left and the right handset, as the label search does.
        /// </summary>
        public IDeviceCallWellPage FindCallWellPage(Func<IDeviceCallWellPage, bool> match)
        {
            var callWellPage = new[] { DeviceType.Microphone, DeviceType.LeftHandset, DeviceType.RightHandset }
                .Select(GetCallWellPage).FirstOrDefault(match);
            return callWellPage ?? throw new Exception("Could not find the call well");
        }

        public bool TryFindCallWellPage(string label, out IDeviceCallWellPage callWellPage)
        {
            return TryFind(() => FindCallWellPage(label), out callWellPage);
        }

        public bool TryFindCallWellPage(Func<IDeviceCallWellPage, bool> match, out IDeviceCallWellPage callWellPage)
        {
            return TryFind(() => FindCallWellPage(match), out callWellPage);
        }

        public IHistoryPage GetHistoryPage() => GetSidePanelPage().GetHistoryPage();

        private CallWellPage GetCallWellPage() => new CallWellPage(((PageBase)GetTraderWindowPage()).WindowElement);

        private bool HasWindow(string title) => Window.GetRootWindowsOfProcess(Process.Id).Any(handle => Window.GetWindowTitle(handle) == title);

        private static bool TryFind(Func<IDeviceCallWellPage> find, out IDeviceCallWellPage callWellPage)
        {
            try
            {
                callWellPage = find();
                return true;
            }
            catch
            {
                callWellPage = null;
                return false;
            }
        }
    }
}
