/*
 * Sets up and tears down the product type, and exposes the current one.
 */
namespace DrameNix.Common.ProductType
{
    public interface ITraderProductTypeService
    {
        void OnInitializeProductType(bool isSymphonyLogin);
        void OnTearDownProductType();
        ITraderProductType CurrentProductType { get; }
    }
}
