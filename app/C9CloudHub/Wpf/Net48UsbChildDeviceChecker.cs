// Stand-in for the system USB device tree that the CloudHub module registers for
// IUsbChildDeviceChecker: like the USB device layer of C9UsbLibrary it finds no device, so the
// hub has no errored children, its link speed is unknown and no USB device id is listed.
using System.Collections.Generic;
using C9CloudHub.Contracts;
using C9Logging.Contracts;

namespace C9CloudHub.Wpf
{
    public class Net48UsbChildDeviceChecker : IUsbChildDeviceChecker
    {
        public IReadOnlyList<string> FindErroredChildren(int hubVid, int hubPid, ILogService logService)
        {
            return new List<string>();
        }

        public UsbHubConnectionSpeed GetHubConnectionSpeed(int hubVid, int hubPid, ILogService logService)
        {
            return UsbHubConnectionSpeed.Unknown;
        }

        public List<string> GetUsbDeviceIds()
        {
            return new List<string>();
        }
    }
}
