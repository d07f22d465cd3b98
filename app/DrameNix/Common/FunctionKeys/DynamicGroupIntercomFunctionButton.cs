/*
 * Opens the dynamic group intercom from a function key by two routes. A CloudHub press, on the
 * CloudHub dispatcher, logs the press, toggles the intercom call well for the device preselected
 * in CloudHub storage, and then releases that preselection. Any other press toggles the intercom
 * dial pad in the button store with no target device. Releases do nothing.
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

    public class DynamicGroupIntercomFunctionButton : FunctionKeyHandlerBase
    {

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.DynamicGroupIntercom;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                if (fromCloudHub)
                {
                    FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _logService.Info("User pressed the Dynamic Intercom function key.");

                        // The preselected device is passed before it is released below; with no
                        // preselection the call well receives AudioDeviceTarget.None.
                        FunctionService.CloudHubService.Value.ToggleDynamicGroupIntercomCallWell(FunctionService.CloudHubService.Value.Storage.PreSelectedDevice);

                        // The release is skipped when nothing is preselected, so the device
                        // manager is called only when there is a preselection to clear.
                        if (FunctionService.CloudHubService.Value.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                        {
                            FunctionService.CloudHubService.Value.AudioDeviceManager.ReleaseDevicePreselect();
                        }

                    }));
                }
                else
                {
                    // Local presses name FunctionKey as the source and pass no target device.
                    FunctionService.ButtonStore.Value.ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.FunctionKey, AudioDeviceTarget.None, null);
                }
            }
        }

        public DynamicGroupIntercomFunctionButton(ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            Label = "Dynamic Intercom";
            Description = "Press to open Intercom call well menu and make Intercom calls on Dalmemex.";
            Category = "Search";
        }
    }
}
