/*
 * Client firmware hook pair: an async Init and a Complete.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubFirmwareAware
    {
        Task Init();
        void Complete();
    }
}
