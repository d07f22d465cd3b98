namespace C9UsbLibrary
{
    /// <summary>
    /// Stand-in for the system HID device list: no device is ever found, so Create returns null.
    /// </summary>
    public class SpecifiedDeviceFactory : ISpecifiedDeviceFactory
    {
        public ISpecifiedDevice Create(int vendorId, int productId)
        {
            return null;
        }
    }
}
