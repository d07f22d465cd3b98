/*
 * An intercom button subscriber with a user name and do-not-disturb and mute flags.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IIntercomButtonSubscriber
    {
        bool IsDoNotDisturbEnabled { get; }
        bool IsMuteEnabled { get; }
        string UserName { get; }
    }
}
