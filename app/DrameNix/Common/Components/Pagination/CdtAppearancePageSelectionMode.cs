/*
 * Lists how CDT line appearance targets are chosen: by pages, by buttons, or NoSpace.
 */
namespace DrameNix.Common.Components.Pagination
{
    public enum CdtAppearancePageSelectionMode
    {
        Pages,
        Buttons,
        NoSpace
    }
}
