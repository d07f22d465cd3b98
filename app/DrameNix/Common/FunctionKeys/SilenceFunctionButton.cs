/*
 * Function key that toggles a silence mode kept in two places, the cloud hub mode and the UI click
 * mode. A press flips State between On and Off, and StateUpdated then brings both modes in line
 * with the new state.
 */
using System;
using C9Logging.Contracts;
using C9CloudHub.Contracts.Modes;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.UIClickMode;

namespace DrameNix.Common.FunctionKeys
{
	public class SilenceFunctionButton : FunctionKeyHandlerBase
	{
		public override MappedFunctionKey MappedFunction => MappedFunctionKey.SilenceMode;

		public override void PressButton(bool pressed, bool fromCloudHub)
		{
			// Only the press acts; a release leaves State as it is, and fromCloudHub is not read.
			if (pressed)
				State = State == FunctionState.Off ? FunctionState.On : FunctionState.Off;
		}

		protected override void StateUpdated(FunctionState oldState, FunctionState newState)
		{
			if (newState == FunctionState.Off)
			{
				// The cloud hub check and switch run later on its dispatcher, so they see the mode
				// at that time; Off restores Default only while Silence is still current, leaving
				// any other mode alone.
				FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (FunctionService.CloudHubService.Value.ModeFactory.CurrentMode.Mode == CloudHubMode.Silence)
						FunctionService.CloudHubService.Value.ModeFactory.SwitchMode(CloudHubMode.Default);
				}));
				// The UI click mode changes right away on the calling thread, not through the
				// dispatcher.
				if(FunctionService.UIClickModeService.Mode == UIClickMode.Silence)
					FunctionService.UIClickModeService.ChangeMode(UIClickMode.Normal);
			}
			if(newState == FunctionState.On)
			{
				FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (FunctionService.CloudHubService.Value.ModeFactory.CurrentMode.Mode != CloudHubMode.Silence)
						FunctionService.CloudHubService.Value.ModeFactory.SwitchMode(CloudHubMode.Silence);
				}));
				if(FunctionService.UIClickModeService.Mode != UIClickMode.Silence)
					FunctionService.UIClickModeService.ChangeMode(UIClickMode.Silence);
			}
		}

		public SilenceFunctionButton(ILogService logService, IFunctionService functionService)
			: base(logService, functionService)
		{
			Label = "Silence";
			Description = "Press the function button and select a button to control its volume.";
			Category = "Volume";
		}
	}
}
