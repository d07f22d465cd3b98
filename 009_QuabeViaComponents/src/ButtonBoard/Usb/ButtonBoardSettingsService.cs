/*
 * Reads a board status reply and stores the device's vendor id, product id, serial number and
 * firmware revision in the application settings cache, then saves it. The reply bytes after the
 * first are mapped onto clo_packet_status_t, and its serial and firmware fields are read as
 * null-terminated strings.
 */
using System.Linq;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using Newtonsoft.Json;
using C9ButtonBoard.Contracts;
using C9UsbLibrary.Universal;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    public class ButtonBoardSettingsService : IButtonBoardSettingsService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public bool IsFirstInstall { get; set; }

        public ButtonBoardSettingsService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService,
            IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
        }

        public unsafe void SaveInfo(byte[] data, DeviceInfo deviceInfo)
        {
            // With no device info nothing is read or saved; data itself must be non-null, as Skip
            // is called on it.
            if (deviceInfo == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(_applicationSettingsCacheService.ButtonBoardInfo.SerialNumber))
            {
                IsFirstInstall = true;
            }

            // The first byte is dropped, and the copied array is pinned so its address stays fixed
            // while PtrToStructure reads it.
            var pinnedData = System.Runtime.InteropServices.GCHandle.Alloc(data.Skip(1).ToArray(), System.Runtime.InteropServices.GCHandleType.Pinned);
            var structuredData = (clo_packet_status_t)System.Runtime.InteropServices.Marshal.PtrToStructure(pinnedData.AddrOfPinnedObject(), typeof(clo_packet_status_t));
            // The handle can be freed here because PtrToStructure returned a separate boxed copy
            // of the struct.
            pinnedData.Free();
            // new string(sbyte*) reads up to the first zero byte.
            var serialNo = new string((sbyte*)structuredData.serialno);
            var firmwareRev = new string((sbyte*)structuredData.firmware_rev);

            _applicationSettingsCacheService.ButtonBoardInfo.VendorId = deviceInfo.VendorId;
            _applicationSettingsCacheService.ButtonBoardInfo.ProductId = deviceInfo.ProductId;
            _applicationSettingsCacheService.ButtonBoardInfo.SerialNumber = serialNo;
            _applicationSettingsCacheService.ButtonBoardInfo.FirmwareRevision = firmwareRev;

            if (!string.IsNullOrEmpty(firmwareRev))
            {
                _logService.Info($"FirmwareRevision={firmwareRev}");
            }

            _applicationSettingsCacheService.Save();
        }
    }
}
