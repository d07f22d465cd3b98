/*
 * Immutable bundle of an icon's type, size and colour, fixed by the constructor and exposed only
 * through get-only properties.
 */
namespace DrameNix.Common.Automation
{
    public class VirtualCloudHubIconDescription
    {
        public VirtualCloudHubIconDescription(VirtualCloudHubIconType type, VirtualCloudHubIconSize size, VirtualCloudHubIconColor color)
        {
            IconType = type;
            IconSize = size;
            IconColor = color;
        }

        public VirtualCloudHubIconType IconType { get; }
        public VirtualCloudHubIconSize IconSize { get; }
        public VirtualCloudHubIconColor IconColor { get; }
    }
}
