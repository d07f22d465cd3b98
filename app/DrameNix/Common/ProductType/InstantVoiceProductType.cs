// Stands in for the Instant Voice edition that TraderProductTypeFactory creates: the parts tell none of its switches, so it grants no more than the tightest edition they hold (Desk).
namespace DrameNix.Common.ProductType
{
    /// <summary>
    /// Instant Voice edition: the switches and limits of Desk, under its own name.
    /// </summary>
    public class InstantVoiceProductType : DeskProductType
    {
        public override ProductType ProductType => DrameNix.Common.ProductType.ProductType.InstantVoice;

        public override string DisplayName => "Instant Voice";
    }
}
