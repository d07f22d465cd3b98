/*
 * Lists the drop methods an item allows. Both is a member of its own, separate from Shift and
 * Swap.
 */
namespace DrameNix.Common.Components.Pagination
{
    public enum DropMethods
    {
        None,
        Shift,
        Swap,
        Both,
    }
}
