/*
 * Holds a single float volume; nothing here limits its range.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class RingdownAttributeSettings
    {
        public float Volume { get; set; }
    }
}
