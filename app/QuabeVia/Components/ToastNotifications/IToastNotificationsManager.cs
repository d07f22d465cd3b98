/*
 * Declares a toast manager whose only member is a logoff hook.
 */
namespace QuabeVia.Components.ToastNotifications
{
    public interface IToastNotificationsManager
    {
        void OnLogoff();
    }
}
