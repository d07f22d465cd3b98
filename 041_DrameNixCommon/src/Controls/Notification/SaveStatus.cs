/*
 * Save outcome for notifications: None (0, the default), Saved or Failed.
 */
namespace DrameNix.Common.Controls.Notification
{
    public enum SaveStatus
    {
        None,
        Saved,
        Failed
    }
}
