/*
 * Prism region names for the four PBX flyouts, looked up by FlyoutManager.GetFlyoutRegion when it
 * navigates a flyout.
 */
using System.Diagnostics.CodeAnalysis;

namespace DrameNix.Common.Pbx
{
    [ExcludeFromCodeCoverage]
    public class PbxWindowRegionName
    {
        public static string BottomFlyoutRegion = "PbxBottomFlyoutRegion";

        public static string RightFlyoutRegion = "PbxRightFlyoutRegion";

        public static string LeftFlyoutRegion = "PbxLeftFlyoutRegion";

        public static string TopFlyoutRegion = "PbxTopFlyoutRegion";
    }
}
