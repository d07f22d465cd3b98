/*
 * Two off-hook states: shoutdown/ringdown or PBX.
 */
namespace DrameNix.Common.Components.Ringer
{
	public enum OffHookState
	{
		ShoutdownRingdown,

		Pbx
	}
}
