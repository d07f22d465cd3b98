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
        // The CloudHub banner (018) names the level the older banner (037) shows as Success.
        Info = Success,
        Information = Info,
        Informational = Info,
        // The audio wizard's name for the warning level.
        Warn = Warning
    }
}
