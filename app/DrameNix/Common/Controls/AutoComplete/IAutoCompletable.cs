/*
 * Auto-complete entry with a name, selectable and visible flags, and several search strings
 * through IMultiAutoCompletable.
 */
namespace DrameNix.Common.Controls.AutoComplete
{
    public interface IAutoCompletable : IMultiAutoCompletable
    {
        string Name { get; set; }
        bool IsSelectable { get; set; }
        bool IsVisible { get; }
    }

    public interface IMultiAutoCompletable
    {
        string[] MultiSearch { get; }
    }
}
