namespace DrameNix.Common.Components.Notifications
{
    /// <summary>
    /// Severity of a user notification, from lowest to highest.
    /// </summary>
    public enum NotificationLevel
    {
        Success,
        Warning,
        Error,

        // Members below are added from the callers.
        Attention,
        Info,
        Information = Info,
        Informational = Info
    }
}
