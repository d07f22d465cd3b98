/*
 * Declares a selectable settings container holding a settable list of selectable view models and a
 * read-only selected one.
 */
#region Imports

using System.Collections.ObjectModel;
using System.Windows.Input;

#endregion

namespace QuabeVia.Components.Settings
{
    public interface ISettingsViewModel : ISelectableViewModel
    {
        ICommand SelectCommand { get; set; }
        ObservableCollection<ISelectableViewModel> SettingsViewModels { get; set; }
        ISelectableViewModel SelectedViewModel { get; }
        SettingsViewModel.SettingsMode OpenMode { get; set; }
    }
}
