/*
 * Settings container with a list of child ISelectableViewModel screens, a read-only
 * SelectedViewModel, a settable SelectCommand, and an OpenMode of the SettingsMode type nested in
 * SettingsViewModel.
 */
namespace QuabeVia.Components.Settings
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using QuabeVia.Components.Settings.Application;

    public interface ISettingsViewModel : ISelectableViewModel
    {
        ICommand SelectCommand { get; set; }

        ObservableCollection<ISelectableViewModel> SettingsViewModels { get; set; }

        ISelectableViewModel SelectedViewModel { get; }

        SettingsViewModel.SettingsMode OpenMode { get; set; }
    }
}
