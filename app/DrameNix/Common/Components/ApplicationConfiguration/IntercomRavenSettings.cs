/*
 * Stores an active flag and a top/left position, each nullable so an unset value differs from zero
 * or false.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class IntercomRavenSettings
    {
        public bool? IsRavenActive { get; set; }
        public double? RavenTop { get; set; }
        public double? RavenLeft { get; set; }
    }
}
