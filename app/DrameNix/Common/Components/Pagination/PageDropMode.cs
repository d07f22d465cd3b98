/*
 * Tells whether a dropped page lands before the target page, after it, or neither.
 */
namespace DrameNix.Common.Components.Pagination
{
    public enum PageDropMode
    {
        None,
        Before,
        After
    }
}
