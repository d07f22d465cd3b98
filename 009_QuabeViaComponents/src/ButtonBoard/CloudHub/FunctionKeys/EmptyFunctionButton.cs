/*
 * Fallback handler for keys mapped to None, or to any key GetInstance does not list. Pressing it
 * tells the user that no function is assigned to the button.
 */
using DrameNix.Common.CloudHub;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class EmptyFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        public EmptyFunctionButton() { }

        static EmptyFunctionButton()
        {
            Instance = new EmptyFunctionButton();
        }

        public static EmptyFunctionButton Instance { get; }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.None;

        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            // The warning is published on press only, directly on the calling thread without
            // dispatcher marshalling.
            if (pressed)
            {
                cloudHubService.NotificationService.Publish(
                                $"The function button is not setup. Please assign a function button using the Settings Menu-> CloudHub",
                                NotificationLevel.Warn, true);
            }
        }
    }
}
