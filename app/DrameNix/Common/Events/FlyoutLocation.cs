namespace DrameNix.Common.Events
{
	/// <summary>
	/// Edge of the window where a flyout opens.
	/// </summary>
	public enum FlyoutLocation
	{
		Left,
		Right,
		Top,
		Bottom,

		// Members below are added from the callers.
		Dialog,
		Position_Right = Right,
		// Added from the callers: no part holds these values; their numbers are this build's own.
		BottomRight
	}
}
