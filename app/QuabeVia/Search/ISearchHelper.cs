// Stands in for ISearchHelper, which no part holds: the filter rules and minimum length of a search,
// as SearchHelper gives them to the search boxes.
namespace QuabeVia.Search;

public interface ISearchHelper
{
    string ApplyFilterRules(string filter);

    int MinimumCharactersForSearch { get; }
}
