/*
 * Service side of the firmware hook, initialized with its client.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubFirmwareAwareService
    {
        Task Init(ICloudHubFirmwareAware client);
        void Complete();
    }
}
