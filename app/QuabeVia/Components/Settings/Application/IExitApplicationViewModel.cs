/*
 * Exit screen contract: an exit command, a settable UserLogout flag, read-only IsSsoUser and
 * IsIdpSsoUser flags, and the recording indicator service.
 */
namespace QuabeVia.Components.Settings.Application
{
    using System.Windows.Input;

    using DrameNix.Common.Components.RecordingIndicator;

    public interface IExitApplicationViewModel : ISelectableViewModel
    {
        ICommand ExitApplicationCommand { get; set; }

        bool IsSsoUser { get; }

        bool UserLogout { get; set; }

        bool IsIdpSsoUser { get; }

        IRecordingIndicatorService RecordingIndicatorService { get; }
    }
}
