/*
 * Contract with a user-name initialization and an asynchronous call that logs a
 * FirmwareLogMessage.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubFirmwareLoggingService
    {
        void Init(string username);
        Task Log(FirmwareLogMessage firmwareLogMessage);
    }
}
