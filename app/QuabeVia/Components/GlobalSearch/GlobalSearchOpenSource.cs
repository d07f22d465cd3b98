/*
 * Three ways global search can be opened: KeyboardShortcut, SearchIcon or FunctionKey.
 */
namespace QuabeVia.Components.GlobalSearch
{
    public enum GlobalSearchOpenSource
    {
        KeyboardShortcut,
        SearchIcon,
        FunctionKey
    }
}
