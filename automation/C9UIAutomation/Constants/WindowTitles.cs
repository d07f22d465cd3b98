/*
 * Holds the title text of three application windows as string constants, plus an enum naming
 * window size and display states.
 */
namespace C9UIAutomation.Constants
{
    public static class WindowTitles
    {
        public const string Cloud9Trader = "Dalmemex Trader";
        public const string VirtualCloudHub = "Virtual CloudHub";
        public const string VirtualButtonBoard = "Virtual Button Board";
    }

    public enum WindowMode
    {
        None,
        Minimum,
        Minimized,
        Default,
        Maximum,
        Maximized,
        Restore,
        Windowed
    }
}
