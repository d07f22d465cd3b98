/*
 * Flags for a view model: whether it has unsaved changes and whether saving is allowed.
 */
namespace QuabeVia.Components
{
    public interface ISavableViewModelBase
    {
        bool IsDirty { get; set; }

        bool AllowSaving { get; set; }

    }
}
