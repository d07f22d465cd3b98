/*
 * Keys for string settings, read through IAppSettingsService.Get.
 */
namespace DrameNix.Contracts
{
    public enum StringAppSetting
    {
        ProductVersion,
        DebugActivityRecordVersion,
        AutoUpdateUri,
        CrJanitorLocalTimeRange,
    }
}
