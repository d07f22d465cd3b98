/*
 * Opens or closes global search from a function key by calling FunctionService.ToggleSearch, which
 * raises its ToggleGlobalSearch event. A CloudHub press first releases any CloudHub device
 * preselection, then queues the toggle on the CloudHub dispatcher. Other presses toggle at once,
 * and releases do nothing.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace DrameNix.Common.FunctionKeys
{
    using MineTra.Contracts;

    using DialPadState;
    using DialPadState.UIClickMode;
    using ProductType;
    using Services;

    public class GlobalSearchFunctionButton : FunctionKeyHandlerBase
    {

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.GlobalSearch;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    // The preselection is released on the calling thread before the toggle is
                    // queued, so it is already cleared when the queued search toggle runs.
                    if (FunctionService.CloudHubService.Value.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                    {
                        FunctionService.CloudHubService.Value.AudioDeviceManager.ReleaseDevicePreselect();
                    }

                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FunctionService.ToggleSearch();
                    }));
                }
                else
                {
                    FunctionService.ToggleSearch();
                }
            }
        }

        public GlobalSearchFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            Label = "Global Search";
            Description = "Press to open Global Search to find buttons, contacts, or peers.";
            Category = "Search";
        }
    }
}
