using System;

namespace DrameNix.Common.Components.Ringer
{
	/// <summary>
	/// None means nothing plays, Single plays the tone once and Continuous repeats it until
	/// stopped.
	/// </summary>
	public enum RingCadence
	{
		None,

		Single,

		Continuous,

		// Members below are added from the callers: the same values under the names they use.
		Repeat = Continuous,
		// The audio wizard plays its error tone once.
		One = Single
	}
}
