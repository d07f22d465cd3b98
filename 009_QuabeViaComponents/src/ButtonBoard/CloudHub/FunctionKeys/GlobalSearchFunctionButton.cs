/*
 * Handles the global search function key. A press clears any audio device preselection, then
 * queues a search toggle on the CloudHub dispatcher.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class GlobalSearchFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        public GlobalSearchFunctionButton() {}

        static GlobalSearchFunctionButton()
        {
            Instance = new GlobalSearchFunctionButton();
        }

        public static GlobalSearchFunctionButton Instance { get; }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.GlobalSearch;

        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // The preselection is released synchronously before the toggle is queued, so the
                // toggle runs only after it is cleared. When no device is preselected, the release
                // call is skipped.
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                {
                    cloudHubService.ToggleSearch();
                }));
            }
        }
    }
}
