/*
 * Holds the CloudHub settings and three function keys, which are loaded, saved from three strings
 * and looked up by key, beside firmware version setup and log-on and log-off calls.
 */
using DrariRia.Dto;
using DrameNix.Common.FunctionKeys;
using System.Threading.Tasks;

namespace C9CloudHub.Contracts.Services
{
    public interface ICloudHubSettingsService
    {
        CloudHub CloudHubSettings { get; }

        Task SetupFirmwareVersion(string firmwareVersion);
        Task LoadFunctionKeys();
        Task<bool> SaveFunctionKeys(string functionKey1, string functionKey2, string functionKey3);
        MappedFunctionKey GetFunctionKey(FunctionKeys which);

        Task OnLogOn();
        void OnLogOff();
    }
}
