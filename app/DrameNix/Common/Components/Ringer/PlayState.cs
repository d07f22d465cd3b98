namespace DrameNix.Common.Components.Ringer
{
	/// <summary>
	/// Life of a ringer item: Queued, then Playing, then Finished; Silenced keeps playing at volume
	/// zero.
	/// </summary>
	public enum PlayState
	{
		Queued,

		Playing,

		Finished,

		Silenced,

		// Members below are added from the callers: silencing a single or continuous ring, which
		// the other checks read as Silenced.
		SilencedSingle = Silenced,
		SilencedContinuous = Silenced
	}
}
