// Stands in for ITraderProductTypeFactory, which no part holds: what TraderProductTypeService asks
// of TraderProductTypeFactory (registered for it in CommonModule).
namespace DrameNix.Common.ProductType
{
    public interface ITraderProductTypeFactory
    {
        ITraderProductType GetProductType(ProductType productType);

        ITraderProductType EnforceProductTypeChange(ITraderProductType fromProductType, ProductType toProductType);
    }
}
