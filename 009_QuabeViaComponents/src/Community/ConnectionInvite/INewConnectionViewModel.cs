/*
 * Declares the child-window view model for a new connection. It holds the button type choice, the
 * groups on each side, the labels on each side, a message, a title and a done command.
 */
using System.Collections.ObjectModel;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models.Groups;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public interface INewConnectionViewModel : IChildWindowViewModel
    {
        ObservableCollection<ButtonType> ButtonTypes { get; set; }

        System.Windows.Input.ICommand DoneCommand { get; set; }

        string Message { get; set; }

        ObservableCollection<Group> MyGroups { get; set; }

        Group MySelectedGroup { get; set; }

        string SelectedButtonType { get; set; }

        Group SelectedGroup { get; set; }

        string TheirLabel { get; set; }

        string Title { get; set; }

        string YourLabel { get; set; }

        /// <summary>
        /// Takes the other user, the user's groups, a preselected group and the parent
        /// ICreateConnectionViewModel, so the window is set up from that view.
        /// </summary>
        void Initialize(UserInfo userInfo, ObservableCollection<Group> myGroups, Group selectedGroup, ICreateConnectionViewModel createConnectionViewModel);
    }

    
}
