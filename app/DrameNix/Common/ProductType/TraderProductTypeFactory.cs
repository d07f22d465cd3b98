/*
 * Maps a ProductType value to a profile object. One instance of each profile is created per
 * factory and reused on every lookup. The enforced Instant Voice case alone builds a new wrapper
 * around the profile it is given.
 */
namespace DrameNix.Common.ProductType
{
    public class TraderProductTypeFactory : ITraderProductTypeFactory
    {
        private readonly ITraderProductType _ambient = new AmbientProductType();
        private readonly ITraderProductType _desk = new DeskProductType();
        private readonly ITraderProductType _deskPlus = new DeskPlusProductType();
        private readonly ITraderProductType _instantVoice = new InstantVoiceProductType();
        private readonly ITraderProductType _unspecified = new UnspecifiedProductType();
        private readonly ITraderProductType _trader = new TraderProductType();

        /// <summary>
        /// Any value not listed, including Unspecified and InstantVoiceEnforced, returns the shared
        /// unspecified profile.
        /// </summary>
        public ITraderProductType GetProductType(DrameNix.Common.ProductType.ProductType productType)
        {
            switch (productType)
            {
                case DrameNix.Common.ProductType.ProductType.Desk:
                    return _desk;
                case DrameNix.Common.ProductType.ProductType.DeskPlus:
                    return _deskPlus;
                case DrameNix.Common.ProductType.ProductType.Trader:
                    return _trader;
                case DrameNix.Common.ProductType.ProductType.Ambient:
                    return _ambient;
                case DrameNix.Common.ProductType.ProductType.InstantVoice:
                    return _instantVoice;
                default:
                    return _unspecified;
            }
        }

        /// <summary>
        /// Only InstantVoiceEnforced uses fromProductType: it wraps the profile in a new instance
        /// on each call. Every other target ignores fromProductType and returns the shared profile
        /// for that value.
        /// </summary>
        public ITraderProductType EnforceProductTypeChange(ITraderProductType fromProductType, DrameNix.Common.ProductType.ProductType toProductType)
        {
            if (toProductType == DrameNix.Common.ProductType.ProductType.InstantVoiceEnforced)
            {
                return new InstantVoiceEnforcedProductType(fromProductType);
            }

            return GetProductType(toProductType);
        }
    }
}
