/*
 * Click modes: normal, recording on demand, and silence.
 */
namespace DrameNix.Common.DialPadState.UIClickMode
{
	public enum UIClickMode
	{
		Normal,

		RecordingOnDemand,

		Silence
	}
}
