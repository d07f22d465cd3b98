// Stands in for the DrameNix.Common.UserInterfaceControl service interface, which no part holds;
// written from WpfUserInterfaceControlService in QuabeVia Wpf/Services, which implements it, and
// from its callers.
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts;
using QuabeVia.Components.Authentication.LoginServices;

namespace DrameNix.Common.UserInterfaceControl
{
    /// <summary>
    /// Lets non-view code open settings, ask for box-on details, show toasts and close the
    /// application.
    /// </summary>
    public interface IUserInterfaceControlService
    {
        void OpenSettings();

        bool DisplayToastForNotification();

        Task<BoxOnInfo> CreateBoxOnInfoDialogAsync(ICdtExtensionAppearanceModel preferredAppearance);

        void ShutDownApplication(ExitFrom exitFrom);

        Task ExitApplicationAsync(ExitFrom exitFrom);
    }
}
