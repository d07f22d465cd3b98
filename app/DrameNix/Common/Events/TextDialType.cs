/*
 * Where dialed text came from: speed dial, dial pad, or elsewhere.
 */
namespace DrameNix.Common.Events
{
	public enum TextDialType
	{
		SpeedDial,

		DialPad,

		Other
	}
}
