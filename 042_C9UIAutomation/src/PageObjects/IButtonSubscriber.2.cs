/*
 * Read-only view of the warning-tone flag, the global-mute flag and the user name, for page
 * objects to query.
 */
using System.Windows;

namespace C9UIAutomation.PageObjects
{
    public interface IButtonSubscriber
    {
        bool IsWarningToneEnabled { get; }
        bool IsGlobalMuteActivated { get; }

        string UserName { get; }
    }
}
