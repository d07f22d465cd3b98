// Stands in for IDialPadStrategy, which no part holds: the dial pad toggles that TraderDialPadService
// hands to its strategy.
namespace QuabeVia.Components.CallWell
{
	using System.Collections.Generic;

	using DrameNix.Common.CallWell;
	using DrameNix.Common.DialPadState;
	using DrameNix.Common.DialPadState.CallConnections;

	using MineTra.Contracts;

	public interface IDialPadStrategy
	{
		IConnectionResult OnToggleDialPad(ITraderDialPadService dialPadService, ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension, string preferredLineAppearance, bool cdtAutoHold);

		ConnectionRegistrationResult OnToggleDynamicGroupIntercomDialPad(ITraderDialPadService dialPadService, ToggleIntercomDialPadFrom toggleFrom, AudioDeviceTarget device, IEnumerable<string> users, bool cdtAutoHold);
	}
}
