namespace DrameNix.Common.Controls.Rating
{
	/// <summary>
	/// None is zero, so each star count equals its enum value.
	/// </summary>
	public enum Rate
	{
		None = 0,
		OneStar,
		TwoStars,
		ThreeStars,
		FourStars,
		FiveStars,

		// Added from the callers: no rating given.
		NA = None
	}
}
