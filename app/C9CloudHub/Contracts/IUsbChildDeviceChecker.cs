/*
 * Declares USB queries for a hub given its vendor and product IDs. These return errored child
 * entries or the connection speed, and a separate call lists device IDs.
 */
using C9Logging.Contracts;
using System.Collections.Generic;

namespace C9CloudHub.Contracts
{
    public interface IUsbChildDeviceChecker
    {
        IReadOnlyList<string> FindErroredChildren(int hubVid, int hubPid, ILogService logService);
        UsbHubConnectionSpeed GetHubConnectionSpeed(int hubVid, int hubPid, ILogService logService);
        List<string> GetUsbDeviceIds();
    }
}
