// Stands in for the USB device change record that the parts publish and read: vendor and product
// id, and whether the device came or went.
namespace C9UsbLibrary.Universal
{
    /// <summary>
    /// Two records are equal when vendor and product id match, whether added or removed.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(int vendorId, int productId, bool isAdded)
        {
            VendorId = vendorId;
            ProductId = productId;
            IsAdded = isAdded;
        }

        public int VendorId { get; }

        public int ProductId { get; }

        public bool IsAdded { get; }

        public override bool Equals(object obj)
        {
            return obj is DeviceInfo other && other.VendorId == VendorId && other.ProductId == ProductId;
        }

        public override int GetHashCode()
        {
            return (VendorId << 16) ^ ProductId;
        }
    }
}
