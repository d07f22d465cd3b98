/*
 * Declares login and log-off hooks, plus a handler that receives the balloon's
 * LogOffBalloonCloseAction.
 */
namespace DrameNix.Common.Components.Core
{
    public interface ILogOffScheduler
    {
        void OnLogin();
        void OnLogOff();
        void OnNotificationBalloonClosing(LogOffBalloonCloseAction closeAction);
    }
}
