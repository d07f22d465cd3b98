/*
 * Handles the DND intercom dial-tone function key through a shared instance built by the static
 * constructor. A press calls the service's ToggleDnd.
 */
using System;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class DndIntercomDialToneFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        public DndIntercomDialToneFunctionButton() { }

        static DndIntercomDialToneFunctionButton()
        {
            Instance = new DndIntercomDialToneFunctionButton();
        }

        public static DndIntercomDialToneFunctionButton Instance { get; }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndIntercomDialTone;

        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Releases are ignored. The toggle is queued with BeginInvoke, so it runs after this
            // method returns.
            if (pressed)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                {
                    cloudHubService.ToggleDnd();
                }));
            }
        }
    }
}
