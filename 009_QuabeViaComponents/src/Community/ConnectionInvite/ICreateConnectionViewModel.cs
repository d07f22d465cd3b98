/*
 * Declares the three creation modes and the view model for creating a connection. The view model
 * covers search over firms and communities, the user's groups, invite and search commands, and
 * Clear and OnLogOff for resetting.
 */
using DrameNix.Common.Modularity;
using DrameNix.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Models.Circle;
using QuabeVia.Components.RequestInvitation;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    /// <summary>
    /// The three values are shout-down only, ring-down only, or both.
    /// </summary>
    public enum ConnectionCreationMode
    {
        ShoutDownOnly,
        RingDownOnly,
        Both
    }
    
    

    public interface ICreateConnectionViewModel : ISelectableViewModel
    {
        bool IsMenuEnabled { get; set; }

        string SearchText { get; set; }

        /// <summary>
        /// Both commands have setters, so the command instances can be replaced.
        /// </summary>
        ICommand InviteCommand { get; set; }
        FirmViewModel SelectedFirm { get; set; }
        ObservableCollection<FirmCommunityViewModel> Communities { get; set; }

        ObservableCollection<Group> MyGroups { get; set; }

        ICommand SearchCommand { get; set; }

        bool IsStandardViewSelected { get; set; }

        void Clear();
        void OnLogOff();
    }

   
}
