using System.Collections.ObjectModel;

namespace QuabeVia.Components.Settings.Groups
{
    /// <summary>
    /// Groups settings and their buttons.
    /// </summary>
    public interface IGroupsViewModel : ISelectableViewModel
    {
        ObservableCollection<GroupButton> Buttons { get; set; }
        ObservableCollection<Grp> Groups { get; set; }
        Grp SelectedGroup { get; set; }

        void OnLogOff();
    }
}
