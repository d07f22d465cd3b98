// Stands in for ISearchService, which no part holds: the members of SearchService that the search
// box's key handling calls.
namespace QuabeVia.Search
{
    using System.Windows.Input;

    using DrameNix.Common.Components.Pagination;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public interface ISearchService
    {
        ISearchResult SelectedItem { get; set; }

        ICommand ChangeSelectedItemCommand { get; }

        bool CanMakeCall(IPaginationItem selectedItem);

        void CallIntercom(ISearchResult user);
    }
}
