namespace DrameNix.Common.Controls.Notification
{
    /// <summary>
    /// Result of a save shown in a notification; None means nothing was saved yet.
    /// </summary>
    public enum SaveStatus {
        None, Saved, Failed,

        // Members below are added from the callers.
        Invalid,
        Valid,
        WaitingForConnect,
        // The call history panel's divert result.
        Succeeded = Saved,
        // The audio profile store hides and shows its success banner with these.
        NotVisible = None,
        Visible = Saved
    }
}
