/*
 * Autocomplete contracts: a multi-term search array, extended by a named item with selectable and
 * visible flags.
 */
using DrameNix.Common.Components.UserPreferences;

namespace DrameNix.Contracts
{
    public interface IAutoCompletable : IMultiAutoCompletable
    {
        string Name { get; }
        bool IsSelectable { get; set; }
        bool IsVisible { get; }
    }

    public interface IMultiAutoCompletable
    {
        string[] MultiSearch { get; }
    }
}
