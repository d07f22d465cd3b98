namespace C9UsbLibrary
{
    /// <summary>
    /// Opens the HID device with the given vendor and product id; null when none is attached.
    /// </summary>
    public interface ISpecifiedDeviceFactory
    {
        ISpecifiedDevice Create(int vendorId, int productId);
    }
}
