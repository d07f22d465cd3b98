/*
 * Stores an enabled flag plus window height, width, maximized and always-on-top state, all as
 * plain settable values.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class IntercomModeSettings
    {
        public bool IsIntercomModeEnabled { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public bool Maximized { get; set; }
        public bool AlwaysOnTop { get; set; }
    }
}
