/*
 * Typed setting lookups; the int and bool overloads return nullable values.
 */
namespace DrameNix.Contracts
{
    public interface IAppSettingsService
    {
        int? Get(IntegerAppSetting setting);

        bool? Get(BooleanAppSetting setting);

        string Get(StringAppSetting setting);
    }
}
