using System.Collections.Generic;

namespace C9UsbLibrary
{
    /// <summary>
    /// Finds the device paths of the bulk interfaces of a device. Stand-in for the system device
    /// list: it finds none.
    /// </summary>
    public static class WinUsbBulkPathLocator
    {
        public static IList<string> FindBulkInterfacePaths(int vendorId, int productId)
        {
            return new List<string>();
        }
    }
}
