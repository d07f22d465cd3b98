/*
 * Maps a function key to the PBX do-not-disturb toggle of the shared DND service. A press from the
 * CloudHub hardware is queued onto the CloudHub dispatcher, while a press from anywhere else
 * toggles at once; releases do nothing.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace DrameNix.Common.FunctionKeys
{
    using DialPadState;
    using DialPadState.UIClickMode;
    using ProductType;
    using Services;

    public class DndDialToneFunctionButton : FunctionKeyHandlerBase
    {

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndDialTone;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            // Only the press edge acts, so one press-and-release toggles once rather than twice.
            if (pressed)
            {
                if (fromCloudHub)
                {
                    // BeginInvoke returns before the queued action runs, so the toggle has not
                    // happened yet when PressButton returns.
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FunctionService.DndService.TogglePbxDnd();
                    }));
                }
                else
                {
                    FunctionService.DndService.TogglePbxDnd();
                }
            }
        }

        public DndDialToneFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            Label = "DND Dial Tone";
            Description = "Activate to mute ringtone for incoming Dial Tone calls.";
            Category = "Do Not Disturb";
        }
    }
}
