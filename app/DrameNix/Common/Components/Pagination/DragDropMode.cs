/*
 * Says what a drag carries: nothing, a single item, or a whole page.
 */
namespace DrameNix.Common.Components.Pagination
{
    public enum DragDropMode
    {
        None,
        Item,
        Page,
    }
}
