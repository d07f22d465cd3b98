/*
 * Stores window position, size, ratio and display flags with no bounds checks. TouchEnabled is
 * nullable, so an unset value differs from false.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class WindowSettings
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public bool Maximized { get; set; }
        public bool AlwaysOnTop { get; set; }
        public double Ratio { get; set; }
        public bool FlexMode { get; set; }
        public bool ShowCallWell { get; set; }
        public bool? TouchEnabled { get; set; }
    }
}
