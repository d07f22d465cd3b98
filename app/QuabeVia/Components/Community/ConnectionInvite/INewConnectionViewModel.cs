/*
 * A child-window view model that raises property change notifications and holds a title, message,
 * your and their labels, a button type chosen from ButtonTypes, and two group selections drawn
 * from MyGroups. Initialize is the one method and supplies everything else.
 */
namespace QuabeVia.Components.Community.ConnectionInvite
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Models.Groups;

    public interface INewConnectionViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        ObservableCollection<ButtonType> ButtonTypes { get; set; }

        ICommand DoneCommand { get; set; }

        string Message { get; set; }

        ObservableCollection<Group> MyGroups { get; set; }

        Group MySelectedGroup { get; set; }

        /// <summary>
        /// A string rather than a ButtonType, so the selection is held as text apart from the
        /// ButtonTypes items.
        /// </summary>
        string SelectedButtonType { get; set; }

        Group SelectedGroup { get; set; }

        string TheirLabel { get; set; }

        string Title { get; set; }

        string YourLabel { get; set; }

        /// <summary>
        /// Receives the user, a group collection of the same type as MyGroups, a preselected Group,
        /// and the ICreateConnectionViewModel that opens this window.
        /// </summary>
        void Initialize(UserInfo userInfo, ObservableCollection<Group> myGroups, Group selectedGroup, ICreateConnectionViewModel createConnectionViewModel);
    }
}
