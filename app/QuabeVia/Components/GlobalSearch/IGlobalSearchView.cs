// Stands in for IGlobalSearchView, which no part holds: the service under which the module registers
// GlobalSearchView and under which the main view model opens it as a dialog.
namespace QuabeVia.Components.GlobalSearch
{
    public interface IGlobalSearchView
    {
    }
}
