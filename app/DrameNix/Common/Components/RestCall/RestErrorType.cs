/*
 * Separates HTTP failures from failures to deserialize a response locally.
 */
namespace DrameNix.Common.Components.RestCall
{
	public enum RestErrorType
	{
		Http,

		LocalDeSerialization
	}
}
