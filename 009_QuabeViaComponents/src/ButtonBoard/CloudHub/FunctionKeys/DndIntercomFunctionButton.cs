/*
 * Handles the DND intercom function key. GetInstance returns the static Instance for DndIntercom,
 * and a press toggles intercom DND.
 */
using System;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class DndIntercomFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        public DndIntercomFunctionButton() {}

        static DndIntercomFunctionButton()
        {
            Instance = new DndIntercomFunctionButton();
        }

        public static DndIntercomFunctionButton Instance { get; }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndIntercom;

        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Release events do nothing, and the toggle is queued through BeginInvoke on the
            // CloudHub dispatcher.
            if (pressed)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                {
                    cloudHubService.ToggleDndIntercom();
                }));
            }
        }
    }
}
