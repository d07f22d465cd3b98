/*
 * Selectable view model for the button pad. It exposes pagination, layout editing, user preference
 * cache and ICdtManager services, an auto-connect button label with a boolean AutoConnectTest
 * check, and a command to refresh the default device.
 */
namespace QuabeVia.Components.DialBoard
{
    using System.Windows.Input;

    using C9CallTypes.CloudDialTone.Contracts.Services;

    using DrameNix.Common.Components.Pagination;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Contracts.Pagination;

    public interface IButtonPadViewModel : ISelectableViewModel
    {
        string AutoConnectButtonLabel { get; }

        bool AutoConnectTest();

        IPaginationService PaginationService { get; }

        IPaginationLayoutEditService PaginationLayoutEditService { get; }

        IUserPreferenceCacheService UserPreferenceCacheService { get; }

        ICdtManager CdtManager { get; }

        ICommand RefreshDefaultDeviceCommand { get; }
    }
}
