/*
 * Toggles the button store's FocusMode flag from a function key. A press from CloudHub flips the
 * flag inside an action queued on the CloudHub dispatcher, and any other press flips it at once.
 * Releases leave the flag unchanged.
 */
namespace DrameNix.Common.FunctionKeys
{
    using System;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;

    using Services;

    public class FocusModeFunctionButton : FunctionKeyHandlerBase
    {
        /// <summary>
        /// Label, description and category go through the base class's protected setters, which
        /// raise property change notices for bound views.
        /// </summary>
        public FocusModeFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            {
                Label = "Focus";
                Description = "Activate Focus to mute or lower notification volume for Shoutdowns, Hoots, and Auto-Speaker Intercom calls while you are on an active call. By default, the Focus Volume is 0, but can be changed to any level.  Alert volume for Ringdowns and Dial Tone calls is not affected, so you will continue to hear incoming ringing for those call types. Note: the Focus Volume cannot be changed if Focus is currently On.";
                Category = "Volume";
            }
        }

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.FocusMode;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The flag is read and written inside the queued action, so each CloudHub
                        // press flips the value left by the one queued before it.
                        FunctionService.ButtonStore.Value.FocusMode = !FunctionService.ButtonStore.Value.FocusMode;
                    }));
                }
                else
                {
                    FunctionService.ButtonStore.Value.FocusMode = !FunctionService.ButtonStore.Value.FocusMode;
                }
            }
        }
    }
}
