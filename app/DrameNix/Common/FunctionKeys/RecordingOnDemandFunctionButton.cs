/*
 * Drives recording on demand from a function key through its State. A press toggles State between
 * Off and Flashing. The StateUpdated hook mirrors the new state into the CloudHub mode, through an
 * action queued on the CloudHub dispatcher, and into the UI click mode, which is set at once. The
 * constructor picks the label and description from whether recording is on by default.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using System;

namespace DrameNix.Common.FunctionKeys
{
    using DialPadState.UIClickMode;

    using Services;

    public class RecordingOnDemandFunctionButton : FunctionKeyHandlerBase
    {
        /// <summary>
        /// This label is used when recording on demand is on by default; the other constant is used
        /// otherwise.
        /// </summary>
        public const string RECORDING_ON_DEMAND_ON = "Do Not Record";
        public const string RECORDING_ON_DEMAND_OFF = "Record";

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.RecordingOnDemand;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (pressed)
            {
                // Any state other than Off goes to Off, so a press from some other state turns
                // recording on demand off rather than making it flash.
                State = State == FunctionState.Off ? FunctionState.Flashing : FunctionState.Off;
            }
        }

        protected override void StateUpdated(FunctionState oldState, FunctionState newState)
        {
            if (newState == FunctionState.Off)
            {
                // The CloudHub mode is switched back to Default only while it is still
                // RecordingOnDemand, so a different mode set in the meantime is left alone.
                FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (FunctionService.CloudHubService.Value.ModeFactory.CurrentMode.Mode ==
                        C9CloudHub.Contracts.Modes.CloudHubMode.RecordingOnDemand)
                    {
                        FunctionService.CloudHubService.Value.ModeFactory.SwitchMode(C9CloudHub.Contracts.Modes.CloudHubMode.Default);
                    }
                }));

                // The UI mode change runs synchronously, so it takes effect before the queued
                // CloudHub mode switch.
                if (FunctionService.UIClickModeService.Mode == UIClickMode.RecordingOnDemand)
                {
                    FunctionService.UIClickModeService.ChangeMode(UIClickMode.Normal);
                }
            }

            // States other than Off and Flashing change neither mode.
            if (newState == FunctionState.Flashing)
            {
                FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (FunctionService.CloudHubService.Value.ModeFactory.CurrentMode.Mode !=
                        C9CloudHub.Contracts.Modes.CloudHubMode.RecordingOnDemand)
                    {
                        FunctionService.CloudHubService.Value.ModeFactory.SwitchMode(C9CloudHub.Contracts.Modes.CloudHubMode.RecordingOnDemand);
                    }
                }));

                if (FunctionService.UIClickModeService.Mode != UIClickMode.RecordingOnDemand)
                {
                    FunctionService.UIClickModeService.ChangeMode(UIClickMode.RecordingOnDemand);
                }
            }
        }

        public RecordingOnDemandFunctionButton(ILogService logService, IFunctionService functionService, bool rodDefaultOn) : base(logService, functionService)
        {
            var label = rodDefaultOn ? RECORDING_ON_DEMAND_ON : RECORDING_ON_DEMAND_OFF;
            Label = label;
            Description = rodDefaultOn ? "Press the function button and select an active call or idle button to stop recording." : "Press the function button and select an active call or idle button to start recording.";
            Category = "Recording";
        }
    }
}
