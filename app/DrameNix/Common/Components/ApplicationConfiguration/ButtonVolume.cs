/*
 * Pairs a named button with an integer volume, with no validation.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ButtonVolume
    {
        public string Name { get; set; }
        public int Volume { get; set; }
    }
}
