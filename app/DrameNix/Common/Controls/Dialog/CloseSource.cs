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

		AppLogOut,
		// Added from the callers: no part holds these values; their numbers are this build's own.
		GlobalSearch,
		Default,
		AnswerButton,
		// The contact editor closes through its cancel button.
		Cancel
	}
}
