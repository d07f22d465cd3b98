/*
 * Declares the state a connection-creation screen binds to: search text with a search command, a
 * selected firm, observable community and group lists, an invite command, and menu and view flags.
 * Its only methods, Clear and OnLogOff, take no arguments and return nothing.
 */
namespace QuabeVia.Components.Community.ConnectionInvite
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrameNix.Common.Models.Groups;
    using DrameNix.Common.ProductType;

    public interface ICreateConnectionViewModel : ISelectableViewModel
    {
        bool IsMenuEnabled { get; set; }

        string SearchText { get; set; }

        ICommand InviteCommand { get; set; }

        FirmViewModel SelectedFirm { get; set; }

        ObservableCollection<FirmCommunityViewModel> Communities { get; set; }

        ObservableCollection<Group> MyGroups { get; set; }

        ICommand SearchCommand { get; set; }

        /// <summary>
        /// The only member with no setter, so callers cannot replace the service.
        /// </summary>
        ITraderProductTypeService TraderProductTypeService { get; }

        bool IsStandardViewSelected { get; set; }

        void Clear();

        void OnLogOff();
    }
}
