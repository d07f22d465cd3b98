/*
 * Records the one drop method chosen, so unlike DropMethods it has no Both.
 */
namespace DrameNix.Common.Components.Pagination
{
    public enum SelectedDropMethod
    {
        None,
        Shift,
        Swap,
    }
}
