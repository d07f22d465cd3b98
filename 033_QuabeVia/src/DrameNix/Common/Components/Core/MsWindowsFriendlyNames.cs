/*
 * Exposes the display names of four Windows releases as read-only static properties that return
 * fixed strings.
 */
namespace DrameNix.Common.Components.Core
{
    public static class MsWindowsFriendlyNames
    {
        public static string WindowsXp => "Windows XP";

        public static string WindowsVista => "Windows Vista";

        public static string Windows7 => "Windows 7";

        public static string Windows8 => "Windows 8";
    }
}
