/*
 * Checks, through a WMI query of USB controller associations, whether every given device is
 * currently attached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using C9CloudHub.Contracts.Device;
using DrameNix.Common.Components.OS;

namespace QuabeVia.OS
{
	public class SystemUsbService : ISystemUsbService
	{
		public bool UsbDevicePresent(IList<ICloudHubDevice> devices)
		{
			List<string> usbDevices;
			using (var searcher = new ManagementObjectSearcher("Select * From Win32_USBControllerDevice"))
			using (var usbControllers = searcher.Get())
			{
				// Each Dependent value is the path of a device attached to a USB controller; the
				// list is built before the searcher and its results are disposed.
				usbDevices = usbControllers
					.Cast<ManagementBaseObject>()
					.Select(device => (string) device.GetPropertyValue("Dependent"))
					.ToList();
			}

			// A device counts as present when a single path contains both its vendor id and its
			// product id as at least four lowercase hex digits, compared ignoring case; for
			// example, vendor id 0x0A12 becomes "VID_0a12". An empty device list gives true.
			return devices.All(d => usbDevices.Any(s => ((s.IndexOf(string.Format("VID_{0:x4}", d.VendorId), System.StringComparison.InvariantCultureIgnoreCase) >= 0) && (!(s.IndexOf(string.Format("PID_{0:x4}", d.ProductId), System.StringComparison.InvariantCultureIgnoreCase) < 0)))));
		}
	}
}
