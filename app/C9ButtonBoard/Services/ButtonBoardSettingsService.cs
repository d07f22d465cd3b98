/*
 * Decodes a status report from the board and stores its vendor id, product id, serial number and
 * firmware revision in the application settings, then saves them. The first byte of the report is
 * dropped. The remaining bytes are read in place as a clo_packet_status_t structure. Nothing
 * happens when deviceInfo is null.
 */
using System.Linq;
using System.Runtime.InteropServices;
using C9ButtonBoard.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using C9UsbLibrary.Universal;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Services
{
    public class ButtonBoardSettingsService : IButtonBoardSettingsService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;

        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public bool IsFirstInstall { get; set; }

        public ButtonBoardSettingsService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
           IUserInfoCacheService userInfoCacheService, IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
        }

        public void SaveInfo(byte[] data, DeviceInfo deviceInfo)
        {
            if (deviceInfo == null) return;

            // IsFirstInstall becomes true when a serial number was already stored from an earlier
            // save. It is never set back to false here.
            if (!string.IsNullOrWhiteSpace(_applicationSettingsCacheService.ButtonBoardInfo.SerialNumber))
                IsFirstInstall = true;

            // Skips the first byte. For example, a 9-byte report leaves 8 bytes to map onto the
            // structure.
            var statusBytes = data.Skip(1).ToArray();
            // Pinning keeps the array from moving while PtrToStructure reads from its address. The
            // handle is freed once the two fields have been copied out.
            var gcPin = GCHandle.Alloc(statusBytes, GCHandleType.Pinned);
            var status = (clo_packet_status_t)Marshal.PtrToStructure(gcPin.AddrOfPinnedObject(), typeof(clo_packet_status_t));
            var serial = status.serialno;
            var firmware = status.firmware_rev;
            gcPin.Free();
            _applicationSettingsCacheService.ButtonBoardInfo.VendorId = deviceInfo.VendorId;
            _applicationSettingsCacheService.ButtonBoardInfo.ProductId = deviceInfo.ProductId;
            _applicationSettingsCacheService.ButtonBoardInfo.SerialNumber = serial;
            _applicationSettingsCacheService.ButtonBoardInfo.FirmwareRevision = firmware;
            // The revision is logged only when it is non-empty, but it is stored either way.
            if(!string.IsNullOrEmpty(firmware))  _logService.Info("FirmwareRevision=" + firmware);

            _applicationSettingsCacheService.Save();
        }
    }
}
