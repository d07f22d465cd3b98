/*
 * Toggles intercom do-not-disturb through the DND service when its key is pressed. When the press
 * came from CloudHub, the toggle is deferred through the CloudHub dispatcher. Its label depends on
 * whether the dial tone buttons are offered alongside it.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace DrameNix.Common.FunctionKeys
{
    using DialPadState;
    using ProductType;
    using Services;

    public class DndIntercomFunctionButton : FunctionKeyHandlerBase
    {

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndIntercom;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FunctionService.DndService.ToggleIntercomDnd();
                    }));
                }
                else
                {
                    FunctionService.DndService.ToggleIntercomDnd();
                }
            }
        }

        /// <summary>
        /// FunctionKeyService passes true when it hides the dial tone buttons. This button then
        /// takes the "Do Not Disturb" label that the global DND button carries otherwise.
        /// </summary>
        public DndIntercomFunctionButton(ILogService logService, IFunctionService functionService, bool noDialTone) : base(logService, functionService)
        {
            Label = (noDialTone ? "Do Not Disturb" : "DND Intercom");
            Description = "Activate to mute ringtone for Intercom calls and prevent their connection.";
            Category = "Do Not Disturb";
        }
    }
}
