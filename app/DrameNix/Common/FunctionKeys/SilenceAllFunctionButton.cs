/*
 * Silences all sound from a function key by calling FunctionService.ToggleGlobalMute, which
 * forwards to the master volume controller. Presses from CloudHub queue that call on the CloudHub
 * dispatcher, other presses make it at once, and releases are ignored.
 */
namespace DrameNix.Common.FunctionKeys
{
    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;

    using Services;

    public class SilenceAllFunctionButton : FunctionKeyHandlerBase
    {
        public override MappedFunctionKey MappedFunction => MappedFunctionKey.SilenceAll;

        /// <summary>
        /// No state is kept here; whatever each press does to the mute comes from the master volume
        /// controller's MasterVolumeMute.
        /// </summary>
        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        FunctionService.ToggleGlobalMute();
                    }));
                }
                else
                {
                    FunctionService.ToggleGlobalMute();
                }
            }
        }

        public SilenceAllFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            {
                Label = "Silence All";
                Description = "Mute all sounds.";
                Category = "Volume";
            }
        }
    }
}
