/*
 * Combines disposal, closing and master volume control with commands for volume, ToggleDnd and
 * search toggling. It also gives access to settings, button pad, layout editing and product type
 * services. Log-off and shutdown are asynchronous.
 */
namespace QuabeVia.Components.DialBoard
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
    using QuabeVia.Components.Settings;

    using C9CloudHub.Contracts.Services;

    using DrameNix.Common.Components.Pagination;
    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Common.ProductType;
    using DrameNix.Common.Wpf.Components;

    /// <summary>
    /// View model for main shell of application
    /// </summary>
    public interface IMainViewModel : IDisposable, ICloseableMainView, IClosable, IMasterVolumeController
    {
        ICommand ToggleMasterVolumeCommand { get; }

        ICommand ToggleDndCommand { get; }

        /// <summary>
        /// The optional fromBB flag defaults to false when omitted.
        /// </summary>
        void OnGlobalRelease(bool fromBB = false);

        void CloseOpenInterfacesAndChangeView(ISelectableViewModel viewModel);

        /// <summary>
        /// Lets callers subscribe to property changes through this interface.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The awaited result is itself a TaskCompletionSource&lt;object&gt;, whose Task is a
        /// second point to wait on.
        /// </summary>
        Task<TaskCompletionSource<object>> OnLogOff();

        /// <summary>
        /// logoutRest defaults to true; the awaited result is a LogOffResult.
        /// </summary>
        Task<LogOffResult> ShutDown(bool logoutRest = true);

        ICommand ToggleSearchCommand { get; }

        IPaginationLayoutEditService PaginationLayoutEditService { get; }

        ISettingsViewModel SettingsViewModel { get; }

        IButtonPadViewModel ButtonPadViewModel { get; }

        ITraderProductTypeService TraderProductTypeService { get; }
    }
}
