/*
 * Network availability states for wireless and wired links, plus all networks offline.
 */
namespace DrameNix.Common.Events
{
	public enum NetworkType
	{
		WirelessAvailable,

		WirelessOffline,

		WireAvailable,

		WireOffline,

		AllNetworkOffline
	}
}
