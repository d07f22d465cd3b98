/*
 * Maps the DndGlobal function key to the global do-not-disturb toggle, labelled "Do Not Disturb".
 * Presses from CloudHub are marshalled through the CloudHub dispatcher and run later, other
 * presses toggle inline, and releases are ignored. FunctionKeyService offers this button only when
 * the dial tone product is enabled.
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

    public class DndIntercomDialToneFunctionButton : FunctionKeyHandlerBase
    {

        /// <summary>
        /// The key is DndGlobal rather than a dial-tone-specific value, so a saved setting naming
        /// DndGlobal resolves to this handler.
        /// </summary>
        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DndGlobal;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FunctionService.DndService.ToggleGlobalDnd();
                    }));
                }
                else
                {
                    FunctionService.DndService.ToggleGlobalDnd();
                }
            }
        }

        public DndIntercomDialToneFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            Label = "Do Not Disturb";
            Description = "Activate to mute ringtone for incoming Dial Tone or Intercom calls, and to prevent Intercom calls connecting.";
            Category = "Do Not Disturb";
        }
    }
}
