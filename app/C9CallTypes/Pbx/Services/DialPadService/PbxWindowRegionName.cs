/*
 * Holds the Prism region names for the four PBX flyout positions; FlyoutManager picks one of these
 * for each navigation request.
 */
using System.Diagnostics.CodeAnalysis;

namespace C9CallTypes.Pbx.Services.DialPadService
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
