/*
 * Firmware upgrade service. It exposes Prism commands for upgrade, login, and
 * upgrade-later-then-login, plus status texts, plug text and versions for two displays and the IO
 * side. It can set status asynchronously and answer IsUpgradeRequired, optionally after login. It
 * also checks failures under a cancellation source, resets overrides and queues hub settings.
 */
using Prism.Commands;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubFirmwareService : ICloudHubFirmwareAwareService
    {
        DelegateCommand UpgradeCommand { get; }
        DelegateCommand LoginCommand { get; }
        DelegateCommand UpgradeLaterAndLoginCommand { get; }
        FirmwareStatus InstallStatus { get; set; }
        string Title { get; }
        string Status { get; }
        string StatusNoteLine1 { get; }
        string StatusNoteLine2 { get; }
        string Plug { get; }
        string DisplayOneVersion { get; }
        string DisplayTwoVersion { get; }
        string IoVersion { get; }
        void DispatchAndCheckFailure(CancellationTokenSource localCancellationTokenSource);
        Task SetStatus(FirmwareStatus status);
        Task<bool> IsUpgradeRequired(bool postLogin = false);
        void ResetOverrideFirmware();
        void QueueCloudHubSettings();
    }
}
