/*
 * Contract for a selectable settings view model with settable collections of groups and group
 * buttons, a current group and a log-off hook.
 */
using System.Collections.ObjectModel;
using C9CallTypes.Group;
using QuabeVia.Components;

namespace C9CallTypes.Group.Wpf.Settings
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
