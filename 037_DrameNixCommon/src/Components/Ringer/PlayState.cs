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

		Silenced
	}
}
