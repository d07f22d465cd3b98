/*
 * Normalizes search text and exposes the minimum query length.
 */
namespace QuabeVia.Search;

public class SearchHelper : ISearchHelper
{
    private const int MinSearchCharacters = 2;

    public string ApplyFilterRules(string filter)
    {
        // Replacing "\r\n" before "\n" turns each CRLF into one space instead of leaving a stray
        // "\r".
        return filter.Replace("\r\n", " ").Replace("\n", " ").Replace("\t", " ").ToLowerInvariant();
    }

    public int MinimumCharactersForSearch => MinSearchCharacters;
}
