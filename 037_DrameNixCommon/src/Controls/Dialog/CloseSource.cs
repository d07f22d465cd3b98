namespace DrameNix.Common.Controls.Dialog
{
	/// <summary>
	/// What closed the dialog, so closing can be handled differently for each cause.
	/// </summary>
	public enum CloseSource
	{
		ClickOnRedirectOption,

		OutsideMouseClick,

		KeyboardShortcut,

		NavigateAway,

		AppLogOut
	}
}
