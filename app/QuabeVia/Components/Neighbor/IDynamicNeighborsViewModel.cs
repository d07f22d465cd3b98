/*
 * Neighbor editing screen contract. It has commands to search, select, remove, add, delete and
 * toggle neighbours, a submit command with a CanSubmit flag, the selected neighbour list, and the
 * dynamic neighbor and soft login services.
 */
namespace QuabeVia.Components.Neighbor
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Neighbor;

    public interface IDynamicNeighborsViewModel : ISelectableViewModel
    {
        bool CanSubmit { get; set; }

        ICommand SubmitCommand { get; set; }

        ICommand SearchCommand { get; set; }

        ICommand SelectItemCommand { get; set; }

        ICommand RemoveItemCommand { get; set; }

        ICommand ToggleAnyNeighborSettingCommand { get; set; }

        ICommand ToggleNeighborCommand { get; set; }

        ICommand DeleteNeighborCommand { get; set; }

        ICommand AddNeighborCommand { get; set; }

        /// <summary>
        /// The service and every command have setters, so they can be replaced after construction.
        /// </summary>
        IDynamicNeighborService DynamicNeighborService { get; set; }

        ObservableCollection<DynamicNeighborUser> SelectedNeighbors { get; set; }

        ISoftLoginService SoftLoginService { get; }

        void LoadWithoutFresh();
    }
}
