/*
 * Keys for boolean settings, which IAppSettingsService.Get returns as bool?.
 */
namespace DrameNix.Contracts
{
    public enum BooleanAppSetting
    {
        IsSquirrel,
        IsMsiPerUser,
    }
}
