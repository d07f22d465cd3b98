/*
 * Handles the DND dial-tone function key through one shared instance, created in the static
 * constructor and returned by GetInstance for DndDialTone.
 */
using System;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class DndDialToneFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        public DndDialToneFunctionButton() { }

        static DndDialToneFunctionButton()
        {
            Instance = new DndDialToneFunctionButton();
        }

        public static DndDialToneFunctionButton Instance { get; }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndDialTone;

        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Only the press acts and the release is ignored. The toggle is queued on the CloudHub
            // dispatcher rather than run inline.
            if (pressed)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
                {
                    cloudHubService.ToggleDndDialTone();
                }));
            }
        }
    }
}
