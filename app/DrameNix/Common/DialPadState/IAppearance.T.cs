/*
 * Appearance typed by its extension view model, and covariant in that type.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IAppearance<out T> : IAppearance where T: IAppearanceExtension<IAppearance>
    {
        T ExtensionViewModel { get; }
    }
}
