/*
 * Holds a view model's dirty flag and whether saving is allowed.
 */
namespace QuabeVia.Components
{
    public interface ISavableViewModelBase
    {
        bool IsDirty { get; set; }
        bool AllowSaving { get; set; }
    }
}
