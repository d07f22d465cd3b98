/*
 * Fills a function key slot that has no assignment: its MappedFunction is None, and a press
 * publishes a warning notification pointing the user to the settings menu, while a release does
 * nothing.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;

namespace DrameNix.Common.FunctionKeys
{
    public class EmptyFunctionButton : FunctionKeyHandlerBase
    {
        
        /// <summary>
        /// FunctionKeyService also falls back to this handler when a saved key matches no offered
        /// handler.
        /// </summary>
        public override MappedFunctionKey MappedFunction => MappedFunctionKey.None;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                FunctionService.NotificationService.Publish("The function button is not setup. Please assign a function button using the Settings Menu-> CloudHub", NotificationLevel.Warning);
            }
        }

        public EmptyFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            Label = "Empty - None";
            Description = "No function selected";
            Category = "";
        }
    }
}
