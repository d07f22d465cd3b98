// Stands in for the Ambient edition that TraderProductTypeFactory creates: the parts tell none of its switches, so it grants no more than the tightest edition they hold (Desk).
namespace DrameNix.Common.ProductType
{
    /// <summary>
    /// Ambient edition: the switches and limits of Desk, under its own name.
    /// </summary>
    public class AmbientProductType : DeskProductType
    {
        public override ProductType ProductType => DrameNix.Common.ProductType.ProductType.Ambient;

        public override string DisplayName => "Ambient";
    }
}
