/*
 * Holds theme and accent strings plus one boolean flag, all plainly settable.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ThemeSettings
    {
        public string Theme { get; set; }
        public string Accent { get; set; }
        public bool IsCateogryVersion { get; set; }
    }
}
